// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        // The time since the process started, read once; a monotonic clock adds what has passed since,
        // so setting the system clock back does not turn it back.
        private static readonly double s_AtFirstRead = (DateTime.Now - Process.GetCurrentProcess().StartTime).TotalSeconds;
        private static readonly Stopwatch s_Stopwatch = Stopwatch.StartNew();

        // Real seconds since the process started.
        public static float realtimeSinceStartup
        {
            get { return (float)(s_AtFirstRead + s_Stopwatch.Elapsed.TotalSeconds); }
        }
    }
}
