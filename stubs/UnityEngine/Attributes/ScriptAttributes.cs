// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The menu name is dropped here, unlike Unity, which keeps it as the componentMenu
        /// property.
        /// </summary>
        public AddComponentMenu(string menuName) { }
    }

    // Inherited, so that subclasses of an edit-mode class (UI graphics) run in edit mode too.
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class HelpURLAttribute : Attribute
    {
        public HelpURLAttribute(string url) { URL = url; }

        public string URL { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) : this(itemName, false) { }

        public ContextMenu(string itemName, bool isValidateFunction)
        {
            menuItem = itemName;
            validate = isValidateFunction;
        }

        public readonly string menuItem;
        public readonly bool validate;
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// The old name is not kept, unlike Unity, which exposes it as the oldName property.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine
{
    // Base of attributes that a PropertyDrawer draws.
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
    }
}
