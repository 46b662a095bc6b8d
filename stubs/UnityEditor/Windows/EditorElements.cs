// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
// TileSetInspector names the UnityEditor.AnimatedValues and UnityEditor.UIElements namespaces with
// using directives and takes nothing from them; one type in each keeps the namespace present.
namespace UnityEditor.AnimatedValues
{
    public class AnimBool
    {
    }
}

namespace UnityEditor.UIElements
{
    public class InspectorElement
    {
    }
}
