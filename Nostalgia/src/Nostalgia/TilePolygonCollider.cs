/*
 * Polygon collider settings for a tile, held as one or more paths that each default to a unit
 * square. The collider is rewritten only when its path count or any point differs. GetPolygons
 * instead gives ITileColliderCombinable callers the paths shifted to a cell position, with a
 * single winding direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Nostalgia.Pool;
using Nostalgia.ClipperLib;
using Nostalgia.Internal;

namespace Nostalgia
{	
	[DocumentMenu("TilePolygonCollider")]
	public sealed class TilePolygonCollider : TileCollider<PolygonCollider2D>, ITileColliderCombinable
	{
		[Serializable]
		public class Path
		{
			public Vector2[] points = new Vector2[]
			{
				new Vector2(-0.5f, 0.5f),
				new Vector2( 0.5f, 0.5f),
				new Vector2( 0.5f, -0.5f),
				new Vector2(-0.5f, -0.5f),
			};
		}

		/// <summary>
		/// FormerlySerializedAs keeps values that were saved under the older field name.
		/// </summary>
		[SerializeField]
		[FormerlySerializedAs("isCombine")]
		private bool _IsCombine;

		public bool isCombine
		{
			get { return _IsCombine; }
			set { _IsCombine = value; }
		}

		[SerializeField]
		[FormerlySerializedAs("isSplitMapCollider")]
		private bool _IsSplitMapCollider = true;

		public bool isSplitMapCollider
		{
			get { return _IsSplitMapCollider; }
			set { _IsSplitMapCollider = value; }
		}

		public Path[] paths = new Path[] { new Path() };

		bool IsDifferencePaths(PolygonCollider2D c)
		{
			if (paths.Length != c.pathCount)
				return true;

		    var pathsLength = paths.Length;
		    for (int i = 0 ; i < pathsLength ; i++)
            {
                var path1 = paths[i];

                List<Vector2> path2;
                // The using block returns the borrowed list to the pool even when an early return
                // leaves the loop.
                using (CollectionPool<List<Vector2>, Vector2>.Get(out path2))
                {
                    c.GetPath(i, path2);

                    var pointCount = path1.points.Length;
                    if (pointCount != path2.Count)
                        return true;

                    for (int j = 0; j < pointCount; j++)
                    {
                        if (path1.points[j] != path2[j])
                            return true;
                    }
                }
			}

			return false;
		}

		public void GetPolygons(Vector2 cellPos, List<List<Vector2>> polygons)
		{
			// Unlike collider offsets, these points are absolute: for example, point (0.5, 0.5) at
			// cell (2, 1) with zero offset becomes (2.5, 1.5).
			var offs = cellPos + offset;

			foreach (var p in paths)
			{
				// These pooled lists are not released here; the caller that receives them in
				// polygons becomes responsible for them.
				var list = CollectionPool<List<Vector2>, Vector2>.Get();

				var pointCount = p.points.Length;
				for (int j = 0; j < pointCount; j++)
					list.Add(p.points[j] + offs);

				// Paths for which Orientation returns false are reversed, so every polygon has the
				// same winding whatever order its points were entered in.
				if (!ClipperUtility.Orientation(list))
					list.Reverse();

				polygons.Add(list);
			}
		}

		protected sealed override bool UpdateColliderProperty(Collider2D collider)
		{
            var polygon = collider as PolygonCollider2D;

            if (IsDifferencePaths(polygon))
			{
                var pathCount = paths.Length;
                // pathCount is set before SetPath so that every index written below exists.
                polygon.pathCount = pathCount;

                for (int i = 0; i < pathCount; i++)
                {
                    var p = paths[i];
                    polygon.SetPath(i, p.points);
                }

                return true;
			}

			return false;
		}

		public override bool IsUpdateCollider(Collider2D collider, Vector2 cellPos)
		{
			if (base.IsUpdateCollider(collider, cellPos))
				return true;

			var polygon = collider as PolygonCollider2D;

			return IsDifferencePaths(polygon);
		}
	}
}
