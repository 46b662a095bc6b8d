// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            SendMessageMethod(instance, "Awake");
            SendMessageMethod(instance, "OnEnable");
            return instance;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        internal override void OnDestroyObject()
        {
            SendMessageMethod(this, "OnDisable");
            SendMessageMethod(this, "OnDestroy");
            base.OnDestroyObject();
        }
    }
}
