/*
 * Exposes the editor's internal copied-component slot as a public, read-only static property.
 */
using UnityEngine;

namespace NostalgiaEditor.UnityEditorBridge {
    public static class ComponentUtilityBridge {
        public static Object copiedComponent {
            get { return UnityEditorInternal.ComponentUtility.copiedComponent; }
        }
    }
}
