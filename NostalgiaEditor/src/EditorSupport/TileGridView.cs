/*
 * Grid view listing the tiles of the assigned tileSet: the count is zero while tileSet is null,
 * each cell draws its tile, and clicking a cell stores that tile in currentTile, which then
 * decides which cell is highlighted.
 */
using System;
using UnityEngine;
using Nostalgia;
using NostalgiaEditor;
using App.Resources;

namespace EditorSupport
{
	/// <summary>
	/// TileSet内のタイル一覧
	/// </summary>
	[Serializable]
	internal class TileGridView : ItemGridBase
	{
		public TileSet tileSet;
		public Tile currentTile;

		public TileGridView()
		{
			titleContent = EditorTools.GetContent(StringResources.StringResource442());
		}

		protected override int GetItemCount()
		{
			if(tileSet == null)
			{
				return 0;
			}
			return tileSet.tileCount;
		}

		protected override bool IsItemSelected(int index)
		{
			return tileSet.GetTile(index) == currentTile;
		}

		protected override void SelectItem(int index)
		{
			currentTile = tileSet.GetTile(index);
		}

		protected override void DrawItem(Rect rect, int index)
		{
			var tile = tileSet.GetTile(index);
			EditorTools.DrawTile(rect, tile);
		}
	}
}
