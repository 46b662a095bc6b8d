// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    // Holds a copy of the targets' serialized values: properties read and write the copy,
    // ApplyModifiedProperties writes it back to every target, Update takes it again from the first target.
    public class SerializedObject : IDisposable
    {
        readonly Object[] m_Targets;
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        readonly Dictionary<string, MemberInfo> m_Members = new Dictionary<string, MemberInfo>();
        readonly HashSet<string> m_Expanded = new HashSet<string>();
        bool m_Modified;

        public SerializedObject(Object obj) : this(new[] { obj })
        {
        }

        public SerializedObject(Object[] objs)
        {
            m_Targets = objs;
            Update();
        }

        public Object targetObject { get { return m_Targets.Length > 0 ? m_Targets[0] : null; } }

        /// <summary>
        /// With several targets, Unity's SerializedObject shows the values they share and marks the
        /// ones that differ. This stub copies values from the first target only.
        /// </summary>
        public void Update()
        {
            m_Values.Clear();
            m_Modified = false;
            var target = targetObject;
            if (target == null)
                return;
            foreach (var field in SerializedFields.Of(target.GetType()))
            {
                m_Members[field.Name] = field;
                m_Values[field.Name] = SerializedFields.Copy(field.GetValue(target));
            }
            foreach (var pair in m_Members)
                if (pair.Value is PropertyInfo property)
                    m_Values[pair.Key] = property.GetValue(target);
        }

        /// <summary>
        /// Unity applies only the properties that changed to each target. This stub writes every
        /// top-level value it holds back to every target once any value has changed, so other
        /// targets take the first target's values.
        /// </summary>
        public bool ApplyModifiedProperties()
        {
            if (!m_Modified)
                return false;
            Undo.RecordObjects(m_Targets, "Modify Properties");
            foreach (var target in m_Targets)
            {
                if (target == null)
                    continue;
                foreach (var pair in m_Values)
                {
                    var member = m_Members[pair.Key];
                    if (member is FieldInfo field)
                        field.SetValue(target, SerializedFields.Copy(pair.Value));
                    else
                        ((PropertyInfo)member).SetValue(target, pair.Value);
                }
                EditorUtility.SetDirty(target);
                // As Unity's inspector does after a change: the target's OnValidate.
                Object.SendMessageMethod(target, "OnValidate");
            }
            m_Modified = false;
            return true;
        }

        // A name of Unity's own "m_Name" form reaches the field or property "name" when no field has it.
        public SerializedProperty FindProperty(string propertyPath)
        {
            var parts = new List<string>(propertyPath.Split('.'));
            var root = RootName(parts[0]);
            if (root == null)
                return null;
            parts[0] = root;
            var property = new SerializedProperty(this, string.Join(".", parts));
            return property.IsValid() ? property : null;
        }

        string RootName(string name)
        {
            if (m_Members.ContainsKey(name) || targetObject == null)
                return m_Members.ContainsKey(name) ? name : null;
            if (!name.StartsWith("m_") || name.Length < 3)
                return null;
            var plain = char.ToLowerInvariant(name[2]) + name.Substring(3);
            if (m_Members.ContainsKey(plain))
                return plain;
            var property = targetObject.GetType().GetProperty(plain, BindingFlags.Instance | BindingFlags.Public);
            if (property == null || !property.CanRead || !property.CanWrite)
                return null;
            m_Members[plain] = property;
            m_Values[plain] = property.GetValue(targetObject);
            return plain;
        }

        // The top-level properties, in field order.
        internal IEnumerable<SerializedProperty> GetProperties()
        {
            foreach (var name in new List<string>(m_Values.Keys))
                yield return new SerializedProperty(this, name);
        }

        internal Type GetMemberType(string name)
        {
            var member = m_Members[name];
            return member is FieldInfo field ? field.FieldType : ((PropertyInfo)member).PropertyType;
        }

        internal FieldInfo GetField(string name)
        {
            return m_Members.TryGetValue(name, out var member) ? member as FieldInfo : null;
        }

        internal object GetValue(string name)
        {
            return m_Values[name];
        }

        internal bool HasValue(string name)
        {
            return m_Values.ContainsKey(name);
        }

        internal void SetValue(string name, object value)
        {
            m_Values[name] = value;
            m_Modified = true;
        }

        internal bool IsExpanded(string path)
        {
            return m_Expanded.Contains(path);
        }

        internal void SetExpanded(string path, bool expanded)
        {
            if (expanded)
                m_Expanded.Add(path);
            else
                m_Expanded.Remove(path);
        }

        public void Dispose()
        {
            m_Values.Clear();
        }
    }
}
