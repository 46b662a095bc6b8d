/*
 * Walks through the Nostalgia Preferences page. The test opens it through
 * NostalgiaSettings.OpenPreferences and switches the language from the page's popup, checking that
 * Localization rebuilds once and looks words up in Japanese. It then edits the grid fields by
 * their Japanese labels and resets one of them. Last, it destroys the in-memory settings to show
 * that the values come back from the settings file.
 */
using System;
using System.IO;
using NostalgiaEditor;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace Nostalgia.Tests.Editor
{
    using Localization = NostalgiaEditor.Localization;

    // Issue 5, job 2: the Nostalgia page of the Preferences window, the language and the settings file.
    public class PreferencesTests
    {
        const string k_SettingsPath = "Library/NostalgiaSettings.asset";

        static void Repaint(EditorWindow window)
        {
            window.SendEvent(new Event { type = EventType.Repaint });
        }

        static void Click(EditorWindow window, string text)
        {
            var position = GUIHost.FindControl(text).center;
            window.SendEvent(new Event { type = EventType.MouseDown, mousePosition = position, button = 0 });
        }

        [Fact]
        public void Job2_PreferencesPageLanguageChangeAndSettingsFile()
        {
            EditorHost.StartEditor();
            // English first, so the page's "Grid Size" label can be found before the switch.
            NostalgiaSettings.languageMode = LanguageMode.Custom;
            NostalgiaSettings.language = SystemLanguage.English;

            NostalgiaSettings.OpenPreferences();
            Assert.Equal("Preferences/Nostalgia", SettingsService.lastOpenedSettingsPath);
            var window = EditorWindow.focusedWindow;
            GUIHost.FindControl("Grid Size");

            // The page's language popup, then its grid fields, now in Japanese.
            int rebuilt = 0;
            // Counts Localization.onRebuild events. The handler is removed right after the repaint
            // so that it does not outlive the test.
            Action onRebuild = () => rebuilt++;
            Localization.onRebuild += onRebuild;
            GUIHost.Enter("List Language", "日本語");
            Repaint(window);
            Localization.onRebuild -= onRebuild;
            // One language change gives exactly one rebuild.
            Assert.Equal(1, rebuilt);
            Assert.Equal("グリッドサイズ", Localization.GetWord("Grid Size"));
            // A key with no translation is returned unchanged.
            Assert.Equal("Unknown Key", Localization.GetWord("Unknown Key"));

            GUIHost.Enter("グリッドサイズ", 48);
            Repaint(window);
            Assert.Equal(48, NostalgiaSettings.gridSize);
            // The reset button puts gridSize back to 16.
            Click(window, "初期値に戻す");
            Assert.Equal(16, NostalgiaSettings.gridSize);

            GUIHost.Enter("グリッド分割数", 8);
            Repaint(window);
            // Editing a field writes the settings file.
            Assert.True(File.Exists(k_SettingsPath));
            UnityEngine.Object.DestroyImmediate(NostalgiaSettings.instance);
            // With the instance destroyed, these reads reflect the values saved in the file: the
            // split number 8 and the Japanese language.
            Assert.Equal(8, NostalgiaSettings.gridSplitNum);
            Assert.Equal(SystemLanguage.Japanese, NostalgiaSettings.currentLanguage);

            // Clears both the instance and the file so that later tests start without these
            // settings.
            UnityEngine.Object.DestroyImmediate(NostalgiaSettings.instance);
            File.Delete(k_SettingsPath);
        }
    }
}
