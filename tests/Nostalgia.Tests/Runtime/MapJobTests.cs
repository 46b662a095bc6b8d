/*
 * Exercises Map painting, erasing, stamping, resizing and coordinate queries in built-game mode,
 * reading the results from cells, chunks and generated meshes. RuntimeFixture supplies plain, auto
 * and strip tiles and creates maps, which are 16 by 16 cells as the fill and resize counts show.
 * Its static Put, Count and MeshOf helpers are imported. Mesh checks follow StandInHost.RunFrame,
 * which runs the frame that rebuilds chunk meshes, and async operations are driven to the end by
 * draining their Process enumerator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Nostalgia.Tests.Runtime.RuntimeFixture;

namespace Nostalgia.Tests.Runtime
{
    // Issue 3, jobs 1–9: a game painting and querying a Map (built game, Application.isEditor false).
    public class MapJobTests
    {
        /// <summary>
        /// Drains the enumerator synchronously, so the operation finishes inside this call.
        /// </summary>
        static void Run(Async async)
        {
            var e = async.Process();
            while (e.MoveNext()) { }
        }

        /// <summary>
        /// Returns the four quarter part indices in the order (0,0), (1,0), (0,1), (1,1).
        /// </summary>
        static int[] Parts(Cell cell)
        {
            return new[] { cell.GetPartsIndex(0, 0), cell.GetPartsIndex(1, 0), cell.GetPartsIndex(0, 1), cell.GetPartsIndex(1, 1) };
        }

        [Fact]
        public void Job1_PaintedCellsBecomeQuadsWithTheTileTextureRectInMeshAndCanvas()
        {
            var f = new RuntimeFixture();
            // A Plane tile at pixel (32, 96) that spans 2×2 cells, so a 2×2 fill maps each cell to
            // its own 32-pixel piece of it.
            var big = f.AddTile(Tile.Type.Plane, 32);
            big.position = new Vector2(32, 96);
            big.width = big.height = 2;
            // The same checks run on a mesh map and a canvas map; the canvas pass stops after the
            // vertex counts.
            foreach (var map in new[] { f.CreateMap(), f.CreateMap(canvas: true) })
            {
                Assert.True(Put(map, 1, 1, f.plain));
                Assert.True(map.FillTile(new Vector2Int(4, 4), 2, 2, big, 0, false, false));
                // Cell (4,4) holds the big tile's piece at tilePos (0,1).
                Assert.Equal(new Vector2Int(0, 1), map.GetCell(new Vector2Int(4, 4)).tilePos);
                StandInHost.RunFrame();
                var chunk = map.GetChunk(0);
                var vh = new VertexHelper();
                chunk.FillVertexHelper(vh, Color.white);
                // One quad for the plain cell and one for each of the four big-tile cells gives 5
                // × 4 = 20 vertices and 5 × 6 = 30 indices.
                Assert.Equal(20, vh.currentVertCount);
                Assert.Equal(30, vh.currentIndexCount);
                if (map.isCanvas)
                {
                    Assert.NotNull(chunk.GetComponent<ChunkGraphic>());
                    continue;
                }
                var mesh = MeshOf(chunk);
                Assert.Equal(20, mesh.vertexCount);
                Assert.Equal(30, mesh.triangles.Length);
                var range = map.GetCell(new Vector2Int(1, 1)).combinableHelper;
                // The first vertex of cell (1,1) is its top-left corner, (1, 2): x = 1 and y = 1 +
                // 1.
                Assert.Equal(new Vector3(1, 2, 0), mesh.vertices[range.verticesStart]);
                Assert.Equal(new Vector2(0, 1), mesh.uv[range.verticesStart]);
                // 32 pixels give 0.25 across, so the texture is 128 wide, and v = 1 - 32/192 puts
                // the plain tile's lower edge 32 pixels below the top of a 192-high texture.
                Assert.Equal(new Vector2(0.25f, 1 - 32 / 192f), mesh.uv[range.verticesStart + 3]);
                range = map.GetCell(new Vector2Int(4, 4)).combinableHelper;
                // The piece for (4,4) starts at u = 32/128 = 0.25, and 96 + 1 × 32 = 128 pixels
                // from the top: the tile's y position plus tilePos.y rows.
                Assert.Equal(new Vector2(0.25f, 1 - 128 / 192f), mesh.uv[range.verticesStart]);
                // Moving the tile in the texture and running a frame rebuilds the mesh, and u
                // becomes 64/128 = 0.5.
                big.position = new Vector2(64, 96);
                StandInHost.RunFrame();
                range = map.GetCell(new Vector2Int(4, 4)).combinableHelper;
                Assert.Equal(new Vector2(0.5f, 1 - 128 / 192f), MeshOf(chunk).uv[range.verticesStart]);
            }
        }

        [Fact]
        public void Job2_AutotilePartsFollowNeighboursInBothLayoutsAndEdgeCombineDecidesTheMapEdge()
        {
            var f = new RuntimeFixture();
            var map = f.CreateMap();
            // A 3×3 autotile fill with the autotile flag set, so each cell's quarters are chosen
            // from its neighbours; the centre cell, surrounded on every side, gets partsID 0.
            Assert.True(map.FillTile(new Vector2Int(4, 4), 3, 3, f.auto, 0, true, false));
            Assert.Equal(new[] { 4, 1, 2, 0 }, Parts(map.GetCell(new Vector2Int(4, 6))));
            Assert.Equal(0, map.GetCell(new Vector2Int(5, 5)).partsID);
            Assert.True(map.FillTile(new Vector2Int(0, 10), 3, 1, f.strip, 0, true, false));
            // The middle strip cell gets part 1 in every quarter, and so does the end at the map's
            // left edge, x = 0, because edgeCombine is on.
            Assert.Equal(new[] { 1, 1, 1, 1 }, Parts(map.GetCell(new Vector2Int(1, 10))));
            Assert.Equal(new[] { 1, 1, 1, 1 }, Parts(map.GetCell(new Vector2Int(0, 10))));

            StandInHost.RunFrame();
            var mesh = MeshOf(map.GetChunk(0));
            // 2×3: 8 border cells of 4 quarters + the inside as one quad; strip: two cells of one quad, the open end of 4
            Assert.Equal(8 * 16 + 4 + 4 + 4 + 16, mesh.vertexCount);
            var range = map.GetCell(new Vector2Int(1, 10)).combinableHelper;
            Assert.Equal(4, range.verticesCount);
            Assert.Equal(new Vector2(0.75f, 1 - 32 / 192f), mesh.uv[range.verticesStart]);

            // Erasing the centre with neighbour updates sets quarter (0,1) of the cell above it to
            // 1.
            Assert.True(map.RemoveTile(new Vector2Int(5, 5), true));
            Assert.Equal(1, map.GetCell(new Vector2Int(5, 6)).GetPartsIndex(0, 1));

            map.edgeCombine = false;
            // Only the listed cell is recomputed. With edgeCombine off the map edge no longer
            // counts as a neighbour, so the left quarters of (0,10) change from 1 to 4 and the
            // right ones stay 1.
            map.UpdateAutoTiles(new HashSet<Vector2Int> { new Vector2Int(0, 10) });
            Assert.Equal(new[] { 4, 1, 4, 1 }, Parts(map.GetCell(new Vector2Int(0, 10))));
        }

        [Fact]
        public void Job3_RectangleFillAndItsAsyncTwinRunToTheEndOrStopOnDiscontinue()
        {
            var f = new RuntimeFixture();
            var map = f.CreateMap();
            // On a 16×16 map only cells 14–15 in each direction of the 4×4 block exist, so 2 × 2 =
            // 4 are painted.
            Assert.True(map.FillTile(new Vector2Int(14, 14), 4, 4, f.plain, 0, false, false));
            Assert.Equal(4, map.cellCount);

            var async = map.FillTileAsync(Vector2Int.zero, 16, 16, f.auto, 0, true, false);
            var e = async.Process();
            // The first step runs, then Discontinue stops the fill early; draining the enumerator
            // afterwards ends the run.
            Assert.True(e.MoveNext());
            Assert.True(async.discontinuable);
            async.Discontinue();
            while (e.MoveNext()) { }
            int painted = Count(map, f.auto);
            // Some but not all of the 256 cells got the auto tile, and progress is the painted
            // share: 64 painted would give 0.25.
            Assert.InRange(painted, 1, 255);
            Assert.Equal(painted / 256f, async.progress);
            Assert.False(async.discontinuable);
            Assert.NotEqual(0, map.GetCell(new Vector2Int(painted / 16 - 1, 5)).partsID);

            var full = map.FillTileAsync(Vector2Int.zero, 16, 16, f.strip, 0, true, false);
            // With no Discontinue, all 256 cells are overwritten with the strip tile and progress
            // reaches 1.
            Run(full);
            Assert.Equal(256, Count(map, f.strip));
            Assert.Equal(1f, full.progress);
            Assert.Equal("Fill Tile : 256 cells out of 256 cells", full.GetInfo());
            Assert.Equal(0, map.GetCell(new Vector2Int(painted / 16 - 1, 5)).partsID);
        }

        [Fact]
        public void Job4_BucketFillStopsAtOtherTilesAndTheMapEdge()
        {
            var f = new RuntimeFixture();
            var map = f.CreateMap();
            // A full-height plain column at x = 8 splits the map into columns 0–7 and 9–15.
            map.FillTile(new Vector2Int(8, 0), 1, 16, f.plain, 0, false, false);
            Assert.True(map.BucketTile(new Vector2Int(2, 3), f.auto, 0, true, false));
            // The bucket from (2,3) fills columns 0–7, 8 × 16 = 128 cells, and stops at the plain
            // column without reaching (9,3).
            Assert.Equal(8 * 16, Count(map, f.auto));
            Assert.Null(map.GetTile(new Vector2Int(9, 3)));

            Run(map.BucketTileAsync(new Vector2Int(12, 3), f.strip, 0, true, false));
            // The async bucket fills the other side: 7 columns × 16 = 112 cells.
            Assert.Equal(7 * 16, Count(map, f.strip));
            Assert.Equal(2, map.GetCell(new Vector2Int(9, 3)).GetPartsIndex(0, 0));
            Assert.Equal(16, Count(map, f.plain));

            // Bucketing plain from (0,0) replaces the connected auto region of 128 cells, which
            // gives 16 + 128 plain cells.
            Assert.True(map.BucketTile(new Vector2Int(0, 0), f.plain, 0, false, false));
            Assert.Equal(16 + 8 * 16, Count(map, f.plain));
        }

        [Fact]
        public void Job5_EraseSingleRectangleBucketTheirAsyncTwinsAndAllClear()
        {
            var f = new RuntimeFixture();
            var map = f.CreateMap();
            map.FillTile(Vector2Int.zero, 16, 16, f.auto, 0, true, false);
            // The fill leaves 256 cells; erasing (0,0) succeeds once and fails on the now empty
            // cell.
            Assert.True(map.RemoveTile(Vector2Int.zero, true));
            Assert.False(map.RemoveTile(Vector2Int.zero, true));
            Assert.True(map.RemoveRectangleTile(new Vector2Int(1, 0), 2, 16, true));
            // Columns x = 1–2 are removed, 255 - 32 = 223; the async twin then removes x = 3–4,
            // which leaves 191.
            Assert.Equal(223, map.cellCount);
            Run(map.RemoveRectangleTileAsync(new Vector2Int(3, 0), 2, 16, true));
            Assert.Equal(191, map.cellCount);
            Assert.Equal(2, map.GetCell(new Vector2Int(5, 5)).GetPartsIndex(0, 0));

            // (2,2) is already empty, so there is nothing to bucket-erase and no operation is
            // returned.
            Assert.Null(map.RemoveBucketTileAsync(new Vector2Int(2, 2), true));
            Run(map.RemoveBucketTileAsync(new Vector2Int(0, 5), true));
            // Column 0 keeps cells y = 1–15, cut off by the empty columns, so the bucket from
            // (0,5) removes those 15: 191 - 15 = 176.
            Assert.Equal(176, map.cellCount);
            map.FillTile(new Vector2Int(0, 0), 2, 2, f.plain, 0, false, false);
            // The 2×2 plain block lands on empty cells (176 + 4). Bucketing from (10,10) then
            // removes the auto region x = 5–15, 11 × 16 = 176 cells, which leaves the 4 plain
            // cells.
            Assert.True(map.RemoveBucketTile(new Vector2Int(10, 10), true));
            Assert.Equal(4, map.cellCount);

            map.AllClear();
            Assert.Equal(0, map.cellCount);
            // AllClear drops the chunks as well as the cells.
            Assert.Equal(0, map.chunkCount);
        }

        [Fact]
        public void Job6_VertexColourBrushesReachTheMeshColours()
        {
            var f = new RuntimeFixture();
            var map = f.CreateMap();
            Put(map, 2, 2, f.plain);
            Put(map, 5, 2, f.plain);
            // A radius of 2 around (2.5, 2.5) covers cell (2,2) entirely, so all four of its
            // vertices turn red; cell (5,2) is 2.5 units from that centre.
            Assert.True(map.ColorBrush(new Vector2(2.5f, 2.5f), 2f, Color.red, true));
            Assert.True(map.ColorBrushRectangle(new Vector2(4.9f, 1.9f), 0.7f, 1.2f, Color.blue, true));
            StandInHost.RunFrame();

            var mesh = MeshOf(map.GetChunk(0));
            var red = map.GetCell(new Vector2Int(2, 2)).combinableHelper;
            Assert.Equal(4, red.verticesCount);
            Assert.All(new ArraySegment<Color>(mesh.colors, red.verticesStart, 4), c => Assert.Equal(Color.red, c));
            var half = map.GetCell(new Vector2Int(5, 2)).combinableHelper;
            // A partly covered cell is split into four quarter quads, 16 vertices, so the blue
            // rectangle colours the first quarter and leaves the next one white.
            Assert.Equal(16, half.verticesCount);
            Assert.Equal(Color.blue, mesh.colors[half.verticesStart]);
            Assert.Equal(Color.white, mesh.colors[half.verticesStart + 4]);

            // No tile lies near (10,10), so the brush changes nothing and returns false.
            Assert.False(map.ColorBrush(new Vector2(10f, 10f), 1f, Color.red, false));
        }

        [Fact]
        public void Job7_ResizeWithEachPivotInsertCellAndRemoveCellMoveOrDropCells()
        {
            var f = new RuntimeFixture();
            var map = f.CreateMap();
            Put(map, 1, 1, f.plain);
            Put(map, 8, 8, f.auto);
            // Growing from 16×16 to 20×20 pivoted right-top adds 4 columns and 4 rows on the left
            // and bottom, so (8,8) moves to (12,12) and (1,1) to (5,5).
            map.Resize(20, 20, Map.HorizontalPivot.Right, Map.VerticalPivot.Top);
            Assert.Same(f.auto, map.GetTile(new Vector2Int(12, 12)));
            // The centre pivot splits the 4 into 2 per side: plain moves to (7,7) and auto to
            // (14,14).
            map.Resize(24, 24, Map.HorizontalPivot.Center, Map.VerticalPivot.Center);
            Assert.Same(f.plain, map.GetTile(new Vector2Int(7, 7)));
            // The left-bottom pivot keeps x and y 0–9, which drops the auto tile at (14,14).
            map.Resize(10, 10, Map.HorizontalPivot.Left, Map.VerticalPivot.Bottom);
            Assert.Equal(1, map.cellCount);
            // Shrinking to 8 pivoted right-top removes 2 columns and rows on the left and bottom,
            // so (7,7) becomes (5,5).
            map.Resize(8, 8, Map.HorizontalPivot.Right, Map.VerticalPivot.Top);
            Assert.Same(f.plain, map.GetTile(new Vector2Int(5, 5)));
            Assert.Equal(new Vector2Int(8, 8), new Vector2Int(map.width, map.height));

            // Inserts 3 columns at x = 2, which shifts the plain tile from (5,5) to (8,5) and
            // grows the width to 11.
            map.InsertCell(new Vector2Int(2, 2), new Vector2Int(3, 0));
            Assert.Same(f.plain, map.GetTile(new Vector2Int(8, 5)));
            Assert.Equal(11, map.width);
            // The strip goes into an inserted column, so removing the same 3 columns drops it and
            // brings the plain tile back to (5,5).
            Put(map, 4, 0, f.strip);
            map.RemoveCell(new Vector2Int(2, 2), new Vector2Int(3, 0));
            Assert.Same(f.plain, map.GetTile(new Vector2Int(5, 5)));
            Assert.Equal(1, map.cellCount);
            Assert.Equal(8, map.width);
        }

        [Fact]
        public void Job8_StampsAreCutFromARegionPutElsewhereAndRemoved()
        {
            var f = new RuntimeFixture();
            var map = f.CreateMap();
            Put(map, 1, 1, f.plain);
            Put(map, 2, 1, f.auto);
            Put(map, 1, 2, f.strip);
            // A region with no tiles yields no stamp.
            Assert.Null(map.CreateStamp(new Vector2Int(5, 5), 2, 2));
            var stamp = map.CreateStamp(new Vector2Int(1, 1), 2, 2);
            // The 2×2 region holds three tiles; the empty cell (2,2) is not stored, and the new
            // stamp sits in the map's list at index 0.
            Assert.Equal(3, stamp.cells.Count);
            Assert.Equal(0, map.IndexOfStamp(stamp));

            // Offsets inside the stamp are kept: (2,1) lands at (11,10), (1,2) at (10,11), and the
            // empty corner stays empty.
            Assert.True(map.PutStamp(new Vector2Int(10, 10), stamp, true, false));
            Assert.Same(f.auto, map.GetTile(new Vector2Int(11, 10)));
            Assert.Same(f.strip, map.GetTile(new Vector2Int(10, 11)));
            Assert.Null(map.GetTile(new Vector2Int(11, 11)));

            map.RemoveStamp(stamp);
            Assert.Equal(0, map.stampCount);
        }

        [Fact]
        public void Job9_QueriesAndCoordinatesBetweenMapLocalAndWorld()
        {
            var f = new RuntimeFixture();
            var map = f.CreateMap();
            // The map is moved 10 units along x, so world x and local x differ by 10.
            map.transform.position = new Vector3(10, 0, 0);
            Put(map, 2, 3, f.plain);
            Assert.Same(f.plain, map.GetTile(new Vector2Int(2, 3)));
            Assert.Null(map.GetCell(new Vector2Int(3, 3)));
            // With true the local point is the cell centre; MapPointToWorldPoint gives the
            // lower-left corner plus the offset, (12, 3, 0).
            Assert.Equal(new Vector3(2.5f, 3.5f, 0), map.MapPointToLocalPoint(new Vector2Int(2, 3), true));
            Assert.Equal(new Vector3(12, 3, 0), map.MapPointToWorldPoint(new Vector2Int(2, 3)));
            // World (12.9, 3.1) is local (2.9, 3.1), which floors to (2, 3); local x -0.5 floors
            // to -1, not truncating to 0.
            Assert.Equal(new Vector2Int(2, 3), map.WorldPointToMapPoint(new Vector3(12.9f, 3.1f, 0)));
            Assert.Equal(new Vector2Int(-1, 0), map.LocalPointToMapPoint(new Vector3(-0.5f, 0.5f, 0)));

            var ray = new Ray(new Vector3(12.5f, 3.5f, -10f), Vector3.forward);
            Assert.True(map.RayToPoint(ray, out var pos));
            Assert.Equal(new Vector2Int(2, 3), pos);
            // A ray at world x 5 reaches local x -5, outside the map, so no point is returned.
            Assert.False(map.RayToPoint(new Ray(new Vector3(5f, 3f, -10f), Vector3.forward), out pos));
            Vector2 local;
            // Raycast reports the local hit point rather than the cell.
            Assert.True(map.Raycast(ray, out local));
            Assert.Equal(new Vector2(2.5f, 3.5f), local);

            // The static FindCell looks up the cell at a world point and returns null where there
            // is none, as at world (0.5, 0.5), left of the moved map.
            Assert.Same(map.GetCell(new Vector2Int(2, 3)), Map.FindCell(new Vector3(12.5f, 3.5f, 0)).cell);
            Assert.Null(Map.FindCell(new Vector3(0.5f, 0.5f, 0)));
        }
    }
}
