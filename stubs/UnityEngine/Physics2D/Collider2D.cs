// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public PhysicsMaterial2D sharedMaterial { get; set; }

        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }
    }

    // Keeps its paths; each path is a copy of the points it was given.
    public class PolygonCollider2D : Collider2D
    {
        private List<Vector2[]> m_Paths = new List<Vector2[]> { new Vector2[0] };

        public int pathCount
        {
            get { return m_Paths.Count; }
            set
            {
                while (m_Paths.Count > value)
                    m_Paths.RemoveAt(m_Paths.Count - 1);
                while (m_Paths.Count < value)
                    m_Paths.Add(new Vector2[0]);
            }
        }

        public int GetPath(int index, List<Vector2> points)
        {
            points.Clear();
            points.AddRange(m_Paths[index]);
            return points.Count;
        }

        public void SetPath(int index, Vector2[] points)
        {
            m_Paths[index] = (Vector2[])points.Clone();
        }

        public void SetPath(int index, List<Vector2> points)
        {
            m_Paths[index] = points.ToArray();
        }
    }

    // Keeps its points; reading and writing copy the array.
    public class EdgeCollider2D : Collider2D
    {
        private Vector2[] m_Points = new Vector2[0];

        public int pointCount
        {
            get { return m_Points.Length; }
        }

        public Vector2[] points
        {
            get { return (Vector2[])m_Points.Clone(); }
            set { m_Points = (Vector2[])value.Clone(); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        /// <summary>
        /// size is fixed at one with no setter in this stub, and CircleCollider2D.radius is fixed
        /// at 0.5, while Unity lets both be set.
        /// </summary>
        public Vector2 size { get; } = Vector2.one;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; } = 0.5f;
    }
}
