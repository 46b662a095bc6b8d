/*
 * Before Unity deletes an asset, calls OnPreDestroy on it if it loads as a TileSet; returning
 * DidNotDelete leaves the deletion itself to Unity.
 */
using UnityEditor;
using UnityEngine;
using Nostalgia;

namespace NostalgiaEditor
{
	public class TileSetModificationProcessor : AssetModificationProcessor
	{
		public static AssetDeleteResult OnWillDeleteAsset(string assetPath, RemoveAssetOptions removeAssetOptions)
		{
			var tileSet = AssetDatabase.LoadAssetAtPath<TileSet>(assetPath);

			if (tileSet != null)
			{
				tileSet.OnPreDestroy();
			}

			return AssetDeleteResult.DidNotDelete;
		}
	}
}
