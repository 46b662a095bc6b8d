/*
 * Child GameObject that stands at one cell's centre under the map's transform. CreateInstance
 * builds it on the map's layer, links it to the map and sets its position through the property.
 * The property records the transform for undo and moves it via Map.MapPointToLocalPoint.
 */
using UnityEngine;
using Localization;

namespace Nostalgia
{
	/// <summary>
	/// セル毎に作られる子GameObject。セルのコライダーを持つ。
	/// </summary>
	[AddComponentMenu("")]
	[DontMove(true)]
	public sealed class CellObject : MonoBehaviour
	{
		[SerializeField]
		private Map _Map;

		[SerializeField]
		private Vector2Int _Position;

		/// <summary>
		/// セルの位置。変更するとセルの中心に移動する。
		/// </summary>
		public Vector2Int position
		{
			get { return _Position; }
			set
			{
				ComponentUtility.RecordObject(transform, StringTable.GetString0());
				_Position = value;
				transform.localPosition = _Map.MapPointToLocalPoint(value, true);
				ComponentUtility.SetDirty(transform);
			}
		}

		internal static CellObject CreateInstance(Map map, Vector2Int position)
		{
			var go = new GameObject(StringTable.GetString1() + position, typeof(CellObject));
			go.layer = map.gameObject.layer;

			var transform = go.transform;
			transform.SetParent(map.transform, false);

			var cellObject = go.GetComponent<CellObject>();
			// _Map must be set before position, because the setter uses it to place the transform.
			cellObject._Map = map;
			cellObject.position = position;

			ComponentUtility.RegisterCreatedObjectUndo(go, StringTable.GetString2());

			return cellObject;
		}

		/// <summary>
		/// GameObjectごと破棄する
		/// </summary>
		public void Discard()
		{
			ComponentUtility.Destroy(gameObject);
		}
	}
}
