// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        // Every loaded object of the type: assets, scene objects, hidden ones, editor windows.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var results = new List<T>();
            foreach (var obj in Object.liveObjects)
                if (obj is T found)
                    results.Add(found);
            return results.ToArray();
        }
    }
}
