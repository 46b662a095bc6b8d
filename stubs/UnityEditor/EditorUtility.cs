// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum EditorSelectedRenderState
    {
        Hidden = 0,
        Wireframe = 1,
    }

    public static class EditorUtility
    {
        // Stand-in-only: what DisplayDialog answers (the host presets it); true picks "ok".
        public static bool dialogResult = true;

        // Stand-in-only: the message of the last dialog shown.
        public static string lastDialogMessage { get; private set; }

        // Stand-in-only: what DisplayCancelableProgressBar answers (the host presets it); true is "Cancel pressed".
        public static bool progressBarCancelled;

        // Stand-in-only: the progress bar on screen, null when none.
        public static string progressBarInfo { get; private set; }

        // Nothing to save later: the stand-in keeps assets in memory.
        public static void SetDirty(Object target)
        {
        }

        // An object is persistent when it is (part of) an asset.
        public static bool IsPersistent(Object target)
        {
            return AssetDatabase.IsPersistent(target);
        }

        // Copies the serialized fields as Unity's serializer does: values and lists are new, object references stay.
        public static void CopySerialized(Object source, Object dest)
        {
            if (source is ISerializationCallbackReceiver sourceReceiver)
                sourceReceiver.OnBeforeSerialize();
            SerializedFields.CopyFields(source, dest);
            if (dest is ISerializationCallbackReceiver destReceiver)
                destReceiver.OnAfterDeserialize();
            SetDirty(dest);
        }

        public static Object InstanceIDToObject(int instanceID)
        {
            return Object.FindByInstanceID(instanceID);
        }

        public static bool DisplayDialog(string title, string message, string ok, string cancel)
        {
            lastDialogMessage = message;
            return dialogResult;
        }

        public static void DisplayProgressBar(string title, string info, float progress)
        {
            progressBarInfo = info;
        }

        public static bool DisplayCancelableProgressBar(string title, string info, float progress)
        {
            DisplayProgressBar(title, info, progress);
            return progressBarCancelled;
        }

        public static void ClearProgressBar()
        {
            progressBarInfo = null;
        }

        // Drawing is not rebuilt: how the scene view draws a selected renderer does not matter here.
        public static void SetSelectedRenderState(Renderer renderer, EditorSelectedRenderState renderState)
        {
        }
    }

    public static class ObjectNames
    {
        // "m_tileSize" -> "Tile Size", "_BrushColor" -> "Brush Color", "kMaxCount" -> "Max Count".
        public static string NicifyVariableName(string name)
        {
            if (name.StartsWith("m_"))
                name = name.Substring(2);
            else if (name.Length > 1 && name[0] == 'k' && char.IsUpper(name[1]))
                name = name.Substring(1);
            name = name.TrimStart('_');
            var result = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (i == 0)
                {
                    result.Append(char.ToUpperInvariant(c));
                    continue;
                }
                char previous = name[i - 1];
                bool wordStart = char.IsUpper(c) && (!char.IsUpper(previous) || i + 1 < name.Length && char.IsLower(name[i + 1]))
                    || char.IsDigit(c) && !char.IsDigit(previous);
                if (wordStart && previous != ' ' && previous != '_')
                    result.Append(' ');
                result.Append(c == '_' ? ' ' : c);
            }
            return result.ToString();
        }

        // A component's title is its nicified type name; another object's is "name (Type Name)".
        public static string GetInspectorTitle(Object obj)
        {
            var typeName = NicifyVariableName(obj.GetType().Name);
            return obj is Component ? typeName : obj.name + " (" + typeName + ")";
        }
    }

    // The script asset of a class.
    public class MonoScript : Object
    {
        static readonly Dictionary<Type, MonoScript> s_Scripts = new Dictionary<Type, MonoScript>();

        Type m_Class;

        static MonoScript For(Type type)
        {
            if (!s_Scripts.TryGetValue(type, out var script) || script == null)
            {
                script = new MonoScript { m_Class = type, name = type.Name };
                s_Scripts[type] = script;
            }
            return script;
        }

        public static MonoScript FromMonoBehaviour(MonoBehaviour behaviour)
        {
            return For(behaviour.GetType());
        }

        public static MonoScript FromScriptableObject(ScriptableObject scriptableObject)
        {
            return scriptableObject == null ? null : For(scriptableObject.GetType());
        }

        public Type GetClass()
        {
            return m_Class;
        }
    }

    public enum DragAndDropVisualMode
    {
        Copy = 1,
    }

    // What is being dragged. The host sets objectReferences, then sends DragUpdated/DragPerform events.
    public static class DragAndDrop
    {
        public static Object[] objectReferences { get; set; } = new Object[0];

        public static DragAndDropVisualMode visualMode { get; set; }

        // Ends the drag: the objects were dropped.
        public static void AcceptDrag()
        {
            objectReferences = new Object[0];
        }
    }

    // Icons: the stand-in has no icon art, so each type gets one blank 16x16 image named after it.
    public static class AssetPreview
    {
        static readonly Dictionary<Type, Texture2D> s_Icons = new Dictionary<Type, Texture2D>();

        public static Texture2D GetMiniTypeThumbnail(Type type)
        {
            if (!s_Icons.TryGetValue(type, out var icon) || icon == null)
            {
                icon = new Texture2D(16, 16);
                icon.name = type.Name + " Icon";
                s_Icons[type] = icon;
            }
            return icon;
        }

        public static Texture2D GetMiniThumbnail(Object obj)
        {
            return GetMiniTypeThumbnail(obj.GetType());
        }
    }

    public static class ArrayUtility
    {
        public static void Add<T>(ref T[] array, T item)
        {
            Array.Resize(ref array, array.Length + 1);
            array[array.Length - 1] = item;
        }

        public static void Insert<T>(ref T[] array, int index, T item)
        {
            var list = new List<T>(array);
            list.Insert(index, item);
            array = list.ToArray();
        }

        public static void Remove<T>(ref T[] array, T item)
        {
            var list = new List<T>(array);
            list.Remove(item);
            array = list.ToArray();
        }

        public static void RemoveAt<T>(ref T[] array, int index)
        {
            var list = new List<T>(array);
            list.RemoveAt(index);
            array = list.ToArray();
        }
    }

    public static class Unsupported
    {
        // Sets the fog without marking the scene changed.
        public static void SetRenderSettingsUseFogNoDirty(bool fog)
        {
            RenderSettings.fog = fog;
        }
    }

    public static class ShaderUtil
    {
        // The stand-in has no GPU to render into textures.
        public static bool hardwareSupportsRectRenderTexture { get { return false; } }
    }
}
