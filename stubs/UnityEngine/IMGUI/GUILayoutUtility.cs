// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
// Layout is done in one pass: each rect is placed as it is asked for. A vertical group puts each
// rect under the one before it, stretched across the group when the group's width is known; a
// horizontal group puts rects side by side at their own width. A stretching rect or group in a
// horizontal group takes all the room left. Flexible space takes no room.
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

        static float InnerWidth(Group g) { return Mathf.Max(0, g.area.width - g.padding.horizontal); }
        static float Remaining(Group g) { return g.horizontal ? Mathf.Max(0, g.area.xMax - g.padding.right - g.cursor) : InnerWidth(g); }

        // Whether a child stretches: as its options say, else as its style says inside a vertical group of known width.
        static bool Expands(Group g, GUILayoutOption[] options, bool stretch)
        {
            return Option(options, GUILayoutOption.Type.ExpandWidth, stretch && !g.horizontal && g.knownWidth ? 1 : 0) != 0;
        }

        // Places a rect of the given natural size in the current group.
        internal static Rect Place(Vector2 natural, bool stretch, GUILayoutOption[] options, GUIContent content = null, GUIStyle style = null)
        {
            Group g = s_Top;
            float fixedWidth = Option(options, GUILayoutOption.Type.Width, -1);
            float w;
            if (fixedWidth >= 0)
                w = fixedWidth;
            else if (Expands(g, options, stretch))
                w = Mathf.Max(g.knownWidth && !g.horizontal ? 0 : natural.x, Remaining(g));
            else
                w = g.knownWidth && !g.horizontal ? Mathf.Min(natural.x, InnerWidth(g)) : natural.x;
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
                g.cross = Mathf.Max(g.cross, w);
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

        // A group's width is fixed, or all the room there is when it stretches; otherwise it is known
        // only at its end, from its children, and they are laid out at their own widths.
        internal static void BeginGroup(bool horizontal, GUIStyle style, GUILayoutOption[] options)
        {
            Group p = s_Top;
            float fixedWidth = Option(options, GUILayoutOption.Type.Width, style != null && style.fixedWidth > 0 ? style.fixedWidth : -1);
            var g = new Group
            {
                horizontal = horizontal,
                area = new Rect(p.horizontal ? p.cursor : p.area.x + p.padding.left, p.horizontal ? p.area.y + p.padding.top : p.cursor,
                    fixedWidth >= 0 ? fixedWidth : Remaining(p), 0),
                knownWidth = fixedWidth >= 0 || Expands(p, options, true),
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
            float w = g.knownWidth ? g.area.width : naturalWidth;
            Vector2 at = g.scroll ? g.origin : g.area.position;
            var r = new Rect(at.x, at.y, w, h);
            if (p.horizontal)
            {
                p.cursor += w;
                p.cross = Mathf.Max(p.cross, h);
            }
            else
            {
                p.cursor += h;
                p.cross = Mathf.Max(p.cross, w);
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

        // The rect takes its smallest size, widening across a vertical group up to maxWidth.
        public static Rect GetRect(float minWidth, float maxWidth, float minHeight, float maxHeight, params GUILayoutOption[] options)
        {
            Rect r = Place(new Vector2(minWidth, minHeight), true, options);
            r.width = Mathf.Min(r.width, Mathf.Max(minWidth, maxWidth));
            s_LastRect = r;
            return r;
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
