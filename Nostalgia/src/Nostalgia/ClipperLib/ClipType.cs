/*
 * Names the four boolean set operations a polygon clip can perform.
 */
namespace Nostalgia.ClipperLib
{
	public enum ClipType
	{
		Intersection,
		Union,
		Difference,
		Xor
	}
}
