// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject m_GameObject;

        internal void Attach(GameObject gameObject)
        {
            m_GameObject = gameObject;
        }

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject.transform; } }

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }

        internal override void OnDestroyObject()
        {
            if (this is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            DestroyComponent(true);
        }

        internal void DestroyComponent(bool sendDisable)
        {
            if (this is Behaviour behaviour)
            {
                if (sendDisable)
                    behaviour.SendDisable();
                behaviour.SendDestroy();
            }
            if (!(m_GameObject.isDestroyed))
                m_GameObject.RemoveComponent(this);
            MarkDestroyed();
        }
    }
}
