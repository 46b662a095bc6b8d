// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    // What Unity's serializer keeps of an object: public or [SerializeField] instance fields (not readonly,
    // not [NonSerialized]) of serializable types, declared by the project's classes. The stand-in's own
    // engine objects keep no fields this way; their "m_Name" properties map to the C# property "name".
    internal static class SerializedFields
    {
        const BindingFlags k_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, List<FieldInfo>> s_Cache = new Dictionary<Type, List<FieldInfo>>();

        internal static bool IsEngineType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly || type.Assembly == typeof(SerializedFields).Assembly;
        }

        // Base class fields first, as Unity lists them.
        internal static List<FieldInfo> Of(Type type)
        {
            if (s_Cache.TryGetValue(type, out var fields))
                return fields;
            fields = new List<FieldInfo>();
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                chain.Insert(0, t);
            bool engineStruct = type.IsValueType && IsEngineType(type);
            foreach (var t in chain)
            {
                if (IsEngineType(t) && !engineStruct)
                    continue;
                foreach (var field in t.GetFields(k_Fields))
                {
                    if (field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
                        continue;
                    if (engineStruct || (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && IsSerializable(field.FieldType))
                        fields.Add(field);
                }
            }
            s_Cache[type] = fields;
            return fields;
        }

        internal static FieldInfo Find(Type type, string name)
        {
            foreach (var field in Of(type))
                if (field.Name == name)
                    return field;
            return null;
        }

        internal static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            if (type.IsArray)
                return type.GetArrayRank() == 1 && !IsList(type.GetElementType()) && IsSerializable(type.GetElementType());
            if (IsList(type))
                return !IsList(ElementType(type)) && IsSerializable(ElementType(type));
            // Unity can hold a field of an interface or abstract type by reference when it is
            // marked [SerializeReference]. This stub never checks for that attribute, so such
            // field types count as not serializable here.
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.IsPointer)
                return false;
            if (type.IsValueType && IsEngineType(type))
                return true;
            return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericTypeDefinition;
        }

        internal static bool IsList(Type type)
        {
            return type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static Type ElementType(Type listType)
        {
            return listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
        }

        // A value as a fresh copy: lists and serializable classes are new, object references stay references.
        internal static object Copy(object value)
        {
            if (value == null || value is Object || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
                return value;
            var type = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Copy(array.GetValue(i)), i);
                return copy;
            }
            if (IsList(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                    list.Add(Copy(item));
                return list;
            }
            var result = type.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(type);
            foreach (var field in Of(type))
                field.SetValue(result, Copy(field.GetValue(value)));
            return result;
        }

        // A new value for a new list element or an empty field: "" for strings, an instance for serializable classes.
        internal static object NewValue(Type type)
        {
            if (type == typeof(string))
                return "";
            if (type.IsValueType)
                return Activator.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type))
                return null;
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            return Activator.CreateInstance(type, true);
        }

        internal static void CopyFields(object source, object dest)
        {
            foreach (var field in Of(dest.GetType()))
                field.SetValue(dest, Copy(field.GetValue(source)));
        }

        #region File form (JSON)

        /// <summary>
        /// Unity's text asset files are YAML and refer to objects by file ID and GUID. This stub
        /// writes JSON instead, and writes an object reference as the asset path plus the object's
        /// index in it, or as the instance ID when GetAssetPath gives no path.
        /// </summary>
        internal static JsonNode ToJson(object value)
        {
            if (value == null)
                return null;
            var type = value.GetType();
            if (value is Object obj)
            {
                if (obj == null)
                    return null;
                var path = AssetDatabase.GetAssetPath(obj);
                var node = new JsonObject();
                if (!string.IsNullOrEmpty(path))
                {
                    node["asset"] = path;
                    node["index"] = AssetDatabase.IndexInAsset(obj);
                }
                else
                {
                    node["instanceID"] = obj.GetInstanceID();
                }
                return node;
            }
            if (value is string s)
                return JsonValue.Create(s);
            if (value is bool b)
                return JsonValue.Create(b);
            if (type.IsEnum)
                return JsonValue.Create(Convert.ToInt64(value));
            if (value is float f)
                return JsonValue.Create(f);
            if (value is double d)
                return JsonValue.Create(d);
            if (value is char c)
                return JsonValue.Create((int)c);
            if (type.IsPrimitive)
                return JsonValue.Create(Convert.ToInt64(value));
            if (value is IList list)
            {
                var array = new JsonArray();
                foreach (var item in list)
                    array.Add(ToJson(item));
                return array;
            }
            return WriteFields(value);
        }

        internal static JsonObject WriteFields(object target)
        {
            var fields = new JsonObject();
            foreach (var field in Of(target.GetType()))
                fields[field.Name] = ToJson(field.GetValue(target));
            return fields;
        }

        internal static object FromJson(JsonNode node, Type type)
        {
            if (node == null)
                return typeof(Object).IsAssignableFrom(type) ? null : NewValue(type);
            if (typeof(Object).IsAssignableFrom(type))
            {
                var reference = (JsonObject)node;
                Object found;
                if (reference.ContainsKey("asset"))
                    found = AssetDatabase.LoadAssetInAsset((string)reference["asset"], (int)reference["index"]);
                else
                    found = Object.FindByInstanceID((int)reference["instanceID"]);
                return type.IsInstanceOfType(found) ? found : null;
            }
            if (type == typeof(string))
                return (string)node;
            if (type == typeof(bool))
                return (bool)node;
            if (type.IsEnum)
                return Enum.ToObject(type, (long)node);
            if (type == typeof(float))
                return (float)node;
            if (type == typeof(double))
                return (double)node;
            if (type == typeof(char))
                return (char)(int)node;
            if (type.IsPrimitive)
                return Convert.ChangeType((long)node, type);
            if (IsList(type))
            {
                var items = (JsonArray)node;
                var elementType = ElementType(type);
                IList list = type.IsArray ? Array.CreateInstance(elementType, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    var item = FromJson(items[i], elementType);
                    if (type.IsArray)
                        list[i] = item;
                    else
                        list.Add(item);
                }
                return list;
            }
            var result = type.IsValueType ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
            ReadFields((JsonObject)node, result);
            return result;
        }

        // Fields missing from the file keep the values the object has.
        internal static void ReadFields(JsonObject node, object target)
        {
            foreach (var field in Of(target.GetType()))
                if (node.ContainsKey(field.Name))
                    field.SetValue(target, FromJson(node[field.Name], field.FieldType));
        }

        #endregion
    }
}
