// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct RectInt
    {
        [SerializeField] private int m_XMin;
        [SerializeField] private int m_YMin;
        [SerializeField] private int m_Width;
        [SerializeField] private int m_Height;

        public RectInt(int x, int y, int width, int height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

        public int xMin { get { return Math.Min(m_XMin, m_XMin + m_Width); } }
        public int yMin { get { return Math.Min(m_YMin, m_YMin + m_Height); } }
        public int xMax { get { return Math.Max(m_XMin, m_XMin + m_Width); } }
        public int yMax { get { return Math.Max(m_YMin, m_YMin + m_Height); } }

        public bool Contains(Vector2Int p)
        {
            return p.x >= xMin && p.y >= yMin && p.x < xMax && p.y < yMax;
        }
    }
}
