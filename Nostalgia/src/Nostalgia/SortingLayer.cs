/*
 * Keeps at most one of itself per GameObject. On Awake, which also runs in edit mode, any copy
 * that is not the first is reported and destroyed at once.
 */
using UnityEngine;
using Localization;

namespace Nostalgia
{
	/// <summary>
	/// 同じGameObjectのRendererのSorting Layerをインスペクタで設定するためのコンポーネント (1つのGameObjectに1つ)
	/// </summary>
	[AddComponentMenu("Nostalgia/SortingLayer")]
	[ExecuteInEditMode]
	public sealed class SortingLayer : MonoBehaviour
	{
		void Awake()
		{
			if (GetComponents<SortingLayer>()[0] != this)
			{
				Debug.LogError(StringTable.GetString84(), gameObject);
				ComponentUtility.DestroyImmediate(this);
			}
		}
	}
}
