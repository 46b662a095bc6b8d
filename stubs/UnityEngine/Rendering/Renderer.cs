// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material m_SharedMaterial;
        private MaterialPropertyBlock m_PropertyBlock;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public int sortingLayerID { get; set; }

        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                m_PropertyBlock = null;
                return;
            }
            if (m_PropertyBlock == null)
                m_PropertyBlock = new MaterialPropertyBlock();
            m_PropertyBlock.CopyFrom(properties);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_PropertyBlock != null)
                dest.CopyFrom(m_PropertyBlock);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
