// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
// One skin holds the built-in styles, the editor's included, by name (names compare case-insensitively).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUISkin
    {
        readonly Dictionary<string, GUIStyle> m_Styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A plain field here, while in Unity a skin is an asset whose name is the object's own
        /// name.
        /// </summary>
        public string name = "";

        public GUIStyle label { get { return GetStyle("label"); } }
        public GUIStyle button { get { return GetStyle("button"); } }
        public GUIStyle box { get { return GetStyle("box"); } }
        public GUIStyle horizontalScrollbar { get { return GetStyle("horizontalscrollbar"); } }
        public GUIStyle verticalScrollbar { get { return GetStyle("verticalscrollbar"); } }
        public GUIStyle scrollView { get { return GetStyle("scrollview"); } }

        public GUIStyle FindStyle(string styleName)
        {
            GUIStyle style;
            return styleName != null && m_Styles.TryGetValue(styleName, out style) ? style : null;
        }

        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style = FindStyle(styleName);
            if (style != null)
                return style;
            Debug.LogError("The skin '" + name + "' has no style '" + styleName + "'");
            // A missing name yields a fresh default style here, unlike Unity, which returns its
            // shared error style.
            return new GUIStyle();
        }

        // Adds a style: padding l,r,t,b; fixed height 0 = by content; font size 0 = default.
        GUIStyle Add(string styleName, int l, int r, int t, int b, float fixedHeight = 0, int fontSize = 0, FontStyle fontStyle = FontStyle.Normal, bool wordWrap = false, float fixedWidth = 0)
        {
            var style = new GUIStyle
            {
                name = styleName, padding = new RectOffset(l, r, t, b), fixedHeight = fixedHeight, fixedWidth = fixedWidth,
                fontSize = fontSize, fontStyle = fontStyle, wordWrap = wordWrap, stretchWidth = fixedWidth == 0
            };
            m_Styles[styleName] = style;
            return style;
        }

        /// <summary>
        /// Styles are built in code with this stub's own padding, height and font values, which
        /// need not match Unity's metrics; Unity loads its built-in skin as an asset.
        /// </summary>
        internal static GUISkin CreateBuiltin()
        {
            var skin = new GUISkin { name = "BuiltinSkin" };
            skin.Add("label", 2, 2, 1, 1);
            skin.Add("button", 6, 6, 1, 1).alignment = TextAnchor.MiddleCenter;
            skin.Add("box", 4, 4, 4, 4).alignment = TextAnchor.UpperCenter;
            skin.Add("toggle", 16, 0, 1, 1);
            skin.Add("horizontalscrollbar", 0, 0, 0, 0, 15);
            skin.Add("verticalscrollbar", 0, 0, 0, 0, 0, 0, FontStyle.Normal, false, 15);
            skin.Add("scrollview", 0, 0, 0, 0);
            // editor styles
            skin.Add("BoldLabel", 2, 2, 1, 1, 0, 0, FontStyle.Bold);
            skin.Add("MiniBoldLabel", 2, 2, 1, 1, 0, 9, FontStyle.Bold);
            skin.Add("WordWrappedLabel", 2, 2, 1, 1, 0, 0, FontStyle.Normal, true);
            skin.Add("WordWrappedMiniLabel", 2, 2, 1, 1, 0, 9, FontStyle.Normal, true);
            skin.Add("Toolbar", 6, 6, 0, 0, 18);
            skin.Add("toolbarbutton", 6, 6, 0, 0, 18).alignment = TextAnchor.MiddleCenter;
            skin.Add("ToolbarDropDown", 6, 14, 0, 0, 18);
            skin.Add("MiniButton", 6, 6, 2, 2, 0, 9).alignment = TextAnchor.MiddleCenter;
            skin.Add("MiniButtonLeft", 6, 6, 2, 2, 0, 9).alignment = TextAnchor.MiddleCenter;
            skin.Add("MiniButtonRight", 6, 6, 2, 2, 0, 9).alignment = TextAnchor.MiddleCenter;
            skin.Add("MiniPopup", 6, 14, 2, 2, 0, 9);
            skin.Add("Radio", 16, 0, 1, 1);
            skin.Add("InspectorDefaultMargins", 18, 4, 4, 4);
            skin.Add("HelpBox", 4, 4, 4, 4, 0, 9, FontStyle.Normal, true);
            skin.Add("RL Background", 6, 6, 4, 4);
            skin.Add("RL Header", 6, 6, 1, 1, 20);
            skin.Add("IN Title", 4, 4, 2, 2, 22);
            skin.Add("IN TitleText", 2, 2, 2, 2, 0, 0, FontStyle.Bold);
            skin.Add("OL Title", 4, 4, 2, 2, 20, 0, FontStyle.Bold);
            skin.Add("OL Minus", 0, 0, 0, 0, 16, 0, FontStyle.Normal, false, 16);
            skin.Add("RightLabel", 2, 2, 1, 1).alignment = TextAnchor.MiddleRight;
            skin.Add("VisibilityToggle", 0, 0, 0, 0, 16, 0, FontStyle.Normal, false, 16);
            skin.Add("AC Button", 12, 12, 4, 4, 25).alignment = TextAnchor.MiddleCenter;
            skin.Add("grey_border", 2, 2, 2, 2);
            skin.Add("sv_iconselector_sep", 0, 0, 0, 0, 1);
            skin.Add("PreBackground", 0, 0, 0, 0);
            skin.Add("MiniPullDown", 6, 14, 2, 2, 0, 9);
            skin.Add("IconButton", 0, 0, 0, 0, 16, 0, FontStyle.Normal, false, 16);
            skin.Add("ToolbarSeachTextField", 16, 6, 1, 1, 14);
            return skin;
        }
    }
}
