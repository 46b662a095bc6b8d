// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class EditorApplication
    {
        public delegate void CallbackFunction();

        // Run once at the end of the next editor frame (see EditorHost.StartEditor).
        public static CallbackFunction delayCall;

        public static double timeSinceStartup
        {
            get { return Time.realtimeSinceStartup; }
        }

        // The host steps the player loop itself (StandInHost.RunFrame), so there is nothing to queue.
        public static void QueuePlayerLoopUpdate()
        {
        }

        // Drawing is not rebuilt: the stand-in has no hierarchy window to paint again.
        public static void RepaintHierarchyWindow()
        {
        }

        internal static void OnFrameEnded()
        {
            EditorWindow.SendToOpenWindows("Update");
            var calls = delayCall;
            delayCall = null;
            if (calls != null)
                calls();
        }

        // Runs the [MenuItem] static method of the path, unless its validate function returns false.
        public static bool ExecuteMenuItem(string menuItemPath)
        {
            return ExecuteMenuItem(menuItemPath, new MenuCommand(null));
        }

        /// <summary>
        /// Only [MenuItem] methods found among EditorHost.EditorTypes() can run here. Unity's
        /// ExecuteMenuItem also runs its own built-in menu items, but here any other path gives
        /// false. When several methods carry the same path, the first execute and the first
        /// validate method found are the ones used.
        /// </summary>
        internal static bool ExecuteMenuItem(string menuItemPath, MenuCommand command)
        {
            MethodInfo execute = null, validate = null;
            foreach (var type in EditorHost.EditorTypes())
                foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    foreach (MenuItem attribute in method.GetCustomAttributes(typeof(MenuItem), false))
                        if (attribute.menuItem == menuItemPath)
                        {
                            if (attribute.validate)
                                validate = validate ?? method;
                            else
                                execute = execute ?? method;
                        }
            if (execute == null || validate != null && !(bool)EditorHost.Invoke(validate, null, Arguments(validate, command)))
                return false;
            EditorHost.Invoke(execute, null, Arguments(execute, command));
            return true;
        }

        static object[] Arguments(MethodInfo method, MenuCommand command)
        {
            return method.GetParameters().Length == 1 ? new object[] { command } : null;
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MenuItem : Attribute
    {
        public string menuItem;
        public bool validate;
        public int priority;

        public MenuItem(string itemName) : this(itemName, false)
        {
        }

        public MenuItem(string itemName, bool isValidateFunction) : this(itemName, isValidateFunction, 1000)
        {
        }

        public MenuItem(string itemName, bool isValidateFunction, int priority)
        {
            menuItem = itemName;
            validate = isValidateFunction;
            this.priority = priority;
        }
    }

    public sealed class MenuCommand
    {
        public Object context;

        public MenuCommand(Object inContext)
        {
            context = inContext;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InitializeOnLoadAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class InitializeOnLoadMethodAttribute : Attribute
    {
    }
}
