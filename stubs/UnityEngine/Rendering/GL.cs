// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    // Drawing is not rebuilt: every call returns without drawing.
    public static class GL
    {
        public const int LINES = 1;
        public const int TRIANGLES = 4;
        public const int QUADS = 7;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void MultMatrix(Matrix4x4 m) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void TexCoord2(float x, float y) { }
    }
}
