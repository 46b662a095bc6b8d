using UnityEditor;
using UnityEngine;
using Nostalgia;

namespace NostalgiaEditor
{
	public class TileSetModificationProcessor : AssetModificationProcessor
	{
		public static AssetDeleteResult OnWillDeleteAsset(string assetPath, RemoveAssetOptions removeAssetOptions)
		{
			var obj = AssetDatabase.LoadAssetAtPath<TileSet>(assetPath);

			if (obj != null)
			{
				obj.OnPreDestroy();
			}

			return AssetDeleteResult.DidNotDelete;
		}
	}
}
