/*
 * Layout counterparts of the EditorGUI wrappers: each method forwards to EditorGUILayout, which
 * reserves its own rect in the current layout group instead of taking a position.
 */
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor.UnityEditorBridge {
    public static class EditorGUILayoutBridge {
        public static void SortingLayerField(GUIContent label, SerializedProperty layerID, GUIStyle style, GUIStyle labelStyle) {
            EditorGUILayout.SortingLayerField(label, layerID, style, labelStyle);
        }

        public static void SortingLayerField(GUIContent label, SerializedProperty layerID, GUIStyle style) {
            EditorGUILayout.SortingLayerField(label, layerID, style);
        }

        /// <summary>
        /// The options array is handed on as is, and searchMode is written back through ref.
        /// </summary>
        public static string ToolbarSearchField(string text, string[] searchModes, ref int searchMode, params GUILayoutOption[] options) {
            return EditorGUILayout.ToolbarSearchField(text, searchModes, ref searchMode, options);
        }

        public static string ToolbarSearchField(string text, params GUILayoutOption[] options) {
            return EditorGUILayout.ToolbarSearchField(text, options);
        }
    }
}
