// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    // Keeps the undo operations in numbered, named groups. A group without a name takes the name
    // of its first operation. The host's mouse-down and key-down events start a new group.
    // Nothing here reverts state: the project never asks for an undo.
    public static class Undo
    {
        public delegate void UndoRedoCallback();

        /// <summary>
        /// Never invoked here, since nothing undoes; Unity calls it after each undo or redo.
        /// </summary>
        public static UndoRedoCallback undoRedoPerformed;

        struct Operation
        {
            public int group;
            public Object target;
        }

        static readonly List<Operation> s_Operations = new List<Operation>();
        static readonly Dictionary<int, string> s_GroupNames = new Dictionary<int, string>();
        static int s_CurrentGroup;

        public static int GetCurrentGroup()
        {
            return s_CurrentGroup;
        }

        public static void IncrementCurrentGroup()
        {
            s_CurrentGroup++;
        }

        public static void SetCurrentGroupName(string name)
        {
            s_GroupNames[s_CurrentGroup] = name;
        }

        public static string GetCurrentGroupName()
        {
            return s_GroupNames.TryGetValue(s_CurrentGroup, out var name) ? name : "";
        }

        // The groups from groupIndex on become one group; it keeps its own name, or takes the first later one.
        public static void CollapseUndoOperations(int groupIndex)
        {
            for (int i = 0; i < s_Operations.Count; i++)
            {
                var operation = s_Operations[i];
                if (operation.group > groupIndex)
                {
                    operation.group = groupIndex;
                    s_Operations[i] = operation;
                }
            }
            for (int group = groupIndex + 1; group <= s_CurrentGroup; group++)
            {
                if (s_GroupNames.TryGetValue(group, out var name) && string.IsNullOrEmpty(GroupName(groupIndex)))
                    s_GroupNames[groupIndex] = name;
                s_GroupNames.Remove(group);
            }
        }

        static string GroupName(int group)
        {
            return s_GroupNames.TryGetValue(group, out var name) ? name : "";
        }

        static void Add(Object target, string name)
        {
            if (string.IsNullOrEmpty(GroupName(s_CurrentGroup)))
                s_GroupNames[s_CurrentGroup] = name;
            s_Operations.Add(new Operation { group = s_CurrentGroup, target = target });
        }

        public static void RecordObject(Object objectToUndo, string name)
        {
            Add(objectToUndo, name);
        }

        public static void RecordObjects(Object[] objectsToUndo, string name)
        {
            foreach (var obj in objectsToUndo)
                Add(obj, name);
        }

        public static void RegisterCompleteObjectUndo(Object objectToUndo, string name)
        {
            Add(objectToUndo, name);
        }

        public static void RegisterCompleteObjectUndo(Object[] objectsToUndo, string name)
        {
            foreach (var obj in objectsToUndo)
                Add(obj, name);
        }

        public static void RegisterCreatedObjectUndo(Object objectToUndo, string name)
        {
            Add(objectToUndo, name);
        }

        public static Component AddComponent(GameObject gameObject, Type type)
        {
            var component = gameObject.AddComponent(type);
            RegisterCreatedObjectUndo(component, "Add Component");
            return component;
        }

        public static void DestroyObjectImmediate(Object objectToUndo)
        {
            Add(objectToUndo, "Destroy Object");
            Object.DestroyImmediate(objectToUndo);
        }

        // Stand-in-only: the objects recorded in a group, for a host to check what an edit registered.
        public static Object[] GetRecordedObjects(int group)
        {
            var objects = new List<Object>();
            foreach (var operation in s_Operations)
                if (operation.group == group)
                    objects.Add(operation.target);
            return objects.ToArray();
        }
    }
}
