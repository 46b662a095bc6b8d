/*
 * Wraps one version found by the update check, pairing the server's version info with release
 * notes in two languages. It opens the related pages: the store listing, the localized
 * release-notes page for its document version, or the store URL as a plain browser link.
 */
using System;
using NostalgiaEditor;
using NostalgiaEditor.UpdateCheck;
using UnityEditor;
using UnityEngine;

namespace EditorSupport {
	/// <summary>
	/// アップデート確認で見つかった一つのバージョン (サーバーの VersionInfo と、そのリリースノート)
	/// </summary>
	[Serializable]
	internal sealed class UpdatePackage {
		public VersionInfo Info;
		public UpdateMessage Message;

		public string Version {
			get { return Info.version; }
		}

		public void OpenAssetStore() {
			EditorTools.OpenAssetStore(Info.storeURL);
		}

		public void OpenReleaseNotes() {
			// The release-notes base comes from the current language's table, so the page opens in
			// English or Japanese.
			Help.BrowseURL(NostalgiaEditor.Localization.GetWord(Words.htUrlReleaseNotes) + Info.documentVersion);
		}

		// パッチはアセットストアに無いので、storeURL がダウンロードページ
		public void OpenDownloadPage() {
			Help.BrowseURL(Info.storeURL);
		}
	}

	/// <summary>
	/// リリースノートの文 (言語ごと)
	/// </summary>
	[Serializable]
	internal sealed class UpdateMessage {
		public string English;
		public string Japanese;

		public string GetText() {
			// Any language other than Japanese falls back to the English text.
			return NostalgiaSettings.currentLanguage == SystemLanguage.Japanese ? Japanese : English;
		}
	}
}
