/*
 * Receives enter, stay and exit callbacks, each with the CollisionTile involved.
 */
namespace Nostalgia
{
	public interface ITileCollisionReceiver
	{
		void OnCollisionEnter(CollisionTile collisionTile);

		void OnCollisionStay(CollisionTile collisionTile);

		void OnCollisionExit(CollisionTile collisionTile);
	}
}
