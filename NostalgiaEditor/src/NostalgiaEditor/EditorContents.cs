/*
 * Holds localized GUIContent objects for the help icon, the preferences and notification buttons,
 * and the link and update labels. The static constructor builds them once and subscribes Rebuild
 * to Localization.onRebuild. A language change therefore replaces every property with new objects.
 * Callers should read the properties each time, because a kept reference still shows the old text.
 */
using NostalgiaEditor.UnityEditorBridge;
using UnityEngine;

namespace NostalgiaEditor
{
    /// <summary>
    /// 言語に合わせた GUIContent。言語が変わると作り直します
    /// </summary>
    public static class EditorContents
    {
        public static GUIContent helpIcon { get; private set; }
        public static GUIContent preferencesPopup { get; private set; }
        public static GUIContent notificationIcon { get; private set; }
        public static GUIContent assetStore { get; private set; }
        public static GUIContent officialSite { get; private set; }
        public static GUIContent manual { get; private set; }
        public static GUIContent inspectorReference { get; private set; }
        public static GUIContent scriptReference { get; private set; }
        public static GUIContent windowManual { get; private set; }
        public static GUIContent releaseNotes { get; private set; }
        public static GUIContent forum { get; private set; }
        public static GUIContent upgrade { get; private set; }
        public static GUIContent release { get; private set; }
        public static GUIContent patch { get; private set; }
        public static GUIContent downloadPage { get; private set; }

        static EditorContents()
        {
            Rebuild();
            Localization.onRebuild += Rebuild;
        }

        private static void Rebuild()
        {
            // For the icon entries, the translated word goes in the tooltip; the image comes from
            // the editor's built-in contents.
            helpIcon = new GUIContent(EditorGUIBridge.GUIContents.helpIcon.image, Localization.GetWord("Help"));
            preferencesPopup = new GUIContent(EditorGUIBridge.GUIContents.titleSettingsIcon.image, Localization.GetWord("Preferences"));
            // The notification icon uses the editor's info icon image with the translated tooltip.
            notificationIcon = new GUIContent(EditorTools.helpInfoIcon, Localization.GetWord("Update Information"));
            // GetWord returns the key itself when a table has no entry, so in English these keys
            // serve as the shown text.
            assetStore = new GUIContent(Localization.GetWord("Asset Store"));
            officialSite = new GUIContent(Localization.GetWord("Official Site"));
            manual = new GUIContent(Localization.GetWord("Manual"));
            inspectorReference = new GUIContent(Localization.GetWord("Inspector Reference"));
            scriptReference = new GUIContent(Localization.GetWord("Script Reference"));
            windowManual = new GUIContent(Localization.GetWord("Window Manual"));
            releaseNotes = new GUIContent(Localization.GetWord("Release Notes"));
            forum = new GUIContent(Localization.GetWord("Forum"));
            upgrade = new GUIContent(Localization.GetWord("Upgrade"));
            release = new GUIContent(Localization.GetWord("Release"));
            patch = new GUIContent(Localization.GetWord("Patch"));
            downloadPage = new GUIContent(Localization.GetWord("Download Page"));
        }
    }
}
