// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_PropertyIDs = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        // The stand-in holds every shader the project names; each name gives one shader object.
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out var shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_Shaders[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            if (!s_PropertyIDs.TryGetValue(name, out int id))
            {
                id = s_PropertyIDs.Count + 1;
                s_PropertyIDs.Add(name, id);
            }
            return id;
        }
    }
}
