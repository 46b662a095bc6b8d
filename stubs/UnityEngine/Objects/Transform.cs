// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Vector3 m_LocalPosition = Vector3.zero;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;
        private Transform m_Parent;
        private readonly List<Transform> m_Children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 TransformPoint(Vector3 position) { return localToWorldMatrix.MultiplyPoint3x4(position); }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 position) { return worldToLocalMatrix.MultiplyPoint3x4(position); }

        public Transform parent { get { return m_Parent; } }

        public int childCount { get { return m_Children.Count; } }

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list, whereas Unity
        /// throws UnityException (Transform child out of bounds).
        /// </summary>
        public Transform GetChild(int index) { return m_Children[index]; }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent)
                return;
            for (var t = parent; t != null; t = t.m_Parent)
                if (t == this)
                    return;
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;
            SetParentInternal(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                var parentScale = parent == null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            // Only the active state is refreshed here; Unity also sends OnTransformParentChanged
            // to the object's behaviours when its parent changes.
            gameObject.RefreshActiveState();
        }

        private static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        internal void SetParentInternal(Transform parent)
        {
            if (m_Parent != null)
                m_Parent.m_Children.Remove(this);
            m_Parent = parent;
            if (parent != null)
                parent.m_Children.Add(this);
        }

        // A RectTransform taking the place of a plain Transform keeps its values and links.
        internal void TakeOver(Transform old)
        {
            m_LocalPosition = old.m_LocalPosition;
            m_LocalRotation = old.m_LocalRotation;
            m_LocalScale = old.m_LocalScale;
            hideFlags = old.hideFlags;
            m_Parent = old.m_Parent;
            if (m_Parent != null)
                m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
            foreach (var child in old.m_Children)
            {
                child.m_Parent = this;
                m_Children.Add(child);
            }
            old.m_Parent = null;
            old.m_Children.Clear();
        }
    }
}
