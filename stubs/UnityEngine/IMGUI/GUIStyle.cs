// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
// Text is measured with a fixed width per character (there are no fonts); drawing does nothing.
namespace UnityEngine
{
    public class GUIStyle
    {
        public string name = "";
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public GUIStyleState focused = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState();
        public GUIStyleState onHover = new GUIStyleState();
        public GUIStyleState onActive = new GUIStyleState();
        public GUIStyleState onFocused = new GUIStyleState();
        public RectOffset border = new RectOffset();
        public RectOffset padding = new RectOffset();
        public RectOffset overflow = new RectOffset();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public float fixedWidth;
        public float fixedHeight;
        public bool stretchWidth = true;

        /// <summary>
        /// Each read gives a new style here, unlike Unity, which hands out one cached instance.
        /// </summary>
        public static GUIStyle none { get { return new GUIStyle(); } }

        public GUIStyle() { }

        // A copy of the current skin's style of that name.
        public GUIStyle(string styleName) : this(GUI.skin.GetStyle(styleName)) { }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            normal = other.normal.Copy();
            hover = other.hover.Copy();
            active = other.active.Copy();
            focused = other.focused.Copy();
            onNormal = other.onNormal.Copy();
            onHover = other.onHover.Copy();
            onActive = other.onActive.Copy();
            onFocused = other.onFocused.Copy();
            border = Copy(other.border);
            padding = Copy(other.padding);
            overflow = Copy(other.overflow);
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            stretchWidth = other.stretchWidth;
        }

        static RectOffset Copy(RectOffset o) { return new RectOffset(o.left, o.right, o.top, o.bottom); }

        // A string used as a style names a style of the current skin.
        public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }

        int size { get { return fontSize > 0 ? fontSize : 12; } }
        /// <summary>
        /// Lines are Round(size × 1.3) pixels high, so 16 for the default size 12, where Unity
        /// takes line height from the font.
        /// </summary>
        float lineHeight { get { return Mathf.Round(size * 1.3f); } }
        float charWidth { get { return size * (fontStyle == FontStyle.Bold ? 0.65f : 0.6f); } }

        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content.text ?? "").Split('\n');
            float w = 0;
            foreach (string line in lines)
                w = Mathf.Max(w, Mathf.Ceil(line.Length * charWidth));
            float h = content.text == "" && content.image != null ? 0 : lines.Length * lineHeight;
            if (content.image != null)
            {
                w += content.image.width;
                h = Mathf.Max(h, content.image.height);
            }
            return new Vector2(fixedWidth > 0 ? fixedWidth : w + padding.horizontal, fixedHeight > 0 ? fixedHeight : h + padding.vertical);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            if (!wordWrap)
                return CalcSize(content).y;
            if (fixedHeight > 0)
                return fixedHeight;
            float inner = Mathf.Max(charWidth, width - padding.horizontal - (content.image != null ? content.image.width : 0));
            int count = 0;
            foreach (string line in (content.text ?? "").Split('\n'))
                count += Mathf.Max(1, Mathf.CeilToInt(line.Length * charWidth / inner));
            float h = count * lineHeight;
            if (content.image != null)
                h = Mathf.Max(h, content.image.height);
            return h + padding.vertical;
        }

        // Painting does nothing; content drawn with a style is recorded for GUIHost.FindControl.
        public void Draw(Rect position, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
        public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { GUIHost.Record(position, content); }
        public void Draw(Rect position, GUIContent content, int controlID) { GUIHost.Record(position, content); }
        public void Draw(Rect position, GUIContent content, int controlID, bool on) { GUIHost.Record(position, content); }

    }
}
