/*
 * Asset holding an ordered list of tiles and the set of maps that use it. Cells and stamps passed
 * to ReattachCell or ReattachStamp are re-pointed by index to this set's tiles. Before
 * deserialization finishes they are queued in pooled lists and fixed in OnAfterDeserialize; after
 * that they are fixed at once. Adding, inserting and removing tiles go through the undo helpers
 * and mark the asset dirty. Removing a tile also clears its cells from every attached map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Nostalgia.Pool;
using Nostalgia.Internal;
using Localization;

namespace Nostalgia
{
	[HelpURL("https://tilemap-docs.example/inspector/assets/Classes/tileset.html")]
	[DocumentMenu("TileSet")]
	[DocumentManual("/manual/tileset/_index.md")]
	public sealed class TileSet : AssetObject, ISerializationCallbackReceiver
	{
		[DocumentOrder(0)]
		public Material material;

        /// <summary>
        /// Not serialized, so its contents come only from AttachMap and DetachMap calls.
        /// </summary>
        [NonSerialized]
        private HashSet<Map> ownedMap = new HashSet<Map>();

        /// <summary>
        /// Becomes true only at the end of OnAfterDeserialize; until then reattach calls are
        /// deferred.
        /// </summary>
        [NonSerialized]
        private bool isDeserialized;
        [NonSerialized]
        private List<Cell> deserializeCells;
        [NonSerialized]
        private List<Stamp> deserializeStamps;

		[DocumentOrder(2)]
		[SerializeField]
		private List<Tile> _Tiles = new List<Tile>();

		public int tileCount
		{
			get { return _Tiles.Count; }
		}

		/// <summary>
		/// An out-of-range index returns null instead of throwing.
		/// </summary>
		public Tile GetTile(int index)
        {
			if (0 <= index && index < _Tiles.Count)
            {
                return _Tiles[index];
			}

			return null;
		}
		
		public Tile FindTile(string name)
		{
			var count = _Tiles.Count;
			for (int index = 0 ; index < count; ++index)
			{
				var t = _Tiles[index];
				// If several tiles share a name, the first in list order is returned.
				if (t.name == name)
					return t;
			}
			return null;
		}

		public int IndexOfTile(Tile tile)
		{
            return _Tiles.IndexOf(tile);
		}

        void Fix(Cell cell)
        {
            var map = cell.map;
			// The index comes from the tile's position in its own set, or from the stored obsolete
			// ID when the cell has no tile. The cell then gets the tile at that same position
			// here; for example, index 3 in the old set maps to _Tiles[3].
			var index = cell.tile != null ? cell.tile.tileSet.IndexOfTile(cell.tile) : cell.tileIDObsolete;

			if (0 <= index && index < _Tiles.Count)
            {
                // The removed and added notifications bracket the swap, so the map sees the cell
                // leave with its old tile and come back with the new one.
                map.NotifyCellRemoved(cell);
                cell.tileIDObsolete = index;
                cell.tile = _Tiles[index];
                map.UpdateCollider(cell);
                map.NotifyCellAdded(cell);
            }
            else
            {
                // A cell whose index has no matching tile is removed from its map.
                map.RemoveTile(cell, false);
            }

            map.SetDirty(false);
        }

        internal void AttachMap(Map map)
        {
            // Adding the same map twice leaves a single entry.
            if (!ownedMap.Contains(map))
                ownedMap.Add(map);
        }

        internal void DetachMap(Map map)
        {
            ownedMap.Remove(map);
        }

        public void ReattachCell(Cell cell)
        {
            if (isDeserialized)
            {
                Fix(cell);
            }
            else
            {
                if (deserializeCells == null)
                    deserializeCells = CollectionPool<List<Cell>, Cell>.Get();

                deserializeCells.Add(cell);
            }
        }

        void Fix(Stamp stamp)
        {
            // The loop runs backwards so that RemoveAt does not shift cells that have not been
            // visited yet.
            for (int i = stamp.cells.Count - 1 ; i >= 0 ; i--)
            {
                var cell = stamp.cells[i];

                // Cells without a tile keep -1 and are dropped from the stamp.
                var index = -1;

                if (cell.tile != null)
                    index = cell.tile.tileSet._Tiles.IndexOf(cell.tile);

                if (0 <= index && index < _Tiles.Count)
                {
                    cell.tile = _Tiles[index];
                }
                else
                {
                    stamp.cells.RemoveAt(i);
                }
            }

            // A stamp left with no cells is removed from its map.
            if (stamp.cells.Count == 0)
            {
                stamp.map.RemoveStamp(stamp);
            }

            stamp.map.SetDirty(false);
        }

        public void ReattachStamp(Stamp stamp)
        {
            if (isDeserialized)
            {
                Fix(stamp);
            }
            else
            {
                if (deserializeStamps == null)
                    deserializeStamps = CollectionPool<List<Stamp>, Stamp>.Get();

                deserializeStamps.Add(stamp);
            }
        }

        public Tile AddTile()
        {
			var t = Tile.Create(this);

            // Undo is registered before the list changes, so undoing restores the earlier tile
            // list.
            ComponentUtility.RegisterCompleteObjectUndo(this, StringTable.GetString102());

            _Tiles.Add(t);
            ComponentUtility.AddObjectToAsset(t, this);

            ComponentUtility.SetDirty(this);

			return t;
        }

        public Tile InsertTile(int index)
        {
            var t = Tile.Create(this);

            ComponentUtility.RecordObject(this, StringTable.GetString102());

            // The index must be between 0 and tileCount, or List.Insert throws
            // ArgumentOutOfRangeException.
            _Tiles.Insert(index, t);
            ComponentUtility.AddObjectToAsset(t, this);

            ComponentUtility.SetDirty(this);

            return t;
        }

        public void RemoveTile(Tile tile)
        {
            ComponentUtility.RegisterCompleteObjectUndo(this, StringTable.GetString44());

			// If the tile is not in this set, only the undo registration takes effect.
			if (_Tiles.Remove(tile))
			{
                // Every map's cells for this tile are removed before the tile is killed and
                // destroyed.
                foreach (var m in ownedMap)
                    m.RemoveAllTileCells(tile);

                tile.Kill();

                ComponentUtility.Destroy(tile);

				ComponentUtility.SetDirty(this);
			}
        }

        public void OnPreDestroy()
        {
            if (this.ownedMap.Count > 0)
			{
                // A copy is iterated so that ownedMap can change while maps are unlinked without
                // breaking the enumeration.
                foreach (var map in new HashSet<Map>(this.ownedMap))
				{
                    Debug.LogWarning(map + StringTable.GetString103(), map);
                    map.tileSet = null;
				}
			}
        }

        private void OnDestroy()
        {
            OnPreDestroy();
        }

		internal void UpdateTileInMaps(Tile tile)
		{
            var maps = this.ownedMap;
            if (maps != null)
            {
                foreach (var m in maps)
                    m.RefreshTileCells(tile);
            }
		}

		internal void UpdateTileCollidersInMaps(Tile tile)
		{
            var maps = this.ownedMap;
            if (maps != null)
            {
                foreach (var m in maps)
                    m.UpdateCollidersOfTile(tile);
            }
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
        }

        /// <summary>
        /// Queued cells are fixed before queued stamps, and each list goes back to the pool. The
        /// flag is set last, so later reattach calls fix their argument at once.
        /// </summary>
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            if (deserializeCells != null)
            {
                var count = deserializeCells.Count;
                for (int i = 0; i < count; i++)
                {
                    var cell = deserializeCells[i];
                    Fix(cell);
                }

                CollectionPool<List<Cell>, Cell>.Release(deserializeCells);
                deserializeCells = null;
            }

            if (deserializeStamps != null)
            {
                var count = deserializeStamps.Count;
                for (int i = 0; i < count; i++)
                {
                    var stamp = deserializeStamps[i];
                    Fix(stamp);
                }

                CollectionPool<List<Stamp>, Stamp>.Release(deserializeStamps);
                deserializeStamps = null;
            }

            isDeserialized = true;
        }
    }
}
