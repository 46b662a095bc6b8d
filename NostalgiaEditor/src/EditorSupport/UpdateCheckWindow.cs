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
		
		private static GUIContent k_FlowChartIcon;

		private TabType _tabType;
		private Vector2 _scrollPosition;
		private bool _hasTab;

		private static GUIContent k_Icon {
			get {
				if (k_FlowChartIcon == null) {
					k_FlowChartIcon = new GUIContent(NostalgiaEditor.Icons.iconImage);
				}
				return k_FlowChartIcon;
			}
		}

		internal static void ShowWindow() {
			GetWindowWithRect<UpdateCheckWindow>(new Rect(100f, 100f, 570f, 400f), true, StringResources.StringResource326());
		}

		[Obfuscation(Exclude = true)]
		void OnEnable() {
			var data = NostalgiaEditor.ScriptableSingleton<UpdateCheckState>.instance;
			_hasTab = false;
			if (data.CanUpgrade()) {
				_tabType = TabType.Upgrade;
				_hasTab = true;
			} else if (data.HasPatch()) {
				_tabType = TabType.Release;
				_hasTab = true;
			}
		}

		[Obfuscation(Exclude = true)]
		void OnGUI() {
			var data = NostalgiaEditor.ScriptableSingleton<UpdateCheckState>.instance;
			UpdateInfo data2 = data.GetDataList();

			using (new GUILayout.VerticalScope()) {
				if (data.HasPatch() && data.CanUpgrade()) {
					using (new GUILayout.HorizontalScope()) {
						_tabType = (TabType) GUILayout.Toolbar((int) _tabType, new[] {NostalgiaEditor.EditorContents.upgrade, (data.IsRelease() ? NostalgiaEditor.EditorContents.release : NostalgiaEditor.EditorContents.patch)});
					}
				} else {
					GUILayout.Space(10);
				}

				using (new GUILayout.HorizontalScope()) {
					GUILayout.Space(5f);

					var oldIconSize = EditorGUIUtility.GetIconSize();
					EditorGUIUtility.SetIconSize(new Vector2(64f, 64f));
					GUILayout.Label(k_Icon, GUIStyle.none);
					EditorGUIUtility.SetIconSize(oldIconSize);

					GUILayout.Space(5f);
					using (new GUILayout.VerticalScope()) {
						if (_hasTab) {
							switch (_tabType) {
								case TabType.Upgrade:
									GUILayout.Label(StringResources.StringResource327(), StringResources.StringResource328());
									GUILayout.Label(string.Format(NostalgiaEditor.Localization.GetWord(StringResources.StringResource329()), NostalgiaEditor.UpdateCheck.NostalgiaVersion.version, data2.Upgrade.Version), StringResources.StringResource330(), GUILayout.Width(405f));
									GUILayout.Space(20f);

									_scrollPosition = EditorGUILayout.BeginScrollView(_scrollPosition, GUILayout.Width(405f), GUILayout.Height(200f));
									GUILayout.Label(data2.Upgrade.Message.GetText(), StringResources.StringResource330());
									EditorGUILayout.EndScrollView();

									GUILayout.Space(20);
									using (new GUILayout.HorizontalScope()) {
										UpdatePackage data3 = data2.Upgrade;

										if (GUILayout.Button(NostalgiaEditor.EditorContents.assetStore, GUILayout.Width(200f))) {
											data3.OpenAssetStore();
										}

										if (GUILayout.Button(NostalgiaEditor.EditorContents.releaseNotes, GUILayout.Width(200f))) {
											data3.OpenReleaseNotes();
										}
									}

									break;
								case TabType.Release:
									GUILayout.Label(StringResources.StringResource331(), StringResources.StringResource328());

									string version = string.Empty;
									string releaseNote = string.Empty;

									if (data.IsRelease()) {
										version = data2.Release.Version;
										releaseNote = data2.Release.Message.GetText();
									} else if (data2.Patch != null) {
										version = data2.Patch.Version + StringResources.StringResource332();
										releaseNote = data2.Patch.Message.GetText();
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
										if (data.IsRelease()) {
											UpdatePackage val = data2.Release;

											if (GUILayout.Button(NostalgiaEditor.EditorContents.assetStore, GUILayout.Width(200f))) {
												val.OpenAssetStore();
											}

											if (GUILayout.Button(NostalgiaEditor.EditorContents.releaseNotes, GUILayout.Width(200f))) {
												val.OpenReleaseNotes();
											}
										} else {
											if (GUILayout.Button(NostalgiaEditor.EditorContents.downloadPage, GUILayout.Width(200f))) {
												data2.Patch.OpenDownloadPage();
											}
										}
									}

									break;
							}
						} else {
							GUILayout.Label(string.Format(NostalgiaEditor.Localization.GetWord(StringResources.StringResource335()), NostalgiaEditor.UpdateCheck.NostalgiaVersion.version), StringResources.StringResource330(), GUILayout.Width(300f));
						}
					}
				}
			}
		}
	} // class
} // namespace
