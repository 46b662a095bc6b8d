// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;

        internal GUIStyleState Copy()
        {
            return new GUIStyleState { textColor = textColor, background = background };
        }
    }
}
