/*
 * Removes a list of cells collected by the caller, over several frames; Add fills the list before
 * Process runs. Only positions whose removal returned true are queued. When auto-tiling is on,
 * OnCompleted updates auto-tiles for those positions once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Nostalgia
{
	/// <summary>
	/// Map.RemoveRectangleTileの非同期版
	/// </summary>
	internal sealed class RemoveTileAsync : Async
	{
		private readonly bool _AutoTiling;
		private readonly List<Cell> _Cells = new List<Cell>();
		private readonly HashSet<Vector2Int> _AutoTilingPoints = new HashSet<Vector2Int>();

		public RemoveTileAsync(Map map, bool autoTiling, string title, string undoName)
			: base(map, title, undoName)
		{
			_AutoTiling = autoTiling;
		}

		public void Add(Cell cell)
		{
			_Cells.Add(cell);
		}

		protected override int cellCount
		{
			get { return _Cells.Count; }
		}

		protected override void ProcessCell(int index)
		{
			var cell = _Cells[index];
			if (map.RemoveTile(cell, false))
				_AutoTilingPoints.Add(cell.position);
		}

		protected override void OnCompleted()
		{
			if (_AutoTiling)
				map.UpdateAutoTiles(_AutoTilingPoints, false);
		}
	}
}
