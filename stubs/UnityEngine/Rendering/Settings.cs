// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    // The stand-in renders nothing, so nothing is anti-aliased.
    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
    }
}
