/*
 * Holds tile collision reports. A CollisionTile wraps one Collision2D against a map and lists the
 * CollisionCells touched, each holding its cell and the contact points on it. The internal Add and
 * Reset methods let the objects be cleared and filled again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Nostalgia
{
    public sealed class CollisionCell
    {
        public readonly Cell cell;

        public int contactCount { get { return _ContactPoints.Count; } }
        private List<ContactPoint2D> _ContactPoints = new List<ContactPoint2D>();

        internal CollisionCell(Cell cell)
        {
            this.cell = cell;
        }

        internal void AddContact(ContactPoint2D contact)
        {
            _ContactPoints.Add(contact);
        }

        internal void ResetContact()
        {
            _ContactPoints.Clear();
        }

        /// <summary>
        /// Get a cell's contact point by index.
        /// </summary>
        /// <param name="index"></param>
        public ContactPoint2D GetContact(int index)
        {
            // index must be below contactCount, or the list indexer throws.
            return _ContactPoints[index];
        }
    }

    public sealed class CollisionTile
    {
        //Fields
        public readonly Map map;

        /// <summary>
        /// Not set by the constructor. The forwarding properties below read it, so it must be
        /// assigned before they are used.
        /// </summary>
        internal Collision2D collision;

        public int collisionCellCount { get { return _CollisionCells.Count; } }
        private List<CollisionCell> _CollisionCells = new List<CollisionCell>();

        //Properties
        public Rigidbody2D rigidbody { get { return collision.rigidbody; } }
        public Rigidbody2D otherRigidbody { get { return collision.otherRigidbody; } }
        public Collider2D collider { get { return collision.collider; } }
        public Collider2D otherCollider { get { return collision.otherCollider; } }
        public Vector2 relativeVelocity { get { return collision.relativeVelocity; } }

        internal CollisionTile(Map map)
        {
            this.map = map;
        }

        internal void AddCollision(CollisionCell cell)
        {
            _CollisionCells.Add(cell);
        }

        internal void ResetCollision()
        {
            _CollisionCells.Clear();
        }

        /// <summary>
        /// Get a collision cell by index.
        /// </summary>
        /// <param name="index"></param>
        public CollisionCell GetCollisionCell(int index)
        {
            // index must be below collisionCellCount, or the list indexer throws.
            return _CollisionCells[index];
        }
    }
}
