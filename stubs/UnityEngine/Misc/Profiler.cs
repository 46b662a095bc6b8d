// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine.Profiling
{
    // The stand-in has no profiler to show samples in, so they are not recorded.
    public static class Profiler
    {
        public static void BeginSample(string name) { }

        public static void EndSample() { }
    }
}
