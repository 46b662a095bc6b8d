// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
// EditorHost is stand-in-only: it lets a host (example, tests) do what Unity's editor does around the project.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEditor.ShortcutManagement;
using UnityEditorInternal;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class EditorHost
    {
        static bool s_Hooked;
        static readonly HashSet<Assembly> s_Initialized = new HashSet<Assembly>();
        static int s_AssemblyCount;
        static readonly List<Type> s_EditorTypes = new List<Type>();

        // Starts the editor: Application.isEditor becomes true, every editor frame end (StandInHost.frameEnded)
        // runs the open windows' Update and EditorApplication.delayCall, and the loaded editor assemblies get
        // their [InitializeOnLoad] static constructors run, then their [InitializeOnLoadMethod] methods.
        // Calling it again initializes only assemblies loaded since.
        public static void StartEditor()
        {
            Application.isEditor = true;
            if (!s_Hooked)
            {
                StandInHost.frameEnded += OnFrameEnded;
                s_Hooked = true;
            }
            var assemblies = new List<Assembly>();
            // Each assembly is initialized once per process, while Unity runs these again after
            // every domain reload.
            foreach (var type in EditorTypes())
                if (s_Initialized.Add(type.Assembly))
                    assemblies.Add(type.Assembly);
            foreach (var assembly in assemblies)
                foreach (var type in assembly.GetTypes())
                    if (type.IsDefined(typeof(InitializeOnLoadAttribute), false))
                        RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (var assembly in assemblies)
                foreach (var type in assembly.GetTypes())
                    foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (method.IsDefined(typeof(InitializeOnLoadMethodAttribute), false))
                            Invoke(method, null, null);
        }

        static void OnFrameEnded()
        {
            EditorApplication.OnFrameEnded();
        }

        // Delivers an event to the scene view (opened on first use): Event.current is the event while
        // SceneView.duringSceneGui runs. Returns whether the scene GUI used it.
        public static bool SendSceneEvent(Event e)
        {
            var sceneView = SceneView.lastActiveSceneView;
            if (sceneView == null)
            {
                sceneView = ScriptableObject.CreateInstance<SceneView>();
                sceneView.Show();
            }
            return sceneView.SendEvent(e);
        }

        // Presses a key: runs the [Shortcut] methods bound to it whose context is registered and active
        // (or that have no context). Returns whether one ran.
        public static bool SendShortcutKey(KeyCode keyCode, EventModifiers modifiers)
        {
            return ShortcutIntegration.instance.Trigger(keyCode, modifiers);
        }

        // Picks "CONTEXT/<Type>/<Item>" from an object's context menu: the [MenuItem] of that path gets a
        // MenuCommand carrying the object; else the object's own [ContextMenu("<Item>")] method runs.
        // A validate function that returns false stops it. Returns whether an item ran.
        public static bool ExecuteContextMenu(string path, Object context)
        {
            if (EditorApplication.ExecuteMenuItem(path, new MenuCommand(context)))
                return true;
            var itemName = path.Substring(path.IndexOf('/', "CONTEXT/".Length) + 1);
            MethodInfo execute = null, validate = null;
            for (var type = context.GetType(); type != null; type = type.BaseType)
                foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    foreach (ContextMenu attribute in method.GetCustomAttributes(typeof(ContextMenu), false))
                        if (attribute.menuItem == itemName)
                        {
                            if (attribute.validate)
                                validate = validate ?? method;
                            else
                                execute = execute ?? method;
                        }
            if (execute == null || validate != null && !(bool)Invoke(validate, context, null))
                return false;
            Invoke(execute, context, null);
            return true;
        }

        // Adds a sorting layer after the others, as the tag manager does. Returns its unique id.
        public static int AddSortingLayer(string name)
        {
            int id = 0;
            foreach (var layer in InternalEditorUtility.s_SortingLayers)
                id = Math.Max(id, layer.Value);
            InternalEditorUtility.s_SortingLayers.Add(new KeyValuePair<string, int>(name, id + 1));
            return id + 1;
        }

        // The list the tag manager was last opened on ("SortingLayers" from the sorting-layer gear), "" before.
        public static string tagManagerShownList
        {
            get { return TagManagerInspector.lastShownExpansion == TagManagerInspector.InitialExpansionState.None ? "" : TagManagerInspector.lastShownExpansion.ToString(); }
        }

        // A MouseDown or KeyDown that the host delivers is a new user action: it starts a new undo group.
        internal static void BeginUserEvent(Event e)
        {
            if (e.type == EventType.MouseDown || e.type == EventType.KeyDown)
                Undo.IncrementCurrentGroup();
        }

        // The types of every loaded assembly that uses UnityEditor (assemblies they reference are loaded first).
        internal static List<Type> EditorTypes()
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies();
            if (loaded.Length == s_AssemblyCount)
                return s_EditorTypes;
            var names = new HashSet<string>();
            foreach (var assembly in loaded)
                names.Add(assembly.GetName().Name);
            foreach (var assembly in loaded)
                LoadReferences(assembly, names);
            loaded = AppDomain.CurrentDomain.GetAssemblies();
            s_AssemblyCount = loaded.Length;
            s_EditorTypes.Clear();
            foreach (var assembly in loaded)
                foreach (var reference in assembly.GetReferencedAssemblies())
                    if (reference.Name == "UnityEditor")
                        s_EditorTypes.AddRange(assembly.GetTypes());
            return s_EditorTypes;
        }

        static void LoadReferences(Assembly assembly, HashSet<string> names)
        {
            foreach (var reference in assembly.GetReferencedAssemblies())
            {
                if (names.Contains(reference.Name) || reference.Name.StartsWith("System") || reference.Name.StartsWith("Microsoft"))
                    continue;
                names.Add(reference.Name);
                try
                {
                    LoadReferences(Assembly.Load(reference), names);
                }
                catch (System.IO.FileNotFoundException)
                {
                    // Not beside the host: it cannot hold editor code the host runs.
                }
            }
        }

        // Calls a method as Unity does: exceptions come out as thrown, not wrapped.
        internal static object Invoke(MethodInfo method, object target, object[] parameters)
        {
            try
            {
                return method.Invoke(target, parameters);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
