/*
 * Shared GUI styles for editor drawing. The styles given as a string are looked up by that name in
 * the editor skin; the others are created from scratch or copied from a built-in style.
 */
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor
{
    public static class Styles
    {
        public static readonly GUIStyle noMargin = new GUIStyle();

        /// <summary>
        /// A copy of the bold label with a 14-point font.
        /// </summary>
        public static readonly GUIStyle largeBoldLabel = new GUIStyle(EditorStyles.boldLabel)
        {
            fontSize = 14,
        };

        public static readonly GUIStyle miniPullDown = "MiniPullDown";

        /// <summary>
        /// Cell frame used by the item grid, drawn highlighted for the selected cell.
        /// </summary>
        public static readonly GUIStyle border = "box";

        public static readonly GUIStyle grey_border = "grey_border";

        public static readonly GUIStyle circleButton = new GUIStyle()
        {
            alignment = TextAnchor.MiddleCenter,
        };

        public static readonly GUIStyle iconButton = "IconButton";

        public static readonly GUIStyle toolbarSearchField = "ToolbarSeachTextField";
    }
}
