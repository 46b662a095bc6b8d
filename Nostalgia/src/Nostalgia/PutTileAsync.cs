/*
 * Places one tile on a list of cells supplied by the caller, over several frames. Add must be
 * called for every cell before Process starts, pairing each map point with its tilePos.
 * ProcessCell places one pair and remembers the point. When auto-tiling is on, OnCompleted updates
 * auto-tiles for all remembered points in one call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Nostalgia
{
	/// <summary>
	/// Map.FillTileの非同期版
	/// </summary>
	internal sealed class PutTileAsync : Async
	{
		private readonly Tile _Tile;
		private readonly ushort _PartsID;
		private readonly bool _AutoTiling;
		private readonly bool _IsCreateCellObject;
		private readonly List<Vector2Int> _Points = new List<Vector2Int>();
		private readonly List<Vector2Int> _TilePositions = new List<Vector2Int>();
		/// <summary>
		/// This is a set, so a point added twice is updated only once.
		/// </summary>
		private readonly HashSet<Vector2Int> _AutoTilingPoints = new HashSet<Vector2Int>();

		public PutTileAsync(Map map, Tile tile, ushort partsID, bool autoTiling, bool isCreateCellObject, string title, string undoName)
			: base(map, title, undoName)
		{
			_Tile = tile;
			_PartsID = partsID;
			_AutoTiling = autoTiling;
			_IsCreateCellObject = isCreateCellObject;
		}

		public void Add(Vector2Int pos, Vector2Int tilePos)
		{
			_Points.Add(pos);
			_TilePositions.Add(tilePos);
		}

		protected override int cellCount
		{
			get { return _Points.Count; }
		}

		protected override void ProcessCell(int index)
		{
			map.PutTile(_Points[index], _Tile, _PartsID, _TilePositions[index], false, !_AutoTiling, _IsCreateCellObject);
			_AutoTilingPoints.Add(_Points[index]);
		}

		protected override void OnCompleted()
		{
			if (_AutoTiling)
				map.UpdateAutoTiles(_AutoTilingPoints, false);
		}
	}
}
