/*
 * Serializable block of width by height cells cut from a map. The copy constructor builds fresh
 * Stamp.Cell objects for the given map, so edits to the copy's cells leave the source untouched.
 * The tiles themselves stay shared references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Nostalgia
{
	/// <summary>
	/// マップから切り取ったセルの並び。
	/// </summary>
	[Serializable]
	public sealed class Stamp
	{
		public Map map;

		public int width;

		public int height;

		public List<Cell> cells = new List<Cell>();

		public Stamp()
		{
		}

		public Stamp(Map map, Stamp stamp)
		{
			this.map = map;
			width = stamp.width;
			height = stamp.height;
			for (int i = 0, count = stamp.cells.Count; i < count; i++)
			{
				var cell = stamp.cells[i];
				cells.Add(new Cell()
				{
					position = cell.position,
					tile = cell.tile,
					tilePos = cell.tilePos,
					partsID = cell.partsID,
				});
			}
		}

		/// <summary>
		/// スタンプ内の1マス
		/// </summary>
		[Serializable]
		public sealed class Cell
		{
			/// <summary>
			/// スタンプ左下からの位置
			/// </summary>
			public Vector2Int position;

			public Tile tile;

			public Vector2Int tilePos;

			public ushort partsID;
		}
	}
}
