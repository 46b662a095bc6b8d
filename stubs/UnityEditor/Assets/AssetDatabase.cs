// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [Flags]
    public enum ImportAssetOptions
    {
        Default = 0,
        ForceUpdate = 1,
        ForceSynchronousImport = 8,
    }

    [Flags]
    public enum RemoveAssetOptions
    {
        DeleteAssets = 2,
    }

    public enum AssetDeleteResult
    {
        DidNotDelete = 0,
        DidDelete = 2,
    }

    // Asset paths are project-relative ("Assets/…"), which is where a file of the project lies from the working directory.
    // Each path holds a main object and the objects added to it. Created assets live in memory; image files are read from disk.
    public static class AssetDatabase
    {
        static readonly Dictionary<string, List<Object>> s_Assets = new Dictionary<string, List<Object>>();
        static readonly Dictionary<Object, string> s_Paths = new Dictionary<Object, string>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<string, AssetImporter> s_Importers = new Dictionary<string, AssetImporter>();

        // Stand-in-only: the assets opened (as in an external editor), in order.
        public static readonly List<Object> openedAssets = new List<Object>();

        public static void CreateAsset(Object asset, string path)
        {
            Remove(path);
            asset.name = Path.GetFileNameWithoutExtension(path);
            s_Assets[path] = new List<Object> { asset };
            s_Paths[asset] = path;
        }

        // As in Unity, an object that is not an asset cannot take others: the error is logged.
        public static void AddObjectToAsset(Object objectToAdd, Object assetObject)
        {
            var path = GetAssetPath(assetObject);
            if (!s_Assets.TryGetValue(path, out var objects))
            {
                Debug.LogError("AddObjectToAsset failed: " + assetObject + " is not an asset");
                return;
            }
            objects.Add(objectToAdd);
            s_Paths[objectToAdd] = path;
        }

        public static string GetAssetPath(Object assetObject)
        {
            if (assetObject == null)
                return "";
            return s_Paths.TryGetValue(assetObject, out var path) ? path : "";
        }

        internal static bool IsPersistent(Object obj)
        {
            return obj != null && s_Paths.ContainsKey(obj);
        }


        // The main object when it is of the type, else the first object of the asset that is.
        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            if (!s_Assets.TryGetValue(assetPath, out var objects))
                return null;
            foreach (var obj in objects)
                if (obj != null && type.IsInstanceOfType(obj))
                    return obj;
            return null;
        }

        public static T LoadAssetAtPath<T>(string assetPath) where T : Object
        {
            return (T)LoadAssetAtPath(assetPath, typeof(T));
        }


        internal static int IndexInAsset(Object obj)
        {
            return s_Assets[s_Paths[obj]].IndexOf(obj);
        }

        internal static Object LoadAssetInAsset(string assetPath, int index)
        {
            return s_Assets.TryGetValue(assetPath, out var objects) && index >= 0 && index < objects.Count ? objects[index] : null;
        }

        // "dir/name.ext" when free, else "dir/name 1.ext", "dir/name 2.ext"...
        public static string GenerateUniqueAssetPath(string path)
        {
            path = path.Replace('\\', '/');
            var directory = Path.GetDirectoryName(path)?.Replace('\\', '/');
            var name = Path.GetFileNameWithoutExtension(path);
            var extension = Path.GetExtension(path);
            var prefix = string.IsNullOrEmpty(directory) ? "" : directory + "/";
            var candidate = path;
            for (int i = 1; s_Assets.ContainsKey(candidate) || File.Exists(candidate); i++)
                candidate = prefix + name + " " + i + extension;
            return candidate;
        }

        // A .png path is read from disk into a Texture2D, set up by its TextureImporter.
        // Importing it again reloads the same texture object.
        public static void ImportAsset(string path, ImportAssetOptions options = ImportAssetOptions.Default)
        {
            if (!path.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || !File.Exists(path))
                return;
            var texture = LoadAssetAtPath<Texture2D>(path);
            if (texture == null)
            {
                texture = new Texture2D(2, 2);
                texture.name = Path.GetFileNameWithoutExtension(path);
                s_Assets[path] = new List<Object> { texture };
                s_Paths[texture] = path;
            }
            if (!s_Importers.TryGetValue(path, out var importer))
            {
                importer = new TextureImporter();
                importer.assetPath = path;
                s_Importers[path] = importer;
            }
            texture.LoadImage(File.ReadAllBytes(path));
            texture.filterMode = ((TextureImporter)importer).filterMode;
        }

        internal static AssetImporter GetImporter(string path)
        {
            return s_Importers.TryGetValue(path, out var importer) ? importer : null;
        }

        // Asks every AssetModificationProcessor first; deletes unless one of them did.
        public static bool DeleteAsset(string path)
        {
            if (!s_Assets.ContainsKey(path))
                return false;
            foreach (var type in EditorHost.EditorTypes())
            {
                if (!type.IsSubclassOf(typeof(AssetModificationProcessor)))
                    continue;
                var method = type.GetMethod("OnWillDeleteAsset", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (method == null)
                    continue;
                var result = (AssetDeleteResult)method.Invoke(null, new object[] { path, RemoveAssetOptions.DeleteAssets });
                if (result != AssetDeleteResult.DidNotDelete)
                    return result == AssetDeleteResult.DidDelete;
            }
            foreach (var obj in Remove(path))
                if (obj != null)
                    Object.DestroyImmediate(obj);
            return true;
        }

        static List<Object> Remove(string path)
        {
            if (!s_Assets.TryGetValue(path, out var objects))
                return new List<Object>();
            s_Assets.Remove(path);
            s_Importers.Remove(path);
            foreach (var obj in objects)
                s_Paths.Remove(obj);
            return objects;
        }

        public static bool OpenAsset(Object target)
        {
            openedAssets.Add(target);
            return true;
        }
    }

    public class AssetModificationProcessor
    {
    }

    public class AssetImporter : Object
    {
        public string assetPath { get; internal set; }

        public static AssetImporter GetAtPath(string path)
        {
            return AssetDatabase.GetImporter(path);
        }
    }
}
