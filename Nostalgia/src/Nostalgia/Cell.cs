/*
 * Serializable record of one placed map cell: its map, position, tile, place inside a plane tile,
 * per-quarter parts packed into partsID, and sparse vertex colours. Parts and colours are both
 * addressed by quarter (x, y), with x and y in 0..1. CheckCombineMesh reads both of them to decide
 * whether the cell can be drawn as a single quad. MeshRange records where the cell's geometry sits
 * in its chunk mesh, and cellObject and collider link the cell to scene objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MeshBuffers;
using Localization;

namespace Nostalgia
{
	/// <summary>
	/// マップに配置された1マス。
	/// </summary>
	[Serializable]
	public sealed class Cell
	{
		public Map map;

		public Vector2Int position;

		public Tile tile;

		public int tileIDObsolete;

		/// <summary>
		/// 一枚絵タイル内の位置 (左上から)
		/// </summary>
		public Vector2Int tilePos;

		/// <summary>
		/// 4分割したパーツ番号(0～4)を4bitずつ詰めたもの
		/// </summary>
		public ushort partsID;

		public CellObject cellObject;

		public Collider2D collider;

		[NonSerialized]
		public MeshRange combinableHelper;

		[SerializeField]
		private List<IndexedColor> _VertexColors = new List<IndexedColor>();

		public Cell(Map map, Vector2Int position, Tile tile)
		{
			this.map = map;
			this.position = position;
			this.tile = tile;
			// Holds the tile's index in its tile set, or 0 when there is no tile.
			this.tileIDObsolete = tile != null ? tile.tileSet.IndexOfTile(tile) : 0;
		}

		public Cell(Map map, Cell cell)
		{
			this.map = map;
			position = cell.position;
			tile = cell.tile;
			tileIDObsolete = cell.tileIDObsolete;
			tilePos = cell.tilePos;
			partsID = cell.partsID;
			_VertexColors.AddRange(cell._VertexColors);
		}

		#region parts

		/// <summary>
		/// パーツ番号を取り出す (x:0=左, y:0=上)
		/// </summary>
		public static int GetPartsIndex(ushort partsID, int x, int y)
		{
			// Quarter (x, y) owns bits (y*2+x)*4 to +3. The bottom-right quarter (1,1) reads bits
			// 12–15, so partsID 0x4321 gives 4 there.
			return (partsID >> ((y * 2 + x) * 4)) & 0xF;
		}

		public static ushort SetPartsIndex(ushort partsID, int x, int y, int index)
		{
			// Clears the quarter's four bits, then ORs in the low four bits of index; for example,
			// setting (1,0) to 3 on 0x0000 gives 0x0030.
			int shift = (y * 2 + x) * 4;
			return (ushort)((partsID & ~(0xF << shift)) | ((index & 0xF) << shift));
		}

		public int GetPartsIndex(int x, int y)
		{
			return GetPartsIndex(partsID, x, y);
		}

		public void SetPartsIndex(int x, int y, int index)
		{
			partsID = SetPartsIndex(partsID, x, y, index);
		}

		#endregion parts

		#region vertex color

		// 4分割したパーツ毎の四隅 (0:左上, 1:右上, 2:左下, 3:右下)
		static int ColorIndex(int x, int y, int corner)
		{
			// Gives a value in 0..15; for example, quarter (1,1) corner 2 is 14.
			return (y * 2 + x) * 4 + corner;
		}

		public bool TryGetVertexColor(int x, int y, int corner, out Color color)
		{
			int index = ColorIndex(x, y, corner);
			// Linear search over the stored entries; an absent entry means white, which is also
			// what the out value is set to.
			for (int i = 0, count = _VertexColors.Count; i < count; i++)
			{
				if (_VertexColors[i].index == index)
				{
					color = _VertexColors[i].color;
					return true;
				}
			}
			color = Color.white;
			return false;
		}

		public Color GetVertexColor(int x, int y, int corner)
		{
			Color color;
			TryGetVertexColor(x, y, corner, out color);
			return color;
		}

		/// <summary>
		/// 白以外の色だけを保持する
		/// </summary>
		public void SetVertexColor(int x, int y, int corner, Color color)
		{
			int index = ColorIndex(x, y, corner);
			int found = _VertexColors.FindIndex(c => c.index == index);
			// White is the default, so setting it deletes the entry instead of storing it; the
			// list only ever holds non-white corners.
			if (color == Color.white)
			{
				if (found >= 0)
					_VertexColors.RemoveAt(found);
				return;
			}

			var indexedColor = new IndexedColor() { index = index, color = color };
			if (found >= 0)
				_VertexColors[found] = indexedColor;
			else
				_VertexColors.Add(indexedColor);
		}

		#endregion vertex color

		/// <summary>
		/// 4つのパーツがテクスチャ上で隣り合っていて色が一様なら、1枚の四角形で描けるパーツを返す
		/// </summary>
		public bool CheckCombineMesh(Tile.Type type, out int partsIndex, out Color insideColor)
		{
			partsIndex = GetPartsIndex(0, 0);
			insideColor = Color.white;

			int colorCount = _VertexColors.Count;
			// A uniform tint needs all 16 corners stored. Any count from 1 to 15 means some
			// corners are white and others are not, so the cell cannot be one colour.
			if (colorCount > 0)
			{
				if (colorCount != 16)
					return false;

				insideColor = _VertexColors[0].color;
				for (int i = 1; i < colorCount; i++)
				{
					if (_VertexColors[i].color != insideColor)
						return false;
				}
			}

			// IndexToPos ignores parts for Plane tiles, so any parts layout passes.
			if (type == Tile.Type.Plane)
				return true;

			// Quarters 1..3 are (1,0), (0,1) and (1,1), and each must use the same parts as
			// quarter (0,0).
			for (int i = 1; i < 4; i++)
			{
				if (GetPartsIndex(i % 2, i / 2) != partsIndex)
					return false;
			}

			// 2×3では上下の辺と左右の辺が離れて置かれている
			return type == Tile.Type.TRIPLE || (partsIndex != 1 && partsIndex != 2);
		}

		public void ResetDrawInfo()
		{
			// Zeroes every field of the range, including the combinable flag.
			combinableHelper = default(MeshRange);
		}

		/// <summary>
		/// 削除前に当たり判定を止める (プレイ中の破棄はフレーム末まで遅れるため)
		/// </summary>
		public void PrepareRemove()
		{
			if (collider != null)
			{
				// The collider is recorded before it is disabled, so the change can be undone.
				ComponentUtility.RecordObject(collider, StringTable.GetString44());
				collider.enabled = false;
			}
		}

		/// <summary>
		/// チャンクのメッシュ内でセルが占める範囲
		/// </summary>
		public struct MeshRange : IComparable<MeshRange>, IEquatable<MeshRange>
		{
			public bool combinable;
			public int verticesStart;
			public int verticesCount;
			public int trianglesStart;
			public int trianglesCount;

			/// <summary>
			/// Orders by vertex start, then by triangle start.
			/// </summary>
			public int CompareTo(MeshRange other)
			{
				int result = verticesStart.CompareTo(other.verticesStart);
				return result != 0 ? result : trianglesStart.CompareTo(other.trianglesStart);
			}

			public bool Equals(MeshRange other)
			{
				return combinable == other.combinable
					&& verticesStart == other.verticesStart && verticesCount == other.verticesCount
					&& trianglesStart == other.trianglesStart && trianglesCount == other.trianglesCount;
			}

			public override bool Equals(object obj)
			{
				return obj is MeshRange && Equals((MeshRange)obj);
			}

			/// <summary>
			/// combinable is left out of the hash, so ranges that differ only in that flag still
			/// hash alike; this stays consistent with Equals.
			/// </summary>
			public override int GetHashCode()
			{
				return verticesStart ^ (verticesCount << 8) ^ (trianglesStart << 16) ^ (trianglesCount << 24);
			}

			public override string ToString()
			{
				return string.Format(StringTable.GetString106(), verticesStart, verticesCount, trianglesStart, trianglesCount);
			}
		}
	}
}
