// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();

        public bool isEmpty { get { return m_Colors.Count == 0; } }

        public void SetColor(int nameID, Color value) { m_Colors[nameID] = value; }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }

        public Color GetColor(int nameID) { return m_Colors.TryGetValue(nameID, out var v) ? v : default(Color); }

        public void Clear() { m_Colors.Clear(); }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            m_Colors.Clear();
            foreach (var pair in other.m_Colors)
                m_Colors.Add(pair.Key, pair.Value);
        }
    }
}
