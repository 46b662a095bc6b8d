// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    // A change of selection calls OnSelectionChange on every open editor window.
    public static class Selection
    {
        static Object[] s_Objects = new Object[0];
        static Object s_Active;

        public static Object activeObject
        {
            get { return s_Active != null ? s_Active : null; }
            set { Select(value == null ? new Object[0] : new[] { value }, value); }
        }

        public static GameObject activeGameObject
        {
            get { return activeObject as GameObject; }
            set { activeObject = value; }
        }

        public static Object[] objects
        {
            get { return System.Array.FindAll(s_Objects, o => o != null); }
            set
            {
                value = value ?? new Object[0];
                Select(value, System.Array.IndexOf(value, s_Active) >= 0 ? s_Active : value.Length > 0 ? value[0] : null);
            }
        }

        public static GameObject[] gameObjects
        {
            get
            {
                var results = new List<GameObject>();
                foreach (var o in s_Objects)
                    if (o is GameObject go && go != null)
                        results.Add(go);
                return results.ToArray();
            }
        }

        static void Select(Object[] selection, Object active)
        {
            s_Objects = (Object[])selection.Clone();
            s_Active = active;
            EditorWindow.SendToOpenWindows("OnSelectionChange");
        }
    }

    public enum HierarchyType
    {
        GameObjects = 2,
    }

    // Walks the scene's GameObjects in hierarchy order: each root, then its children, depth first
    // (objects hidden from the hierarchy are left out).
    public sealed class HierarchyProperty
    {
        readonly List<GameObject> m_Items = new List<GameObject>();
        int m_Index = -1;

        public HierarchyProperty(HierarchyType hierarchyType)
        {
            foreach (var go in GameObject.s_SceneObjects)
                if (go != null && go.transform.parent == null && (go.hideFlags & HideFlags.HideInHierarchy) == 0)
                    Add(go.transform);
        }

        void Add(Transform transform)
        {
            m_Items.Add(transform.gameObject);
            for (int i = 0; i < transform.childCount; i++)
                Add(transform.GetChild(i));
        }

        public bool Next(int[] expanded)
        {
            return ++m_Index < m_Items.Count;
        }

        public Object pptrValue { get { return m_Items[m_Index]; } }

        // 0 for an active object, 4 for one inactive in the hierarchy.
        public int colorCode { get { return m_Items[m_Index].activeInHierarchy ? 0 : 4; } }
    }
}
