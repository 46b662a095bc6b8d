// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUIUtility
    {
        static readonly Dictionary<int, int> s_HintCounts = new Dictionary<int, int>();

        public static int hotControl;
        public static int keyboardControl;

        internal static void ResetIDs()
        {
            s_HintCounts.Clear();
        }

        // The n-th id asked for with a hint in a pass is the same in every pass, so a control
        // that takes hotControl on MouseDown finds it again on MouseUp.
        public static int GetControlID(int hint, FocusType focus, Rect position)
        {
            int n;
            s_HintCounts.TryGetValue(hint, out n);
            s_HintCounts[hint] = n + 1;
            int id = HashCode.Combine(hint, n) & 0x7fffffff;
            return id == 0 ? 1 : id;
        }

        public static int GetControlID(int hint, FocusType focus)
        {
            return GetControlID(hint, focus, new Rect());
        }

        public static int GetControlID(FocusType focus)
        {
            return GetControlID(0, focus, new Rect());
        }

        // Leaves the GUI pass at once; whoever runs OnGUI catches ExitGUIException.
        public static void ExitGUI()
        {
            throw new ExitGUIException();
        }

        public static Vector2 GUIToScreenPoint(Vector2 guiPoint)
        {
            return guiPoint + GUIClip.offset + GUIHost.position.position;
        }
    }
}
