// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine.SceneManagement
{
    // The stand-in has one scene, open from the start.
    public struct Scene
    {
        private int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public bool IsValid() { return m_Handle != 0; }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override bool Equals(object other) { return other is Scene s && s.m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(1); }
    }
}
