/*
 * Passes a type to EditorGUIUtility.FindTexture to get the editor texture for that type.
 */
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor.UnityEditorBridge {
    public static class EditorGUIUtilityBridge {
        public static Texture2D FindTexture(System.Type type) {
            return EditorGUIUtility.FindTexture(type);
        }
    }
}
