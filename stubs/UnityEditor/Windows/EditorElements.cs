// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
// TileSetInspector names the UnityEditor.AnimatedValues and UnityEditor.UIElements namespaces with
// using directives; each holds here the one plain type an inspector would take from it.
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

namespace UnityEditor.AnimatedValues
{
    // A bool that fades between false (0) and true (1); the stand-in draws no frames between, so it is at its target at once.
    public class AnimBool
    {
        public AnimBool(bool value)
        {
            target = value;
        }

        public bool target { get; set; }

        public float faded { get { return target ? 1f : 0f; } }
    }
}

namespace UnityEditor.UIElements
{
    // The element an inspector window shows for one object, named by the object's inspector title.
    public class InspectorElement : VisualElement
    {
        public InspectorElement(Object obj)
        {
            name = ObjectNames.GetInspectorTitle(obj);
        }
    }
}
