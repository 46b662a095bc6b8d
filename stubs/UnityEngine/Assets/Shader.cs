// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_PropertyIDs = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly List<string> s_Folders = new List<string>();
        // `[Attributes] _Name ("Description", Type) = default` in a Properties block.
        private static readonly Regex s_PropertyLine = new Regex(@"^\s*(?:\[[^\]]*\]\s*)*(\w+)\s*\(\s*""([^""]*)""\s*,\s*(\w+)\s*(?:\(\s*([-\d.]+)\s*,\s*([-\d.]+)\s*\))?\s*\)\s*=\s*(.*)$");

        // Property kinds, numbered as UnityEditor's MaterialProperty.PropType.
        internal enum PropertyType { Color = 0, Float = 2, Range = 3, Texture = 4 }

        internal struct Property
        {
            internal string name, description, defaultValue;
            internal PropertyType type;
            internal Vector2 range;
        }

        // Read from the shader file: the ShaderGUI class named by its CustomEditor line, and its properties.
        internal string customEditor;
        internal readonly List<Property> properties = new List<Property>();

        private Shader()
        {
        }

        // Stand-in-only: a folder whose .shader files (subfolders included) Find reads, as Unity knows the project's shaders.
        public static void AddSearchFolder(string folder)
        {
            if (!s_Folders.Contains(folder))
                s_Folders.Add(folder);
        }

        // The shader declared `Shader "name"` by a .shader file of the search folders, read once; null when none declares it.
        public static Shader Find(string name)
        {
            if (s_Shaders.TryGetValue(name, out var shader) && shader != null)
                return shader;
            foreach (var folder in s_Folders)
                foreach (var path in Directory.GetFiles(folder, "*.shader", SearchOption.AllDirectories))
                {
                    var lines = File.ReadAllLines(path);
                    var declared = Regex.Match(string.Join("\n", lines), @"^\s*Shader\s+""([^""]+)""", RegexOptions.Multiline);
                    if (declared.Groups[1].Value == name)
                        return s_Shaders[name] = Read(name, lines);
                }
            return null;
        }

        private static Shader Read(string name, string[] lines)
        {
            var shader = new Shader();
            shader.name = name;
            bool inProperties = false;
            foreach (var line in lines)
            {
                var text = line.Trim();
                // A Properties block is found only when the keyword stands alone on its trimmed
                // line, and it ends at the first line that is just a closing brace. Unity's shader
                // compiler also accepts the brace on the keyword's line.
                if (text == "Properties")
                    inProperties = true;
                else if (inProperties && text == "}")
                    inProperties = false;
                else if (text.StartsWith("CustomEditor "))
                    shader.customEditor = text.Substring("CustomEditor ".Length).Trim('"');
                var match = inProperties ? s_PropertyLine.Match(text) : Match.Empty;
                if (!match.Success)
                    continue;
                // Only Color, Range and 2D are told apart. Any other kind, such as Vector, Cube or
                // 3D, is taken as Float, where Unity keeps vectors and cubemap or 3D textures as
                // kinds of their own.
                var kind = match.Groups[3].Value;
                shader.properties.Add(new Property
                {
                    name = match.Groups[1].Value,
                    description = match.Groups[2].Value,
                    type = kind == "Color" ? PropertyType.Color : kind == "Range" ? PropertyType.Range : kind == "2D" ? PropertyType.Texture : PropertyType.Float,
                    range = match.Groups[4].Success ? new Vector2(Number(match.Groups[4].Value), Number(match.Groups[5].Value)) : Vector2.zero,
                    defaultValue = match.Groups[6].Value.Trim(),
                });
            }
            return shader;
        }

        private static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        // A new material starts with the shader's default values (textures stay unset).
        internal void SetDefaults(Material material)
        {
            foreach (var p in properties)
            {
                if (p.type == PropertyType.Color)
                {
                    var c = p.defaultValue.Trim('(', ')').Split(',');
                    material.SetColor(p.name, new Color(Number(c[0]), Number(c[1]), Number(c[2]), Number(c[3])));
                }
                else if (p.type != PropertyType.Texture)
                    material.SetFloat(p.name, Number(p.defaultValue));
            }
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
