// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum MaterialGlobalIlluminationFlags
    {
        None = 0,
        RealtimeEmissive = 1,
        BakedEmissive = 2,
        EmissiveIsBlack = 4,
        AnyEmissive = RealtimeEmissive | BakedEmissive,
    }

    // Properties, keywords and tags are kept by name.
    public class Material : Object
    {
        private const string k_MainTex = "_MainTex";
        private const string k_Color = "_Color";

        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();
        private readonly Dictionary<string, string> m_Tags = new Dictionary<string, string>();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();
        private int m_RenderQueue = -1;

        public Material(Shader shader)
        {
            this.shader = shader;
            if (shader != null)
                shader.SetDefaults(this);
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get { return GetTexture(k_MainTex); }
            set { SetTexture(k_MainTex, value); }
        }

        public Color color
        {
            get { return GetColor(k_Color); }
            set { SetColor(k_Color, value); }
        }

        /// <summary>
        /// Reads -1 until it is set. Unity's getter instead gives the shader's queue when none was
        /// set on the material.
        /// </summary>
        public int renderQueue
        {
            get { return m_RenderQueue; }
            set { m_RenderQueue = value; }
        }

        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }

        public float GetFloat(int nameID) { return m_Floats.TryGetValue(nameID, out var v) ? v : 0f; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public void SetFloat(string name, float value) { m_Floats[Shader.PropertyToID(name)] = value; }
        public void SetInt(string name, int value) { SetFloat(name, value); }

        public Color GetColor(int nameID) { return m_Colors.TryGetValue(nameID, out var v) ? v : default(Color); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public void SetColor(string name, Color value) { m_Colors[Shader.PropertyToID(name)] = value; }

        public Texture GetTexture(string name) { return m_Textures.TryGetValue(Shader.PropertyToID(name), out var v) ? v : null; }
        public void SetTexture(string name, Texture value) { m_Textures[Shader.PropertyToID(name)] = value; }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }

        public void SetOverrideTag(string tag, string val) { m_Tags[tag] = val; }

        // Drawing is not rebuilt: there is no pass to activate.
        public bool SetPass(int pass) { return true; }
    }
}
