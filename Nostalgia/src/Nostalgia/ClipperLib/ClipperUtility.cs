/*
 * Converts Unity Vector2 polygons to Clipper2 integer paths and back, for polygon operations.
 * Coordinates are multiplied by k_Scale on the way in and divided by it on the way out, so detail
 * finer than one ten-thousandth of a map unit is lost. For example, 0.123456 becomes 1234.56
 * before Point64 rounds it to an integer.
 */
using System.Collections.Generic;
using UnityEngine;
using Clipper2Lib;

namespace Nostalgia.ClipperLib
{
	// Vector2 <-> Clipper2 (fixed point) conversion for the collider union.
	public static class ClipperUtility
	{
		// 1 map unit = 10000 Clipper2 units
		private const double k_Scale = 10000.0;

		// true when the polygon turns counter-clockwise (Y up)
		public static bool Orientation(List<Vector2> polygon)
		{
			return Clipper.IsPositive(ToPath64(polygon));
		}

		private static Point64 ToPoint64(Vector2 point)
		{
			return new Point64(point.x * k_Scale, point.y * k_Scale);
		}

		private static Vector2 ToVector2(Point64 point)
		{
			return new Vector2((float)(point.X / k_Scale), (float)(point.Y / k_Scale));
		}

		private static Path64 ToPath64(List<Vector2> polygon)
		{
			var path = new Path64(polygon.Count);
			for (int i = 0; i < polygon.Count; i++)
				path.Add(ToPoint64(polygon[i]));
			return path;
		}

		public static Paths64 ToPaths64(List<List<Vector2>> polygons)
		{
			var paths = new Paths64(polygons.Count);
			for (int i = 0; i < polygons.Count; i++)
				paths.Add(ToPath64(polygons[i]));
			return paths;
		}

		public static void ToVector2List(Path64 path, List<Vector2> points)
		{
			// Clears the destination first, so one pooled list can be reused for every path.
			points.Clear();
			for (int i = 0; i < path.Count; i++)
				points.Add(ToVector2(path[i]));
		}
	}
}
