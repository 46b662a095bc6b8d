// Stand-in for Unity (UnityEngine.UIElements), written from this project's calls. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    // A tree of named elements with style classes; layout is the rect the owner gave it.
    public class VisualElement
    {
        private readonly List<VisualElement> m_Children = new List<VisualElement>();
        private readonly List<string> m_Classes = new List<string>();

        public string name { get; set; }

        public Rect layout { get; internal set; }

        public VisualElement parent { get; private set; }

        public void Add(VisualElement child)
        {
            child.parent?.m_Children.Remove(child);
            child.parent = this;
            m_Children.Add(child);
        }

        public void AddToClassList(string className)
        {
            if (!m_Classes.Contains(className))
                m_Classes.Add(className);
        }

        public bool ClassListContains(string cls) { return m_Classes.Contains(cls); }

        internal IEnumerable<VisualElement> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in m_Children)
                foreach (var e in child.SelfAndDescendants())
                    yield return e;
        }
    }

    public class ScrollView : VisualElement
    {
        public ScrollView()
        {
            contentViewport = new VisualElement();
            Add(contentViewport);
        }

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
                if (!string.IsNullOrEmpty(className) && !element.ClassListContains(className))
                    continue;
                return found;
            }
            return null;
        }
    }
}
