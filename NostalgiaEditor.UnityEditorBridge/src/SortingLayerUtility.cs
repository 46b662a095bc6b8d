/*
 * Reads the project's sorting layers through InternalEditorUtility: the arrays of names and unique
 * ids, the layer count, and lookups of a single layer by position index or by unique id.
 */
using UnityEditorInternal;

namespace NostalgiaEditor.UnityEditorBridge {
    public static class SortingLayerUtility {
        public static string[] sortingLayerNames {
            get { return InternalEditorUtility.sortingLayerNames; }
        }

        public static int[] sortingLayerUniqueIDs {
            get { return InternalEditorUtility.sortingLayerUniqueIDs; }
        }

        public static int GetSortingLayerCount() {
            return InternalEditorUtility.GetSortingLayerCount();
        }

        /// <summary>
        /// Takes a position in the sorting layer order and returns that layer's unique id, which is
        /// the form GetSortingLayerNameFromUniqueID expects.
        /// </summary>
        public static int GetSortingLayerUniqueID(int index) {
            return InternalEditorUtility.GetSortingLayerUniqueID(index);
        }

        public static string GetSortingLayerNameFromUniqueID(int id) {
            return InternalEditorUtility.GetSortingLayerNameFromUniqueID(id);
        }

        public static string GetSortingLayerName(int index) {
            return InternalEditorUtility.GetSortingLayerName(index);
        }
    }
}
