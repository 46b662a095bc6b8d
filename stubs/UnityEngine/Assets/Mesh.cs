// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    // Keeps copies of the lists it is given, as the engine copies mesh data.
    public sealed class Mesh : Object
    {
        private readonly List<Vector3> m_Vertices = new List<Vector3>();
        private readonly List<Vector3> m_Normals = new List<Vector3>();
        private readonly List<Vector4> m_Tangents = new List<Vector4>();
        private readonly List<Color> m_Colors = new List<Color>();
        /// <summary>
        /// There are four UV channels, 0 to 3, where Unity has eight; a channel of 4 or more throws
        /// IndexOutOfRangeException here.
        /// </summary>
        private readonly List<Vector4>[] m_UVs = { new List<Vector4>(), new List<Vector4>(), new List<Vector4>(), new List<Vector4>() };
        private readonly List<int> m_Triangles = new List<int>();

        public int vertexCount { get { return m_Vertices.Count; } }

        public Vector3[] vertices { get { return m_Vertices.ToArray(); } }
        public int[] triangles { get { return m_Triangles.ToArray(); } }
        public Color[] colors { get { return m_Colors.ToArray(); } }

        public Vector2[] uv
        {
            get
            {
                var result = new Vector2[m_UVs[0].Count];
                for (int i = 0; i < result.Length; i++) result[i] = m_UVs[0][i];
                return result;
            }
        }

        // An upload hint for the GPU, which the stand-in does not have.
        public void MarkDynamic() { }

        public void Clear()
        {
            m_Vertices.Clear();
            m_Normals.Clear();
            m_Tangents.Clear();
            m_Colors.Clear();
            foreach (var uvs in m_UVs) uvs.Clear();
            m_Triangles.Clear();
        }

        private static void Copy<T>(List<T> from, List<T> to)
        {
            to.Clear();
            to.AddRange(from);
        }

        public void SetVertices(List<Vector3> inVertices) { Copy(inVertices, m_Vertices); }
        public void SetNormals(List<Vector3> inNormals) { Copy(inNormals, m_Normals); }
        public void SetTangents(List<Vector4> inTangents) { Copy(inTangents, m_Tangents); }
        public void SetColors(List<Color> inColors) { Copy(inColors, m_Colors); }
        /// <summary>
        /// The submesh index is ignored: one index list stands for every submesh. Unity keeps one
        /// list per submesh and checks the indices against the vertex count.
        /// </summary>
        public void SetTriangles(List<int> triangles, int submesh) { Copy(triangles, m_Triangles); }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            m_UVs[channel].Clear();
            foreach (var uv in uvs) m_UVs[channel].Add(uv);
        }

        public void SetUVs(int channel, List<Vector4> uvs) { Copy(uvs, m_UVs[channel]); }

        public void GetVertices(List<Vector3> vertices) { Copy(m_Vertices, vertices); }
        public void GetNormals(List<Vector3> normals) { Copy(m_Normals, normals); }
        public void GetTangents(List<Vector4> tangents) { Copy(m_Tangents, tangents); }
        public void GetColors(List<Color> colors) { Copy(m_Colors, colors); }
        public void GetTriangles(List<int> triangles, int submesh) { Copy(m_Triangles, triangles); }

        public void GetUVs(int channel, List<Vector2> uvs)
        {
            uvs.Clear();
            foreach (var uv in m_UVs[channel]) uvs.Add(uv);
        }

        public void GetUVs(int channel, List<Vector4> uvs) { Copy(m_UVs[channel], uvs); }

        // Each vertex gets the normalized sum of the normals of the triangles that use it.
        public void RecalculateNormals()
        {
            var sums = new Vector3[m_Vertices.Count];
            for (int i = 0; i + 2 < m_Triangles.Count; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                var n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                sums[a] += n; sums[b] += n; sums[c] += n;
            }
            m_Normals.Clear();
            foreach (var n in sums) m_Normals.Add(n.normalized);
        }

        // Bounds serve culling when drawing, which the stand-in does not do.
        public void RecalculateBounds() { }
    }
}
