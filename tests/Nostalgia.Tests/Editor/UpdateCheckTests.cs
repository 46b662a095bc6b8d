/*
 * Runs the editor's update check against a local VersionServer and checks the state it leaves, the
 * Map Edit Tool's notification icon and the Update Check window. Setup stores the server address
 * in EditorPrefs and fetches the UpdateCheckState singleton. Opening the Map Edit Tool, or calling
 * ExecAssetStoreVersionCheckRequest, starts a check whose answer comes on a later frame, so Frames
 * pumps editor frames until a condition holds. Reload round-trips the state through a serialized
 * file to check that the result survives, and xUnit calls Dispose after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using EditorSupport;
using NostalgiaEditor;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using UpdateServer;
using Xunit;

namespace Nostalgia.Tests.Editor
{
    // Issue 7: the update check against the replacement update server (stubs/UpdateServer), which each test
    // starts and stops; the Map Edit Tool's notification and the Update Check window.
    public class UpdateCheckTests : IDisposable
    {
        /// <summary>
        /// The EditorPrefs key holding the address the check requests; Setup writes it before the
        /// singleton is fetched.
        /// </summary>
        const string k_URLKey = "Nostalgia.UpdateCheckURL";

        // Other tests start with no check address and no check result.
        public void Dispose()
        {
            EditorPrefs.SetString(k_URLKey, "");
            UnityEngine.Object.DestroyImmediate(NostalgiaEditor.ScriptableSingleton<UpdateCheckState>.instance);
        }

        static UpdateCheckState Setup(string url)
        {
            EditorHost.StartEditor();
            // English is forced so the asserted English texts match; Job1 later switches to
            // Japanese to check the message language.
            NostalgiaSettings.languageMode = LanguageMode.Custom;
            NostalgiaSettings.language = SystemLanguage.English;
            EditorPrefs.SetString(k_URLKey, url);
            return NostalgiaEditor.ScriptableSingleton<UpdateCheckState>.instance;
        }

        // Runs frames (the answer arrives on a frame) until the condition holds.
        static void Frames(Func<bool> until)
        {
            // The condition is checked before each frame. The loop gives up silently after 500
            // frames with 10 ms sleeps, at least about 5 seconds, leaving the caller's asserts to
            // fail on a timeout.
            for (int i = 0; i < 500 && !until(); i++)
            {
                StandInHost.RunFrame();
                Thread.Sleep(10);
            }
        }

        static UpdateCheckState Check(string url)
        {
            var state = Setup(url);
            bool done = false;
            // The callback only sets done; the second argument is false here and true in Job1's
            // call on a reloaded state.
            state.ExecAssetStoreVersionCheckRequest(() => done = true, false);
            Frames(() => done);
            return state;
        }

        // Opens the Map Edit Tool from its menu (it starts the check), waits for the answer and repaints.
        static EditorWindow OpenMapEditTool(UpdateCheckState state)
        {
            Assert.True(EditorApplication.ExecuteMenuItem("Window/Nostalgia/MapEditTool"));
            var tool = EditorWindow.focusedWindow;
            // GetUpdateResultText turns non-null once the check has a result. ErrorPaths shows it
            // staying null on failure, so this wait would run all 500 frames there.
            Frames(() => state.GetUpdateResultText() != null);
            tool.SendEvent(new Event { type = EventType.Repaint });
            return tool;
        }

        // An editor script reload: the state's serialized fields are written out and read back into a new state.
        static UpdateCheckState Reload(UpdateCheckState state)
        {
            var path = Path.GetTempFileName();
            // Only serialized fields are written, so the loaded object shows what a script reload
            // keeps. It is a new object, which the caller destroys.
            InternalEditorUtility.SaveToSerializedFileAndForget(new UnityEngine.Object[] { state }, path, true);
            var reloaded = (UpdateCheckState)InternalEditorUtility.LoadSerializedFileAndForget(path)[0];
            File.Delete(path);
            return reloaded;
        }

        static void Click(EditorWindow window, string text)
        {
            // Presses the control found by its text and repaints. No MouseUp is sent, so the
            // buttons clicked this way must act on MouseDown.
            window.SendEvent(new Event { type = EventType.MouseDown, mousePosition = GUIHost.FindControl(text).center, button = 0 });
            window.SendEvent(new Event { type = EventType.Repaint });
        }

        static EditorWindow OpenFromNotification(EditorWindow tool)
        {
            Click(tool, EditorContents.notificationIcon.tooltip);
            // The cast throws if a window other than the Update Check window has focus after the
            // click.
            var window = (UpdateCheckWindow)EditorWindow.focusedWindow;
            window.SendEvent(new Event { type = EventType.Repaint });
            return window;
        }

        // A versions file written by the test: Release entries, and one entry 2.1.0.1 on the current 2.1.0.
        static string VersionsFile(string patchType, params string[] releases)
        {
            // Builds one JSON object per entry. Every entry names 2.1.0 as its base version and
            // carries English and Japanese messages that start with its version.
            string Entry(string type, string version, string url) =>
                $"{{\"buildType\":\"{type}\",\"version\":\"{version}\",\"baseVersion\":\"2.1.0\",\"storeURL\":\"{url}\",\"documentVersion\":\"{version}\",\"message\":{{\"English\":\"{version} notes\",\"Japanese\":\"{version} ノート\"}}}}";
            var path = Path.GetTempFileName();
            var entries = releases.Select(v => Entry("Release", v, "https://store/content/" + v)).Append(Entry(patchType, "2.1.0.1", "https://download/2.1.0.1"));
            File.WriteAllText(path, "[" + string.Join(",", entries) + "]");
            return path;
        }

        // Opening the Map Edit Tool checks; its notification opens the Update Check window on the upgrade tab.
        [Fact]
        public void Job1_NewerVersionShowsTheNotificationAndTheUpgradeTab()
        {
            // With no file, the server answers with a list that, going by the texts asserted
            // below, offers 3.0.0 as an upgrade and 2.2.0 as a release.
            using (var server = new VersionServer())
            {
                var state = Setup(server.url);
                var tool = OpenMapEditTool(state);
                Assert.True(state.HasUpdate());
                var reloaded = Reload(state);
                // No frames run after this call, so HasUpdate must already be true on the reloaded
                // state when the call returns.
                reloaded.ExecAssetStoreVersionCheckRequest(() => { }, true);
                Assert.True(reloaded.HasUpdate());
                UnityEngine.Object.DestroyImmediate(reloaded);

                var window = OpenFromNotification(tool);
                GUIHost.FindControl("Nostalgia 3.0.0 is available. You are using 2.1.0.");
                GUIHost.FindControl("Nostalgia 3: a new major version.");
                Click(window, EditorContents.assetStore.text);
                Assert.Equal("content/nostalgia-3", AssetStore.openedURLs.Last());
                Click(window, EditorContents.releaseNotes.text);
                Assert.EndsWith("/releasenotes/3.0", Help.openedURLs.Last());

                // The release tab shows the newer 2.x release, whose notes follow the editor's language.
                Click(window, EditorContents.release.text);
                GUIHost.FindControl("Nostalgia 2.2.0 has been released. You are using 2.1.0.");
                // The language is switched after the check: GetText reads the message in the
                // current language, with no new request.
                NostalgiaSettings.language = SystemLanguage.Japanese;
                Assert.Equal("Nostalgia 2.2.0: 新しいツール。", state.GetUpdateInfo().Release.Message.GetText());
                window.Close();
                tool.Close();
            }
        }

        [Fact]
        public void Job1_PatchOfCurrentVersionIsANotificationWithItsDownloadPage()
        {
            var path = VersionsFile("Patch", "2.0.0", "2.1.0");
            using (var server = new VersionServer(path))
            {
                var state = Setup(server.url);
                var tool = OpenMapEditTool(state);
                // A patch of the current version is not an update, yet it still raises the
                // notification.
                Assert.False(state.HasUpdate());
                Assert.True(state.HasNotification());

                var window = OpenFromNotification(tool);
                GUIHost.FindControl("Nostalgia 2.1.0.1 (Patch) has been released. You are using 2.1.0.");
                Click(window, EditorContents.downloadPage.text);
                // The download page opens the patch entry's own storeURL.
                Assert.Equal("https://download/2.1.0.1", Help.openedURLs.Last());
                window.Close();
                tool.Close();
            }
            File.Delete(path);
        }

        // The newest release is the current one (a newer Beta is not offered).
        [Fact]
        public void Job2_CurrentVersionIsNewestGivesNoUpdateAndNoNotification()
        {
            var path = VersionsFile("Beta", "1.0.0", "2.1.0");
            using (var server = new VersionServer(path))
            {
                var state = Setup(server.url);
                var tool = OpenMapEditTool(state);
                Assert.NotNull(state.GetUpdateResultText());
                Assert.False(state.HasUpdate() || state.HasNotification());
                var reloaded = Reload(state);
                Assert.False(reloaded.HasUpdate() || reloaded.HasNotification());
                UnityEngine.Object.DestroyImmediate(reloaded);
                // With no notification the icon is not drawn, so FindControl throws
                // ArgumentException.
                Assert.Throws<ArgumentException>(() => GUIHost.FindControl(EditorContents.notificationIcon.tooltip));
                tool.Close();
            }
            File.Delete(path);
        }

        // Server down, an error answer, an answer that isn't the version list: no result, no update, nothing thrown.
        [Fact]
        public void ErrorPaths_LeaveNoUpdate()
        {
            var badFile = Path.GetTempFileName();
            File.WriteAllText(badFile, "not a versions file");
            // Created and disposed at once, so nothing listens at its address.
            var down = new VersionServer();
            down.Dispose();
            // This server's address is taken over by the HttpListener below, which answers with
            // HTML.
            var other = new VersionServer();
            other.Dispose();
            var listener = new HttpListener();
            // GetLeftPart(Authority) keeps the scheme, host and port; an HttpListener prefix must
            // end with a slash.
            listener.Prefixes.Add(new Uri(other.url).GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            // BeginGetContext is called once, so only the first request gets the HTML answer.
            listener.BeginGetContext(r =>
            {
                var context = listener.EndGetContext(r);
                var bytes = Encoding.UTF8.GetBytes("<html>not json</html>");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }, null);
            using (var badServer = new VersionServer(badFile))
            {
                // Each address gets its own check, in order: a refused connection, a served file
                // that is not JSON, then HTML.
                foreach (var url in new[] { down.url, badServer.url, other.url })
                {
                    var state = Check(url);
                    Assert.Null(state.GetUpdateResultText());
                    Assert.False(state.HasUpdate() || state.HasNotification() || state.HasPatch());
                }
            }
            listener.Close();
            File.Delete(badFile);
        }
    }
}
