// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityEditor.ShortcutManagement
{
    // A [Shortcut] static method runs on its key while its context type is registered and active
    // (a method without a context runs on its key at any time). The project binds no modifier keys.
    [AttributeUsage(AttributeTargets.Method)]
    public class ShortcutAttribute : Attribute
    {
        internal readonly string m_Id;
        internal readonly Type m_Context;
        internal readonly KeyCode m_KeyCode;

        public ShortcutAttribute(string id, Type context = null, KeyCode defaultKeyCode = KeyCode.None)
        {
            m_Id = id;
            m_Context = context;
            m_KeyCode = defaultKeyCode;
        }
    }

    public struct ShortcutBindingChangedEventArgs
    {
    }

    public sealed class ShortcutManager
    {
        public static ShortcutManager instance { get; } = new ShortcutManager();

        public event Action<ShortcutBindingChangedEventArgs> shortcutBindingChanged;
    }

    internal interface IShortcutToolContext
    {
        bool active { get; }
    }

    internal sealed class ShortcutContextManager
    {
        readonly List<IShortcutToolContext> m_ToolContexts = new List<IShortcutToolContext>();

        internal void RegisterToolContext(IShortcutToolContext context)
        {
            if (!m_ToolContexts.Contains(context))
                m_ToolContexts.Add(context);
        }

        internal void DeregisterToolContext(IShortcutToolContext context)
        {
            m_ToolContexts.Remove(context);
        }

        internal bool HasActiveContext(Type type)
        {
            foreach (var context in m_ToolContexts)
                if (type.IsInstanceOfType(context) && context.active)
                    return true;
            return false;
        }
    }

    // The editor's shortcut system: the [Shortcut] methods with their default keys, and the registered contexts.
    internal sealed class ShortcutIntegration
    {
        internal static ShortcutIntegration instance { get; } = new ShortcutIntegration();

        internal ShortcutContextManager contextManager { get; } = new ShortcutContextManager();

        static IEnumerable<KeyValuePair<ShortcutAttribute, MethodInfo>> Shortcuts()
        {
            foreach (var type in EditorHost.EditorTypes())
                foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    foreach (ShortcutAttribute attribute in method.GetCustomAttributes(typeof(ShortcutAttribute), false))
                        yield return new KeyValuePair<ShortcutAttribute, MethodInfo>(attribute, method);
        }

        // The key of the shortcut as a menu shows it ("B"); empty when it has no key.
        internal string GetKeyCombinationFor(string shortcutId)
        {
            foreach (var shortcut in Shortcuts())
                if (shortcut.Key.m_Id == shortcutId && shortcut.Key.m_KeyCode != KeyCode.None)
                    return shortcut.Key.m_KeyCode.ToString();
            return "";
        }

        // A key pressed with a modifier held matches none of the shortcuts, which bind the plain key.
        internal bool Trigger(KeyCode keyCode, EventModifiers modifiers)
        {
            bool ran = false;
            foreach (var shortcut in Shortcuts())
            {
                var attribute = shortcut.Key;
                if (attribute.m_KeyCode != keyCode || attribute.m_KeyCode == KeyCode.None || modifiers != EventModifiers.None)
                    continue;
                if (attribute.m_Context != null && !contextManager.HasActiveContext(attribute.m_Context))
                    continue;
                EditorHost.Invoke(shortcut.Value, null, null);
                ran = true;
            }
            return ran;
        }
    }
}
