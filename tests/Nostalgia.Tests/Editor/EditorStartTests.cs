/*
 * Checks that starting the editor installs a ComponentProcessor as
 * ComponentUtility.editorProcessor, that map edits made inside an InEditorScope are named and
 * recorded in Undo groups, and that a delayed call queued from another delayed call runs one frame
 * later.
 */
using EditorSupport;
using Nostalgia.Tests.Runtime;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace Nostalgia.Tests.Editor
{
    // Issue 5, job 1: the editor start joins the editor to the runtime's ComponentUtility.
    public class EditorStartTests
    {
        [Fact]
        public void Job1_AfterEditorStartMapEditsGoThroughTheComponentProcessor()
        {
            var f = new RuntimeFixture();
            // Giving the plain tile a TileEdgeCollider makes putting it create a cell collider, so
            // the test can check that the collider is recorded for Undo.
            f.plain.SetTileCollider(typeof(TileEdgeCollider));
            var map = new GameObject("Map").AddComponent<Map>();

            // StartEditor must run before the scope and the edits, because the asserts read the
            // processor it installs.
            EditorHost.StartEditor();
            Assert.IsType<ComponentProcessor>(ComponentUtility.editorProcessor);

            using (new ComponentUtility.InEditorScope())
            {
                // A new group before each edit keeps GetCurrentGroupName and GetRecordedObjects
                // limited to that one edit.
                Undo.IncrementCurrentGroup();
                map.tileSet = f.tileSet;
                Assert.Equal("Change Tile Set", Undo.GetCurrentGroupName());

                Undo.IncrementCurrentGroup();
                Assert.True(RuntimeFixture.Put(map, 1, 1, f.plain));
                var collider = map.GetCell(new Vector2Int(1, 1)).collider;
                Assert.NotNull(collider);
                Assert.Contains(collider, Undo.GetRecordedObjects(Undo.GetCurrentGroup()));
            }

            // A delayed call that asks for another delayed call gets it on a later frame.
            var second = false;
            using (new ComponentUtility.InEditorScope())
                ComponentUtility.DelayCall(() => ComponentUtility.editorProcessor.DelayCall(() => second = true));
            // The outer call runs on the first frame and queues the inner one, which runs on the
            // second; after only one frame, second would still be false.
            StandInHost.RunFrame();
            StandInHost.RunFrame();
            Assert.True(second);
        }
    }
}
