// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    // Drawing is not rebuilt: the draw calls return without drawing; the state is kept.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawCube(Vector3 center, Vector3 size) { }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
