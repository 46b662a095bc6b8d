/*
 * Opens the tag manager inspector with one section expanded, turning the public enum into
 * TagManagerInspector's own enum by a cast.
 */
using UnityEditor;

namespace NostalgiaEditor.UnityEditorBridge {
    public static class TagManagerUtility {
        /// <summary>
        /// The cast keeps only the integer value, so these numbers must match
        /// TagManagerInspector.InitialExpansionState.
        /// </summary>
        public enum InitialExpansionState {
            None = 0,
            Tags = 1,
            Layers = 2,
            SortingLayers = 3
        }

        public static void ShowWithInitialExpansion(InitialExpansionState initialExpansionState) {
            TagManagerInspector.ShowWithInitialExpansion((TagManagerInspector.InitialExpansionState)initialExpansionState);
        }
    }
}
