/*
 * Receives the map and the cell whenever a cell is added or removed.
 */
namespace Nostalgia
{
	public interface ITileCallbackReceiver
	{
		void OnAddCell(Map map, Cell cell);

		void OnRemoveCell(Map map, Cell cell);
	}
}
