/*
 * Exposes Unity editor GUI controls and shared icon contents through public static members. Each
 * one passes its arguments unchanged to the matching EditorGUI member and returns that member's
 * result, so other editor code can reach all of them through this one class.
 */
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor.UnityEditorBridge {
    public static class EditorGUIBridge {
        /// <summary>
        /// Pixel sizes for an inspector title bar icon and the gap after it; the methods below do
        /// not use them.
        /// </summary>
        public static readonly int kInspTitlebarIconWidth = 16;
        public static readonly int kInspTitlebarSpacing = 4;

        public static void SortingLayerField(Rect position, GUIContent label, SerializedProperty layerID, GUIStyle style, GUIStyle labelStyle) {
            EditorGUI.SortingLayerField(position, label, layerID, style, labelStyle);
        }

        public static string SearchField(Rect position, string text) {
            return EditorGUI.SearchField(position, text);
        }

        /// <summary>
        /// searchMode is passed by ref, so the caller's index gets whatever value EditorGUI writes
        /// back when the user picks a mode.
        /// </summary>
        public static string ToolbarSearchField(int id, Rect position, string[] searchModes, ref int searchMode, string text) {
            return EditorGUI.ToolbarSearchField(id, position, searchModes, ref searchMode, text);
        }

        public static string ToolbarSearchField(Rect position, string[] searchModes, ref int searchMode, string text) {
            return EditorGUI.ToolbarSearchField(position, searchModes, ref searchMode, text);
        }

        public static string ToolbarSearchField(Rect position, string text, bool showWithPopupArrow) {
            return EditorGUI.ToolbarSearchField(position, text, showWithPopupArrow);
        }

        public static class GUIContents {
            public static GUIContent titleSettingsIcon {
                get { return EditorGUI.GUIContents.titleSettingsIcon; }
            }

            public static GUIContent helpIcon {
                get { return EditorGUI.GUIContents.helpIcon; }
            }
        }
    }
}
