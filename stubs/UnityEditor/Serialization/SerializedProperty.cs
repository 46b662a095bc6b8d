// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum SerializedPropertyType
    {
        Generic = -1,
        Integer = 0,
        Boolean = 1,
        Float = 2,
        String = 3,
        Color = 4,
        ObjectReference = 5,
        Enum = 7,
        Vector2 = 8,
        Vector3 = 9,
        Vector4 = 10,
        Rect = 11,
        ArraySize = 12,
        Character = 13,
        Bounds = 16,
        Vector2Int = 20,
        Vector3Int = 21,
        RectInt = 22,
    }

    // One value of a SerializedObject, by path: "field", "field.sub", "list.Array.size", "list.Array.data[2]".
    public class SerializedProperty
    {
        readonly SerializedObject m_SerializedObject;
        readonly string m_Path;
        readonly string[] m_Parts;

        internal SerializedProperty(SerializedObject serializedObject, string path)
        {
            m_SerializedObject = serializedObject;
            m_Path = path;
            m_Parts = path.Split('.');
        }

        public SerializedObject serializedObject { get { return m_SerializedObject; } }

        public string propertyPath { get { return m_Path; } }

        public string name { get { return m_Parts[m_Parts.Length - 1]; } }

        public string displayName
        {
            get
            {
                if (m_Parts.Length >= 2 && m_Parts[m_Parts.Length - 2] == "Array" && name.StartsWith("data["))
                    return "Element " + name.Substring(5, name.Length - 6);
                return ObjectNames.NicifyVariableName(name);
            }
        }

        // The field's own declaration (for attributes and drawers); null for list elements and sizes.
        internal FieldInfo fieldInfo
        {
            get
            {
                if (m_Parts.Length == 1)
                    return m_SerializedObject.GetField(m_Parts[0]);
                if (m_Parts[m_Parts.Length - 2] == "Array")
                    return null;
                var parent = TypeAt(m_Parts.Length - 1);
                return parent == null ? null : SerializedFields.Find(parent, name);
            }
        }

        internal Type valueType { get { return TypeAt(m_Parts.Length); } }

        internal bool IsValid()
        {
            return m_SerializedObject.HasValue(m_Parts[0]) && valueType != null;
        }

        // The declared type of the value after the first `count` parts of the path.
        Type TypeAt(int count)
        {
            var type = m_SerializedObject.GetMemberType(m_Parts[0]);
            for (int i = 1; i < count && type != null; i++)
            {
                if (m_Parts[i] == "Array" && i + 1 < m_Parts.Length && SerializedFields.IsList(type))
                {
                    i++;
                    if (i >= count)
                        return type;
                    type = m_Parts[i] == "size" ? typeof(int) : SerializedFields.ElementType(type);
                    continue;
                }
                type = SerializedFields.Find(type, m_Parts[i])?.FieldType;
            }
            return type;
        }

        static int Index(string part)
        {
            return int.Parse(part.Substring(5, part.Length - 6));
        }

        internal object GetValue()
        {
            object node = m_SerializedObject.GetValue(m_Parts[0]);
            for (int i = 1; i < m_Parts.Length; i++)
            {
                if (node == null)
                    return null;
                if (m_Parts[i] == "Array")
                {
                    i++;
                    node = m_Parts[i] == "size" ? ((IList)node).Count : ((IList)node)[Index(m_Parts[i])];
                    continue;
                }
                node = SerializedFields.Find(node.GetType(), m_Parts[i]).GetValue(node);
            }
            return node;
        }

        internal void SetValue(object value)
        {
            var root = m_SerializedObject.GetValue(m_Parts[0]);
            m_SerializedObject.SetValue(m_Parts[0], SetAt(root, m_SerializedObject.GetMemberType(m_Parts[0]), 1, value));
        }

        // Writes below node and gives back the node to store in its parent (a new one for resized arrays).
        object SetAt(object node, Type type, int i, object value)
        {
            if (i == m_Parts.Length)
                return value;
            if (m_Parts[i] == "Array")
            {
                var elementType = SerializedFields.ElementType(type);
                if (m_Parts[i + 1] == "size")
                    return Resize((IList)node, type, (int)value);
                var list = (IList)node;
                int index = Index(m_Parts[i + 1]);
                list[index] = SetAt(list[index], elementType, i + 2, value);
                return node;
            }
            if (node == null)
                node = SerializedFields.NewValue(type);
            var field = SerializedFields.Find(node.GetType(), m_Parts[i]);
            field.SetValue(node, SetAt(field.GetValue(node), field.FieldType, i + 1, value));
            return node;
        }

        // A grown list repeats its last element, as Unity's inspector does.
        static object Resize(IList list, Type type, int size)
        {
            var elementType = SerializedFields.ElementType(type);
            int count = list == null ? 0 : list.Count;
            if (type.IsArray)
            {
                var array = Array.CreateInstance(elementType, size);
                for (int i = 0; i < size; i++)
                    array.SetValue(i < count ? list[i] : count > 0 ? SerializedFields.Copy(list[count - 1]) : SerializedFields.NewValue(elementType), i);
                return array;
            }
            if (list == null)
                list = (IList)Activator.CreateInstance(type);
            while (list.Count > size)
                list.RemoveAt(list.Count - 1);
            while (list.Count < size)
                list.Add(list.Count > 0 ? SerializedFields.Copy(list[list.Count - 1]) : SerializedFields.NewValue(elementType));
            return list;
        }

        object Convert(object value)
        {
            var type = valueType;
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            if (type.IsPrimitive)
                return System.Convert.ChangeType(value, type);
            return value;
        }

        public SerializedPropertyType propertyType
        {
            get
            {
                var type = valueType;
                if (m_Parts.Length >= 2 && name == "size" && m_Parts[m_Parts.Length - 2] == "Array")
                    return SerializedPropertyType.ArraySize;
                if (type == typeof(bool))
                    return SerializedPropertyType.Boolean;
                if (type == typeof(float) || type == typeof(double))
                    return SerializedPropertyType.Float;
                if (type == typeof(char))
                    return SerializedPropertyType.Character;
                if (type.IsEnum)
                    return SerializedPropertyType.Enum;
                if (type.IsPrimitive)
                    return SerializedPropertyType.Integer;
                if (type == typeof(string))
                    return SerializedPropertyType.String;
                if (typeof(Object).IsAssignableFrom(type))
                    return SerializedPropertyType.ObjectReference;
                if (type == typeof(Color))
                    return SerializedPropertyType.Color;
                if (type == typeof(Vector2))
                    return SerializedPropertyType.Vector2;
                if (type == typeof(Vector3))
                    return SerializedPropertyType.Vector3;
                if (type == typeof(Vector4))
                    return SerializedPropertyType.Vector4;
                if (type == typeof(Rect))
                    return SerializedPropertyType.Rect;
                if (type == typeof(Bounds))
                    return SerializedPropertyType.Bounds;
                if (type == typeof(Vector2Int))
                    return SerializedPropertyType.Vector2Int;
                if (type == typeof(Vector3Int))
                    return SerializedPropertyType.Vector3Int;
                if (type == typeof(RectInt))
                    return SerializedPropertyType.RectInt;
                return SerializedPropertyType.Generic;
            }
        }

        public int intValue
        {
            get { return System.Convert.ToInt32(GetValue()); }
            set { SetValue(Convert(value)); }
        }

        public bool boolValue
        {
            get { return (bool)GetValue(); }
            set { SetValue(value); }
        }

        public float floatValue
        {
            get { return System.Convert.ToSingle(GetValue()); }
            set { SetValue(Convert(value)); }
        }

        public string stringValue
        {
            get { return (string)GetValue(); }
            set { SetValue(value); }
        }

        public Color colorValue
        {
            get { return (Color)GetValue(); }
            set { SetValue(value); }
        }

        public Vector2 vector2Value
        {
            get { return (Vector2)GetValue(); }
            set { SetValue(value); }
        }

        public Vector3 vector3Value
        {
            get { return (Vector3)GetValue(); }
            set { SetValue(value); }
        }

        public Object objectReferenceValue
        {
            get { return GetValue() as Object; }
            set { SetValue(value); }
        }

        public int enumValueIndex
        {
            get { return Array.IndexOf(Enum.GetValues(valueType), GetValue()); }
            set { SetValue(Enum.GetValues(valueType).GetValue(value)); }
        }

        public string[] enumDisplayNames
        {
            get
            {
                var names = Enum.GetNames(valueType);
                for (int i = 0; i < names.Length; i++)
                    names[i] = ObjectNames.NicifyVariableName(names[i]);
                return names;
            }
        }

        public bool isArray { get { return SerializedFields.IsList(valueType); } }

        public int arraySize
        {
            get { return GetValue() is IList list ? list.Count : 0; }
            set { FindPropertyRelative("Array.size").SetValue(value); }
        }

        public bool isExpanded
        {
            get { return m_SerializedObject.IsExpanded(m_Path); }
            set { m_SerializedObject.SetExpanded(m_Path, value); }
        }

        public bool hasVisibleChildren
        {
            get { return propertyType == SerializedPropertyType.Generic && GetChildren().GetEnumerator().MoveNext(); }
        }

        public SerializedProperty GetArrayElementAtIndex(int index)
        {
            return new SerializedProperty(m_SerializedObject, m_Path + ".Array.data[" + index + "]");
        }

        public SerializedProperty FindPropertyRelative(string relativePropertyPath)
        {
            var property = new SerializedProperty(m_SerializedObject, m_Path + "." + relativePropertyPath);
            return property.IsValid() ? property : null;
        }

        // The elements of a list, or the fields of a serializable struct or class.
        internal IEnumerable<SerializedProperty> GetChildren()
        {
            if (isArray)
            {
                int size = arraySize;
                for (int i = 0; i < size; i++)
                    yield return GetArrayElementAtIndex(i);
                yield break;
            }
            if (valueType.IsPrimitive || valueType.IsEnum || valueType == typeof(string) || typeof(Object).IsAssignableFrom(valueType))
                yield break;
            foreach (var field in SerializedFields.Of(valueType))
                yield return new SerializedProperty(m_SerializedObject, m_Path + "." + field.Name);
        }
    }
}
