// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 center { get { return m_Center; } }
        public Vector3 min { get { return m_Center - m_Extents; } }
        public Vector3 max { get { return m_Center + m_Extents; } }

        public void Encapsulate(Vector3 point)
        {
            var newMin = Vector3.Min(min, point);
            var newMax = Vector3.Max(max, point);
            m_Extents = (newMax - newMin) * 0.5f;
            m_Center = newMin + m_Extents;
        }
    }
}
