// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor
{
    // The stand-in opens no browser: the URLs are recorded.
    public static class Help
    {
        // Stand-in-only: the URLs opened, in order.
        public static readonly List<string> openedURLs = new List<string>();

        public static void BrowseURL(string url)
        {
            openedURLs.Add(url);
        }

        // Unity documents its own classes; a project class has help when it names a [HelpURL].
        public static bool HasHelpForObject(Object obj)
        {
            return obj != null && (IsUnityType(obj) || obj.GetType().IsDefined(typeof(HelpURLAttribute), true));
        }

        public static string GetHelpURLForObject(Object obj)
        {
            var attributes = obj.GetType().GetCustomAttributes(typeof(HelpURLAttribute), true);
            if (attributes.Length > 0)
                return ((HelpURLAttribute)attributes[0]).URL;
            return IsUnityType(obj) ? "https://docs.unity3d.com/ScriptReference/" + obj.GetType().Name + ".html" : "";
        }

        internal static string GetNiceHelpNameForObject(Object obj)
        {
            return obj.GetType().Name;
        }

        static bool IsUnityType(Object obj)
        {
            var assembly = obj.GetType().Assembly;
            return assembly == typeof(Object).Assembly || assembly == typeof(Help).Assembly;
        }
    }

    // The language the editor's own UI is shown in.
    internal static class LocalizationDatabase
    {
        internal static SystemLanguage currentEditorLanguage { get; } = SystemLanguage.English;
    }

    // The Tags and Layers settings; the stand-in records which list it was opened on.
    internal sealed class TagManagerInspector
    {
        internal enum InitialExpansionState
        {
            None = 0,
            SortingLayers = 3,
        }

        internal static InitialExpansionState lastShownExpansion { get; private set; }

        internal static void ShowWithInitialExpansion(InitialExpansionState initialExpansionState)
        {
            lastShownExpansion = initialExpansionState;
            SettingsService.OpenProjectSettings("Project/Tags and Layers");
        }
    }
}
