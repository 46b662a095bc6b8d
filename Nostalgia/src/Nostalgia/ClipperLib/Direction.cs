/*
 * Names two horizontal directions: right to left and left to right.
 */
namespace Nostalgia.ClipperLib
{
	internal enum Direction
	{
		RightToLeft,
		LeftToRight
	}
}
