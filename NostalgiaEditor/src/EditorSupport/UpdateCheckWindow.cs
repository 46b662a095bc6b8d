/*
 * Shows the editor's update status in a fixed-size window, reading everything from the
 * UpdateCheckState singleton. OnEnable picks the starting tab, preferring an available upgrade
 * over a patch or release, and records whether any tab applies at all. OnGUI reads the state again
 * on every call and offers a toolbar only when an upgrade and a patch are both available. It draws
 * the icon, then fills the chosen tab with a version line, a scrolling message and buttons that
 * open the store, the release notes or the download page. With no tab, it only states the
 * installed version.
 */
using System;
using System.Reflection;
using App.Resources;
using UnityEditor;
using UnityEngine;

namespace EditorSupport {
	internal sealed class UpdateCheckWindow : EditorWindow {
		private enum TabType {
			Upgrade,
			Release
		}
		
		private static GUIContent s_Icon;

		private TabType _tabType;
		private Vector2 _scrollPosition;
		private bool _hasTab;

		/// <summary>
		/// Built on first access and cached in a static field, so every window instance shares one
		/// GUIContent.
		/// </summary>
		private static GUIContent icon {
			get {
				if (s_Icon == null) {
					s_Icon = new GUIContent(NostalgiaEditor.Icons.iconImage);
				}
				return s_Icon;
			}
		}

		internal static void ShowWindow() {
			// The true argument makes this a utility window, and the rect fixes both its position
			// and its 570 by 400 size.
			GetWindowWithRect<UpdateCheckWindow>(new Rect(100f, 100f, 570f, 400f), true, StringResources.StringResource326());
		}

		[Obfuscation(Exclude = true)]
		void OnEnable() {
			var state = NostalgiaEditor.ScriptableSingleton<UpdateCheckState>.instance;
			// Reset on every enable so a reopened window checks the state again; because
			// CanUpgrade is tested first, an upgrade wins when both are available.
			_hasTab = false;
			if (state.CanUpgrade()) {
				_tabType = TabType.Upgrade;
				_hasTab = true;
			} else if (state.HasPatch()) {
				_tabType = TabType.Release;
				_hasTab = true;
			}
		}

		[Obfuscation(Exclude = true)]
		void OnGUI() {
			var state = NostalgiaEditor.ScriptableSingleton<UpdateCheckState>.instance;
			UpdateInfo updateInfo = state.GetUpdateInfo();

			using (new GUILayout.VerticalScope()) {
				// Without both kinds of update no toolbar is drawn, so the tab chosen in OnEnable
				// cannot change, and a 10-pixel gap takes the toolbar's place.
				if (state.HasPatch() && state.CanUpgrade()) {
					using (new GUILayout.HorizontalScope()) {
						// The cast relies on toolbar index 0 being Upgrade and index 1 being
						// Release, which matches the enum's declaration order.
						_tabType = (TabType) GUILayout.Toolbar((int) _tabType, new[] {NostalgiaEditor.EditorContents.upgrade, (state.IsRelease() ? NostalgiaEditor.EditorContents.release : NostalgiaEditor.EditorContents.patch)});
					}
				} else {
					GUILayout.Space(10);
				}

				using (new GUILayout.HorizontalScope()) {
					GUILayout.Space(5f);

					// The previous icon size is restored right after the label so the 64 by 64
					// size does not carry into later controls.
					var oldIconSize = EditorGUIUtility.GetIconSize();
					EditorGUIUtility.SetIconSize(new Vector2(64f, 64f));
					GUILayout.Label(icon, GUIStyle.none);
					EditorGUIUtility.SetIconSize(oldIconSize);

					GUILayout.Space(5f);
					using (new GUILayout.VerticalScope()) {
						if (_hasTab) {
							switch (_tabType) {
								case TabType.Upgrade:
									GUILayout.Label(StringResources.StringResource327(), StringResources.StringResource328());
									GUILayout.Label(string.Format(NostalgiaEditor.Localization.GetWord(StringResources.StringResource329()), NostalgiaEditor.UpdateCheck.NostalgiaVersion.version, updateInfo.Upgrade.Version), StringResources.StringResource330(), GUILayout.Width(405f));
									GUILayout.Space(20f);

									// Both tabs share one scroll position, so switching tabs keeps
									// the current offset.
									_scrollPosition = EditorGUILayout.BeginScrollView(_scrollPosition, GUILayout.Width(405f), GUILayout.Height(200f));
									GUILayout.Label(updateInfo.Upgrade.Message.GetText(), StringResources.StringResource330());
									EditorGUILayout.EndScrollView();

									GUILayout.Space(20);
									using (new GUILayout.HorizontalScope()) {
										UpdatePackage upgrade = updateInfo.Upgrade;

										if (GUILayout.Button(NostalgiaEditor.EditorContents.assetStore, GUILayout.Width(200f))) {
											upgrade.OpenAssetStore();
										}

										if (GUILayout.Button(NostalgiaEditor.EditorContents.releaseNotes, GUILayout.Width(200f))) {
											upgrade.OpenReleaseNotes();
										}
									}

									break;
								case TabType.Release:
									GUILayout.Label(StringResources.StringResource331(), StringResources.StringResource328());

									string version = string.Empty;
									string releaseNote = string.Empty;

									// If this is not a release and Patch is null, version and note
									// stay empty: the note label is skipped, but the version line
									// still prints.
									if (state.IsRelease()) {
										version = updateInfo.Release.Version;
										releaseNote = updateInfo.Release.Message.GetText();
									} else if (updateInfo.Patch != null) {
										version = updateInfo.Patch.Version + StringResources.StringResource332();
										releaseNote = updateInfo.Patch.Message.GetText();
									}
									
									GUILayout.Label(string.Format(NostalgiaEditor.Localization.GetWord(StringResources.StringResource333()), NostalgiaEditor.UpdateCheck.NostalgiaVersion.version, version), StringResources.StringResource330(), GUILayout.Width(405f));
									GUILayout.Space(20f);

									_scrollPosition = EditorGUILayout.BeginScrollView(_scrollPosition, GUILayout.Width(405f), GUILayout.Height(200f));
									if (!string.IsNullOrEmpty(releaseNote)) {
										GUILayout.Label(releaseNote, StringResources.StringResource330());
										GUILayout.Space(20f);
									}

									GUILayout.Label(NostalgiaEditor.Localization.GetTextContent(StringResources.StringResource334()), StringResources.StringResource330());
									EditorGUILayout.EndScrollView();

									GUILayout.Space(20);
									using (new GUILayout.HorizontalScope()) {
										if (state.IsRelease()) {
											UpdatePackage release = updateInfo.Release;

											if (GUILayout.Button(NostalgiaEditor.EditorContents.assetStore, GUILayout.Width(200f))) {
												release.OpenAssetStore();
											}

											if (GUILayout.Button(NostalgiaEditor.EditorContents.releaseNotes, GUILayout.Width(200f))) {
												release.OpenReleaseNotes();
											}
										} else {
											if (GUILayout.Button(NostalgiaEditor.EditorContents.downloadPage, GUILayout.Width(200f))) {
												updateInfo.Patch.OpenDownloadPage();
											}
										}
									}

									break;
							}
						} else {
							// No tab applies, so only the installed version is shown, in a
							// narrower 300-pixel label.
							GUILayout.Label(string.Format(NostalgiaEditor.Localization.GetWord(StringResources.StringResource335()), NostalgiaEditor.UpdateCheck.NostalgiaVersion.version), StringResources.StringResource330(), GUILayout.Width(300f));
						}
					}
				}
			}
		}
	} // class
} // namespace
