// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 min { get { return m_Center - m_Extents; } }
        public Vector3 max { get { return m_Center + m_Extents; } }

        public void Encapsulate(Vector3 point)
        {
            var newMin = Vector3.Min(min, point);
            var newMax = Vector3.Max(max, point);
            m_Extents = (newMax - newMin) * 0.5f;
            m_Center = newMin + m_Extents;
        }

        public bool Equals(Bounds other) { return m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents); }
        public override bool Equals(object other) { return other is Bounds b && Equals(b); }
        public override int GetHashCode() { return m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2); }
        public override string ToString() { return string.Format("Center: {0}, Extents: {1}", m_Center, m_Extents); }
    }
}
