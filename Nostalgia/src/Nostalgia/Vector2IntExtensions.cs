/*
 * Adds a Vector2Int extension that returns the vector with both components' signs flipped.
 */
using UnityEngine;

namespace Nostalgia
{
	public static class Vector2IntExtensions
	{
		/// <summary>
		/// 符号を反転したベクトル
		/// </summary>
		public static Vector2Int Negative(this Vector2Int v)
		{
			return new Vector2Int(-v.x, -v.y);
		}
	}
}
