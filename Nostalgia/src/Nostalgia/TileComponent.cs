/*
 * Base for data attached to a Tile as a hidden ScriptableObject. Every add and lookup method
 * forwards to the owning tile, so components reach their siblings through it. When the tile
 * reference is null, each method returns null instead of throwing.
 */
using System;
using UnityEngine;
using Nostalgia.Internal;
using Localization;

namespace Nostalgia
{
	public class TileComponent : ScriptableObject
	{
		[SerializeField]
		[HideInInspector]
		private Tile _Tile;

		public Tile tile
		{
			get { return _Tile; }
		}

		/// <summary>
		/// Adds the component to the owning tile, not to this object.
		/// </summary>
		public TileComponent AddComponent(Type type)
		{
			return _Tile != null ? _Tile.AddComponent(type) : null;
		}

        public T AddComponent<T>() where T : TileComponent
        {
            return _Tile != null ? _Tile.AddComponent<T>() : null;
        }

		public TileComponent GetComponent(Type type)
		{
			return _Tile != null ? _Tile.GetComponent(type) : null;
		}

		public T GetComponent<T>() where T : class
		{
			return _Tile != null ? _Tile.GetComponent<T>() : null;
		}

		public TileComponent[] GetComponents(Type type)
		{
			return _Tile != null ? _Tile.GetComponents(type) : null;
		}

		public T[] GetComponets<T>() where T : class
		{
			return _Tile != null ? _Tile.GetComponents<T>() : null;
		}

		/// <summary>
		/// The type must derive from TileComponent. The instance is hidden in the hierarchy only,
		/// and its creation is registered for undo.
		/// </summary>
		internal static TileComponent Create(Type type, Tile t)
		{
			var obj = ScriptableObject.CreateInstance(type) as TileComponent;

			obj.hideFlags |= HideFlags.HideInHierarchy;
			obj._Tile = t;

            ComponentUtility.RegisterCreatedObjectUndo(obj, StringTable.GetString90());

			return obj;
		}
	}
}
