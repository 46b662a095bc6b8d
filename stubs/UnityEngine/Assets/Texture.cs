// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
    }

    public abstract class Texture : Object
    {
        private FilterMode m_FilterMode = FilterMode.Bilinear;

        public abstract int width { get; }
        public abstract int height { get; }

        public FilterMode filterMode { get { return m_FilterMode; } set { m_FilterMode = value; } }
    }
}
