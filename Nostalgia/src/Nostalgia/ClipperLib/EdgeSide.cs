/*
 * Marks an edge as belonging to the left or the right side.
 */
namespace Nostalgia.ClipperLib
{
	internal enum EdgeSide
	{
		Left,
		Right
	}
}
