/*
 * Lets an object receive a callback through a single OnRelease method.
 */
namespace Nostalgia.Pool
{
	public interface IReleaseReceiver
	{
		void OnRelease();
	}
}
