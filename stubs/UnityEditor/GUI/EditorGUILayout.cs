// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
// Each field takes one line across the group: label at the left, then the field.
// Toggles flip on a click; fields return the value they were given, or the one the host entered
// for them (GUIHost.Enter).
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public sealed class EditorGUILayout
    {
        const float kFieldWidth = 50;
        const float kSpace = 6;

        // One line for a field with a label; the line is recorded under the label's text.
        static Rect FieldLine(GUIContent label, GUILayoutOption[] options)
        {
            float labelWidth = label != null ? EditorGUIUtility.labelWidth : 0;
            Rect line = GUILayoutUtility.Place(new Vector2(labelWidth + kFieldWidth, EditorGUIUtility.singleLineHeight), true, options);
            GUIHost.Record(EditorGUI.IndentedRect(line), label);
            return line;
        }

        // A field's line; a value the host entered for it, converted, replaces the value it was given.
        static T Field<T>(GUIContent label, T value, GUILayoutOption[] options, Func<object, T> entered)
        {
            Rect line = FieldLine(label, options);
            return GUIHost.TakeEntered(line, out object input) ? entered(input) : value;
        }

        // The index of the item whose text the host entered.
        static int Item(string[] items, object text)
        {
            int index = Array.IndexOf(items, (string)text);
            if (index < 0)
                throw new ArgumentException("No item '" + text + "' in: " + string.Join(" | ", items));
            return index;
        }

        static GUIContent Content(string text)
        {
            return new GUIContent(text);
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
            GUILayoutUtility.BeginGroup(true, null, options);
        }

        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
            GUILayoutUtility.BeginGroup(true, style, options);
        }

        public static void EndHorizontal()
        {
            GUILayoutUtility.EndGroup();
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
            GUILayoutUtility.BeginGroup(false, null, options);
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
            GUILayoutUtility.BeginGroup(false, style, options);
        }

        public static void EndVertical()
        {
            GUILayoutUtility.EndGroup();
        }

        public class HorizontalScope : GUI.Scope
        {
            public HorizontalScope(params GUILayoutOption[] options) { BeginHorizontal(options); }
            public HorizontalScope(GUIStyle style, params GUILayoutOption[] options) { BeginHorizontal(style, options); }
            protected override void CloseScope() { EndHorizontal(); }
        }

        public class VerticalScope : GUI.Scope
        {
            public VerticalScope(params GUILayoutOption[] options) { BeginVertical(options); }
            public VerticalScope(GUIStyle style, params GUILayoutOption[] options) { BeginVertical(style, options); }
            protected override void CloseScope() { EndVertical(); }
        }

        // The view keeps the scroll position it was given (no wheel or drag is simulated).
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            GUILayoutUtility.BeginScrollView(scrollPosition, options);
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options)
        {
            // The two scrollbar flags and the three styles are dropped here, while Unity uses them
            // to force the scrollbars to show and to draw the bars and the background.
            return BeginScrollView(scrollPosition, options);
        }

        public static void EndScrollView()
        {
            GUILayoutUtility.EndGroup();
        }

        public static void Space()
        {
            GUILayoutUtility.Space(kSpace);
        }

        public static void HelpBox(string message, MessageType type)
        {
            // The message type is ignored, so no info, warning or error icon is drawn beside the
            // text as Unity does.
            GUILayoutUtility.Place(new GUIContent(message), GUI.skin.GetStyle("HelpBox"), null);
        }

        public static void LabelField(string label, params GUILayoutOption[] options)
        {
            LabelField(Content(label), EditorStyles.label, options);
        }

        public static void LabelField(string label, GUIStyle style, params GUILayoutOption[] options)
        {
            LabelField(Content(label), style, options);
        }

        public static void LabelField(GUIContent label, GUIStyle style, params GUILayoutOption[] options)
        {
            GUILayoutUtility.Place(label, style, options);
        }

        // A value the host entered lands in the property; otherwise a Boolean property is a toggle, a property
        // with children is a foldout, and other kinds keep their value.
        // Returns whether the property is expanded with children that it did not draw.
        public static bool PropertyField(SerializedProperty property, params GUILayoutOption[] options)
        {
            return PropertyField(property, null, false, options);
        }

        public static bool PropertyField(SerializedProperty property, bool includeChildren, params GUILayoutOption[] options)
        {
            return PropertyField(property, null, includeChildren, options);
        }

        public static bool PropertyField(SerializedProperty property, GUIContent label, params GUILayoutOption[] options)
        {
            return PropertyField(property, label, false, options);
        }

        public static bool PropertyField(SerializedProperty property, GUIContent label, bool includeChildren, params GUILayoutOption[] options)
        {
            // A field with a [CustomPropertyDrawer] is drawn by that drawer, on one line.
            var drawer = PropertyDrawer.GetDrawer(property);
            if (drawer != null)
            {
                // Unity sizes the drawer's rect from the drawer's GetPropertyHeight, while this
                // stub always gives the drawer one line of labelWidth plus kFieldWidth, however
                // tall it draws.
                drawer.OnGUI(GUILayoutUtility.Place(new Vector2(EditorGUIUtility.labelWidth + kFieldWidth, EditorGUIUtility.singleLineHeight), true, options), property, label ?? Content(property.displayName));
                return false;
            }
            Rect line = FieldLine(label ?? Content(property.displayName), options);
            if (GUIHost.TakeEntered(line, out object input))
            {
                property.SetValue(property.Convert(input));
            }
            else if (property.valueType == typeof(bool))
            {
                if (GUI.Clicked(line))
                    property.boolValue = !property.boolValue;
            }
            else if (property.hasVisibleChildren && GUI.Clicked(line))
            {
                property.isExpanded = !property.isExpanded;
            }
            // With includeChildren set, Unity draws the expanded children below the property,
            // while this stub draws none of them and still returns false.
            return !includeChildren && property.isExpanded && property.hasVisibleChildren;
        }

        public static bool Toggle(GUIContent label, bool value, params GUILayoutOption[] options)
        {
            return GUI.Clicked(FieldLine(label, options)) ? !value : value;
        }

        public static bool Toggle(bool value, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Clicked(GUILayoutUtility.GetRect(GUIContent.none, style, options)) ? !value : value;
        }

        public static bool ToggleLeft(string label, bool value, params GUILayoutOption[] options)
        {
            return GUI.Clicked(GUILayoutUtility.GetRect(Content(label), GUI.skin.GetStyle("toggle"), options)) ? !value : value;
        }

        public static int IntField(int value, params GUILayoutOption[] options)
        {
            return Field(null, value, options, Convert.ToInt32);
        }

        public static int IntField(string label, int value, params GUILayoutOption[] options)
        {
            return IntField(Content(label), value, options);
        }

        public static int IntField(GUIContent label, int value, params GUILayoutOption[] options)
        {
            return Field(label, value, options, Convert.ToInt32);
        }

        public static float FloatField(string label, float value, params GUILayoutOption[] options)
        {
            return Field(Content(label), value, options, Convert.ToSingle);
        }

        public static Color ColorField(GUIContent label, Color value, params GUILayoutOption[] options)
        {
            return Field(label, value, options, v => (Color)v);
        }

        public static float Slider(string label, float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            return Slider(Content(label), value, leftValue, rightValue, options);
        }

        // A slider keeps an entered value inside its range.
        public static float Slider(GUIContent label, float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            return Field(label, value, options, v => Mathf.Clamp(Convert.ToSingle(v), leftValue, rightValue));
        }

        public static int IntSlider(GUIContent label, int value, int leftValue, int rightValue, params GUILayoutOption[] options)
        {
            return Field(label, value, options, v => Mathf.Clamp(Convert.ToInt32(v), leftValue, rightValue));
        }

        public static int Popup(string label, int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options)
        {
            return Field(Content(label), selectedIndex, options, v => Item(displayedOptions, v));
        }

        public static int Popup(GUIContent label, int selectedIndex, GUIContent[] displayedOptions, GUIStyle style, params GUILayoutOption[] options)
        {
            return Field(label, selectedIndex, options, v => Item(Array.ConvertAll(displayedOptions, c => c.text), v));
        }

        // Picking an item flips its bit.
        public static int MaskField(string label, int mask, string[] displayedOptions, params GUILayoutOption[] options)
        {
            // Only the given option texts can be picked, while Unity's mask menu also offers
            // Nothing and Everything, which Item here rejects with an ArgumentException.
            return Field(Content(label), mask, options, v => mask ^ 1 << Item(displayedOptions, v));
        }

        public static Object ObjectField(string label, Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options)
        {
            // This stub ignores objType and allowSceneObjects and casts any entered object, while
            // Unity accepts only objects of objType, and scene objects only when they are allowed.
            return Field(Content(label), obj, options, v => (Object)v);
        }

        // The title bar of an inspector, under the object's type name; a click folds or unfolds it.
        public static bool InspectorTitlebar(bool foldout, Object targetObj)
        {
            Rect bar = GUILayoutUtility.GetRect(Content(targetObj.GetType().Name), GUI.skin.GetStyle("IN Title"));
            return GUI.Clicked(bar) ? !foldout : foldout;
        }

        internal static void SortingLayerField(GUIContent label, SerializedProperty layerID, GUIStyle style)
        {
            SortingLayerField(label, layerID, style, EditorStyles.label);
        }

        internal static void SortingLayerField(GUIContent label, SerializedProperty layerID, GUIStyle style, GUIStyle labelStyle)
        {
            Rect line = GUILayoutUtility.Place(new Vector2(EditorGUIUtility.labelWidth + kFieldWidth, EditorGUIUtility.singleLineHeight), true, null);
            EditorGUI.SortingLayerField(line, label, layerID, style, labelStyle);
        }

        internal static string ToolbarSearchField(string text, params GUILayoutOption[] options)
        {
            int searchMode = 0;
            return ToolbarSearchField(text, null, ref searchMode, options);
        }

        internal static string ToolbarSearchField(string text, string[] searchModes, ref int searchMode, params GUILayoutOption[] options)
        {
            Rect position = GUILayoutUtility.Place(new Vector2(kFieldWidth * 2, EditorGUIUtility.singleLineHeight), true, options);
            return EditorGUI.ToolbarSearchField(0, position, searchModes, ref searchMode, text);
        }
    }
}
