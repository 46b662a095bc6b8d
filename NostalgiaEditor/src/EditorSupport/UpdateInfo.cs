/*
 * Parses the update-check JSON, decoded as UTF-8, into three optional packages with the
 * data-contract JSON serializer. Members that are absent from the JSON stay null.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace EditorSupport {
	/// <summary>
	/// アップデート確認の結果。サーバーが選んだ、今のバージョンより新しいものだけが入ります (無ければ null)
	/// </summary>
	[Serializable]
	internal sealed class UpdateInfo {
		// 新しいメジャーバージョン (別のアセット)
		public UpdatePackage Upgrade;
		// 同じメジャーバージョンの新しいリリース
		public UpdatePackage Release;
		// 今のリリースへのパッチ
		public UpdatePackage Patch;

		// 形の合わない文は SerializationException
		public static UpdateInfo FromJson(string text) {
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(text))) {
				return (UpdateInfo) new DataContractJsonSerializer(typeof(UpdateInfo)).ReadObject(stream);
			}
		}
	}
}
