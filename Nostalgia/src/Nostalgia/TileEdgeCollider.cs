/*
 * Edge collider settings for a tile: a point list, by default a unit square centred on the cell,
 * optionally closed into a loop. IsDifferentPoints builds the expected point sequence and compares
 * it with the collider's. UpdateColliderProperty writes that sequence only when it differs.
 */
using UnityEngine;
using Nostalgia.Internal;

namespace Nostalgia
{
	[DocumentMenu("TileEdgeCollider")]
	public sealed class TileEdgeCollider : TileCollider<EdgeCollider2D>
	{
		public bool loop = true;
		public Vector2[] points =
		{
			new Vector2(-0.5f, 0.5f),
			new Vector2( 0.5f, 0.5f),
			new Vector2( 0.5f, -0.5f),
			new Vector2(-0.5f, -0.5f),
		};

		bool IsDifferentPoints(EdgeCollider2D edge)
		{
			var pointCount = points.Length;
			var expectedCount = pointCount;

			// Closing a loop appends a copy of the first point. With two or fewer points loop has
			// no effect. For example, 4 points expect 5 collider points, the last equal to
			// points[0].
			if (loop && points.Length > 2)
				expectedCount++;

			var collider_pointCount = edge.pointCount;
			var collider_points = edge.points;

			if (expectedCount != collider_pointCount)
				return true;

			for (int i = 0 ; i < expectedCount ; i++)
			{
				// The modulo maps the extra loop index back to 0. For example, with 4 points, i =
				// 4 gives index 0.
				var index = i % pointCount;

				if (points[index] != collider_points[i])
					return true;
			}

			return false;
		}

		protected sealed override bool UpdateColliderProperty(Collider2D collider)
		{
			var edge = collider as EdgeCollider2D;

			if (IsDifferentPoints(edge))
			{
				if (loop && points.Length > 2)
				{
					var pointCount = points.Length;
					var newPointCount = pointCount + 1;

					var newPoints = new Vector2[newPointCount];

					for (int i = 0 ; i < newPointCount ; i++)
					{
						var index = i % pointCount;
						newPoints[i] = points[index];
					}

					edge.points = newPoints;
				}
				else
				{
					edge.points = points;
				}

				return true;
			}

			return false;
		}

		public override bool IsUpdateCollider(Collider2D collider, Vector2 cellPos)
		{
			if (base.IsUpdateCollider(collider, cellPos))
				return true;

			// The base check has already passed, so the collider is non-null and exactly an
			// EdgeCollider2D.
			var edge = collider as EdgeCollider2D;

			return IsDifferentPoints(edge);
		}
	}
}
