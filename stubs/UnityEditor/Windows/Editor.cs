// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class CustomEditor : Attribute
    {
        internal readonly Type m_InspectedType;

        public CustomEditor(Type inspectedType)
        {
            m_InspectedType = inspectedType;
        }
    }

    // An inspector of one or more objects. CreateEditor picks the [CustomEditor] class of the object's
    // type (MaterialEditor for materials, else the plain Editor); the targets are set before OnEnable runs.
    public class Editor : ScriptableObject
    {
        [ThreadStatic]
        static Object[] s_PendingTargets;

        readonly Object[] m_Targets;
        SerializedObject m_SerializedObject;

        public Editor()
        {
            m_Targets = s_PendingTargets ?? new Object[0];
            s_PendingTargets = null;
        }

        public Object target { get { return m_Targets.Length > 0 ? m_Targets[0] : null; } }

        public Object[] targets { get { return m_Targets; } }

        public SerializedObject serializedObject
        {
            get { return m_SerializedObject ?? (m_SerializedObject = new SerializedObject(m_Targets)); }
        }

        public static Editor CreateEditor(Object targetObject)
        {
            if (targetObject == null)
                return null;
            s_PendingTargets = new[] { targetObject };
            try
            {
                return (Editor)CreateInstance(EditorTypeFor(targetObject.GetType()));
            }
            finally
            {
                s_PendingTargets = null;
            }
        }

        static Type EditorTypeFor(Type inspected)
        {
            if (inspected == typeof(Material))
                return typeof(MaterialEditor);
            foreach (var editorType in EditorHost.EditorTypes())
                foreach (CustomEditor attribute in editorType.GetCustomAttributes(typeof(CustomEditor), false))
                    if (attribute.m_InspectedType == inspected)
                        return editorType;
            return typeof(Editor);
        }

        public virtual void OnInspectorGUI()
        {
            DrawDefaultInspector();
        }

        // Every visible serialized field, each through EditorGUILayout.PropertyField.
        public bool DrawDefaultInspector()
        {
            EditorGUI.BeginChangeCheck();
            serializedObject.Update();
            foreach (var property in serializedObject.GetProperties())
            {
                var field = property.fieldInfo;
                if (field != null && field.IsDefined(typeof(HideInInspector), true))
                    continue;
                EditorGUILayout.PropertyField(property, true);
            }
            serializedObject.ApplyModifiedProperties();
            return EditorGUI.EndChangeCheck();
        }

        // Whether the inspector puts its usual margins around OnInspectorGUI.
        public virtual bool UseDefaultMargins()
        {
            return true;
        }

        public virtual bool HasPreviewGUI()
        {
            return false;
        }

        // Drawing is not rebuilt: the default preview header paints nothing.
        public virtual void OnPreviewSettings()
        {
        }

        // Drawing is not rebuilt: the default preview paints nothing.
        public virtual void OnPreviewGUI(Rect r, GUIStyle background)
        {
        }

        // The preview in the inspector's preview area; it shows OnPreviewGUI unless overridden.
        public virtual void OnInteractivePreviewGUI(Rect r, GUIStyle background)
        {
            OnPreviewGUI(r, background);
        }

        // Drawing is not rebuilt: the host's next event makes the inspector's next pass.
        public void Repaint()
        {
        }
    }

    public abstract class PropertyDrawer
    {
        public abstract void OnGUI(Rect position, SerializedProperty property, GUIContent label);

        // The [CustomPropertyDrawer] drawer for the field's PropertyAttribute or its type; null when none.
        internal static PropertyDrawer GetDrawer(SerializedProperty property)
        {
            var field = property.fieldInfo;
            var keys = new List<Type>();
            if (field != null)
                foreach (PropertyAttribute attribute in field.GetCustomAttributes(typeof(PropertyAttribute), true))
                    keys.Add(attribute.GetType());
            keys.Add(property.valueType);
            foreach (var key in keys)
                foreach (var type in EditorHost.EditorTypes())
                    foreach (CustomPropertyDrawer attribute in type.GetCustomAttributes(typeof(CustomPropertyDrawer), false))
                        if (attribute.m_Type == key && typeof(PropertyDrawer).IsAssignableFrom(type))
                            return (PropertyDrawer)Activator.CreateInstance(type, true);
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class CustomPropertyDrawer : Attribute
    {
        internal readonly Type m_Type;

        public CustomPropertyDrawer(Type type)
        {
            m_Type = type;
        }
    }
}
