// Stand-in for Unity (UnityEngine.UIElements), written from this project's calls. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    // A tree of named elements with style classes; layout is the rect its owner gave it.
    public class VisualElement
    {
        internal readonly List<VisualElement> children = new List<VisualElement>();
        internal readonly List<string> classes = new List<string>();

        public string name { get; }

        public Rect layout { get; internal set; }

        internal IEnumerable<VisualElement> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in children)
                foreach (var e in child.SelfAndDescendants())
                    yield return e;
        }
    }

    public class ScrollView : VisualElement
    {
        public VisualElement contentViewport { get; }
    }

    public class IMGUIContainer : VisualElement
    {
    }

    public static class UQueryExtensions
    {
        // First element of the type, in depth-first order, with the name (any when empty) and the class.
        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
        {
            foreach (var element in e.SelfAndDescendants())
            {
                if (!(element is T found))
                    continue;
                if (!string.IsNullOrEmpty(name) && element.name != name)
                    continue;
                if (!string.IsNullOrEmpty(className) && !element.classes.Contains(className))
                    continue;
                return found;
            }
            return null;
        }
    }
}
