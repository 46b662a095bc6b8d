// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
// Stand-in-only: how the host runs a GUI pass and finds the controls it drew.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUIHost
    {
        struct Control
        {
            public Rect rect;
            public string text;
            public string tooltip;
        }

        static readonly List<Control> s_Controls = new List<Control>();
        static readonly Dictionary<string, object> s_Entered = new Dictionary<string, object>();
        static Rect s_Position;

        internal static event Action passBegun;

        // Starts a GUI pass: call it before each OnGUI. position is where the view sits on screen;
        // GUI coordinates start at its top-left corner and layout fills its width.
        // Clears the controls recorded by the previous pass and the layout, group and control-id state.
        public static void BeginPass(Rect position)
        {
            s_Position = position;
            s_Controls.Clear();
            GUIClip.Reset();
            GUILayoutUtility.Reset(new Rect(0, 0, position.width, position.height));
            GUIUtility.ResetIDs();
            GUI.ResetState();
            if (passBegun != null)
                passBegun();
        }

        internal static Rect position { get { return s_Position; } }

        // The rect (in the view's GUI coordinates, where the host sends its mouse events) of the
        // first control of the last pass whose text or tooltip equals textOrTooltip.
        public static Rect FindControl(string textOrTooltip)
        {
            foreach (Control c in s_Controls)
                if (c.text == textOrTooltip || c.tooltip == textOrTooltip)
                    return c.rect;
            var names = new List<string>();
            foreach (Control c in s_Controls)
                names.Add(string.IsNullOrEmpty(c.text) ? c.tooltip : c.text);
            throw new ArgumentException("No control '" + textOrTooltip + "' in the last GUI pass; it drew: " + string.Join(" | ", names));
        }

        // Enters a value in the control whose label text or tooltip equals textOrTooltip, as a user's edit
        // does: the next time that control is drawn it returns the value instead of the one it was given,
        // and sets GUI.changed; the value is then spent. A popup takes the item's text, an enum field the
        // enum value, an object field the object. A field without a label goes by the label drawn before
        // it on its line; an object field without one goes by what it shows, as "None (Map)".
        public static void Enter(string textOrTooltip, object value)
        {
            s_Entered[textOrTooltip] = value;
        }

        // Takes the value entered for the field at rect: the one under the last control recorded, when
        // that control (the field's label) stands on the field's line.
        internal static bool TakeEntered(Rect rect, out object value)
        {
            value = null;
            if (s_Controls.Count == 0)
                return false;
            Control c = s_Controls[s_Controls.Count - 1];
            if (c.rect.y != rect.y + GUIClip.offset.y)
                return false;
            if (!(c.text != null && s_Entered.Remove(c.text, out value)) && !(c.tooltip != null && s_Entered.Remove(c.tooltip, out value)))
                return false;
            GUI.changed = true;
            return true;
        }

        internal static void Record(Rect rect, GUIContent content)
        {
            if (content != null)
                Record(rect, content.text, content.tooltip);
        }

        internal static void Record(Rect rect, string text, string tooltip = "")
        {
            if (string.IsNullOrEmpty(text) && string.IsNullOrEmpty(tooltip))
                return;
            rect.position += GUIClip.offset;
            s_Controls.Add(new Control { rect = rect, text = text, tooltip = tooltip });
        }
    }

    // The offset of GUI groups and scroll views from the view's origin.
    internal static class GUIClip
    {
        static readonly Stack<Vector2> s_Stack = new Stack<Vector2>();

        internal static Vector2 offset { get; private set; }

        internal static void Reset()
        {
            s_Stack.Clear();
            offset = Vector2.zero;
        }

        /// <summary>
        /// This only shifts the offset; Unity's GUIClip also clips what is drawn to the group.
        /// </summary>
        internal static void Push(Vector2 origin)
        {
            s_Stack.Push(offset);
            offset += origin;
        }

        internal static void Pop()
        {
            offset = s_Stack.Pop();
        }
    }
}
