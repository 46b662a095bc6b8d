/*
 * Base material inspector for the tile shaders. It draws a stencil block and keeps the color mask
 * and alpha-test keyword in step with the stencil settings. OnGUI refreshes the cached
 * MaterialProperty handles and editor on each call, runs MaterialChanged once on first display and
 * again after any edit, and leaves the actual layout to ShaderPropertiesGUI in subclasses, which
 * use the protected helpers Popup, DoStencilArea and DoCutoff. One rule, stencil enabled and any
 * stencil op other than Keep, decides whether the color mask field is shown, whether the mask is
 * left alone, and whether alpha test is on.
 */
using App.Resources;
using Nostalgia;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;

namespace NostalgiaEditor
{
    public class TilesShaderGUI : ShaderGUI
    {
        /// <summary>
        /// Per inspector instance; makes the first OnGUI apply keywords and the mask before
        /// anything is drawn.
        /// </summary>
        private bool firstTimeApply = true;

        /// <summary>
        /// Protected accessors let subclasses draw these three directly; the stencil, mask and
        /// cutoff handles are reached only through DoStencilArea and DoCutoff.
        /// </summary>
        protected MaterialProperty albedoMap { get { return _AlbedoMap; } }
        protected MaterialProperty albedoColor { get { return _AlbedoColor; } }
        protected MaterialProperty pixelSnap { get { return _Pixelsnap; } }
        protected MaterialEditor materialEditor { get { return _MaterialEditor; } }

        private MaterialProperty _AlbedoMap = null;
        private MaterialProperty _AlbedoColor = null;
        private MaterialProperty _StencilComp = null;
        private MaterialProperty _Stencil = null;
        private MaterialProperty _StencilWriteMask = null;
        private MaterialProperty _StencilReadMask = null;
        private MaterialProperty _StencilOp = null;
        private MaterialProperty _StencilFailOp = null;
        private MaterialProperty _StencilZFailOp = null;
        private MaterialProperty _ColorMask = null;
        private MaterialProperty _Cutoff = null;
        private MaterialProperty _Pixelsnap = null;
        private MaterialEditor _MaterialEditor = null;

        static class PopupOptions
        {
            public static string StencilHeader = Constants.STENCIL_AREA;
            /// <summary>
            /// Enum.GetNames gives names in value order, and CompareFunction and StencilOp use
            /// consecutive values from 0, so a popup index equals the enum value.
            /// </summary>
            public static readonly string[] CompareFunctionNames = System.Enum.GetNames(typeof(CompareFunction));
            public static readonly string[] StencilOpNames = System.Enum.GetNames(typeof(StencilOp));
            /// <summary>
            /// Ordered A, B, G, R so each name's index is its bit in Unity's ColorWriteMask (Alpha
            /// 1, Blue 2, Green 4, Red 8).
            /// </summary>
            public static readonly string[] ColorMaskNames = new string[] { Constants.COLOR_MASK_A, Constants.COLOR_MASK_B, Constants.COLOR_MASK_G, Constants.COLOR_MASK_R };
        }

        protected virtual void FindProperties(MaterialProperty[] properties)
        {
            // Runs at the start of every OnGUI, so the handles always come from the array Unity
            // just passed in. With this two-argument FindProperty, a shader lacking any of these
            // names throws.
            _AlbedoMap = FindProperty(Constants.ALBEDO_MAP, properties);
            _AlbedoColor = FindProperty(Constants.ALBEDO_COLOR, properties);
            _StencilComp = FindProperty(Constants.STENCIL_COMP, properties);
            _Stencil = FindProperty(Constants.STENCIL, properties);
            _StencilReadMask = FindProperty(Constants.STENCIL_READ_MASK, properties);
            _StencilWriteMask = FindProperty(Constants.STENCIL_WRITE_MASK, properties);
            _StencilOp = FindProperty(Constants.STENCIL_OP, properties);
            // These two names come from StringResources. IsAlphaTest and MaterialChanged read the
            // same two calls, so all three places must stay in step.
            _StencilFailOp = FindProperty(StringResources.StringResource195(), properties);
            _StencilZFailOp = FindProperty(StringResources.StringResource196(), properties);
            _ColorMask = FindProperty(Constants.COLOR_MASK, properties);
            _Cutoff = FindProperty(Constants.CUTOFF, properties);
            _Pixelsnap = FindProperty(Constants.PIXEL_SNAP, properties);
        }

        public override void OnGUI(MaterialEditor materialEditor, MaterialProperty[] properties)
        {
            FindProperties(properties);
            _MaterialEditor = materialEditor;
            // Only this first target is updated by MaterialChanged, even when several materials
            // are selected.
            Material material = materialEditor.target as Material;

            // Make sure that needed setup (ie keywords) is applied the first time the material is shown.
            if (firstTimeApply)
            {
                MaterialChanged(material);
                firstTimeApply = false;
            }

            // 0 restores Unity's default label width for the properties.
            EditorGUIUtility.labelWidth = 0f;

            EditorGUI.BeginChangeCheck();
            {
                ShaderPropertiesGUI(material);
            }
            // Any edit inside the subclass layout reruns MaterialChanged, so the mask and keyword
            // follow the new stencil values.
            if (EditorGUI.EndChangeCheck())
            {
                MaterialChanged(material);
            }
        }

        protected virtual void ShaderPropertiesGUI(Material material)
        {
        }

        protected void Popup(MaterialProperty property, string[] displayedOptions)
        {
            // Shows a dash when selected materials disagree. It is reset to false afterwards so
            // later controls are not drawn as mixed.
            EditorGUI.showMixedValue = property.hasMixedValue;
            var mode = (int)property.floatValue;

            EditorGUI.BeginChangeCheck();
            mode = EditorGUILayout.Popup(property.displayName, mode, displayedOptions);
            if (EditorGUI.EndChangeCheck())
            {
                // Undo is recorded before the write so that it restores the previous value. The
                // chosen index is stored as a float; for example, Equal becomes 3.
                materialEditor.RegisterPropertyChangeUndo(property.displayName);
                property.floatValue = mode;
            }

            EditorGUI.showMixedValue = false;
        }

        protected void DoCutoff(Material material)
        {
            // The cutoff field appears only while IsAlphaTest holds for the material.
            if (IsAlphaTest(material))
            {
                materialEditor.ShaderProperty(_Cutoff, _Cutoff.displayName);
            }
        }

        protected void DoStencilArea()
        {
            GUILayout.Label(PopupOptions.StencilHeader, EditorStyles.boldLabel);

            Popup(_StencilComp, PopupOptions.CompareFunctionNames);

            // With comparison Disabled, nothing else of the stencil block is drawn.
            if ((int)_StencilComp.floatValue != (int)CompareFunction.Disabled)
            {
                materialEditor.ShaderProperty(_Stencil, _Stencil.displayName);
                materialEditor.ShaderProperty(_StencilReadMask, _StencilReadMask.displayName);
                materialEditor.ShaderProperty(_StencilWriteMask, _StencilWriteMask.displayName);

                Popup(_StencilOp, PopupOptions.StencilOpNames);
                Popup(_StencilFailOp, PopupOptions.StencilOpNames);
                Popup(_StencilZFailOp, PopupOptions.StencilOpNames);

                StencilOp stencilPass = (StencilOp)(int)_StencilOp.floatValue;
                StencilOp stencilFail = (StencilOp)(int)_StencilFailOp.floatValue;
                StencilOp stencilZFail = (StencilOp)(int)_StencilZFailOp.floatValue;

                // The mask field is shown exactly when MaterialChanged would leave the mask alone;
                // otherwise the mask is forced to all channels.
                if (stencilPass != StencilOp.Keep
                    || stencilFail != StencilOp.Keep
                    || stencilZFail != StencilOp.Keep)
                {
                    EditorGUI.showMixedValue = _ColorMask.hasMixedValue;
                    var mask = (int)_ColorMask.floatValue;
                    EditorGUI.BeginChangeCheck();

                    mask = EditorGUILayout.MaskField(_ColorMask.displayName, mask, PopupOptions.ColorMaskNames);
                    if (EditorGUI.EndChangeCheck())
                    {
                        // MaskField reports its Everything option as -1; it is stored as 0b1111,
                        // the four channel bits, rather than all bits set.
                        if (mask == -1)
                        {
                            mask = 0b1111;
                        }
                        materialEditor.RegisterPropertyChangeUndo(_ColorMask.displayName);
                        _ColorMask.floatValue = mask;
                    }
                    EditorGUI.showMixedValue = false;
                }
            }
        }

        protected virtual bool IsAlphaTest(Material material)
        {
            // True only when stencil comparison is enabled and at least one of pass, fail or
            // depth-fail is not Keep. For example, Always with pass Replace gives true. It reads
            // the material, not the drawn properties.
            if ((int)material.GetFloat(Constants.STENCIL_COMP) != (int)CompareFunction.Disabled)
            {
                StencilOp stencilPass = (StencilOp)(int)material.GetFloat(Constants.STENCIL_OP);
                StencilOp stencilFail = (StencilOp)(int)material.GetFloat(StringResources.StringResource195());
                StencilOp stencilZFail = (StencilOp)(int)material.GetFloat(StringResources.StringResource196());
                return stencilPass != StencilOp.Keep
                    || stencilFail != StencilOp.Keep
                    || stencilZFail != StencilOp.Keep;
            }
            return false;
        }

        protected virtual void SetMaterialKeywords(Material material)
        {
            // Turns the alpha-test keyword on or off to match IsAlphaTest; subclasses may override
            // this to add keywords.
            SetKeyword(material, Constants.ALPHATEST_ON_KEYWORD, IsAlphaTest(material));
        }

        protected virtual void MaterialChanged(Material material)
        {
            CompareFunction compareFunction = (CompareFunction)(int)material.GetFloat(Constants.STENCIL_COMP);
            StencilOp stencilPass = (StencilOp)(int)material.GetFloat(Constants.STENCIL_OP);
            StencilOp stencilFail = (StencilOp)(int)material.GetFloat(StringResources.StringResource195());
            StencilOp stencilZFail = (StencilOp)(int)material.GetFloat(StringResources.StringResource196());

            // When the stencil is off or all three ops are Keep, the color mask is forced to 15
            // (all channels), discarding any mask set earlier.
            if (compareFunction == CompareFunction.Disabled
                || (stencilPass == StencilOp.Keep
                && stencilFail == StencilOp.Keep
                && stencilZFail == StencilOp.Keep))
            {
                material.SetFloat(Constants.COLOR_MASK, 0b1111);
            }

            // Runs in both branches, so keywords are refreshed on every call.
            SetMaterialKeywords(material);
        }

        /// <summary>
        /// Static helper that enables or disables one keyword on one material.
        /// </summary>
        public static void SetKeyword(Material m, string keyword, bool state)
        {
            if (state)
            {
                m.EnableKeyword(keyword);
            }
            else
            {
                m.DisableKeyword(keyword);
            }
        }
    }
}
