/*
 * Pastes a TileComponent copied from an inspector title bar onto a tile as a new component; call
 * IsCopiedComponent first, since PasteComponentAsNew calls GetType on the copied object and needs
 * it to be set.
 */
using System.Reflection;
using Nostalgia;

namespace NostalgiaEditor
{
	/// <summary>
	/// インスペクタのタイトルバーでコピーされたTileComponentを、タイルに新しいコンポーネントとして貼り付ける
	/// </summary>
	public static class TileComponentUtility
	{
		/// <summary>
		/// Reflection handle on the private _Tile field, used to point each pasted component at its
		/// new tile.
		/// </summary>
		private static readonly FieldInfo _fieldTile = typeof(TileComponent).GetField("_Tile", BindingFlags.NonPublic | BindingFlags.Instance);

		public static bool IsCopiedComponent()
		{
			return UnityEditorBridge.ComponentUtilityBridge.copiedComponent is TileComponent;
		}

		public static void PasteComponentAsNew(Tile tile)
		{
			var copied = UnityEditorBridge.ComponentUtilityBridge.copiedComponent;

			using (new ComponentUtility.InEditorScope())
			{
				var component = tile.AddComponent(copied.GetType());
				UnityEditorInternal.ComponentUtility.PasteComponentValues(component);

				// 値と一緒にコピー元のタイルも写るため、貼り付け先に戻す
				_fieldTile.SetValue(component, tile);
			}
		}
	}
}
