// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using UnityEngine;

namespace UnityEditor
{
    /// <summary>
    /// Unity's MessageType starts with None = 0, but this enum has no None, so Info is 0 here.
    /// </summary>
    public enum MessageType { Info, Warning, Error }

    // The editor's styles are styles of the one skin (GUI.skin), by name.
    public sealed class EditorStyles
    {
        public static GUIStyle label { get { return GUI.skin.label; } }
        public static GUIStyle boldLabel { get { return GUI.skin.GetStyle("BoldLabel"); } }
        public static GUIStyle miniBoldLabel { get { return GUI.skin.GetStyle("MiniBoldLabel"); } }
        public static GUIStyle wordWrappedLabel { get { return GUI.skin.GetStyle("WordWrappedLabel"); } }
        public static GUIStyle wordWrappedMiniLabel { get { return GUI.skin.GetStyle("WordWrappedMiniLabel"); } }
        public static GUIStyle toolbar { get { return GUI.skin.GetStyle("Toolbar"); } }
        public static GUIStyle toolbarButton { get { return GUI.skin.GetStyle("toolbarbutton"); } }
        public static GUIStyle toolbarDropDown { get { return GUI.skin.GetStyle("ToolbarDropDown"); } }
        public static GUIStyle popup { get { return GUI.skin.GetStyle("MiniPopup"); } }
        public static GUIStyle miniButton { get { return GUI.skin.GetStyle("MiniButton"); } }
        public static GUIStyle miniButtonLeft { get { return GUI.skin.GetStyle("MiniButtonLeft"); } }
        public static GUIStyle miniButtonRight { get { return GUI.skin.GetStyle("MiniButtonRight"); } }
        public static GUIStyle radioButton { get { return GUI.skin.GetStyle("Radio"); } }
        public static GUIStyle inspectorDefaultMargins { get { return GUI.skin.GetStyle("InspectorDefaultMargins"); } }
    }
}
