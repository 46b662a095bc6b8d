/*
 * Checks tile colliders in a built game. A tile's polygon or edge collider becomes one Collider2D
 * per painted cell. When combined, touching cells share one map collider per block, whose polygon
 * unites their outlines. Each test builds a RuntimeFixture, gives the tile a collider through
 * Polygon or SetTileCollider, creates a map and paints cells with Paint. Combined colliders and
 * queued refreshes land only after a frame, so tests run one before asserting. Collisions are
 * delivered by hand to the map's game object and reach Receiver components on the tiles.
 */
using System.Collections.Generic;
using System.Linq;
using Nostalgia.ClipperLib;
using Nostalgia.Tests.Runtime;
using UnityEngine;
using Xunit;
using static Nostalgia.Tests.Runtime.RuntimeFixture;

namespace Nostalgia.Tests.Colliders
{
    // Issue 4: per-cell tile colliders, combined map colliders, collision callbacks (built game).
    public class ColliderTests
    {
        /// <summary>
        /// Tile component that records every collision callback it gets, one string per collision
        /// cell, so a test can compare the whole sequence with one Assert.Equal.
        /// </summary>
        public class Receiver : TileComponent, ITileCollisionReceiver
        {
            public readonly List<string> calls = new List<string>();
            /// <summary>
            /// Each cell gives kind, cell position, first contact point, the incoming collider's
            /// object name and the map's name; in Job5 the hit on cell (2, 1) at (2.5, 2) gives
            /// "enter (2, 1) (2.50, 2.00) Ball Map".
            /// </summary>
            void Log(string kind, CollisionTile t)
            {
                for (int i = 0; i < t.collisionCellCount; i++)
                {
                    var c = t.GetCollisionCell(i);
                    calls.Add(kind + " " + c.cell.position + " " + c.GetContact(0).point + " " + t.collider.name + " " + t.map.name);
                }
            }
            public void OnCollisionEnter(CollisionTile t) { Log("enter", t); }
            public void OnCollisionStay(CollisionTile t) { Log("stay", t); }
            public void OnCollisionExit(CollisionTile t) { Log("exit", t); }
        }

        /// <summary>
        /// Replaces the tile's collider with a new TilePolygonCollider and sets isCombine; the
        /// returned component lets a test edit paths or flags afterwards and then call
        /// QueueRefresh.
        /// </summary>
        static TilePolygonCollider Polygon(Tile tile, bool combine)
        {
            tile.SetTileCollider(typeof(TilePolygonCollider));
            var c = (TilePolygonCollider)tile.tileCollider;
            c.isCombine = combine;
            return c;
        }

        /// <summary>
        /// Copies path i into a fresh list so a whole outline can be compared with Assert.Equal or
        /// as a set.
        /// </summary>
        static List<Vector2> Path(PolygonCollider2D c, int i)
        {
            var l = new List<Vector2>();
            c.GetPath(i, l);
            return l;
        }

        /// <summary>
        /// Pairs a flat run of floats into points, so V(0, 0, 3, 0) is (0, 0) then (3, 0); the
        /// integer halving drops a trailing odd float.
        /// </summary>
        static Vector2[] V(params float[] xy)
        {
            return Enumerable.Range(0, xy.Length / 2).Select(i => new Vector2(xy[2 * i], xy[2 * i + 1])).ToArray();
        }

        /// <summary>
        /// Each pair is x then y; every put must succeed, so a rejected cell fails the test here
        /// rather than at a later assert.
        /// </summary>
        static void Paint(Map map, Tile tile, params int[] xy)
        {
            for (int i = 0; i < xy.Length; i += 2)
                Assert.True(Put(map, xy[i], xy[i + 1], tile, false));
        }

        [Fact]
        public void Job1_UncombinedPolygonColliderPerCellFindsItsCellBack()
        {
            var f = new RuntimeFixture();
            Polygon(f.plain, false).paths[0].points = V(-0.5f, -0.5f, 0.5f, -0.5f, 0, 0.5f);
            var map = f.CreateMap();
            Paint(map, f.plain, 2, 3, 4, 3);
            // Placed through Map.PutTile directly as well as through Put, so both ways of placing
            // a tile are checked for a per-cell collider.
            Assert.True(map.PutTile(new Vector2Int(6, 1), f.plain, 0, Vector2Int.zero, false, true, true));

            foreach (var pos in new[] { new Vector2Int(2, 3), new Vector2Int(4, 3), new Vector2Int(6, 1) })
            {
                var cell = map.GetCell(pos);
                var pc = Assert.IsType<PolygonCollider2D>(cell.collider);
                var center = new Vector2(pos.x + 0.5f, pos.y + 0.5f);
                // A cell may carry its collider on its own child object or on the map with an
                // offset; either way the centre of (2, 3) must come out as (2.5, 3.5).
                var atCell = cell.cellObject != null ? (Vector2)cell.cellObject.transform.localPosition : pc.offset;
                Assert.Equal(center, atCell);
                // The path stays in cell-local coordinates, exactly the tile's triangle, and the
                // collider resolves back to its cell and tile both through its own helpers and
                // through the map.
                Assert.Equal(V(-0.5f, -0.5f, 0.5f, -0.5f, 0, 0.5f), Path(pc, 0));
                Assert.Same(cell, pc.GetCell());
                Assert.Same(cell, Map.FindCell(pc));
                Assert.Same(f.plain, pc.GetTile());
            }
            // Uncombined colliders create no map colliders.
            Assert.Equal(0, map.mapColliderCount);
        }

        [Fact]
        public void Job2_CombinedTilesGetOneUnitedOutlinePerBlockSplitOnEraseAndGoneOnClear()
        {
            var f = new RuntimeFixture();
            Polygon(f.plain, true);
            var map = f.CreateMap();
            // Growing to 64 by 16 from the bottom-left keeps the painted coordinates fixed and
            // leaves room for (40, 0), which lies in a different block from the L shape.
            map.Resize(64, 16, Map.HorizontalPivot.Left, Map.VerticalPivot.Bottom);
            // The L covers (0, 0) to (2, 0) plus (2, 1) and (2, 2); the cell (40, 0) stands alone.
            Paint(map, f.plain, 0, 0, 1, 0, 2, 0, 2, 1, 2, 2, 40, 0);
            // Map colliders are built on the next frame, not when cells are painted.
            StandInHost.RunFrame();

            Assert.Equal(2, map.mapColliderCount);
            var mc = map.GetMapCollider(map.GetCell(Vector2Int.zero));
            var pc = mc.polygonCollider;
            Assert.Equal(1, pc.pathCount);
            // The L's outline runs (0, 0), (3, 0), (3, 3), (2, 3), (2, 1), (0, 1). The set
            // comparison ignores the start point and the winding. The count of 6 rules out extra
            // collinear vertices such as (1, 0).
            Assert.True(new HashSet<Vector2>(V(0, 0, 3, 0, 3, 3, 2, 3, 2, 1, 0, 1)).SetEquals(Path(pc, 0)));
            Assert.Equal(6, Path(pc, 0).Count);
            // Combined cells carry no collider of their own. The map collider spans several cells,
            // so it maps to no single cell, yet it still maps to the tile.
            Assert.Null(map.GetCell(Vector2Int.zero).collider);
            Assert.Same(mc, pc.GetMapCollider());
            Assert.Same(f.plain, pc.GetTile());
            Assert.Null(pc.GetCell());

            // Erasing (1, 0) leaves (0, 0) apart from the column at x = 2, so after a frame the
            // same collider holds two paths.
            map.RemoveTile(new Vector2Int(1, 0), false);
            StandInHost.RunFrame();
            Assert.Equal(2, pc.pathCount);

            // Clearing removes the map colliders and every Collider2D at once, without waiting for
            // a frame.
            map.AllClear();
            Assert.Equal(0, map.mapColliderCount);
            Assert.Empty(map.GetComponents<MapCollider>());
            Assert.Empty(map.GetComponents<Collider2D>());
        }

        [Fact]
        public void Job3_EdgeColliderCellsGetTheTilePointsClosedWhenLooped()
        {
            var f = new RuntimeFixture();
            f.plain.SetTileCollider(typeof(TileEdgeCollider));
            var tc = (TileEdgeCollider)f.plain.tileCollider;
            // Three points; with looping on, the collider gets the first point again at the end,
            // four in all, offset to the centre of cell (1, 2).
            tc.points = V(-0.5f, 0, 0.5f, 0, 0, 0.5f);
            var map = f.CreateMap();
            Paint(map, f.plain, 1, 2);

            var edge = Assert.IsType<EdgeCollider2D>(map.GetCell(new Vector2Int(1, 2)).collider);
            Assert.Equal(V(-0.5f, 0, 0.5f, 0, 0, 0.5f, -0.5f, 0), edge.points);
            Assert.Equal(new Vector2(1.5f, 2.5f), edge.offset);
        }

        [Fact]
        public void Job4_EditingTheTileColliderChangesTheCollidersOfEveryMapUsingIt()
        {
            var f = new RuntimeFixture();
            var tc = Polygon(f.plain, false);
            // Two maps share the tile, so one edit of its collider must reach both.
            var maps = new[] { f.CreateMap(), f.CreateMap() };
            foreach (var m in maps)
                Paint(m, f.plain, 0, 0, 1, 0);

            // Changing the fields alone does nothing until QueueRefresh, and the refresh lands on
            // the next frame.
            tc.paths[0].points = V(0, 0, 0.5f, 0, 0.5f, 0.5f);
            tc.isTrigger = true;
            tc.QueueRefresh();   // what OnValidate does
            StandInHost.RunFrame();
            foreach (var m in maps)
            {
                var pc = (PolygonCollider2D)m.GetCell(Vector2Int.zero).collider;
                Assert.Equal(V(0, 0, 0.5f, 0, 0.5f, 0.5f), Path(pc, 0));
                Assert.True(pc.isTrigger);
            }

            // Turning combining on needs the two frames below. After them the per-cell colliders
            // are gone, and each map has one map collider that keeps the trigger flag.
            tc.isCombine = true;
            tc.QueueRefresh();
            StandInHost.RunFrame();   // the commit (delayed where an editor processor is set)
            StandInHost.RunFrame();   // the map colliders' update
            foreach (var m in maps)
            {
                Assert.Null(m.GetCell(Vector2Int.zero).collider);
                Assert.Equal(1, m.mapColliderCount);
                var pc = m.GetMapCollider(0).polygonCollider;
                Assert.True(pc.isTrigger);
                Assert.Equal(2, pc.pathCount);   // two small triangles, apart
            }
        }

        [Fact]
        public void Job5_DeliveredCollisionsReachTheTouchedTilesReceiversWithCellsAndContacts()
        {
            var f = new RuntimeFixture();
            Polygon(f.plain, false);
            // f.plain keeps per-cell colliders while this tile combines, so (1, 1) and (2, 1) have
            // their own colliders and (4, 1) and (5, 1) share one map collider.
            var combined = f.AddTile(Tile.Type.Plane, 0);
            Polygon(combined, true);
            var receiver = f.plain.AddComponent<Receiver>();
            var combinedReceiver = combined.AddComponent<Receiver>();
            var map = f.CreateMap();
            Paint(map, f.plain, 1, 1, 2, 1);
            Paint(map, combined, 4, 1, 5, 1);
            StandInHost.RunFrame();

            var ball = new GameObject("Ball");
            var ballCollider = ball.AddComponent<CircleCollider2D>();
            var cellCollider = map.GetCell(new Vector2Int(2, 1)).collider;
            // Each message gets a fresh Collision2D with the ball as collider and the map's cell
            // collider as otherCollider, and each one must reach the plain tile's receiver with
            // cell (2, 1).
            foreach (var message in new[] { "OnCollisionEnter2D", "OnCollisionStay2D", "OnCollisionExit2D" })
            {
                var hit = new Collision2D(ballCollider, cellCollider, Vector2.down, new ContactPoint2D(new Vector2(2.5f, 2)));
                Physics2D.DeliverCollision(map.gameObject, hit, message);
            }
            Assert.Equal(new[] { "enter", "stay", "exit" }.Select(k => k + " (2, 1) (2.50, 2.00) Ball Map"), receiver.calls);

            // Only combined tiles sit in that block, so index 0 is their map collider. A contact
            // at x = 5.2 lies in column 5, so the cell reported is (5, 1), not (4, 1), and the
            // plain tile's receiver gets nothing more.
            var polygon = map.GetMapCollider(0).polygonCollider;
            var onCombined = new Collision2D(ballCollider, polygon, Vector2.down, new ContactPoint2D(new Vector2(5.2f, 2)));
            Physics2D.DeliverCollision(map.gameObject, onCombined, "OnCollisionEnter2D");
            Assert.Equal(new[] { "enter (5, 1) (5.20, 2.00) Ball Map" }, combinedReceiver.calls);
            Assert.Equal(3, receiver.calls.Count);
        }

        [Fact]
        public void Branch_TilePolygonsTurnedCounterClockwise()
        {
            var f = new RuntimeFixture();
            var tc = Polygon(f.plain, true);   // the default path runs clockwise
            var polygons = new List<List<Vector2>>();
            // GetPolygons places the tile's default path around the given centre, here (3, 3),
            // giving corners such as (2.5, 2.5) and (3.5, 3.5); Orientation returning true marks
            // the counter-clockwise turn.
            tc.GetPolygons(new Vector2(3, 3), polygons);
            Assert.True(ClipperUtility.Orientation(polygons[0]));
            Assert.Contains(new Vector2(2.5f, 2.5f), polygons[0]);
            Assert.Contains(new Vector2(3.5f, 3.5f), polygons[0]);
        }

        [Fact]
        public void Branch_BlockKeySplitsMapCollidersByBlockUnlessSplittingIsOff()
        {
            var f = new RuntimeFixture();
            var tc = Polygon(f.plain, true);
            var map = f.CreateMap();
            map.Resize(64, 16, Map.HorizontalPivot.Left, Map.VerticalPivot.Bottom);
            // (31, 5) and (32, 5) touch but straddle a block border. CellToColliderPos gives block
            // (0, 0) for column 31 and (1, 0) for column 32, so two map colliders are built.
            Paint(map, f.plain, 31, 5, 32, 5);
            Assert.Equal(new Vector2Int(0, 0), MapCollider.CellToColliderPos(map.GetCell(new Vector2Int(31, 5))));
            Assert.Equal(new Vector2Int(1, 0), MapCollider.CellToColliderPos(map.GetCell(new Vector2Int(32, 5))));
            Assert.Equal(2, map.mapColliderCount);

            // With splitting off and a frame run, one map collider at position zero covers both
            // cells and unites the two squares into one path.
            tc.isSplitMapCollider = false;
            tc.QueueRefresh();
            StandInHost.RunFrame();
            var whole = map.GetMapCollider(map.GetCell(new Vector2Int(32, 5)));
            Assert.Equal(Vector2Int.zero, whole.position);
            Assert.True(whole.Contains(map.GetCell(new Vector2Int(31, 5))));
            Assert.Equal(1, whole.polygonCollider.pathCount);
        }

        [Fact]
        public void Branch_CellWithoutColliderHasNoneAndIsSkippedByContacts()
        {
            var f = new RuntimeFixture();
            var combined = f.AddTile(Tile.Type.Plane, 0);
            Polygon(combined, true);
            var receiver = f.plain.AddComponent<Receiver>();
            var map = f.CreateMap();
            // Here f.plain has no tile collider, so cell (1, 1) gets neither a collider nor a map
            // collider.
            Paint(map, f.plain, 1, 1);
            Paint(map, combined, 3, 1);
            StandInHost.RunFrame();

            Assert.Null(map.GetCell(new Vector2Int(1, 1)).collider);
            Assert.Null(map.GetMapCollider(map.GetCell(new Vector2Int(1, 1))));
            // A collider made outside any map resolves to no cell and no tile.
            var ball = new GameObject("Ball").AddComponent<CircleCollider2D>();
            Assert.Null(ball.GetCell());
            Assert.Null(ball.GetTile());
            // The contact at (1.5, 2) lies over the collider-less cell (1, 1), not the combined
            // cell (3, 1), so no receiver is called even though the hit names the map collider.
            var hit = new Collision2D(ball, map.GetMapCollider(0).polygonCollider, Vector2.down, new ContactPoint2D(new Vector2(1.5f, 2)));
            Physics2D.DeliverCollision(map.gameObject, hit, "OnCollisionEnter2D");
            Assert.Empty(receiver.calls);
        }

        [Fact]
        public void Slip_ColliderLookupFollowsMovedAndRemovedCells()
        {
            var f = new RuntimeFixture();
            Polygon(f.plain, false);
            var receiver = f.plain.AddComponent<Receiver>();
            var map = f.CreateMap();
            map.Resize(8, 8, Map.HorizontalPivot.Left, Map.VerticalPivot.Bottom);
            Paint(map, f.plain, 1, 1);
            var moved = map.GetCell(new Vector2Int(1, 1));
            var collider = moved.collider;
            Assert.Same(moved, map.GetCellFromCollider(collider));   // fills the map's lookup table

            // The right pivot adds the two new columns on the left, and InsertCell then shifts the
            // cell; together they move it from (1, 1) to (3, 2). The lookup filled above must
            // follow the moved cell.
            map.Resize(10, 8, Map.HorizontalPivot.Right, Map.VerticalPivot.Bottom);
            map.InsertCell(new Vector2Int(0, 0), new Vector2Int(0, 1));
            Assert.Equal(new Vector2Int(3, 2), moved.position);
            Assert.Same(moved, collider.GetCell());
            Assert.Same(moved, map.GetCellFromCollider(collider));

            // A cell erased and painted again gets a new collider, and the old one must no longer
            // resolve to any cell.
            Assert.True(map.PutTile(new Vector2Int(5, 5), f.plain, 0, Vector2Int.zero, false, true, true));
            var old = map.GetCell(new Vector2Int(5, 5)).collider;
            map.RemoveTile(new Vector2Int(5, 5), false);
            Paint(map, f.plain, 5, 5);
            Assert.Null(old.GetCell());
            Assert.Null(map.GetCellFromCollider(old));
        }
    }
}
