/*
 * Runs when the project window's naming of a new item ends. It creates an empty TileSet asset at
 * the entered path and then selects it in the project window.
 */
using UnityEditor;
using UnityEditor.ProjectWindowCallback;
using Nostalgia;

namespace NostalgiaEditor
{
	/// <summary>
	/// 名前の入力が終わったら、そのパスに空のTileSetアセットを作る
	/// </summary>
	public class DoCreateTileSetAsset : EndNameEditAction
	{
		public override void Action(int instanceId, string pathName, string resourceFile)
		{
			var tileSet = CreateInstance<TileSet>();
			AssetDatabase.CreateAsset(tileSet, pathName);
			ProjectWindowUtil.ShowCreatedAsset(tileSet);
		}
	}
}
