/*
 * Exposes combine and split flags and fills a caller-supplied polygon list for a cell position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Nostalgia
{
	public interface ITileColliderCombinable
	{
		bool isCombine { get; set; }

		bool isSplitMapCollider { get; set; }

		void GetPolygons(Vector2 cellPos, List<List<Vector2>> polygons);
	}
}
