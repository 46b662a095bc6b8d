// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private MaterialPropertyBlock m_PropertyBlock;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public int sortingLayerID { get; set; }

        public int sortingOrder { get; set; }

        public Material sharedMaterial { get; set; }

        // Keeps a copy of the block, as the engine copies its values.
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_PropertyBlock = properties == null ? null : new MaterialPropertyBlock(properties);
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
