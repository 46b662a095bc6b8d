/*
 * Draws the inspector for a Nostalgia.SortingLayer component by editing sorting fields of the
 * Renderer on the same GameObject through a cached SerializedObject. It shows a localized warning
 * when no Renderer is found.
 */
using App.Resources;
using Nostalgia;
using NostalgiaEditor.UnityEditorBridge;
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor
{
[CustomEditor(typeof (Nostalgia.SortingLayer))]
public class SortingLayerInspector:Editor
{
  /// <summary>
  /// Cached wrapper around the sibling Renderer; GetRendererObject creates it, drops it and
  /// re-creates it.
  /// </summary>
  private SerializedObject rendererObject;

  /// <summary>
  /// Builds the wrapper lazily. With no Renderer it stays null and is looked up again on the next
  /// call. If the wrapped Renderer was destroyed, it is disposed and null is returned for this
  /// call; the next call re-creates it.
  /// </summary>
  private SerializedObject GetRendererObject()
  {
    if(rendererObject==null)
    {
      var renderer=(serializedObject.targetObject as Nostalgia.SortingLayer).GetComponent<Renderer>();
      if(renderer!=null)
      {
        rendererObject=new SerializedObject(renderer);
      }
    }else if(rendererObject.targetObject==null)
    {
      rendererObject.Dispose();
      rendererObject=null;
    }
    return rendererObject;
  }

  public override void OnInspectorGUI()
  {
    using(var profilerScope=new ProfilerScope(StringResources.StringResource201()))
    {
      using(new ComponentUtility.InEditorScope())
      {
        var serializedRenderer=GetRendererObject();
        if(serializedRenderer!=null)
        {
          // Pulls current Renderer values before drawing, so ApplyModifiedProperties writes back
          // only the edits made in this pass.
          serializedRenderer.Update();
          EditorGUILayoutBridge.SortingLayerField(EditorTools.GetContent(StringResources.StringResource149()),serializedRenderer.FindProperty(StringResources.StringResource202()),EditorStyles.popup,EditorStyles.label);
          EditorGUILayout.PropertyField(serializedRenderer.FindProperty(StringResources.StringResource203()),new GUIContent(StringResources.StringResource150()));
          serializedRenderer.ApplyModifiedProperties();
        }else
        {
          EditorGUILayout.HelpBox(Localization.GetWord(StringResources.StringResource204()),MessageType.Warning);
        }
      }
    }
  }
}
}
