/*
 * Ties the collider component type required by TileColliderBase to the type argument T.
 */
using System;
using UnityEngine;
using Nostalgia.Internal;
using Nostalgia.Pool;

namespace Nostalgia
{
	public class TileCollider<T> : TileColliderBase where T : Collider2D
	{
		protected override Type GetRequireColliderType()
		{
			return typeof(T);
		}
	}
}
