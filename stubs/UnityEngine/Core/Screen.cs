// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    // One fixed screen, as the host has no window.
    public static class Screen
    {
        /// <summary>
        /// Fixed sizes here; Unity reports the real screen's size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }

        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
    }
}
