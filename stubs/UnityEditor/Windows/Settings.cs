// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityEditor
{
    public enum SettingsScope
    {
        User = 0,
        Project = 1,
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SettingsProviderAttribute : Attribute
    {
    }

    // One page of the Preferences or Project Settings window, drawn by guiHandler.
    public class SettingsProvider
    {
        public SettingsProvider(string path, SettingsScope scopes, IEnumerable<string> keywords = null)
        {
            settingsPath = path;
            scope = scopes;
            this.keywords = keywords;
        }

        public string settingsPath { get; }

        public SettingsScope scope { get; }

        public string label { get; set; }

        public IEnumerable<string> keywords { get; set; }

        public Action<string> guiHandler { get; set; }

        public virtual void OnGUI(string searchContext)
        {
            guiHandler?.Invoke(searchContext);
        }

        // The display names of the object's properties, for the settings search.
        public static IEnumerable<string> GetSearchKeywordsFromSerializedObject(SerializedObject serializedObject)
        {
            var keywords = new List<string>();
            foreach (var property in serializedObject.GetProperties())
                keywords.Add(property.displayName);
            return keywords;
        }

        // The provider of the path and scope from the [SettingsProvider] methods; null when none has it.
        internal static SettingsProvider Find(string settingsPath, SettingsScope scope)
        {
            foreach (var type in EditorHost.EditorTypes())
                foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!method.IsDefined(typeof(SettingsProviderAttribute), false))
                        continue;
                    var provider = EditorHost.Invoke(method, null, null) as SettingsProvider;
                    if (provider != null && provider.settingsPath == settingsPath && provider.scope == scope)
                        return provider;
                }
            return null;
        }
    }

    public static class SettingsService
    {
        // Stand-in-only: the settings path the Preferences or Project Settings window last opened.
        public static string lastOpenedSettingsPath { get; private set; }

        // Opens the Preferences window on the page and runs one GUI pass of it, unless inside another GUI pass.
        public static EditorWindow OpenUserPreferences(string settingsPath = null)
        {
            return Open(settingsPath, SettingsScope.User);
        }

        public static EditorWindow OpenProjectSettings(string settingsPath = null)
        {
            return Open(settingsPath, SettingsScope.Project);
        }

        static EditorWindow Open(string settingsPath, SettingsScope scope)
        {
            lastOpenedSettingsPath = settingsPath;
            var window = EditorWindow.GetWindow<SettingsWindow>(scope == SettingsScope.User ? "Preferences" : "Project Settings");
            window.provider = SettingsProvider.Find(settingsPath, scope);
            if (GUIView.current == null)
                window.SendEvent(new Event { type = EventType.Repaint });
            return window;
        }
    }

    // The window that shows one settings page; its GUI pass is the page's OnGUI.
    internal sealed class SettingsWindow : EditorWindow
    {
        internal SettingsProvider provider;

        void OnGUI()
        {
            if (provider != null)
                provider.OnGUI("");
        }
    }
}
