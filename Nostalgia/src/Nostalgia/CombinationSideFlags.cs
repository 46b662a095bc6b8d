/*
 * Flags with one bit for each of eight surrounding positions; values combine with bitwise OR.
 */
using System;

namespace Nostalgia
{
	[Flags]
	public enum CombinationSideFlags
	{
		None = 0,
		TopLeft = 1,
		TopCenter = 2,
		TopRight = 4,
		CenterLeft = 8,
		CenterRight = 16,
		BottomLeft = 32,
		BottomCenter = 64,
		BottomRight = 128,
		/// <summary>
		/// 255 = 1 + 2 + 4 + 8 + 16 + 32 + 64 + 128, so every position bit is set.
		/// </summary>
		All = 255
	}
}
