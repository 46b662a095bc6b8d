// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine.SceneManagement
{
    // The stand-in has one scene, open from the start.
    public struct Scene
    {
        private int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public bool IsValid() { return m_Handle != 0; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(1); }
    }
}
