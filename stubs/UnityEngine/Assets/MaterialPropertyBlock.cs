// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    // Per-renderer shader values. Only drawing reads them, and the stand-in does not draw.
    public sealed class MaterialPropertyBlock
    {
        public void SetColor(int nameID, Color value) { }
    }
}
