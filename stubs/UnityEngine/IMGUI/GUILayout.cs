// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Type.Width, width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Type.Height, height); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(GUILayoutOption.Type.MinWidth, minWidth); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(GUILayoutOption.Type.MinHeight, minHeight); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(GUILayoutOption.Type.ExpandWidth, expand ? 1 : 0); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(GUILayoutOption.Type.ExpandHeight, expand ? 1 : 0); }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUILayoutUtility.Place(new GUIContent(text), style, options);
        }

        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            GUILayoutUtility.Place(content, style, options);
        }

        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            GUILayoutUtility.Place(content, style, options);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return Button(new GUIContent(text), GUI.skin.button, options);
        }

        public static bool Button(GUIContent content, params GUILayoutOption[] options)
        {
            return Button(content, GUI.skin.button, options);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return Button(new GUIContent(text), style, options);
        }

        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Clicked(GUILayoutUtility.Place(content, style, options));
        }

        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Clicked(GUILayoutUtility.Place(content, style, options)) ? !value : value;
        }

        // As wide as the group allows; each segment as tall as a button.
        public static int Toolbar(int selected, GUIContent[] contents, params GUILayoutOption[] options)
        {
            GUIStyle style = GUI.skin.button;
            Vector2 size = Vector2.zero;
            foreach (GUIContent content in contents)
            {
                Vector2 s = style.CalcSize(content);
                size = new Vector2(size.x + s.x, Mathf.Max(size.y, s.y));
            }
            return GUI.Toolbar(GUILayoutUtility.Place(size, true, options), selected, contents);
        }

        // A slider returns the value it was given (no dragging is simulated).
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            GUILayoutUtility.Place(new Vector2(100, GUILayoutUtility.kLineHeight), true, options);
            return value;
        }

        public static void Space(float pixels)
        {
            GUILayoutUtility.Space(pixels);
        }

        // One-pass layout cannot share out what is left over: flexible space takes no room.
        public static void FlexibleSpace()
        {
        }

        public class HorizontalScope : GUI.Scope
        {
            public HorizontalScope(params GUILayoutOption[] options)
            {
                GUILayoutUtility.BeginGroup(true, null, options);
            }

            protected override void CloseScope()
            {
                GUILayoutUtility.EndGroup();
            }
        }

        public class VerticalScope : GUI.Scope
        {
            public VerticalScope(params GUILayoutOption[] options)
            {
                GUILayoutUtility.BeginGroup(false, null, options);
            }

            protected override void CloseScope()
            {
                GUILayoutUtility.EndGroup();
            }
        }
    }
}
