/*
 * Custom material inspector for the tile standard shaders. FindProperties caches the shader's
 * material properties and picks a specular, metallic or dielectric workflow from which optional
 * properties exist. ShaderPropertiesGUI then draws blend mode, albedo, specular or metallic,
 * normal, detail, emission, stencil and cutoff controls from those cached fields. MaterialChanged
 * writes render state for the stored blend mode, clamps and bakes the emission color, and then
 * defers to the base class. SetMaterialKeywords turns the stored textures and emission color into
 * shader keywords and GI flags. The drawing code reads the cached fields without null checks on
 * most of them, so FindProperties must run before ShaderPropertiesGUI.
 */
using App.Resources;
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor
{
public class TilesStandardShaderGUI:TilesShaderGUI
{
  private MaterialProperty blendMode;

  /// <summary>
  /// These four are optional and stay null when the shader lacks them; which of them exist decides
  /// workflowMode.
  /// </summary>
  private MaterialProperty specularMap;

  private MaterialProperty specularColor;

  private MaterialProperty metallicMap;

  private MaterialProperty metallic;

  private MaterialProperty smoothness;

  private MaterialProperty specularHighlights;

  private MaterialProperty glossyReflections;

  private MaterialProperty normalScale;

  private MaterialProperty normalMap;

  private MaterialProperty detailMaskStrength;

  private MaterialProperty detailMask;

  private MaterialProperty emissionIntensity;

  private MaterialProperty emissionTint;

  private MaterialProperty emissionColor;

  private MaterialProperty emissionMap;

  /// <summary>
  /// Set by FindProperties or UpdateWorkflowMode and read by DoSpecularMetallicArea and
  /// SetMaterialKeywords. Dielectric means neither that area nor a workflow keyword is used.
  /// </summary>
  private WorkflowMode workflowMode;

  protected override void FindProperties(MaterialProperty[] properties)
  {
    base.FindProperties(properties);
    blendMode=ShaderGUI.FindProperty(StringResources.StringResource388(),properties);
    // Passing false makes Unity return null instead of throwing when the shader lacks the
    // property. The lookups without it require the property to exist.
    specularMap=ShaderGUI.FindProperty(StringResources.StringResource389(),properties,false);
    specularColor=ShaderGUI.FindProperty(StringResources.StringResource390(),properties,false);
    metallicMap=ShaderGUI.FindProperty(StringResources.StringResource391(),properties,false);
    metallic=ShaderGUI.FindProperty(StringResources.StringResource392(),properties,false);
    // Specular wins when both pairs exist. A pair counts only if both map and value are present,
    // e.g. a metallic map without a metallic value falls through to Dielectric.
    if(specularMap!=null&&specularColor!=null)
    {
      workflowMode=WorkflowMode.Specular;
    }else if(metallicMap!=null&&metallic!=null)
    {
      workflowMode=WorkflowMode.Metallic;
    }else
    {
      workflowMode=WorkflowMode.Dielectric;
    }
    smoothness=ShaderGUI.FindProperty(StringResources.StringResource393(),properties);
    // Optional toggles; ShaderPropertiesGUI draws them only when they were found.
    specularHighlights=ShaderGUI.FindProperty(StringResources.StringResource394(),properties,false);
    glossyReflections=ShaderGUI.FindProperty(StringResources.StringResource395(),properties,false);
    normalScale=ShaderGUI.FindProperty(StringResources.StringResource396(),properties);
    normalMap=ShaderGUI.FindProperty(StringResources.StringResource397(),properties);
    detailMaskStrength=ShaderGUI.FindProperty(StringResources.StringResource398(),properties);
    detailMask=ShaderGUI.FindProperty(StringResources.StringResource399(),properties);
    emissionIntensity=ShaderGUI.FindProperty(StringResources.StringResource400(),properties);
    emissionTint=ShaderGUI.FindProperty(StringResources.StringResource401(),properties);
    emissionColor=ShaderGUI.FindProperty(StringResources.StringResource402(),properties);
    emissionMap=ShaderGUI.FindProperty(StringResources.StringResource403(),properties);
  }

  protected override void ShaderPropertiesGUI(Material material)
  {
    BlendModePopup();
    GUILayout.Label(Styles.MainHeaderText,EditorStyles.boldLabel);
    DoAlbedoArea(material);
    DoSpecularMetallicArea();
    // The scale field is passed only when a normal map is assigned, so it stays hidden until a
    // texture is set.
    materialEditor.TexturePropertySingleLine(Styles.NormalMapLabel,normalMap,normalMap.textureValue!=null?normalScale:null);
    EditorGUILayout.BeginHorizontal();
    // The flexible space pushes the button to the right edge of the row.
    GUILayout.FlexibleSpace();
    if(GUILayout.Button(StringResources.StringResource404(),EditorStyles.miniButton))
    {
      TileSetNormalMapGenerator.Open();
    }
    EditorGUILayout.EndHorizontal();
    // Same rule as for the normal map: the strength field appears only once a mask texture is set.
    materialEditor.TexturePropertySingleLine(Styles.DetailMaskLabel,detailMask,detailMask.textureValue!=null?detailMaskStrength:null);
    DoEmissionArea(material);
    EditorGUILayout.Space();
    materialEditor.ShaderProperty(pixelSnap,pixelSnap.displayName);
    EditorGUILayout.Space();
    DoStencilArea();
    EditorGUILayout.Space();
    DoCutoff(material);
    GUILayout.Label(StringResources.StringResource405(),EditorStyles.boldLabel);
    // Skipped when FindProperties left these null because the shader doesn't declare them.
    if(specularHighlights!=null)
    {
      materialEditor.ShaderProperty(specularHighlights,specularHighlights.displayName);
    }
    if(glossyReflections!=null)
    {
      materialEditor.ShaderProperty(glossyReflections,glossyReflections.displayName);
    }
  }

  /// <summary>
  /// Repeats the workflow choice of FindProperties on a fresh property array and does not touch the
  /// cached fields. This lets it run for a material whose properties were never passed through
  /// FindProperties, as in AssignNewShaderToMaterial.
  /// </summary>
  internal void UpdateWorkflowMode(MaterialProperty[] properties)
  {
    if(ShaderGUI.FindProperty(StringResources.StringResource389(),properties,false)!=null&&ShaderGUI.FindProperty(StringResources.StringResource390(),properties,false)!=null)
    {
      workflowMode=WorkflowMode.Specular;
    }else if(ShaderGUI.FindProperty(StringResources.StringResource391(),properties,false)!=null&&ShaderGUI.FindProperty(StringResources.StringResource392(),properties,false)!=null)
    {
      workflowMode=WorkflowMode.Metallic;
    }else
    {
      workflowMode=WorkflowMode.Dielectric;
    }
  }

  public override void AssignNewShaderToMaterial(Material material,Shader oldShader,Shader newShader)
  {
    base.AssignNewShaderToMaterial(material,oldShader,newShader);
    // A blend mode is carried over only from an old shader whose name contains StringResource382.
    // For any other old shader, or none, only the base behavior runs.
    if(oldShader==null||!oldShader.name.Contains(StringResources.StringResource382()))
    {
      return;
    }
    // The old shader name is checked for Cutout before Fade, and anything else stays Opaque, so
    // Transparent is never picked here.
    BlendMode mode=BlendMode.Opaque;
    if(oldShader.name.Contains(StringResources.StringResource406()))
    {
      mode=BlendMode.Cutout;
    }else if(oldShader.name.Contains(StringResources.StringResource407()))
    {
      mode=BlendMode.Fade;
    }
    // Stored as a float because the blend mode is a float material property; MaterialChanged casts
    // it back to the enum.
    material.SetFloat(StringResources.StringResource388(),(float) mode);
    Material[] materials=new Material[]{material};
    // The workflow is recomputed from the new shader's properties. MaterialChanged then applies
    // the render state for the stored blend mode.
    this.UpdateWorkflowMode(MaterialEditor.GetMaterialProperties(materials));
    MaterialChanged(material);
  }

  protected override bool IsAlphaTest(Material material)
  {
    // The stored float is truncated to int before comparing, e.g. 1.0 gives 1, which matches
    // Cutout. Otherwise the base rule decides.
    return base.IsAlphaTest(material)||(int) material.GetFloat(StringResources.StringResource388())==(int) BlendMode.Cutout;
  }

  private void BlendModePopup()
  {
    // Shows a mixed-value dash when selected materials differ. It is reset to false at the end so
    // later controls aren't drawn as mixed.
    EditorGUI.showMixedValue=blendMode.hasMixedValue;
    BlendMode mode=(BlendMode) (int) blendMode.floatValue;
    EditorGUI.BeginChangeCheck();
    // The popup index equals the enum value because BlendModeNames comes from Enum.GetNames in
    // declaration order.
    mode=(BlendMode) EditorGUILayout.Popup(Styles.BlendModeLabel,(int) mode,Styles.BlendModeNames);
    if(EditorGUI.EndChangeCheck())
    {
      // Undo is registered before the write so the change can be reverted.
      materialEditor.RegisterPropertyChangeUndo(StringResources.StringResource408());
      blendMode.floatValue=(float) mode;
    }
    EditorGUI.showMixedValue=false;
  }

  private void DoAlbedoArea(Material material)
  {
    materialEditor.TexturePropertySingleLine(Styles.AlbedoLabel,albedoMap,albedoColor);
  }

  private void DoEmissionArea(Material material)
  {
    // Captured before the field is drawn, so the tint field's visibility follows the intensity at
    // the start of this pass.
    bool showEmission=emissionIntensity.floatValue>0.0f;
    // Remembering whether a texture existed lets the next check detect one assigned during this
    // pass.
    bool hadEmissionTexture=emissionMap.textureValue!=null;
    materialEditor.TexturePropertySingleLine(Styles.EmissionLabel,emissionMap,showEmission?emissionTint:null,emissionIntensity);
    // A newly assigned texture with zero or negative intensity gets intensity 1. For example,
    // intensity 0 and a texture dropped in this pass gives 1, so the tint field appears on the
    // next pass.
    if(emissionMap.textureValue!=null&&!hadEmissionTexture&&emissionIntensity.floatValue<=0.0f)
    {
      emissionIntensity.floatValue=1.0f;
    }
    if(showEmission)
    {
      // Lightmap emission options are greyed out when tint times intensity is too dark to count as
      // emissive. The 3 is the label indent passed to Unity.
      EditorGUI.BeginDisabledGroup(!ShouldEmissionBeEnabled(EvalFinalEmissionColor(material)));
      materialEditor.LightmapEmissionProperty(3);
      EditorGUI.EndDisabledGroup();
    }
    // Warns when the stored emission color is bright enough to emit but the emission keyword is
    // off, meaning the keywords have not caught up with the color.
    if(!HasValidEmissiveKeyword(material))
    {
      EditorGUILayout.HelpBox(Styles.EmissionWarning.text,MessageType.Warning);
    }
  }

  private void DoSpecularMetallicArea()
  {
    // With no texture, the color or metallic value and smoothness share a two-line field. Once a
    // texture is assigned only the texture is shown and smoothness is hidden. Dielectric draws
    // nothing here.
    if(workflowMode==WorkflowMode.Specular)
    {
      if(specularMap.textureValue==null)
      {
        materialEditor.TexturePropertyTwoLines(Styles.SpecularLabel,specularMap,specularColor,Styles.SmoothnessLabel,smoothness);
      }else
      {
        materialEditor.TexturePropertySingleLine(Styles.SpecularLabel,specularMap);
      }
    }else if(workflowMode==WorkflowMode.Metallic)
    {
      if(metallicMap.textureValue==null)
      {
        materialEditor.TexturePropertyTwoLines(Styles.MetallicLabel,metallicMap,metallic,Styles.SmoothnessLabel,smoothness);
      }else
      {
        materialEditor.TexturePropertySingleLine(Styles.MetallicLabel,metallicMap);
      }
    }
  }

  private static Color EvalFinalEmissionColor(Material material)
  {
    // Tint scaled by intensity across all four channels, e.g. (1,0.5,0,1) at intensity 2 gives
    // (2,1,0,2).
    return material.GetColor(StringResources.StringResource401())*material.GetFloat(StringResources.StringResource400());
  }

  private static bool ShouldEmissionBeEnabled(Color color)
  {
    // The threshold is 0.1/255, about 0.00039 in grayscale, so black and near-black colors don't
    // count as emissive.
    return color.grayscale>0.1f/255.0f;
  }

  protected override void SetMaterialKeywords(Material material)
  {
    base.SetMaterialKeywords(material);
    // A Texture argument converts to true when assigned and false when null, through
    // UnityEngine.Object's implicit bool conversion.
    TilesShaderGUI.SetKeyword(material,StringResources.StringResource409(),material.GetTexture(StringResources.StringResource397()));
    // Only the active workflow's map keyword is set and the other is left as it was. Dielectric
    // sets neither.
    if(workflowMode==WorkflowMode.Specular)
    {
      TilesShaderGUI.SetKeyword(material,StringResources.StringResource410(),material.GetTexture(StringResources.StringResource389()));
    }else if(workflowMode==WorkflowMode.Metallic)
    {
      TilesShaderGUI.SetKeyword(material,StringResources.StringResource411(),material.GetTexture(StringResources.StringResource391()));
    }
    // Reads the stored emission color, which holds tint times intensity only after MaterialChanged
    // has written it.
    bool emissionEnabled=ShouldEmissionBeEnabled(material.GetColor(StringResources.StringResource402()));
    TilesShaderGUI.SetKeyword(material,StringResources.StringResource412(),emissionEnabled);
    MaterialGlobalIlluminationFlags flags=material.globalIlluminationFlags;
    // GI flags change only when baked or realtime emission is on. EmissiveIsBlack is cleared and
    // set again only if emission is off, so in that case the flag matches the keyword.
    if((flags&(MaterialGlobalIlluminationFlags.BakedEmissive|MaterialGlobalIlluminationFlags.RealtimeEmissive))!=0)
    {
      flags&=~MaterialGlobalIlluminationFlags.EmissiveIsBlack;
      if(!emissionEnabled)
      {
        flags|=MaterialGlobalIlluminationFlags.EmissiveIsBlack;
      }
      material.globalIlluminationFlags=flags;
    }
  }

  private bool HasValidEmissiveKeyword(Material material)
  {
    // True when the keyword is on or the color is too dark to need it. It reads the cached
    // emissionColor property, so FindProperties must have run.
    return material.IsKeywordEnabled(StringResources.StringResource412())||!ShouldEmissionBeEnabled(emissionColor.colorValue);
  }

  public static void SetupMaterialWithBlendMode(Material material,BlendMode blendMode)
  {
    // Each mode writes an override tag, two blend factors, a 0/1 integer flag, at most one of
    // three keywords and a render queue. Opaque and Cutout use One/Zero and flag 1. Fade uses
    // SrcAlpha/OneMinusSrcAlpha and Transparent uses One/OneMinusSrcAlpha, both with flag 0. A
    // value outside the four modes matches no case and leaves the material unchanged.
    switch(blendMode)
    {case BlendMode.Opaque:
      material.SetOverrideTag(StringResources.StringResource413(),StringResources.StringResource55());
      material.SetInt(StringResources.StringResource414(),(int) UnityEngine.Rendering.BlendMode.One);
      material.SetInt(StringResources.StringResource415(),(int) UnityEngine.Rendering.BlendMode.Zero);
      material.SetInt(StringResources.StringResource416(),1);
      material.DisableKeyword(StringResources.StringResource200());
      material.DisableKeyword(StringResources.StringResource417());
      material.DisableKeyword(StringResources.StringResource418());
      // -1 makes the material use the shader's own queue.
      material.renderQueue=-1;
      break;
    case BlendMode.Cutout:
      material.SetOverrideTag(StringResources.StringResource413(),StringResources.StringResource419());
      material.SetInt(StringResources.StringResource414(),(int) UnityEngine.Rendering.BlendMode.One);
      material.SetInt(StringResources.StringResource415(),(int) UnityEngine.Rendering.BlendMode.Zero);
      material.SetInt(StringResources.StringResource416(),1);
      material.EnableKeyword(StringResources.StringResource200());
      material.DisableKeyword(StringResources.StringResource417());
      material.DisableKeyword(StringResources.StringResource418());
      // 2450 is Unity's AlphaTest queue, so cutout geometry is drawn after ordinary opaque
      // geometry.
      material.renderQueue=2450;
      break;
    case BlendMode.Fade:
      material.SetOverrideTag(StringResources.StringResource413(),StringResources.StringResource420());
      material.SetInt(StringResources.StringResource414(),(int) UnityEngine.Rendering.BlendMode.SrcAlpha);
      material.SetInt(StringResources.StringResource415(),(int) UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
      material.SetInt(StringResources.StringResource416(),0);
      material.DisableKeyword(StringResources.StringResource200());
      material.EnableKeyword(StringResources.StringResource417());
      material.DisableKeyword(StringResources.StringResource418());
      material.renderQueue=(int) UnityEngine.Rendering.RenderQueue.Transparent;
      break;
    case BlendMode.Transparent:
      material.SetOverrideTag(StringResources.StringResource413(),StringResources.StringResource420());
      material.SetInt(StringResources.StringResource414(),(int) UnityEngine.Rendering.BlendMode.One);
      material.SetInt(StringResources.StringResource415(),(int) UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
      material.SetInt(StringResources.StringResource416(),0);
      material.DisableKeyword(StringResources.StringResource200());
      material.DisableKeyword(StringResources.StringResource417());
      material.EnableKeyword(StringResources.StringResource418());
      material.renderQueue=(int) UnityEngine.Rendering.RenderQueue.Transparent;
      break;
    }
  }

  protected override void MaterialChanged(Material material)
  {
    // Render state comes first, from the stored float cast to the enum.
    SetupMaterialWithBlendMode(material,(BlendMode) (int) material.GetFloat(StringResources.StringResource388()));
    // A negative intensity is clamped to 0, e.g. -0.5 becomes 0, so the baked emission color below
    // turns black.
    if(material.GetFloat(StringResources.StringResource400())<0.0f)
    {
      material.SetFloat(StringResources.StringResource400(),0.0f);
    }
    Color finalEmission=EvalFinalEmissionColor(material);
    // SetMaterialKeywords and HasValidEmissiveKeyword read this stored color, not tint and
    // intensity, so it is written before the base class runs.
    material.SetColor(StringResources.StringResource402(),finalEmission);
    base.MaterialChanged(material);
  }

  /// <summary>
  /// Shared inspector labels, built once when the class is first used.
  /// </summary>
  private static class Styles
  {
    public static GUIContent AlbedoLabel=new GUIContent(StringResources.StringResource448(),StringResources.StringResource449());

    public static GUIContent SpecularLabel=new GUIContent(StringResources.StringResource450(),StringResources.StringResource451());

    public static GUIContent MetallicLabel=new GUIContent(StringResources.StringResource452(),StringResources.StringResource453());

    public static GUIContent SmoothnessLabel=new GUIContent(StringResources.StringResource454(),StringResources.StringResource55());

    public static GUIContent NormalMapLabel=new GUIContent(StringResources.StringResource455(),StringResources.StringResource455());

    public static GUIContent DetailMaskLabel=new GUIContent(StringResources.StringResource456(),StringResources.StringResource457());

    public static GUIContent EmissionLabel=new GUIContent(StringResources.StringResource458(),StringResources.StringResource459());

    public static GUIContent EmissionWarning=new GUIContent(StringResources.StringResource460());

    public static GUIContent UnusedLabel=new GUIContent(StringResources.StringResource461());

    public static string MainHeaderText=StringResources.StringResource462();

    public static string BlendModeLabel;

    public static readonly string[] BlendModeNames;


    static Styles()
    {
      BlendModeLabel=StringResources.StringResource408();
      // Names come in declaration order, which BlendModePopup relies on to map popup index to enum
      // value.
      BlendModeNames=System.Enum.GetNames(typeof(BlendMode));
    }
  }

  /// <summary>
  /// Values are stored as floats on the material and read back by ordinal, so reordering or
  /// inserting members changes how saved materials and the popup are interpreted.
  /// </summary>
  public enum BlendMode
  {
    Opaque,
    Cutout,
    Fade,
    Transparent
  }

  private enum WorkflowMode
  {
    Specular,
    Metallic,
    Dielectric
  }
}
}
