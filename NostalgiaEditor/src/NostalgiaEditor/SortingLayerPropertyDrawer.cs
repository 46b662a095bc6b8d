/*
 * Draws any field marked with SortingLayerFieldAttribute as a sorting-layer popup, passing the
 * full rect, label and property to the bridge.
 */
using Nostalgia;
using NostalgiaEditor.UnityEditorBridge;
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor
{
[CustomPropertyDrawer(typeof (SortingLayerFieldAttribute))]
public class SortingLayerPropertyDrawer:PropertyDrawer
{
  public override void OnGUI(Rect position,SerializedProperty property,GUIContent label)
  {
    EditorGUIBridge.SortingLayerField(position,label,property,EditorStyles.popup,EditorStyles.label);
  }
}
}
