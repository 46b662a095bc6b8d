/*
 * Selection of cells stored in two forms. The row segments are kept in insertion order and walked
 * by GetPoints and EnumerateSegments. A point set makes Contains fast and lets EnumerateAround
 * exclude selected cells, and AddSegment keeps both forms in step.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Nostalgia
{
	/// <summary>
	/// 横一列の区間の集まりで表したセルの選択範囲。
	/// </summary>
	internal sealed class CellSelection
	{
		private readonly List<Segment> _Segments = new List<Segment>();
		private readonly HashSet<Vector2Int> _Points = new HashSet<Vector2Int>();

		public bool Contains(Vector2Int pos)
		{
			return _Points.Contains(pos);
		}

		public void AddSegment(int y, int xMin, int xMax)
		{
			_Segments.Add(new Segment(y, xMin, xMax));
			for (int x = xMin; x <= xMax; x++)
				_Points.Add(new Vector2Int(x, y));
		}

		/// <summary>
		/// Appends to points without clearing them first.
		/// </summary>
		public void GetPoints(List<Vector2Int> points)
		{
			foreach (var segment in _Segments)
			{
				using (var e = segment.EnumeratePoints())
				{
					while (e.MoveNext())
						points.Add(e.Current);
				}
			}
		}

		public IEnumerable<Segment> EnumerateSegments()
		{
			return _Segments;
		}

		/// <summary>
		/// 選択範囲のすぐ外側を囲むセル (斜めも含む)
		/// </summary>
		public IEnumerable<Vector2Int> EnumerateAround()
		{
			// Lazily scans the three rows around each segment from xMin-1 to xMax+1, skipping
			// selected cells and cells already yielded. A lone segment at y=0, x=2..3 yields 12 -
			// 2 = 10 cells.
			var around = new HashSet<Vector2Int>();
			foreach (var segment in _Segments)
			{
				for (int y = segment.y - 1; y <= segment.y + 1; y++)
				{
					for (int x = segment.xMin - 1; x <= segment.xMax + 1; x++)
					{
						var pos = new Vector2Int(x, y);
						if (!_Points.Contains(pos) && around.Add(pos))
							yield return pos;
					}
				}
			}
		}

		public struct Segment
		{
			public readonly int y;
			public readonly int xMin;
			public readonly int xMax;

			public Segment(int y, int xMin, int xMax)
			{
				this.y = y;
				this.xMin = xMin;
				this.xMax = xMax;
			}

			public IEnumerator<Vector2Int> EnumeratePoints()
			{
				for (int x = xMin; x <= xMax; x++)
					yield return new Vector2Int(x, y);
			}
		}
	}
}
