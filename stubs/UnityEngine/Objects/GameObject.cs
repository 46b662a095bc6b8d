// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Every GameObject of the (single) scene, in creation order.
        internal static readonly List<GameObject> s_SceneObjects = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        private Transform m_Transform;
        private bool m_ActiveSelf = true;
        private int m_Layer;

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.Attach(this);
            m_Components.Add(m_Transform);
            s_SceneObjects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components)
                AddComponent(type);
        }

        public Transform transform { get { return m_Transform; } }

        public int layer
        {
            get { return m_Layer; }
            // Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error
            // for any other value.
            set { m_Layer = value; }
        }

        public Scene scene { get { return isDestroyed ? default(Scene) : SceneManager.GetActiveScene(); } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || !m_ActiveSelf)
                    return false;
                var parent = m_Transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            m_ActiveSelf = value;
            RefreshActiveState();
        }

        // Brings every behaviour in this hierarchy in line with its active/enabled state (Awake, OnEnable, OnDisable).
        internal void RefreshActiveState()
        {
            bool active = activeInHierarchy;
            foreach (var component in m_Components.ToArray())
            {
                if (component is Behaviour behaviour && !behaviour.isDestroyed)
                    behaviour.RefreshState(active);
            }
            for (int i = 0; i < m_Transform.childCount; i++)
                m_Transform.GetChild(i).gameObject.RefreshActiveState();
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
                return ReplaceTransformWithRectTransform();
            if (componentType == typeof(Transform))
                return m_Transform;
            // RequireComponent and DisallowMultipleComponent are not honoured in this stub, while
            // Unity first adds the components a type requires and refuses a second component of a
            // DisallowMultipleComponent type.
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.Attach(this);
            m_Components.Add(component);
            if (component is Behaviour behaviour)
                behaviour.RefreshState(activeInHierarchy);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        private Component ReplaceTransformWithRectTransform()
        {
            if (m_Transform is RectTransform rectTransform)
                return rectTransform;
            rectTransform = new RectTransform();
            rectTransform.Attach(this);
            rectTransform.TakeOver(m_Transform);
            m_Transform.MarkDestroyed();
            m_Transform = rectTransform;
            m_Components[0] = rectTransform;
            return rectTransform;
        }

        public T GetComponent<T>()
        {
            foreach (var component in m_Components)
                if (component is T found && !component.isDestroyed)
                    return found;
            return default(T);
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var component in m_Components)
                if (component is T found && !component.isDestroyed)
                    results.Add(found);
        }

        public T[] GetComponents<T>()
        {
            var results = new List<T>();
            GetComponents(results);
            return results.ToArray();
        }

        internal void RemoveComponent(Component component)
        {
            m_Components.Remove(component);
        }

        internal override void OnDestroyObject()
        {
            m_Transform.SetParentInternal(null);
            DestroyHierarchy();
        }

        // Children first are disabled and destroyed along with their parent.
        private void DestroyHierarchy()
        {
            bool active = activeInHierarchy;
            foreach (var component in m_Components.ToArray())
                if (component is Behaviour behaviour)
                    behaviour.SendDisable();
            while (m_Transform.childCount > 0)
            {
                var child = m_Transform.GetChild(m_Transform.childCount - 1);
                child.SetParentInternal(null);
                child.gameObject.DestroyHierarchy();
            }
            foreach (var component in m_Components.ToArray())
                if (!component.isDestroyed)
                    component.DestroyComponent(false);
            m_Components.Clear();
            s_SceneObjects.Remove(this);
            MarkDestroyed();
        }
    }
}
