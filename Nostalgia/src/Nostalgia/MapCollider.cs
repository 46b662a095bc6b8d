/*
 * Component added to the map's own GameObject for one block position and one tile. It keeps a list
 * of cell positions and a PolygonCollider2D on the same GameObject. AddCell and RemoveCell change
 * the list and set dirty. UpdateCollider asks the tile's combinable collider for each cell's
 * polygons, unions them with Clipper2 and writes the resulting outlines as collider paths. Discard
 * removes both components.
 */
using System.Collections.Generic;
using UnityEngine;
using Clipper2Lib;
using Nostalgia.ClipperLib;
using Nostalgia.Pool;
using Localization;

namespace Nostalgia
{
	/// <summary>
	/// 結合可能なタイルコライダーのセルを1ブロック毎にまとめたPolygonCollider2D
	/// </summary>
	[AddComponentMenu("")]
	public sealed class MapCollider : MonoBehaviour
	{
		[SerializeField]
		private Map _Map;

		[SerializeField]
		private Vector2Int _Position;

		[SerializeField]
		private Tile _Tile;

		[SerializeField]
		private PolygonCollider2D _PolygonCollider;

		[SerializeField]
		private List<Vector2Int> _Cells = new List<Vector2Int>();

		/// <summary>
		/// Set whenever the cell list changes. Not serialized, so it is false again after a reload.
		/// </summary>
		[System.NonSerialized]
		public bool dirty;

		/// <summary>
		/// Set true at creation; not serialized.
		/// </summary>
		[System.NonSerialized]
		public bool needsRebuild;

		public Map map
		{
			get { return _Map; }
		}

		public Vector2Int position
		{
			get { return _Position; }
		}

		public Tile tile
		{
			get { return _Tile; }
		}

		public PolygonCollider2D polygonCollider
		{
			get { return _PolygonCollider; }
		}

		public bool hasCells
		{
			get { return _Cells.Count > 0; }
		}

		/// <summary>
		/// セルが属するブロックの位置（チャンクと同じ区切り）
		/// </summary>
		public static Vector2Int CellToColliderPos(Cell cell)
		{
			// Uses the same division as Chunk.CellToChunkPos, so a collider block always matches
			// one chunk.
			return Chunk.CellToChunkPos(cell);
		}

		internal static MapCollider CreateInstance(Map map, Vector2Int position, Tile tile)
		{
			var gameObject = map.gameObject;

			// Both components go on the map's GameObject, so one map can carry several MapCollider
			// and PolygonCollider2D pairs, with each MapCollider holding its own reference.
			var mapCollider = ComponentUtility.AddComponent<MapCollider>(gameObject);
			ComponentUtility.RecordObject(mapCollider, StringTable.GetString77());

			mapCollider._Map = map;
			mapCollider._Position = position;
			mapCollider._Tile = tile;
			mapCollider._PolygonCollider = ComponentUtility.AddComponent<PolygonCollider2D>(gameObject);
			// Starts with no paths until UpdateCollider fills it.
			mapCollider._PolygonCollider.pathCount = 0;
			mapCollider.needsRebuild = true;
			mapCollider.SetupHideFlags();

			ComponentUtility.SetDirty(mapCollider);

			return mapCollider;
		}

		public bool Contains(Cell cell)
		{
			// Linear search over the stored positions.
			return _Cells.Contains(cell.position);
		}

		internal void AddCell(Cell cell)
		{
			_Cells.Add(cell.position);
			dirty = true;
			ComponentUtility.SetDirty(this);
		}

		internal void RemoveCell(Cell cell)
		{
			if (_Cells.Remove(cell.position))
			{
				dirty = true;
				ComponentUtility.SetDirty(this);
			}
		}

		void GetPolygons(ITileColliderCombinable combinable, Vector2Int cellPos, List<List<Vector2>> polygons)
		{
			using (new ProfilerScope(StringTable.GetString69()))
			{
				// Polygons are built around the cell centre in map-local space, the same point a
				// CellObject sits at.
				Vector2 center = _Map.MapPointToLocalPoint(cellPos, true);
				combinable.GetPolygons(center, polygons);
			}
		}

		static void DoClipPolygons(List<List<Vector2>> polygons, Paths64 solution)
		{
			using (new ProfilerScope(StringTable.GetString70()))
			{
				var clipper = new Clipper64();
				// Collinear points are dropped. Two unit squares side by side therefore merge into
				// one four-corner rectangle, without keeping the points where their shared edge
				// met the outline.
				clipper.PreserveCollinear = false;

				using (new ProfilerScope(StringTable.GetString71()))
				{
					clipper.AddSubject(ClipperUtility.ToPaths64(polygons));
				}

				using (new ProfilerScope(StringTable.GetString72()))
				{
					// The NonZero union fills every area covered by any polygon wound the same
					// way, so overlapping or touching cells collapse into one outline.
					clipper.Execute(Clipper2Lib.ClipType.Union, FillRule.NonZero, solution);
				}
			}
		}

		/// <summary>
		/// 登録されたセルのポリゴンを結合してPolygonCollider2Dに書き込む。
		/// rebuildの時はタイルコライダーのマテリアルとトリガーも反映する。
		/// </summary>
		internal void UpdateCollider(bool rebuild)
		{
			using (new ProfilerScope(StringTable.GetString73()))
			{
				var tileCollider = _Tile != null ? _Tile.tileCollider : null;

				// Material and trigger are copied only on rebuild and only when the tile has a
				// collider; otherwise the existing settings stay.
				if (rebuild && tileCollider != null)
				{
					_PolygonCollider.sharedMaterial = tileCollider.physicsMaterial;
					_PolygonCollider.isTrigger = tileCollider.isTrigger;
				}

				List<List<Vector2>> polygons;
				using (CollectionPool<List<List<Vector2>>, List<Vector2>>.Get(out polygons))
				{
					// A tile collider that is not combinable adds no polygons, which leads to the
					// paths being cleared below.
					var combinable = tileCollider as ITileColliderCombinable;
					if (combinable != null)
					{
						using (new ProfilerScope(StringTable.GetString74()))
						{
							for (int i = 0, count = _Cells.Count; i < count; i++)
								GetPolygons(combinable, _Cells[i], polygons);
						}
					}

					// With no polygons, all paths are cleared instead of running the clipper on
					// nothing.
					if (polygons.Count == 0)
					{
						using (new ProfilerScope(StringTable.GetString75()))
						{
							_PolygonCollider.pathCount = 0;
						}
					}
					else
					{
						var solution = new Paths64();
						DoClipPolygons(polygons, solution);

						using (new ProfilerScope(StringTable.GetString76()))
						{
							List<Vector2> points;
							using (CollectionPool<List<Vector2>, Vector2>.Get(out points))
							{
								var pathCount = solution.Count;
								// The path count is set first so that SetPath can fill indices
								// 0..pathCount-1. Each outline or hole returned by the union
								// becomes one path.
								_PolygonCollider.pathCount = pathCount;
								for (int i = 0; i < pathCount; i++)
								{
									ClipperUtility.ToVector2List(solution[i], points);
									_PolygonCollider.SetPath(i, points);
								}
							}
						}

						// The per-cell polygon lists are handed back to the pool here, and the
						// outer list goes back when its using block ends. The empty branch has no
						// inner lists to release.
						for (int i = 0, count = polygons.Count; i < count; i++)
							CollectionPool<List<Vector2>, Vector2>.Release(polygons[i]);
					}
				}

				// Marked dirty on both branches, including the one that cleared the paths.
				ComponentUtility.SetDirty(_PolygonCollider);
			}
		}

		internal void SetupHideFlags()
		{
			hideFlags |= HideFlags.HideInInspector;

			if (_PolygonCollider != null)
			{
				// NotEditable is removed while the collider is hidden from the inspector.
				_PolygonCollider.hideFlags &= ~HideFlags.NotEditable;
				_PolygonCollider.hideFlags |= HideFlags.HideInInspector;
			}
		}

		internal void SetActive(bool value)
		{
			if (_PolygonCollider != null)
				_PolygonCollider.enabled = value;
		}

		void DestroySubComponents()
		{
			using (new ProfilerScope(StringTable.GetString78()))
			{
				if (_PolygonCollider != null)
				{
					ComponentUtility.Destroy(_PolygonCollider);
					_PolygonCollider = null;
				}
			}
		}

		internal void Discard()
		{
			using (new ProfilerScope(StringTable.GetString79()))
			{
				// Recorded for undo before anything is destroyed. The polygon collider goes first,
				// while this component still holds its reference.
				ComponentUtility.RecordObject(this, StringTable.GetString80());
				DestroySubComponents();
				ComponentUtility.Destroy(this);
			}
		}
	}
}
