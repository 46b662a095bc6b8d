// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor
{
    // Keeps its items. The stand-in shows no menu: a host picks an item of the last menu shown with Invoke.
    public sealed class GenericMenu
    {
        public delegate void MenuFunction();

        public delegate void MenuFunction2(object userData);

        struct Item
        {
            public GUIContent content;
            public bool enabled;
            public MenuFunction func;
            public MenuFunction2 func2;
            public object userData;
        }

        readonly List<Item> m_Items = new List<Item>();

        // Stand-in-only: the menu most recently dropped down.
        public static GenericMenu lastShown { get; private set; }

        public void AddItem(GUIContent content, bool on, MenuFunction func)
        {
            m_Items.Add(new Item { content = content, enabled = true, func = func });
        }

        public void AddItem(GUIContent content, bool on, MenuFunction2 func, object userData)
        {
            m_Items.Add(new Item { content = content, enabled = true, func2 = func, userData = userData });
        }

        public void AddSeparator(string path)
        {
            m_Items.Add(new Item { content = new GUIContent(path) });
        }

        public void DropDown(Rect position)
        {
            lastShown = this;
        }

        // Stand-in-only: the paths (texts) of the items, separators included.
        public string[] itemPaths
        {
            get
            {
                var paths = new string[m_Items.Count];
                for (int i = 0; i < paths.Length; i++)
                    paths[i] = m_Items[i].content.text;
                return paths;
            }
        }

        // Stand-in-only: picks the enabled item with this path, as a click on it would. Returns whether one ran.
        public bool Invoke(string path)
        {
            foreach (var item in m_Items)
            {
                if (!item.enabled || item.content.text != path)
                    continue;
                if (item.func != null)
                    item.func();
                else
                    item.func2(item.userData);
                return true;
            }
            return false;
        }
    }
}
