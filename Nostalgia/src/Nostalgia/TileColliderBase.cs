/*
 * Describes a tile's 2D collider as a hidden ScriptableObject owned by a Tile, and keeps real
 * Collider2D components matching it. IsUpdateCollider reports whether a collider differs from
 * these settings. UpdateCollider swaps in a collider of the right type on the right object, copies
 * material, trigger flag and offset, and lets subclasses copy shape data. It reports through
 * changed whether anything was written. Inspector edits are merged by QueueRefresh into one
 * delayed Commit that tells the tile its collider changed.
 */
using System;
using UnityEngine;
using Nostalgia.Pool;
using Localization;

namespace Nostalgia
{
	public abstract class TileColliderBase : ScriptableObject
	{
		[SerializeField]
		[HideInInspector]
		private Tile _Tile;

		public Vector2 offset = Vector2.zero;

		public PhysicsMaterial2D physicsMaterial;

		public bool isTrigger;

		public Tile tile
		{
			get { return _Tile; }
		}

		protected virtual bool UpdateColliderProperty(Collider2D collider) { return false; }

		public virtual bool IsUpdateCollider(Collider2D collider, Vector2 cellPos)
		{
			if (collider == null)
				return true;

			if (collider.sharedMaterial != physicsMaterial)
				return true;

			if (collider.isTrigger != isTrigger)
				return true;

			// The collider's offset stores the cell position plus this offset, so the cell
			// position is subtracted before comparing. For example, offset (0.5, 0) at cell (3, 2)
			// expects a collider offset of (3.5, 2).
			if (collider.offset - cellPos != offset)
				return true;

            // The type must match exactly, so a subclass of the required type also counts as
            // different.
            if (collider.GetType() != GetRequireColliderType())
                return true;
				
			return false;
		}

		protected abstract Type GetRequireColliderType();

        public Collider2D UpdateCollider(Collider2D collider, GameObject colliderObject, Vector2 pos, bool isCellObject, out bool changed)
        {
            using (new ProfilerScope(StringTable.GetString85()))
            {
                changed = false;

                var requireType = GetRequireColliderType();
                // A new component is added when the collider is missing, has another type, or sits
                // on a different GameObject than the target.
                if (collider == null || collider.GetType() != requireType || collider.gameObject != colliderObject)
                {
                    using (new ProfilerScope(StringTable.GetString86()))
                    {
                        collider = ComponentUtility.AddComponent(colliderObject, requireType) as Collider2D;
                        changed = true;
                    }
                }

                ComponentUtility.RecordObject(collider, StringTable.GetString63());

                using (new ProfilerScope(StringTable.GetString87()))
                {
                    // Colliders on cell objects stay visible but read-only in the inspector; all
                    // others are hidden from it.
                    if (isCellObject)
                    {
                        collider.hideFlags &= ~HideFlags.HideInInspector;
                        collider.hideFlags |= HideFlags.NotEditable;
                    }
                    else
                    {
                        collider.hideFlags &= ~HideFlags.NotEditable;
                        collider.hideFlags |= HideFlags.HideInInspector;
                    }

                    if (collider.sharedMaterial != physicsMaterial)
                    {
                        collider.sharedMaterial = physicsMaterial;
                        changed = true;
                    }

                    if (collider.isTrigger != isTrigger)
                    {
                        collider.isTrigger = isTrigger;
                        changed = true;
                    }

                    // This is the same sum that IsUpdateCollider expects, so a collider written
                    // here compares equal afterwards.
                    var newOffset = offset + pos;
                    if (collider.offset != newOffset)
                    {
                        collider.offset = newOffset;
                        changed = true;
                    }

                    using (new ProfilerScope(StringTable.GetString88()))
                    {
                        // Subclass shape data is applied after the shared properties, and it only
                        // raises changed when the subclass reports a write.
                        if (UpdateColliderProperty(collider))
                            changed = true;
                    }
                }

                // The collider is marked dirty on every call, even when changed stays false.
                ComponentUtility.SetDirty(collider);

                return collider;
            }
        }

		/// <summary>
		/// The type must derive from TileColliderBase. The instance is hidden from both hierarchy
		/// and inspector, and its creation is registered for undo.
		/// </summary>
		internal static TileColliderBase Create(Type type, Tile t)
		{
			var obj = ScriptableObject.CreateInstance(type) as TileColliderBase;
			obj.hideFlags |= HideFlags.HideInHierarchy | HideFlags.HideInInspector;
			obj._Tile = t;

			ComponentUtility.RegisterCreatedObjectUndo(obj, StringTable.GetString89());

			return obj;
		}

		protected virtual void OnValidate()
		{
			QueueRefresh();
		}

        /// <summary>
        /// Prevents a second Commit from being scheduled while one is pending, so many OnValidate
        /// calls before the delayed call produce one refresh.
        /// </summary>
        bool isReserveCommitLater;
		internal void QueueRefresh()
        {
            if (isReserveCommitLater)
                return;

            isReserveCommitLater = true;

            using (new ComponentUtility.InEditorScope())
            {
                ComponentUtility.DelayCall(Commit);
            }
        }

        void Commit()
        {
            // Without an owning tile the commit only clears the flag, which still lets later edits
            // schedule a new one.
            if (_Tile != null)
            {
                _Tile.ChangedCollider();
                ComponentUtility.QueuePlayerLoopUpdate();
            }

            isReserveCommitLater = false;
        }
	}
}
