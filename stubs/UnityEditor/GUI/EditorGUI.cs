// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
// Toggles flip on a click; fields return the value they were given, or the one the host entered
// for them (GUIHost.Enter).
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public sealed class EditorGUI
    {
        const float kIndent = 15;

        static readonly Stack<bool> s_ChangedStack = new Stack<bool>();
        static readonly Stack<bool> s_EnabledStack = new Stack<bool>();

        public static bool showMixedValue;
        public static int indentLevel;

        static EditorGUI()
        {
            GUIHost.passBegun += () =>
            {
                s_ChangedStack.Clear();
                s_EnabledStack.Clear();
            };
        }

        // The action key is Control (Command on macOS, which the stand-in does not run on).
        public static bool actionKey { get { return Event.current.control; } }

        public static void BeginChangeCheck()
        {
            s_ChangedStack.Push(GUI.changed);
            GUI.changed = false;
        }

        public static bool EndChangeCheck()
        {
            bool changed = GUI.changed;
            GUI.changed = s_ChangedStack.Pop() || changed;
            return changed;
        }

        public static void BeginDisabledGroup(bool disabled)
        {
            s_EnabledStack.Push(GUI.enabled);
            GUI.enabled &= !disabled;
        }

        public static void EndDisabledGroup()
        {
            GUI.enabled = s_EnabledStack.Pop();
        }

        public struct DisabledScope : IDisposable
        {
            bool m_Disposed;

            public DisabledScope(bool disabled)
            {
                m_Disposed = false;
                BeginDisabledGroup(disabled);
            }

            public void Dispose()
            {
                if (m_Disposed)
                    return;
                m_Disposed = true;
                EndDisabledGroup();
            }
        }

        public class DisabledGroupScope : GUI.Scope
        {
            public DisabledGroupScope(bool disabled)
            {
                BeginDisabledGroup(disabled);
            }

            protected override void CloseScope()
            {
                EndDisabledGroup();
            }
        }

        internal static Rect IndentedRect(Rect source)
        {
            float indent = indentLevel * kIndent;
            return new Rect(source.x + indent, source.y, source.width - indent, source.height);
        }

        public static bool Toggle(Rect position, bool value)
        {
            return GUI.Clicked(position) ? !value : value;
        }

        public static bool Toggle(Rect position, bool value, GUIStyle style)
        {
            return GUI.Clicked(position) ? !value : value;
        }

        // Shows the object's name and type, "None (Map)" when it is empty, and goes by that text.
        public static Object ObjectField(Rect position, Object obj, Type objType, bool allowSceneObjects)
        {
            GUIHost.Record(position, (obj != null ? obj.name : "None") + " (" + objType.Name + ")");
            // Only a value the host entered for this rect (GUIHost.Enter) changes the result.
            // Unity's object field also takes dropped objects and the object picker's choice; this
            // stub ignores both.
            return GUIHost.TakeEntered(position, out object input) ? (Object)input : obj;
        }

        // The label takes labelWidth at the left; the rest of the rect is returned for the control.
        public static Rect PrefixLabel(Rect totalPosition, int id, GUIContent label)
        {
            if (label == null || (label.text == "" && label.image == null))
                return totalPosition;
            Rect indented = IndentedRect(totalPosition);
            float width = EditorGUIUtility.labelWidth - indentLevel * kIndent;
            GUIHost.Record(new Rect(indented.x, indented.y, width, indented.height), label);
            return new Rect(indented.x + width, totalPosition.y, totalPosition.xMax - indented.x - width, totalPosition.height);
        }

        public static void DropShadowLabel(Rect position, string text)
        {
            GUIHost.Record(position, text);
        }

        // Painting does nothing.
        public static void DrawRect(Rect rect, Color color) { }
        public static void DrawPreviewTexture(Rect position, Texture image) { }
        public static void DrawTextureTransparent(Rect position, Texture image) { }
        public static void DrawTextureTransparent(Rect position, Texture image, ScaleMode scaleMode) { }

        // A popup of sorting layers, showing the property's layer: a click drops down a menu of the layers
        // (GenericMenu.lastShown); picking one sets the property and applies it.
        internal static void SortingLayerField(Rect position, GUIContent label, SerializedProperty layerID, GUIStyle style, GUIStyle labelStyle)
        {
            Rect field = PrefixLabel(position, 0, label);
            GUIHost.Record(field, UnityEditorInternal.InternalEditorUtility.GetSortingLayerNameFromUniqueID(layerID.intValue));
            if (!GUI.Clicked(field))
                return;
            var menu = new GenericMenu();
            foreach (var layer in UnityEditorInternal.InternalEditorUtility.s_SortingLayers)
            {
                int id = layer.Value;
                menu.AddItem(new GUIContent(layer.Key), id == layerID.intValue, () =>
                {
                    layerID.intValue = id;
                    layerID.serializedObject.ApplyModifiedProperties();
                });
            }
            menu.DropDown(field);
        }

        /// <summary>
        /// The text comes back exactly as given, so typing never changes it. Unity's search fields
        /// edit the text from keyboard input.
        /// </summary>
        internal static string SearchField(Rect position, string text)
        {
            return text;
        }

        /// <summary>
        /// The search modes and searchMode are left untouched, and nothing is drawn or recorded for
        /// the host to find. Unity's toolbar search field draws the field and can change the mode
        /// from its popup.
        /// </summary>
        internal static string ToolbarSearchField(int id, Rect position, string[] searchModes, ref int searchMode, string text)
        {
            return text;
        }

        internal static string ToolbarSearchField(Rect position, string[] searchModes, ref int searchMode, string text)
        {
            return ToolbarSearchField(0, position, searchModes, ref searchMode, text);
        }

        internal static string ToolbarSearchField(Rect position, string text, bool showWithPopupArrow)
        {
            int searchMode = 0;
            return ToolbarSearchField(0, position, null, ref searchMode, text);
        }

        internal static class GUIContents
        {
            internal static GUIContent titleSettingsIcon { get { return EditorGUIUtility.IconContent("_Popup"); } }
            internal static GUIContent helpIcon { get { return EditorGUIUtility.IconContent("_Help"); } }
        }
    }
}
