// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        // Real seconds since the process started.
        public static float realtimeSinceStartup
        {
            get { return (float)(System.DateTime.Now - Process.GetCurrentProcess().StartTime).TotalSeconds; }
        }
    }
}
