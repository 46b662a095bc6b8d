// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, Color> m_Colors;

        public MaterialPropertyBlock()
        {
            m_Colors = new Dictionary<int, Color>();
        }

        internal MaterialPropertyBlock(MaterialPropertyBlock source)
        {
            m_Colors = new Dictionary<int, Color>(source.m_Colors);
        }

        public void SetColor(int nameID, Color value) { m_Colors[nameID] = value; }
    }
}
