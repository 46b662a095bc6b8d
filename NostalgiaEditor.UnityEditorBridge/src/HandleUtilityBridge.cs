/*
 * Forwards to HandleUtility.ApplyWireMaterial, with or without an explicit depth-test compare
 * function.
 */
using UnityEditor;

namespace NostalgiaEditor.UnityEditorBridge {
    public static class HandleUtilityBridge {
        public static void ApplyWireMaterial(UnityEngine.Rendering.CompareFunction zTest) {
            HandleUtility.ApplyWireMaterial(zTest);
        }

        public static void ApplyWireMaterial() {
            HandleUtility.ApplyWireMaterial();
        }
    }
}
