/*
 * Covers editing a TileSet and its tiles: adding, inserting and removing tiles and how that
 * changes maps and stamps, attaching and finding TileComponents on a tile, the order of OnAddCell
 * and OnRemoveCell calls through placing, replacing, removing, clearing and destroying a map, and
 * the overlay present after a frame in built-game mode.
 */
using System.Collections.Generic;
using System.Reflection;
using MeshBuffers;
using UnityEngine;
using Xunit;
using static Nostalgia.Tests.Runtime.RuntimeFixture;

namespace Nostalgia.Tests.Runtime
{
    // Issue 3, jobs 10–13: TileSet edits, tile components, placement callbacks and the trial in a built game.
    public class TileJobTests
    {
        /// <summary>
        /// Records each callback with the cell's position, so one list shows both the kind and the
        /// order of calls.
        /// </summary>
        public class Receiver : TileComponent, ITileCallbackReceiver
        {
            public readonly List<string> calls = new List<string>();
            public void OnAddCell(Map map, Cell cell) { calls.Add("add " + cell.position); }
            public void OnRemoveCell(Map map, Cell cell) { calls.Add("remove " + cell.position); }
        }

        public class Other : TileComponent
        {
        }

        [Fact]
        public void Job10_TileSetAddInsertRemoveTileAndClearingTheTileSetClearsItsMaps()
        {
            var f = new RuntimeFixture();
            var map = f.CreateMap();
            var inserted = f.tileSet.InsertTile(0);
            Assert.Same(f.tileSet, inserted.tileSet);
            // Inserting at 0 moves plain from index 0 to 1, and the fixture's three tiles become
            // four.
            Assert.Equal(new[] { 0, 1, 4 }, new[] { f.tileSet.IndexOfTile(inserted), f.tileSet.IndexOfTile(f.plain), f.tileSet.tileCount });
            Put(map, 0, 0, f.plain);
            Put(map, 1, 0, f.auto);
            var stamp = map.CreateStamp(Vector2Int.zero, 2, 1);

            f.tileSet.RemoveTile(f.plain);
            // Unity's == reports the removed tile as destroyed even though the C# reference is
            // still set.
            Assert.True(f.plain == null);
            Assert.Equal(-1, f.tileSet.IndexOfTile(f.plain));
            Assert.Null(map.GetCell(Vector2Int.zero));
            Assert.Same(f.auto, map.GetTile(new Vector2Int(1, 0)));
            // The stamp covered (0,0) and (1,0); it loses the plain cell and keeps only the auto
            // one.
            Assert.Single(stamp.cells);

            // Destroying the TileSet itself detaches the map and empties its cells, chunks and
            // stamps.
            Object.DestroyImmediate(f.tileSet);
            Assert.Null(map.tileSet);
            Assert.Equal(0, map.cellCount);
            Assert.Equal(0, map.chunkCount);
            Assert.Equal(0, map.stampCount);
        }

        [Fact]
        public void Job11_TileComponentsAreAddedFoundAndRemovedAndOtherTypesRefused()
        {
            var f = new RuntimeFixture();
            var receiver = f.plain.AddComponent<Receiver>();
            Assert.Same(f.plain, receiver.tile);
            // Adding through a component puts the new one on the same tile, so plain ends with two
            // components.
            var other = (Other)receiver.AddComponent(typeof(Other));
            Assert.Equal(2, f.plain.tileComponentCount);
            Assert.Same(receiver, f.plain.GetComponent<ITileCallbackReceiver>());
            Assert.Same(other, receiver.GetComponent(typeof(Other)));
            Assert.Equal(new TileComponent[] { receiver, other }, f.plain.GetComponents(typeof(TileComponent)));
            Assert.Equal(new[] { other }, receiver.GetComponets<Other>());
            Assert.Empty(f.auto.GetComponents<TileComponent>());

            // Map and the base TileComponent type are both refused with null, leaving the count at
            // 2.
            Assert.Null(f.plain.AddComponent(typeof(Map)));
            Assert.Null(f.plain.AddComponent(typeof(TileComponent)));
            Assert.Equal(2, f.plain.tileComponentCount);

            f.plain.RemoveComponent(other);
            Assert.True(other == null);
            Assert.Equal(1, f.plain.tileComponentCount);
            Assert.Same(receiver, f.plain.GetTileComponentObjectFromIndex(0));
        }

        [Fact]
        public void Job12_ACallbackComponentHearsCellsAddedAndRemoved()
        {
            var f = new RuntimeFixture();
            var map = f.CreateMap();
            var receiver = f.plain.AddComponent<Receiver>();
            Put(map, 3, 4, f.plain);
            Put(map, 3, 4, f.auto);
            Put(map, 5, 5, f.plain);
            map.RemoveTile(new Vector2Int(5, 5), true);
            Put(map, 6, 6, f.plain);
            map.AllClear();
            Put(map, 7, 7, f.plain);
            Object.DestroyImmediate(map.gameObject);
            // Only plain carries the receiver, so putting auto over (3,4) logs just the plain
            // cell's removal; RemoveTile, AllClear and destroying the map each log one removal for
            // the plain cell they take away.
            Assert.Equal(new[] { "add (3, 4)", "remove (3, 4)", "add (5, 5)", "remove (5, 5)", "add (6, 6)", "remove (6, 6)", "add (7, 7)", "remove (7, 7)" }, receiver.calls);
        }

        [Fact]
        public void Job13_ABuiltGameShowsTheTrialWatermarkAndKeepsTheMap()
        {
            var f = new RuntimeFixture();
            var map = f.CreateMap();
            StandInHost.RunFrame();
            // After one frame in built-game mode exactly one overlay exists, and its private
            // static message is read through reflection.
            Assert.False(Application.isEditor);
            var overlay = Assert.Single(Resources.FindObjectsOfTypeAll<WatermarkOverlay>());
            Assert.Equal("NostalgiaTrial", overlay.gameObject.name);
            var message = typeof(WatermarkOverlay).GetField("s_Message", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal("Nostalgia2 Trial", message.GetValue(null));
            Assert.False(WatermarkOverlay.IsTimeLimitReached());
            Assert.True(map != null);
        }
    }
}
