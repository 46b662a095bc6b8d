// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    public class Texture : Object
    {
        private FilterMode m_FilterMode = FilterMode.Bilinear;
        private TextureWrapMode m_WrapMode = TextureWrapMode.Repeat;

        public virtual int width { get; set; }
        public virtual int height { get; set; }

        public FilterMode filterMode { get { return m_FilterMode; } set { m_FilterMode = value; } }
        public TextureWrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
    }
}
