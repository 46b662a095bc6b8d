// Stand-in for Unity (UnityEditorInternal), written from this project's calls. Not Unity's code.
using UnityEditor;
using UnityEngine;

namespace UnityEditorInternal
{
    // The copy buffer of the inspector title bar's "Copy Component" and "Paste Component Values" items
    // (the host plays the title bar). The project copies TileComponents, which are ScriptableObjects.
    public static class ComponentUtility
    {
        // The copy the buffer holds; null before anything is copied.
        internal static Object copiedComponent { get; private set; }

        // Keeps a copy of the component's serialized values.
        public static bool CopyComponent(ScriptableObject component)
        {
            var copy = ScriptableObject.CreateInstance(component.GetType());
            copy.hideFlags = HideFlags.HideAndDontSave;
            EditorUtility.CopySerialized(component, copy);
            copiedComponent = copy;
            return true;
        }

        // Writes the copied values onto a component of the same type, with undo.
        public static bool PasteComponentValues(Object component)
        {
            if (copiedComponent == null || component == null || copiedComponent.GetType() != component.GetType())
                return false;
            Undo.RecordObject(component, "Paste " + ObjectNames.NicifyVariableName(component.GetType().Name) + " Values");
            EditorUtility.CopySerialized(copiedComponent, component);
            return true;
        }
    }
}
