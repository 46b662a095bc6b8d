using UnityEngine;

namespace Nostalgia
{
	/// <summary>
	/// int型のフィールドをSorting Layerの選択欄で表示する
	/// </summary>
	public sealed class SortingLayerFieldAttribute : PropertyAttribute
	{
	}
}
