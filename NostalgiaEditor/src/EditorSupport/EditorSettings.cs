/*
 * Provides a lazily loaded singleton of settings per type, kept in a serialized file whose path
 * comes from the type's CacheLocation attribute. The first read of instance loads the file. When
 * the file yields no object of type T, it falls back to a fresh object. Save writes the current
 * instance back to the file, creating the folder first.
 */
using System.IO;
using System.Reflection;
using UnityEditorInternal;
using UnityEngine;

namespace EditorSupport
{
    /// <summary>
    /// CacheLocation で指定されたファイルに保存される設定
    /// </summary>
    public abstract class EditorSettings<T> : ScriptableObject where T : EditorSettings<T>
    {
        private static T s_Instance;

        public static T instance
        {
            get
            {
                if (s_Instance == null)
                {
                    Load();
                }
                return s_Instance;
            }
        }

        private static string filePath
        {
            // T must carry CacheLocationAttribute, because the path is read from that attribute on
            // every load and save.
            get { return typeof(T).GetCustomAttribute<CacheLocationAttribute>().ResolvedPath; }
        }

        private static void Load()
        {
            var objects = InternalEditorUtility.LoadSerializedFileAndForget(filePath);
            if (objects.Length > 0)
            {
                // The as cast leaves s_Instance null when the first stored object is of another
                // type, and the next check then creates a default instance.
                s_Instance = objects[0] as T;
            }

            if (s_Instance == null)
            {
                s_Instance = CreateInstance<T>();
            }
            // The hide flags keep the settings object out of the hierarchy and out of scenes.
            s_Instance.hideFlags = HideFlags.HideAndDontSave;
        }

        public static void Save()
        {
            var path = filePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Reading instance here loads or creates an object if none exists yet, so there is
            // always something to write.
            InternalEditorUtility.SaveToSerializedFileAndForget(new Object[] { instance }, path, true);
        }
    }
}
