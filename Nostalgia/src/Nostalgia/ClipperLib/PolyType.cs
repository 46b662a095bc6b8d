/*
 * Tags an input polygon as either the subject or the clip operand.
 */
namespace Nostalgia.ClipperLib
{
	public enum PolyType
	{
		Subject,
		Clip
	}
}
