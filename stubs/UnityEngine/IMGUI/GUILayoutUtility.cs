// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
// Layout is done in one pass: each rect is placed as it is asked for. A vertical group puts each
// rect under the one before it and stretches it across the group's width; a horizontal group puts
// rects side by side at their own width. Flexible space takes no room.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUILayoutUtility
    {
        sealed class Group
        {
            public bool horizontal;
            public Rect area;            // x, y and width in which the children are laid out
            public bool knownWidth;      // whether children may stretch across the width
            public float start, cursor;  // along the group's direction
            public float cross;          // vertical: widest child; horizontal: tallest child
            public RectOffset padding;
            public GUIStyle style;
            public GUILayoutOption[] options;
            public bool scroll;          // a scroll view: children are laid out from (0, 0) inside
            public Vector2 origin;
        }

        internal const float kLineHeight = 18;

        static readonly Stack<Group> s_Groups = new Stack<Group>();
        static Group s_Top;
        static Rect s_LastRect;

        internal static void Reset(Rect area)
        {
            s_Groups.Clear();
            s_Top = new Group { area = area, knownWidth = true, start = area.y, cursor = area.y, padding = new RectOffset() };
            s_LastRect = new Rect(0, 0, 1, 1);
        }

        static GUILayoutUtility() { Reset(new Rect(0, 0, 0, 0)); }

        internal static float Option(GUILayoutOption[] options, GUILayoutOption.Type type, float otherwise)
        {
            if (options != null)
                for (int i = options.Length - 1; i >= 0; i--)
                    if (options[i].type == type)
                        return options[i].value;
            return otherwise;
        }

        static float InnerWidth(Group g) { return g.area.width - g.padding.horizontal; }
        static float Remaining(Group g) { return g.area.xMax - g.padding.right - g.cursor; }

        // Places a rect of the given natural size in the current group.
        internal static Rect Place(Vector2 natural, bool stretch, GUILayoutOption[] options, GUIContent content = null, GUIStyle style = null)
        {
            Group g = s_Top;
            float fixedWidth = Option(options, GUILayoutOption.Type.Width, -1);
            bool expand = Option(options, GUILayoutOption.Type.ExpandWidth, stretch && !g.horizontal ? 1 : 0) != 0;
            float w = natural.x;
            if (fixedWidth >= 0)
                w = fixedWidth;
            else if (!g.horizontal)
                w = expand && g.knownWidth ? InnerWidth(g) : Mathf.Min(natural.x, InnerWidth(g));
            else if (expand)
                w = Mathf.Max(natural.x, Remaining(g));
            w = Mathf.Max(w, Option(options, GUILayoutOption.Type.MinWidth, 0));
            float h = style != null && style.wordWrap && content != null ? style.CalcHeight(content, w) : natural.y;
            h = Option(options, GUILayoutOption.Type.Height, h);
            h = Mathf.Max(h, Option(options, GUILayoutOption.Type.MinHeight, 0));
            Rect r;
            if (g.horizontal)
            {
                r = new Rect(g.cursor, g.area.y + g.padding.top, w, h);
                g.cursor += w;
                g.cross = Mathf.Max(g.cross, h);
            }
            else
            {
                r = new Rect(g.area.x + g.padding.left, g.cursor, w, h);
                g.cursor += h;
                g.cross = Mathf.Max(g.cross, fixedWidth >= 0 ? w : Mathf.Min(natural.x, w));
            }
            s_LastRect = r;
            return r;
        }

        internal static Rect Place(GUIContent content, GUIStyle style, GUILayoutOption[] options)
        {
            Rect r = Place(style.CalcSize(content), style.stretchWidth, options, content, style);
            GUIHost.Record(r, content);
            return r;
        }

        internal static void Space(float pixels)
        {
            s_Top.cursor += pixels;
        }

        internal static void BeginGroup(bool horizontal, GUIStyle style, GUILayoutOption[] options)
        {
            Group p = s_Top;
            float fixedWidth = Option(options, GUILayoutOption.Type.Width, style != null && style.fixedWidth > 0 ? style.fixedWidth : -1);
            bool expand = Option(options, GUILayoutOption.Type.ExpandWidth, p.horizontal ? 0 : 1) != 0;
            var g = new Group
            {
                horizontal = horizontal,
                area = new Rect(p.horizontal ? p.cursor : p.area.x + p.padding.left, p.horizontal ? p.area.y + p.padding.top : p.cursor,
                    fixedWidth >= 0 ? fixedWidth : p.horizontal ? Remaining(p) : InnerWidth(p), 0),
                knownWidth = fixedWidth >= 0 || (expand && p.knownWidth),
                padding = style != null ? style.padding : new RectOffset(),
                style = style,
                options = options
            };
            g.start = g.cursor = horizontal ? g.area.x + g.padding.left : g.area.y + g.padding.top;
            s_Groups.Push(p);
            s_Top = g;
        }

        internal static void BeginScrollView(Vector2 scrollPosition, GUILayoutOption[] options)
        {
            BeginGroup(false, null, options);
            Group g = s_Top;
            g.scroll = true;
            g.origin = g.area.position;
            g.area.position = Vector2.zero;
            g.start = g.cursor = 0;
            GUIClip.Push(g.origin - scrollPosition);
        }

        internal static Rect EndGroup()
        {
            Group g = s_Top;
            s_Top = s_Groups.Pop();
            Group p = s_Top;
            if (g.scroll)
                GUIClip.Pop();
            float naturalWidth = (g.horizontal ? g.cursor - g.start : g.cross) + g.padding.horizontal;
            float h = (g.horizontal ? g.cross : g.cursor - g.start) + g.padding.vertical;
            if (g.style != null && g.style.fixedHeight > 0)
                h = g.style.fixedHeight;
            h = Option(g.options, GUILayoutOption.Type.Height, h);
            h = Mathf.Max(h, Option(g.options, GUILayoutOption.Type.MinHeight, 0));
            float w = g.knownWidth ? g.area.width : Mathf.Min(naturalWidth, g.area.width);
            var r = new Rect(g.scroll ? g.origin : g.area.position, new Vector2(w, h));
            if (p.horizontal)
            {
                p.cursor += w;
                p.cross = Mathf.Max(p.cross, h);
            }
            else
            {
                p.cursor += h;
                p.cross = Mathf.Max(p.cross, g.knownWidth && Option(g.options, GUILayoutOption.Type.Width, -1) < 0 ? naturalWidth : w);
            }
            s_LastRect = r;
            return r;
        }

        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return Place(content, style, options);
        }

        public static Rect GetRect(float width, float height, params GUILayoutOption[] options)
        {
            return Place(new Vector2(width, height), true, options);
        }

        public static Rect GetRect(float width, float height, GUIStyle style, params GUILayoutOption[] options)
        {
            return Place(new Vector2(style.fixedWidth > 0 ? style.fixedWidth : width, style.fixedHeight > 0 ? style.fixedHeight : height), style.stretchWidth, options);
        }

        public static Rect GetLastRect()
        {
            return s_LastRect;
        }
    }
}
