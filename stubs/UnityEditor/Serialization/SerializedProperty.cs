// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    // One value of a SerializedObject, by path: "field", "field.sub", "list.Array.data[2]".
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

        /// <summary>
        /// For a list element this gives "data[2]", where Unity's name is "data" and the index
        /// shows only in the path.
        /// </summary>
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

        // The field's own declaration (for attributes and drawers); null for list elements.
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
                    type = SerializedFields.ElementType(type);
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
                    node = ((IList)node)[Index(m_Parts[i])];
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

        // Writes below node and gives back the node to store in its parent.
        object SetAt(object node, Type type, int i, object value)
        {
            if (i == m_Parts.Length)
                return value;
            if (m_Parts[i] == "Array")
            {
                var list = (IList)node;
                int index = Index(m_Parts[i + 1]);
                list[index] = SetAt(list[index], SerializedFields.ElementType(type), i + 2, value);
                return node;
            }
            if (node == null)
                node = SerializedFields.NewValue(type);
            var field = SerializedFields.Find(node.GetType(), m_Parts[i]);
            field.SetValue(node, SetAt(field.GetValue(node), field.FieldType, i + 1, value));
            return node;
        }

        internal object Convert(object value)
        {
            var type = valueType;
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            if (type.IsPrimitive)
                return System.Convert.ChangeType(value, type);
            return value;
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

        /// <summary>
        /// Read-only in this stub; Unity's stringValue can also be set.
        /// </summary>
        public string stringValue
        {
            get { return (string)GetValue(); }
        }

        /// <summary>
        /// Read-only in this stub; Unity's enumValueIndex can also be set.
        /// </summary>
        public int enumValueIndex
        {
            get { return Array.IndexOf(Enum.GetValues(valueType), GetValue()); }
        }

        public bool isArray { get { return SerializedFields.IsList(valueType); } }

        /// <summary>
        /// Read-only in this stub, unlike Unity, where setting arraySize grows or shrinks the list.
        /// </summary>
        public int arraySize
        {
            get { return GetValue() is IList list ? list.Count : 0; }
        }

        public bool isExpanded
        {
            get { return m_SerializedObject.IsExpanded(m_Path); }
            set { m_SerializedObject.SetExpanded(m_Path, value); }
        }

        // Lists and the project's serializable classes and structs; the engine's value types show as one field.
        public bool hasVisibleChildren
        {
            get { return !(valueType.IsValueType && SerializedFields.IsEngineType(valueType)) && GetChildren().GetEnumerator().MoveNext(); }
        }

        public SerializedProperty GetArrayElementAtIndex(int index)
        {
            return new SerializedProperty(m_SerializedObject, m_Path + ".Array.data[" + index + "]");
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
