// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly DateTime s_ProcessStart = Process.GetCurrentProcess().StartTime;

        // Real seconds since the process started.
        public static float realtimeSinceStartup
        {
            get { return (float)(DateTime.Now - s_ProcessStart).TotalSeconds; }
        }
    }
}
