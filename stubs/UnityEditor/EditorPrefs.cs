// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System.Collections.Generic;

namespace UnityEditor
{
    // The editor's preferences, kept in memory for the life of the process.
    public static class EditorPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static float GetFloat(string key, float defaultValue)
        {
            return s_Values.TryGetValue(key, out var value) && value is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            return s_Values.TryGetValue(key, out var value) && value is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            s_Values[key] = value;
        }
    }
}
