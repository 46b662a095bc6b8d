// Stand-in for Unity (UnityEngine.UI), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper : IDisposable
    {
        private readonly List<Vector3> m_Positions = new List<Vector3>();
        private readonly List<Color> m_Colors = new List<Color>();
        private readonly List<Vector4> m_Uv0S = new List<Vector4>();
        private readonly List<Vector4> m_Uv1S = new List<Vector4>();
        private readonly List<Vector3> m_Normals = new List<Vector3>();
        private readonly List<Vector4> m_Tangents = new List<Vector4>();
        private readonly List<int> m_Indices = new List<int>();

        public int currentVertCount { get { return m_Positions.Count; } }
        public int currentIndexCount { get { return m_Indices.Count; } }

        public void Clear()
        {
            m_Positions.Clear();
            m_Colors.Clear();
            m_Uv0S.Clear();
            m_Uv1S.Clear();
            m_Normals.Clear();
            m_Tangents.Clear();
            m_Indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1, Vector3 normal, Vector4 tangent)
        {
            m_Positions.Add(position);
            m_Colors.Add(color);
            m_Uv0S.Add(uv0);
            m_Uv1S.Add(uv1);
            m_Normals.Add(normal);
            m_Tangents.Add(tangent);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        public void FillMesh(Mesh mesh)
        {
            // No vertex limit is checked in this stub, while Unity's FillMesh throws an
            // ArgumentException at 65000 or more vertices.
            mesh.Clear();
            mesh.SetVertices(m_Positions);
            mesh.SetColors(m_Colors);
            mesh.SetUVs(0, m_Uv0S);
            mesh.SetUVs(1, m_Uv1S);
            mesh.SetNormals(m_Normals);
            mesh.SetTangents(m_Tangents);
            mesh.SetTriangles(m_Indices, 0);
            mesh.RecalculateBounds();
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
