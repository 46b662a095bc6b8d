// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        LinuxPlayer = 13,
        LinuxEditor = 16,
    }

    public static class Application
    {
        // Only the editor start (UnityEditor) turns it on; a built game runs with it false.
        public static bool isEditor { get; internal set; }

        // The editor stand-in never enters play mode; a built game plays (StandInHost.PlayBuiltGame).
        public static bool isPlaying { get; internal set; }

        // The language of the process's UI culture.
        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "en": return SystemLanguage.English;
                    case "ja": return SystemLanguage.Japanese;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public static RuntimePlatform platform
        {
            get
            {
                bool osx = OperatingSystem.IsMacOS();
                bool windows = OperatingSystem.IsWindows();
                if (isEditor)
                    return osx ? RuntimePlatform.OSXEditor : windows ? RuntimePlatform.WindowsEditor : RuntimePlatform.LinuxEditor;
                return osx ? RuntimePlatform.OSXPlayer : windows ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
            }
        }
    }
}
