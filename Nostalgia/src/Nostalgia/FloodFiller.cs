/*
 * Scanline flood fill that builds a CellSelection from a start cell. Instances are pooled, so map
 * must be set before FillToSearch is called, and OnRelease clears both map and the stack.
 */
using System.Collections.Generic;
using UnityEngine;
using Nostalgia.Pool;

namespace Nostalgia
{
	/// <summary>
	/// 塗りつぶし範囲の探索 (GenericPoolで使い回す)
	/// </summary>
	internal sealed class FloodFiller : IReleaseReceiver
	{
		public Map map;

		private readonly Stack<Vector2Int> _Stack = new Stack<Vector2Int>();

		/// <summary>
		/// 開始セルと同じタイル(空も含む)で繋がったマップ内のセルを横一列ずつ選択する
		/// </summary>
		public void FillToSearch(Vector2Int start, CellSelection selection)
		{
			var target = map.GetTile(start);

			_Stack.Push(start);
			while (_Stack.Count > 0)
			{
				var pos = _Stack.Pop();
				// Rows push cells that may already be selected, so this check is what stops the
				// fill from revisiting rows.
				if (selection.Contains(pos) || !IsTarget(pos, target))
					continue;

				int xMin = pos.x, xMax = pos.x;
				while (IsTarget(new Vector2Int(xMin - 1, pos.y), target))
					xMin--;
				while (IsTarget(new Vector2Int(xMax + 1, pos.y), target))
					xMax++;

				selection.AddSegment(pos.y, xMin, xMax);

				// Every cell above and below the run is pushed; cells that don't match are dropped
				// when they are popped.
				for (int x = xMin; x <= xMax; x++)
				{
					_Stack.Push(new Vector2Int(x, pos.y + 1));
					_Stack.Push(new Vector2Int(x, pos.y - 1));
				}
			}
		}

		bool IsTarget(Vector2Int pos, Tile target)
		{
			return map.IsInside(pos) && map.GetTile(pos) == target;
		}

		void IReleaseReceiver.OnRelease()
		{
			map = null;
			_Stack.Clear();
		}
	}
}
