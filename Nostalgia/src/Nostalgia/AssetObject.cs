using UnityEngine;

namespace Nostalgia
{
	/// <summary>
	/// Nostalgiaのアセットの基底クラス
	/// </summary>
	public abstract class AssetObject : ScriptableObject
	{
	}
}
