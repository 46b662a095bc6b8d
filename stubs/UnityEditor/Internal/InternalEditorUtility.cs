// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditorInternal
{
    public static class InternalEditorUtility
    {
        static readonly Dictionary<int, bool> s_InspectorExpanded = new Dictionary<int, bool>();

        // The per-user folder of editor preferences.
        public static string unityPreferencesFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Unity", "Preferences").Replace('\\', '/'); }
        }

        // Inspectors start expanded.
        public static bool GetIsInspectorExpanded(Object obj)
        {
            return !s_InspectorExpanded.TryGetValue(obj.GetInstanceID(), out var expanded) || expanded;
        }

        public static void SetIsInspectorExpanded(Object obj, bool isExpanded)
        {
            s_InspectorExpanded[obj.GetInstanceID()] = isExpanded;
        }

        #region Serialized files

        // Writes each object's type, name and serialized fields as JSON.
        public static void SaveToSerializedFileAndForget(Object[] obj, string path, bool allowTextSerialization)
        {
            var array = new JsonArray();
            foreach (var o in obj)
            {
                if (o is ISerializationCallbackReceiver receiver)
                    receiver.OnBeforeSerialize();
                array.Add(new JsonObject
                {
                    ["type"] = o.GetType().AssemblyQualifiedName,
                    ["name"] = o.name,
                    ["fields"] = SerializedFields.WriteFields(o),
                });
            }
            // Unity writes its own serialized-file format, YAML text when allowTextSerialization
            // is true and binary otherwise, while this stub writes JSON and uses the flag only to
            // choose indented or compact output.
            File.WriteAllText(path, array.ToJsonString(new JsonSerializerOptions { WriteIndented = allowTextSerialization }));
        }

        // New objects from the file (none when it is missing), enabled after their fields are read.
        public static Object[] LoadSerializedFileAndForget(string path)
        {
            if (!File.Exists(path))
                return new Object[0];
            var results = new List<Object>();
            foreach (var node in JsonNode.Parse(File.ReadAllText(path)).AsArray())
            {
                var type = Type.GetType((string)node["type"]);
                if (type == null)
                    continue;
                var o = (Object)Activator.CreateInstance(type, true);
                o.name = (string)node["name"];
                SerializedFields.ReadFields(node["fields"].AsObject(), o);
                if (o is ISerializationCallbackReceiver receiver)
                    receiver.OnAfterDeserialize();
                Object.SendMessageMethod(o, "OnEnable");
                results.Add(o);
            }
            return results.ToArray();
        }

        #endregion

        #region Sorting layers (the project's list starts with Default, id 0)

        internal static readonly List<KeyValuePair<string, int>> s_SortingLayers = new List<KeyValuePair<string, int>>
        {
            new KeyValuePair<string, int>("Default", 0),
        };

        internal static string[] sortingLayerNames
        {
            get
            {
                var names = new string[s_SortingLayers.Count];
                for (int i = 0; i < names.Length; i++)
                    names[i] = s_SortingLayers[i].Key;
                return names;
            }
        }

        internal static int[] sortingLayerUniqueIDs
        {
            get
            {
                var ids = new int[s_SortingLayers.Count];
                for (int i = 0; i < ids.Length; i++)
                    ids[i] = s_SortingLayers[i].Value;
                return ids;
            }
        }

        internal static int GetSortingLayerCount()
        {
            return s_SortingLayers.Count;
        }

        internal static int GetSortingLayerUniqueID(int index)
        {
            return s_SortingLayers[index].Value;
        }

        internal static string GetSortingLayerName(int index)
        {
            return s_SortingLayers[index].Key;
        }

        internal static string GetSortingLayerNameFromUniqueID(int id)
        {
            foreach (var layer in s_SortingLayers)
                if (layer.Value == id)
                    return layer.Key;
            return "<unknown layer>";
        }

        #endregion
    }

    public static class AssetStore
    {
        // Stand-in-only: the Asset Store pages opened, in order.
        public static readonly List<string> openedURLs = new List<string>();

        public static void Open(string assetStoreURL)
        {
            openedURLs.Add(assetStoreURL);
        }
    }
}
