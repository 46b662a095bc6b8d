// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public int sortingLayerID { get; set; }

        public int sortingOrder { get; set; }

        public Material sharedMaterial { get; set; }

        // Drawing is not rebuilt: only drawing reads the block's values.
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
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
