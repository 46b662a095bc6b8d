// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEditor
{
    // The types of the loaded assemblies, looked up by base class.
    public static class TypeCache
    {
        public static IList<Type> GetTypesDerivedFrom<T>()
        {
            var types = new List<Type>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try
                {
                    all = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    all = e.Types;
                }
                foreach (var type in all)
                    if (type != null && type.IsSubclassOf(typeof(T)))
                        types.Add(type);
            }
            return types;
        }
    }
}
