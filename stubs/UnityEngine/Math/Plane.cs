// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    // The plane through a point, facing along a normal.
    public struct Plane
    {
        private Vector3 m_Normal;
        private Vector3 m_Point;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Point = inPoint;
        }

        // The ray meets the plane at origin + enter * direction, where (that point - m_Point) is at right angles
        // to the normal. True when it meets it ahead; a ray along the plane never does.
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, m_Normal);
            enter = Mathf.Approximately(along, 0f) ? 0f : Vector3.Dot(m_Point - ray.origin, m_Normal) / along;
            return enter > 0f;
        }
    }
}
