/*
 * Exposes the editor's version from Constants.VERSION and the update-check URL read from
 * EditorPrefs, and opens the store page through EditorTools.
 */
using UnityEditor;

namespace NostalgiaEditor.UpdateCheck {
	/// <summary>
	/// このエディタのバージョンと、アップデート確認の設定
	/// </summary>
	internal static class NostalgiaVersion {
		// アップデート確認の問い合わせ先 (EditorPrefs)。未設定なら確認しません
		const string k_UpdateCheckURLKey = "Nostalgia.UpdateCheckURL";
		const string k_StoreURL = "https://assetstore.unity.com/packages/content/nostalgia";

		public static string version {
			get { return Constants.VERSION; }
		}

		public static string updateCheckURL {
			get { return EditorPrefs.GetString(k_UpdateCheckURLKey, string.Empty); }
		}

		/// <summary>
		/// True for any non-empty stored value; the URL's format is not checked.
		/// </summary>
		public static bool isUpdateCheck {
			get { return !string.IsNullOrEmpty(updateCheckURL); }
		}

		public static void OpenAssetStore() {
			EditorTools.OpenAssetStore(k_StoreURL);
		}
	}
}
