// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public Texture image;
        public string tooltip;

        /// <summary>
        /// Each read gives a new instance, unlike Unity, where none is one shared static instance.
        /// </summary>
        public static GUIContent none { get { return new GUIContent(""); } }

        public GUIContent() : this("", null, "") { }
        public GUIContent(string text) : this(text, null, "") { }
        public GUIContent(Texture image) : this("", image, "") { }
        public GUIContent(string text, string tooltip) : this(text, null, tooltip) { }
        public GUIContent(Texture image, string tooltip) : this("", image, tooltip) { }

        GUIContent(string text, Texture image, string tooltip)
        {
            this.text = text ?? "";
            this.image = image;
            this.tooltip = tooltip ?? "";
        }

        public GUIContent(GUIContent src)
        {
            text = src.text;
            image = src.image;
            tooltip = src.tooltip;
        }
    }
}
