/*
 * Draws the inspector for the default tile material: albedo texture and color, the inherited
 * stencil block, the cutoff field when IsAlphaTest holds, and pixel snap.
 */
using Nostalgia;
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor
{
    public class TilesDefaultShaderGUI : TilesShaderGUI
    {
        protected override void ShaderPropertiesGUI(Material material)
        {
            materialEditor.ShaderProperty(albedoMap, albedoMap.displayName);
            materialEditor.ShaderProperty(albedoColor, albedoColor.displayName);
            EditorGUILayout.Space();
            DoStencilArea();
            EditorGUILayout.Space();
            DoCutoff(material);
            materialEditor.ShaderProperty(pixelSnap, pixelSnap.displayName);
        }

        public override void AssignNewShaderToMaterial(Material material, Shader oldShader, Shader newShader)
        {
            base.AssignNewShaderToMaterial(material, oldShader, newShader);

            // After a shader swap, material setup reruns only when the previous shader's name
            // contains Constants.SHADER_NAME; a null old shader skips it.
            if (oldShader == null || !oldShader.name.Contains(Constants.SHADER_NAME)) 
            { 
                return; 
            }

            MaterialChanged(material);
        }
    }
}
