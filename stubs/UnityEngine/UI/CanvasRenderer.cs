// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    // Holds the mesh its Graphic last built.
    public sealed class CanvasRenderer : Component
    {
        internal Mesh mesh;
    }
}
