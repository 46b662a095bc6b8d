// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    // One shader property of the edited materials; values are read from the first and written to all.
    public sealed class MaterialProperty
    {
        /// <summary>
        /// Unlike Unity's PropType, this one has no Vector value (1), so a vector property has no
        /// kind of its own here.
        /// </summary>
        public enum PropType
        {
            Color = 0,
            Float = 2,
            Range = 3,
            Texture = 4,
        }

        internal MaterialProperty(Object[] targets, string name, string displayName, PropType type, Vector2 rangeLimits)
        {
            this.targets = targets;
            this.name = name;
            this.displayName = displayName;
            this.type = type;
            this.rangeLimits = rangeLimits;
        }

        public Object[] targets { get; }

        public string name { get; }

        public string displayName { get; }

        public PropType type { get; }

        public Vector2 rangeLimits { get; }

        Material first { get { return (Material)targets[0]; } }

        public float floatValue
        {
            get { return first.GetFloat(name); }
            set { foreach (Material m in targets) m.SetFloat(name, value); }
        }

        public Color colorValue
        {
            get { return first.GetColor(name); }
            set { foreach (Material m in targets) m.SetColor(name, value); }
        }

        public Texture textureValue
        {
            get { return first.GetTexture(name); }
            set { foreach (Material m in targets) m.SetTexture(name, value); }
        }

        // Whether the materials disagree on the value.
        public bool hasMixedValue
        {
            get
            {
                foreach (Material m in targets)
                {
                    bool same = type == PropType.Color ? m.GetColor(name) == first.GetColor(name)
                        : type == PropType.Texture ? m.GetTexture(name) == first.GetTexture(name)
                        : m.GetFloat(name) == first.GetFloat(name);
                    if (!same)
                        return true;
                }
                return false;
            }
        }
    }

    // The inspector of materials: it runs the shader's custom ShaderGUI, or draws each property.
    [CustomEditor(typeof(Material))]
    public class MaterialEditor : Editor
    {
        ShaderGUI m_CustomShaderGUI;
        Shader m_CustomShaderGUIShader;

        internal ShaderGUI customShaderGUI
        {
            get
            {
                var shader = ((Material)target).shader;
                if (m_CustomShaderGUIShader != shader)
                {
                    m_CustomShaderGUIShader = shader;
                    m_CustomShaderGUI = CreateShaderGUI(shader);
                }
                return m_CustomShaderGUI;
            }
        }

        static ShaderGUI CreateShaderGUI(Shader shader)
        {
            // The shader file's CustomEditor line names the class.
            if (shader == null || string.IsNullOrEmpty(shader.customEditor))
                return null;
            foreach (var type in EditorHost.EditorTypes())
                if ((type.FullName == shader.customEditor || type.Name == shader.customEditor) && type.IsSubclassOf(typeof(ShaderGUI)))
                    return (ShaderGUI)Activator.CreateInstance(type, true);
            return null;
        }

        public static MaterialProperty[] GetMaterialProperties(Object[] mats)
        {
            var results = new List<MaterialProperty>();
            // The properties of the shader file, in its order.
            var shader = ((Material)mats[0]).shader;
            if (shader != null)
                foreach (var p in shader.properties)
                    results.Add(new MaterialProperty(mats, p.name, p.description, (MaterialProperty.PropType)p.type, p.range));
            return results.ToArray();
        }

        public override void OnInspectorGUI()
        {
            var properties = GetMaterialProperties(targets);
            // Without a custom ShaderGUI, Unity's inspector also draws the render queue, GPU
            // instancing and double-sided global illumination fields after the properties; this
            // stub draws only the properties.
            if (customShaderGUI != null)
                customShaderGUI.OnGUI(this, properties);
            else
                foreach (var property in properties)
                    ShaderProperty(property, property.displayName);
        }

        // Gives the materials a new shader; the new shader's ShaderGUI does it when it has one.
        public void SetShader(Shader shader)
        {
            var shaderGUI = CreateShaderGUI(shader);
            foreach (Material material in targets)
            {
                var oldShader = material.shader;
                if (shaderGUI != null)
                    shaderGUI.AssignNewShaderToMaterial(material, oldShader, shader);
                else
                    material.shader = shader;
            }
        }

        public void RegisterPropertyChangeUndo(string label)
        {
            Undo.RecordObjects(targets, "Modify " + label + " of " + target.name);
        }

        // A field for the property by its type; a change is recorded for undo, then written.
        public void ShaderProperty(MaterialProperty prop, string label)
        {
            EditorGUI.BeginChangeCheck();
            EditorGUI.showMixedValue = prop.hasMixedValue;
            switch (prop.type)
            {
                case MaterialProperty.PropType.Color:
                    var color = EditorGUILayout.ColorField(new GUIContent(label), prop.colorValue);
                    if (EditorGUI.EndChangeCheck())
                    {
                        RegisterPropertyChangeUndo(label);
                        prop.colorValue = color;
                    }
                    break;
                case MaterialProperty.PropType.Texture:
                    var texture = EditorGUILayout.ObjectField(label, prop.textureValue, typeof(Texture), false) as Texture;
                    if (EditorGUI.EndChangeCheck())
                    {
                        RegisterPropertyChangeUndo(label);
                        prop.textureValue = texture;
                    }
                    break;
                default:
                    var value = prop.type == MaterialProperty.PropType.Range
                        ? EditorGUILayout.Slider(label, prop.floatValue, prop.rangeLimits.x, prop.rangeLimits.y)
                        : EditorGUILayout.FloatField(label, prop.floatValue);
                    if (EditorGUI.EndChangeCheck())
                    {
                        RegisterPropertyChangeUndo(label);
                        prop.floatValue = value;
                    }
                    break;
            }
            EditorGUI.showMixedValue = false;
        }

        // The texture field with up to two more properties beside it.
        public Rect TexturePropertySingleLine(GUIContent label, MaterialProperty textureProp, MaterialProperty extraProperty1 = null, MaterialProperty extraProperty2 = null)
        {
            // Unity puts the extra properties on the texture's own line, beside a small thumbnail.
            // This stub stacks the fields in a vertical group, so the returned rect covers all of
            // them.
            EditorGUILayout.BeginVertical();
            ShaderProperty(textureProp, label.text);
            if (extraProperty1 != null)
                ShaderProperty(extraProperty1, extraProperty1.displayName);
            if (extraProperty2 != null)
                ShaderProperty(extraProperty2, extraProperty2.displayName);
            EditorGUILayout.EndVertical();
            return GUILayoutUtility.GetLastRect();
        }

        // The texture field with one more property, then a second line with another under label2.
        public Rect TexturePropertyTwoLines(GUIContent label, MaterialProperty textureProp, MaterialProperty extraProperty1, GUIContent label2, MaterialProperty extraProperty2)
        {
            EditorGUILayout.BeginVertical();
            TexturePropertySingleLine(label, textureProp, extraProperty1);
            if (extraProperty2 != null)
                ShaderProperty(extraProperty2, label2.text);
            EditorGUILayout.EndVertical();
            return GUILayoutUtility.GetLastRect();
        }

        static readonly string[] s_GlobalIlluminationNames = { "Realtime", "Baked", "None" };
        static readonly MaterialGlobalIlluminationFlags[] s_GlobalIlluminationFlags =
        {
            MaterialGlobalIlluminationFlags.RealtimeEmissive, MaterialGlobalIlluminationFlags.BakedEmissive, MaterialGlobalIlluminationFlags.None,
        };

        // How the emission lights the scene: realtime, baked or not at all.
        public void LightmapEmissionProperty(int labelIndent)
        {
            var material = (Material)target;
            var flags = material.globalIlluminationFlags;
            int index = Array.IndexOf(s_GlobalIlluminationFlags, flags & MaterialGlobalIlluminationFlags.AnyEmissive);
            EditorGUI.indentLevel += labelIndent;
            EditorGUI.BeginChangeCheck();
            index = EditorGUILayout.Popup("Global Illumination", Math.Max(index, 0), s_GlobalIlluminationNames);
            if (EditorGUI.EndChangeCheck())
            {
                RegisterPropertyChangeUndo("Global Illumination");
                foreach (Material m in targets)
                    m.globalIlluminationFlags = m.globalIlluminationFlags & MaterialGlobalIlluminationFlags.EmissiveIsBlack | s_GlobalIlluminationFlags[index];
            }
            EditorGUI.indentLevel -= labelIndent;
        }
    }

    public abstract class ShaderGUI
    {
        // Draws each property.
        public virtual void OnGUI(MaterialEditor materialEditor, MaterialProperty[] properties)
        {
            // Unity's default OnGUI goes through the editor's default properties GUI, which adds
            // the render queue and other fields; this stub draws only the properties.
            foreach (var property in properties)
                materialEditor.ShaderProperty(property, property.displayName);
        }

        public virtual void AssignNewShaderToMaterial(Material material, Shader oldShader, Shader newShader)
        {
            material.shader = newShader;
        }

        protected static MaterialProperty FindProperty(string propertyName, MaterialProperty[] properties)
        {
            return FindProperty(propertyName, properties, true);
        }

        // A mandatory property that is missing throws.
        protected static MaterialProperty FindProperty(string propertyName, MaterialProperty[] properties, bool propertyIsMandatory)
        {
            foreach (var property in properties)
                if (property != null && property.name == propertyName)
                    return property;
            if (propertyIsMandatory)
                throw new ArgumentException("The shader has no property " + propertyName);
            return null;
        }
    }

    // Renders previews in Unity; the stand-in has no renderer, so drawing returns without drawing.
    public class PreviewRenderUtility
    {
        Camera m_Camera;

        public float cameraFieldOfView { get; set; }

        // A camera of its own, hidden from the scene's user.
        public Camera camera
        {
            get
            {
                if (m_Camera == null)
                {
                    var go = new GameObject("PreviewCamera", typeof(Camera));
                    go.hideFlags = HideFlags.HideAndDontSave;
                    m_Camera = go.GetComponent<Camera>();
                }
                return m_Camera;
            }
        }

        public void BeginPreview(Rect r, GUIStyle previewBackground)
        {
            m_PreviewSize = r;
        }

        public void DrawMesh(Mesh mesh, Vector3 pos, Quaternion rot, Material mat, int subMeshIndex)
        {
        }

        // The preview image: blank, the size of the rect given to BeginPreview.
        public Texture EndPreview()
        {
            return new Texture2D((int)m_PreviewSize.width, (int)m_PreviewSize.height);
        }

        Rect m_PreviewSize;

        public void Cleanup()
        {
            if (m_Camera != null)
                Object.DestroyImmediate(m_Camera.gameObject);
            m_Camera = null;
        }
    }
}
