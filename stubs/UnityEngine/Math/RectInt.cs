// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct RectInt : IEquatable<RectInt>
    {
        [SerializeField] private int m_XMin;
        [SerializeField] private int m_YMin;
        [SerializeField] private int m_Width;
        [SerializeField] private int m_Height;

        public RectInt(int x, int y, int width, int height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }
        public RectInt(Vector2Int position, Vector2Int size) : this(position.x, position.y, size.x, size.y) { }

        public int x { get { return m_XMin; } set { m_XMin = value; } }
        public int y { get { return m_YMin; } set { m_YMin = value; } }
        public int width { get { return m_Width; } set { m_Width = value; } }
        public int height { get { return m_Height; } set { m_Height = value; } }

        public int xMin { get { return Math.Min(m_XMin, m_XMin + m_Width); } }
        public int yMin { get { return Math.Min(m_YMin, m_YMin + m_Height); } }
        public int xMax { get { return Math.Max(m_XMin, m_XMin + m_Width); } }
        public int yMax { get { return Math.Max(m_YMin, m_YMin + m_Height); } }

        public Vector2Int position { get { return new Vector2Int(m_XMin, m_YMin); } set { m_XMin = value.x; m_YMin = value.y; } }
        public Vector2Int size { get { return new Vector2Int(m_Width, m_Height); } set { m_Width = value.x; m_Height = value.y; } }
        public Vector2Int min { get { return new Vector2Int(xMin, yMin); } }
        public Vector2Int max { get { return new Vector2Int(xMax, yMax); } }

        public bool Contains(Vector2Int p)
        {
            return p.x >= xMin && p.y >= yMin && p.x < xMax && p.y < yMax;
        }

        public bool Equals(RectInt other) { return m_XMin == other.m_XMin && m_YMin == other.m_YMin && m_Width == other.m_Width && m_Height == other.m_Height; }
        public override bool Equals(object other) { return other is RectInt r && Equals(r); }
        public override int GetHashCode() { return m_XMin ^ (m_YMin << 8) ^ (m_Width << 16) ^ (m_Height << 24); }
        public override string ToString() { return string.Format("(x:{0}, y:{1}, width:{2}, height:{3})", x, y, width, height); }
    }
}
