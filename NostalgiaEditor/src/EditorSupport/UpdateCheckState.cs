/*
 * Keeps the result of an update check against the server. Only the raw JSON text is serialized;
 * the parsed UpdateInfo is rebuilt from it. ExecAssetStoreVersionCheckRequest either reuses the
 * stored text, or clears both fields and sends a GET carrying the current version. The text and
 * its parse result are stored only for a successful, well-formed reply, and onDone is called in
 * every case. The query methods read the parsed object, so they report nothing until a check has
 * finished.
 */
using System;
using System.Runtime.Serialization;
using NostalgiaEditor.UpdateCheck;
using UnityEngine;
using UnityEngine.Networking;

namespace EditorSupport {
	/// <summary>
	/// アップデート確認の状態 (NostalgiaEditor.ScriptableSingleton で一つだけ)
	/// </summary>
	internal sealed class UpdateCheckState : ScriptableObject {
		[SerializeField]
		private string _resultText;
		// 空のクラスで戻らないよう、スクリプトの再読み込みでは残さず _resultText から作り直します
		[NonSerialized]
		private UpdateInfo _updateInfo;

		/// <summary>
		/// サーバーに今のバージョンを問い合わせます
		/// </summary>
		/// <param name="onDone">結果が届いたとき (失敗したときも) に呼ばれます</param>
		/// <param name="skipIfChecked">true なら、結果がすでにあるときは問い合わせません</param>
		public void ExecAssetStoreVersionCheckRequest(Action onDone, bool skipIfChecked) {
			if (skipIfChecked && !string.IsNullOrEmpty(_resultText)) {
				// The reuse path parses the stored text again, which restores _updateInfo after a
				// script reload has cleared it.
				_updateInfo = UpdateInfo.FromJson(_resultText);
				onDone();
				return;
			}

			// Both fields are cleared before sending, so every query reports no update while the
			// request is running or after it fails.
			_resultText = null;
			_updateInfo = null;

			var request = UnityWebRequest.Get(NostalgiaVersion.updateCheckURL + "?version=" + NostalgiaVersion.version);
			request.SendWebRequest().completed += operation => {
				if (request.result == UnityWebRequest.Result.Success) {
					try {
						_updateInfo = UpdateInfo.FromJson(request.downloadHandler.text);
						// The text is stored only after parsing succeeds, so a malformed body is
						// never cached for the reuse path.
						_resultText = request.downloadHandler.text;
					} catch (SerializationException) {
						// 形の合わない答えは、結果なし (アップデートなし) のまま
					}
				}
				// The request is disposed inside the callback, after its text has been read, and
				// before onDone runs.
				request.Dispose();
				onDone();
			};
		}

		public string GetUpdateResultText() {
			return _resultText;
		}

		public UpdateInfo GetUpdateInfo() {
			return _updateInfo;
		}

		public bool CanUpgrade() {
			return _updateInfo != null && _updateInfo.Upgrade != null;
		}

		public bool IsRelease() {
			return _updateInfo != null && _updateInfo.Release != null;
		}

		// リリースタブに出すもの (新しいリリースかパッチ) があるか
		public bool HasPatch() {
			return IsRelease() || (_updateInfo != null && _updateInfo.Patch != null);
		}

		// アセットストアで更新できるか
		public bool HasUpdate() {
			// Upgrade or Release counts here. HasPatch counts Release or Patch. Patch alone makes
			// HasNotification true.
			return CanUpgrade() || IsRelease();
		}

		// アセットストアに無いパッチのお知らせがあるか
		public bool HasNotification() {
			return _updateInfo != null && _updateInfo.Patch != null;
		}
	}
}
