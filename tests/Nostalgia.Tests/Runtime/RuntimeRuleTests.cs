/*
 * Checks the rules the map code relies on: how a cell packs four quarter part indices into one
 * ushort and how each tile type turns an index into a texture position, when a cell's mesh may be
 * combined, how mesh ranges sort and how a chunk closes the gap left by removed cells, and how
 * flood fill stays bounded. The last test walks several map behaviours end to end. Most tests
 * build a fresh RuntimeFixture, place tiles with its Put helper and call RunFrame so the map's
 * per-frame work happens before the asserts.
 */
using System.Collections.Generic;
using System.Reflection;
using Nostalgia.Pool;
using UnityEngine;
using Xunit;
using static Nostalgia.Tests.Runtime.RuntimeFixture;

namespace Nostalgia.Tests.Runtime
{
    // Issue 3: the rules the map jobs rest on, and the suspected slips checked in a run.
    public class RuntimeRuleTests
    {
        /// <summary>
        /// Writes the same parts index into all four quarters; q % 2 and q / 2 visit (0,0), (1,0),
        /// (0,1) and (1,1) in turn.
        /// </summary>
        static ushort AllParts(int parts)
        {
            ushort id = 0;
            for (int q = 0; q < 4; q++)
                id = Cell.SetPartsIndex(id, q % 2, q / 2, parts);
            return id;
        }

        static List<Vector2Int> Points(CellSelection selection)
        {
            var points = new List<Vector2Int>();
            selection.GetPoints(points);
            return points;
        }

        [Fact]
        public void PartsPackFourQuartersIndependentlyAndIndexToPosFindsThemInEachLayout()
        {
            ushort id = 0;
            for (int q = 0; q < 4; q++)
                id = Cell.SetPartsIndex(id, q % 2, q / 2, q + 1);
            // Overwriting quarter (1,0) with 0 leaves the others at 1, 3 and 4, which shows each
            // quarter keeps its own bits.
            id = Cell.SetPartsIndex(id, 1, 0, 0);
            Assert.Equal(new[] { 1, 0, 3, 4 }, new[] { Cell.GetPartsIndex(id, 0, 0), Cell.GetPartsIndex(id, 1, 0), Cell.GetPartsIndex(id, 0, 1), Cell.GetPartsIndex(id, 1, 1) });
            var cell = new Cell(null, Vector2Int.zero, null) { partsID = id };
            // The instance method rewrites partsID in place, and quarter (1,1) still reads the 4
            // set in the loop above.
            cell.SetPartsIndex(0, 0, 4);
            Assert.Equal(4, Cell.GetPartsIndex(cell.partsID, 0, 0));
            Assert.Equal(4, cell.GetPartsIndex(1, 1));

            var f = new RuntimeFixture();
            Assert.Equal(new Vector2(48, 80), f.plain.IndexToPos(3, 1, 1, new Vector2Int(1, 2)));
            var auto = new[] { f.auto.IndexToPos(0, 1, 0, default), f.auto.IndexToPos(1, 0, 1, default), f.auto.IndexToPos(2, 1, 0, default), f.auto.IndexToPos(3, 0, 1, default), f.auto.IndexToPos(4, 1, 1, default) };
            Assert.Equal(new[] { new Vector2(64, 48), new Vector2(48, 80), new Vector2(80, 48), new Vector2(64, 16), new Vector2(48, 16) }, auto);
            Assert.Equal(new Vector2(112, 80), f.strip.IndexToPos(2, 1, 1, default));
            // The 2×3 autotile's parts span two tiles (64 px), while the plain tile and the 1×5
            // strip span one (32 px).
            Assert.Equal(new[] { 32, 64, 32 }, new[] { f.plain.GetPartsWidth(), f.auto.GetPartsWidth(), f.strip.GetPartsWidth() });
        }

        [Fact]
        public void CheckCombineMeshWantsSideBySideQuartersAndOneColour()
        {
            var cell = new Cell(null, Vector2Int.zero, null);
            for (int parts = 0; parts <= 4; parts++)
            {
                cell.partsID = AllParts(parts);
                // For DOUBLE a uniform cell combines unless its shared index is 1 or 2, and pass
                // reports that index either way; TRIPLE accepts any index as long as all four
                // quarters agree.
                Assert.Equal(parts != 1 && parts != 2, cell.CheckCombineMesh(Tile.Type.DOUBLE, out var pass, out _));
                Assert.Equal(parts, pass);
                Assert.True(cell.CheckCombineMesh(Tile.Type.TRIPLE, out _, out _));
            }
            // Once one quarter differs TRIPLE refuses, while Plane still combines and reports the
            // cell's starting colour, white.
            cell.SetPartsIndex(1, 1, 0);
            Assert.False(cell.CheckCombineMesh(Tile.Type.TRIPLE, out _, out _));
            Assert.True(cell.CheckCombineMesh(Tile.Type.Plane, out _, out var color));
            Assert.Equal(Color.white, color);

            cell.SetVertexColor(0, 0, 0, Color.red);
            Assert.False(cell.CheckCombineMesh(Tile.Type.Plane, out _, out _));
            // i gives x = i/4%2, y = i/8 and corner = i%4, covering all four corners of all four
            // quarters; for example i = 13 sets quarter (1,1), corner 1.
            for (int i = 0; i < 16; i++)
                cell.SetVertexColor(i / 4 % 2, i / 8, i % 4, Color.red);
            Assert.True(cell.CheckCombineMesh(Tile.Type.Plane, out _, out color));
            Assert.Equal(Color.red, color);
            cell.SetVertexColor(1, 1, 3, Color.white);
            Assert.False(cell.CheckCombineMesh(Tile.Type.Plane, out _, out _));
        }

        [Fact]
        public void MeshRangesSortByStartSoChunksRemoveSegmentsFromTheBack()
        {
            var a = new Cell.MeshRange { combinable = true, verticesStart = 8, verticesCount = 4, trianglesStart = 12, trianglesCount = 6 };
            var b = new Cell.MeshRange { combinable = true, verticesStart = 0, verticesCount = 4, trianglesStart = 0, trianglesCount = 6 };
            var c = new Cell.MeshRange { combinable = true, verticesStart = 4, verticesCount = 4, trianglesStart = 6, trianglesCount = 6 };
            var list = new List<Cell.MeshRange> { a, b, c };
            // Sort orders ranges by start, b at 0, c at 4 and a at 8, the order the test name ties
            // to chunks removing segments from the back.
            list.Sort();
            Assert.Equal(new[] { b, c, a }, list);

            var f = new RuntimeFixture();
            var map = f.CreateMap();
            for (int x = 0; x < 3; x++)
                Put(map, x, 0, f.plain);
            StandInHost.RunFrame();
            map.RemoveTile(new Vector2Int(2, 0), false);
            map.RemoveTile(new Vector2Int(0, 0), false);
            StandInHost.RunFrame();
            var mesh = MeshOf(map.GetChunk(0));
            Assert.Equal(4, mesh.vertexCount);
            Assert.Equal(new[] { 0, 1, 2, 2, 1, 3 }, mesh.triangles);
            // After the frame the surviving cell (1,0) owns the chunk's only quad, starting at
            // vertex 0, and its combinableHelper records that new start.
            Assert.Equal(new Vector3(1, 1, 0), mesh.vertices[0]);
            Assert.Equal(0, map.GetCell(new Vector2Int(1, 0)).combinableHelper.verticesStart);
        }

        [Fact]
        public void FloodFillStaysInsideTheMapAndOnTheStartTile()
        {
            var f = new RuntimeFixture();
            var map = f.CreateMap();
            map.Resize(4, 4, Map.HorizontalPivot.Left, Map.VerticalPivot.Bottom);
            map.FillTile(new Vector2Int(2, 0), 1, 3, f.plain, 0, false, false);
            var filler = new FloodFiller { map = map };

            var empty = new CellSelection();
            filler.FillToSearch(Vector2Int.zero, empty);
            // The 4×4 map has 16 cells and the wall covers x = 2, y = 0..2, so a fill from (0,0)
            // over empty cells reaches 16 − 3 = 13, passing the wall through (2,3).
            Assert.Equal(13, Points(empty).Count);
            Assert.All(empty.EnumerateSegments(), s => Assert.True(s.xMin >= 0 && s.xMax < 4 && s.y >= 0 && s.y < 4));
            Assert.False(empty.Contains(new Vector2Int(2, 0)));

            var wall = new CellSelection();
            // Starting on a wall cell selects only the three connected cells of that tile, and
            // starting at (4,0), just past the right edge, selects nothing.
            filler.FillToSearch(new Vector2Int(2, 1), wall);
            Assert.Equal(3, Points(wall).Count);
            var outside = new CellSelection();
            filler.FillToSearch(new Vector2Int(4, 0), outside);
            Assert.Empty(Points(outside));

            var one = new CellSelection();
            one.AddSegment(0, 0, 0);
            // A lone point has 8 neighbours; around the 1×3 wall the 3×5 block minus the 3 wall
            // cells leaves 12 distinct points.
            Assert.Equal(8, new List<Vector2Int>(one.EnumerateAround()).Count);
            Assert.Equal(12, new HashSet<Vector2Int>(wall.EnumerateAround()).Count);
        }

        [Fact]
        public void SlipsChunkSortingMigration200RemoveAllTileCellsStampFixAndMeshBuffers()
        {
            // Chunk.Create: a new chunk's renderer takes the map's sorting layer and order.
            var f = new RuntimeFixture();
            var map = f.CreateMap();
            map.sortingLayerID = 7;
            map.sortingOrder = 3;
            Put(map, 0, 0, f.plain);
            var renderer = map.GetChunk(0).GetComponent<MeshRenderer>();
            Assert.Equal(new[] { 7, 3 }, new[] { renderer.sortingLayerID, renderer.sortingOrder });

            // Version-200 data: the map's own cell list moves into new chunks.
            var old = f.CreateMap();
            var cell = new Cell(old, new Vector2Int(3, 3), f.plain);
            ((List<Cell>)typeof(Map).GetField("_Cells", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(old)).Add(cell);
            typeof(Map).GetField("_SerializeVersion", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(old, 200);
            StandInHost.RunFrame();
            // Assert.Same shows the moved cell is the same Cell object that was put into _Cells.
            Assert.Same(cell, old.GetCell(new Vector2Int(3, 3)));

            // RemoveAllTileCells goes on past a destroyed chunk.
            map.Resize(40, 16, Map.HorizontalPivot.Left, Map.VerticalPivot.Bottom);
            Put(map, 35, 0, f.auto);
            Object.DestroyImmediate(map.GetChunk(1).gameObject);
            f.tileSet.RemoveTile(f.plain);
            Assert.Null(map.GetCell(Vector2Int.zero));

            // A stamp of the TileSet's own tiles keeps them when reattached after the asset loads.
            Put(map, 1, 1, f.auto);
            var stamp = map.CreateStamp(new Vector2Int(1, 1), 1, 1);
            ((ISerializationCallbackReceiver)f.tileSet).OnAfterDeserialize();
            f.tileSet.ReattachStamp(stamp);
            Assert.Same(f.auto, Assert.Single(stamp.cells).tile);
            Assert.Equal(1, map.stampCount);

            // UpdateMesh hands its pooled buffers back when the TileSet has no material.
            StandInHost.RunFrame();
            // Records how many Vector3 lists are borrowed; marking the map dirty with no material
            // must leave that count unchanged, so no list is kept.
            int active = CollectionPool<List<Vector3>, Vector3>.sharedPool.CountActive;
            f.tileSet.material = null;
            map.SetDirty(true);
            Assert.Equal(active, CollectionPool<List<Vector3>, Vector3>.sharedPool.CountActive);
        }
    }
}
