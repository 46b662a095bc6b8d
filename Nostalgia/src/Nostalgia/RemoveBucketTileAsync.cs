/*
 * Clears every cell of a bucket selection over several frames. The constructor takes a snapshot of
 * the selection's points, and ProcessCell removes the tile at one of them. When auto-tiling is on,
 * OnCompleted then refreshes auto-tiles across the selection once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Nostalgia
{
	/// <summary>
	/// Map.RemoveBucketTileの非同期版
	/// </summary>
	internal sealed class RemoveBucketTileAsync : Async
	{
		private readonly bool _AutoTiling;
		private readonly CellSelection _Selection;
		private readonly List<Vector2Int> _Points = new List<Vector2Int>();

		public RemoveBucketTileAsync(Map map, bool autoTiling, CellSelection selection, string title, string undoName)
			: base(map, title, undoName)
		{
			_AutoTiling = autoTiling;
			_Selection = selection;
			selection.GetPoints(_Points);
		}

		protected override int cellCount
		{
			get { return _Points.Count; }
		}

		protected override void ProcessCell(int index)
		{
			map.RemoveTile(_Points[index], false);
		}

		protected override void OnCompleted()
		{
			if (_AutoTiling)
				map.UpdateRegionAutoTiles(_Selection);
		}
	}
}
