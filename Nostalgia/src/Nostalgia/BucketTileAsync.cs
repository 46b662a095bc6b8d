/*
 * Fills a bucket selection with one tile over several frames. The constructor copies the
 * selection's points into a list, and ProcessCell places the tile at one of them. When auto-tiling
 * is on, OnCompleted then refreshes auto-tiles over the whole selection in a single pass.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Nostalgia
{
	/// <summary>
	/// Map.BucketTileの非同期版
	/// </summary>
	internal sealed class BucketTileAsync : Async
	{
		private readonly Tile _Tile;
		private readonly ushort _PartsID;
		private readonly Vector2Int _Origin;
		private readonly bool _AutoTiling;
		private readonly bool _IsCreateCellObject;
		private readonly CellSelection _Selection;
		private readonly List<Vector2Int> _Points = new List<Vector2Int>();

		public BucketTileAsync(Map map, Tile tile, ushort partsID, Vector2Int pos, bool autoTiling, bool isCreateCellObject, CellSelection selection, string title, string undoName)
			: base(map, title, undoName)
		{
			_Tile = tile;
			_PartsID = partsID;
			_Origin = pos;
			_AutoTiling = autoTiling;
			_IsCreateCellObject = isCreateCellObject;
			_Selection = selection;
			selection.GetPoints(_Points);
		}

		protected override int cellCount
		{
			get { return _Points.Count; }
		}

		protected override void ProcessCell(int index)
		{
			var pos = _Points[index];
			// This is the offset from the fill origin with y negated, so that tilePos grows
			// downward like Cell.tilePos: origin (5,5) and pos (7,3) give (2,2).
			var tilePos = pos - _Origin;
			tilePos.y = -tilePos.y;
			map.PutTile(pos, _Tile, _PartsID, tilePos, false, !_AutoTiling, _IsCreateCellObject);
		}

		protected override void OnCompleted()
		{
			if (_AutoTiling)
				map.UpdateRegionAutoTiles(_Selection);
		}
	}
}
