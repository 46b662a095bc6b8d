/*
 * Maps a 2D collider back to tile data. GetCell asks Map.FindCell, and GetMapCollider asks each
 * Map on a PolygonCollider2D's object for a matching MapCollider. GetTile tries the cell first,
 * then the map collider.
 */
using UnityEngine;
using System.Collections.Generic;
using Localization;

namespace Nostalgia
{
    public static class Collider2DExtensions
    {
        /// <summary>
        /// Reused across calls so the component lookup does not allocate; it is cleared at the
        /// start of each GetMapCollider.
        /// </summary>
        private static List<Map> _CachedMaps = new List<Map>();

        public static Cell GetCell(this Collider2D collider)
        {
            using (new ProfilerScope(StringTable.GetString10()))
            {
                return Map.FindCell(collider);
            }
        }

        public static MapCollider GetMapCollider(this Collider2D collider)
        {
            using (new ProfilerScope(StringTable.GetString11()))
            {
                // Only PolygonCollider2D considered now
                var polyCollider = collider as PolygonCollider2D;
                if (polyCollider == null)
                    return null;

                _CachedMaps.Clear();

                using (new ProfilerScope(StringTable.GetString12()))
                {
                    // Collects Map components on the collider's own GameObject. The first one that
                    // returns a MapCollider wins, and null means none matched.
                    polyCollider.GetComponents(_CachedMaps);
                }

                for (int i = 0, count = _CachedMaps.Count; i < count; i++)
                {
                    var map = _CachedMaps[i];

                    var sharedCollider = map.GetMapCollider(polyCollider);

                    if (sharedCollider != null)
                        return sharedCollider;
                }

                return null;
            }
        }

        public static Tile GetTile(this Collider2D collider)
        {
            using (new ProfilerScope(StringTable.GetString13()))
            {
                var cell = collider.GetCell();
                
                // A collider that belongs to a single cell takes precedence over a shared map
                // collider.
                if (cell != null)
                    return cell.tile;

                var sharedCollider = collider.GetMapCollider();
                
                if (sharedCollider != null)
                    return sharedCollider.tile;

                return null;
            }
        }
    }
}
