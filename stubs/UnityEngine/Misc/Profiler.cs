// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.Profiling
{
    // Samples nest; the stand-in keeps the open sample names and records nothing else.
    public static class Profiler
    {
        private static readonly Stack<string> s_Samples = new Stack<string>();

        public static void BeginSample(string name) { s_Samples.Push(name); }

        public static void EndSample() { if (s_Samples.Count > 0) s_Samples.Pop(); }
    }
}
