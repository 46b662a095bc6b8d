/*
 * Drives TileSet, Tile, tile colliders and Map through the editor as a user would, by menu items,
 * inspectors, context menus and editor windows. Start boots the editor and returns a fresh
 * RuntimeFixture. Pass runs one inspector GUI pass with a copy of an event. Click first runs a
 * Repaint pass so GUIHost knows where each labelled control is, then presses the mouse on that
 * control's centre. Assets go under Assets/ in the working directory, and tests that import the
 * example PNG delete it at their end.
 */
using System;
using System.IO;
using Nostalgia.Tests.Runtime;
using NostalgiaEditor;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using Xunit;
using static Nostalgia.Tests.Runtime.RuntimeFixture;
using ComponentUtility = Nostalgia.ComponentUtility;
using Object = UnityEngine.Object;

namespace Nostalgia.Tests.Editor
{
    /// <summary>
    /// Component with one serialized field, so a copy and paste can be checked by its value; its
    /// type shows in the Add Component list as "Asset Test Component".
    /// </summary>
    public class AssetTestComponent : TileComponent
    {
        public int value;
    }

    // Issue 8, jobs 1–7: TileSet and Tile in the editor, through menus, inspectors and windows.
    public class AssetEditorTests
    {
        /// <summary>
        /// Shared repaint event; Pass and the window Click each send a copy, so GUI code that uses
        /// the event never changes this one.
        /// </summary>
        static readonly Event k_Repaint = new Event { type = EventType.Repaint };

        /// <summary>
        /// Clears hotControl so that a control left holding the mouse cannot take this test's
        /// clicks.
        /// </summary>
        static RuntimeFixture Start()
        {
            EditorHost.StartEditor();
            GUIUtility.hotControl = 0;
            return new RuntimeFixture();
        }

        // Copies the example's 64×48 PNG to Assets/<name>.png and imports it.
        static string ImportPng(string name)
        {
            // File.Copy needs the folder to exist.
            Directory.CreateDirectory("Assets");
            var path = "Assets/" + name + ".png";
            // Overwriting replaces a file left by an earlier run instead of making the copy throw.
            File.Copy(Path.Combine(Repo(), "example", "NostalgiaHost", "tiles.png"), path, true);
            AssetDatabase.ImportAsset(path);
            return path;
        }

        /// <summary>
        /// Left button; control sets the Ctrl modifier that Job4's last presses need.
        /// </summary>
        static Event Mouse(EventType type, Vector2 position, bool control = false)
        {
            return new Event { type = type, mousePosition = position, button = 0, control = control };
        }

        // One inspector GUI pass (OnInspectorGUI, then `more`) with the event; returns whether it was used.
        static bool Pass(UnityEditor.Editor editor, Event e, Action more = null)
        {
            // Copying keeps the caller's event unchanged, since a control that handles it turns
            // its type into Used, which is what this method returns.
            e = new Event(e);
            // A 600 by 4000 area gives the inspector room to lay out all its controls.
            GUIHost.BeginPass(new Rect(0, 0, 600, 4000));
            Event.current = e;
            // ExitGUIException, which Unity's GUI code throws to end a pass early, is swallowed.
            // Event.current is cleared in every case, so no event leaks into the next pass.
            try
            {
                editor.OnInspectorGUI();
                more?.Invoke();
            }
            catch (ExitGUIException)
            {
            }
            finally
            {
                Event.current = null;
            }
            return e.type == EventType.Used;
        }

        /// <summary>
        /// The Repaint pass records control positions so FindControl sees this layout; the
        /// MouseDown pass, with the same extra step, reports whether a control used the press.
        /// </summary>
        static bool Click(UnityEditor.Editor editor, string text, Action more = null)
        {
            Pass(editor, k_Repaint, more);
            return Pass(editor, Mouse(EventType.MouseDown, GUIHost.FindControl(text).center), more);
        }

        /// <summary>
        /// The same two steps for an editor window, sent through SendEvent.
        /// </summary>
        static void Click(EditorWindow window, string text)
        {
            window.SendEvent(new Event(k_Repaint));
            window.SendEvent(Mouse(EventType.MouseDown, GUIHost.FindControl(text).center));
        }

        [Fact]
        public void Job1_CreateEmptyTileSetAndTileSetFromSelectedTexture()
        {
            Start();
            // The empty-set item creates the asset, selects it and names it from "New TileSet".
            Assert.True(EditorApplication.ExecuteMenuItem("Assets/Create/Nostalgia/TileSet"));
            var created = Assert.IsType<TileSet>(Selection.activeObject);
            Assert.StartsWith("Assets/New TileSet", AssetDatabase.GetAssetPath(created));
            Assert.Equal(0, created.tileCount);

            const string item = "Assets/Create/Nostalgia/TileSet from selected Texture or Material";
            var png = ImportPng("Job1");
            // With nothing selected the texture item refuses to run. With the texture selected it
            // makes Job1.mat, using the Nostalgia/Tiles shader and the texture, and Job1.asset,
            // using that material; both are named after the PNG.
            Selection.activeObject = null;
            Assert.False(EditorApplication.ExecuteMenuItem(item));
            var texture = AssetDatabase.LoadAssetAtPath<Texture2D>(png);
            Selection.activeObject = texture;
            Assert.True(EditorApplication.ExecuteMenuItem(item));
            var material = AssetDatabase.LoadAssetAtPath<Material>("Assets/Job1.mat");
            Assert.Equal("Nostalgia/Tiles", material.shader.name);
            Assert.Same(texture, material.mainTexture);
            Assert.Same(material, AssetDatabase.LoadAssetAtPath<TileSet>("Assets/Job1.asset").material);
            File.Delete(png);
        }

        [Fact]
        public void Job2_TileSetInspectorFilterWarningSlicedSpritesGridAndTileDetails()
        {
            Start();
            var png = ImportPng("Job2");
            var texture = AssetDatabase.LoadAssetAtPath<Texture2D>(png);
            var importer = (TextureImporter)AssetImporter.GetAtPath(png);
            // Two sprites in the texture's bottom-up pixel rects: a is 16 by 32 at y 16, b is 16
            // by 16 at y 0.
            importer.spriteImportMode = SpriteImportMode.Multiple;
            importer.spritesheet = new[]
            {
                new SpriteMetaData { name = "a", rect = new Rect(0, 16, 16, 32) },
                new SpriteMetaData { name = "b", rect = new Rect(16, 0, 16, 16) },
            };
            var tileSet = ScriptableObject.CreateInstance<TileSet>();
            tileSet.material = new Material(Shader.Find("Nostalgia/Tiles")) { mainTexture = texture };
            AssetDatabase.CreateAsset(tileSet, "Assets/Job2.asset");
            var editor = UnityEditor.Editor.CreateEditor(tileSet);

            Pass(editor, k_Repaint);
            GUIHost.FindControl("Material");
            // The filter warning's button switches both the importer and the loaded texture to
            // point filtering.
            Assert.True(Click(editor, "Do you want to change?"));
            Assert.Equal(FilterMode.Point, importer.filterMode);
            Assert.Equal(FilterMode.Point, texture.filterMode);

            Pass(editor, k_Repaint);
            // The foldout gets a full press and release before its buttons are used.
            var foldout = GUIHost.FindControl("Create Tile from Sliced Sprite").center;
            Pass(editor, Mouse(EventType.MouseDown, foldout));
            Pass(editor, Mouse(EventType.MouseUp, foldout));
            Click(editor, "Select All");
            Click(editor, "Import Selected");
            Assert.Equal(2, tileSet.tileCount);
            Assert.Equal("a", tileSet.GetTile(0).name);
            // Tile positions count from the top of the 48-pixel-high texture: a gives 48 - 16 - 32
            // = 0 and b gives 48 - 0 - 16 = 32, with x unchanged.
            Assert.Equal(new Vector2(0, 0), tileSet.GetTile(0).position);
            Assert.Equal(new Vector2(16, 32), tileSet.GetTile(1).position);

            // Add appends at index 2; Insert: 2 puts a new tile at index 2, pushing the added one
            // to 3; Remove then takes one tile away again.
            Click(editor, "Add");
            Assert.Equal(3, tileSet.tileCount);
            var added = tileSet.GetTile(2);
            Click(editor, "Insert: 2");
            Assert.Equal(4, tileSet.tileCount);
            Assert.Same(added, tileSet.GetTile(3));
            Click(editor, "Remove");
            Assert.Equal(3, tileSet.tileCount);

            // The selected tile's details: its Tile inspector, folded by its title bar.
            Pass(editor, k_Repaint);
            // These two fields come from the Tile inspector shown for the selected tile; clicking
            // its Tile title bar folds it, and the folded flag is read on the added tile.
            GUIHost.FindControl("Add Component");
            GUIHost.FindControl("Animation Frame Rate");
            Click(editor, "Tile");
            Assert.False(InternalEditorUtility.GetIsInspectorExpanded(added));
            Object.DestroyImmediate(editor);
            File.Delete(png);
        }

        [Fact]
        public void Job3_TileInspectorFieldsColliderPopupEditToggleComponentsAndDrop()
        {
            var f = Start();
            var tile = f.plain;
            var editor = (TileInspector)UnityEditor.Editor.CreateEditor(tile);
            // RebuildEditors runs as the extra step of every pass, so the tile's component editors
            // are drawn along with its fields.
            Action components = editor.RebuildEditors;

            Pass(editor, k_Repaint, components);
            GUIHost.FindControl("Width");
            GUIHost.FindControl("UV Shift Inside");
            // The collider popup reads None and lists None first; picking Tile Polygon Collider
            // replaces the tile's collider.
            Click(editor, "None", components);
            Assert.Equal("None", GenericMenu.lastShown.itemPaths[0]);
            Assert.True(GenericMenu.lastShown.Invoke("Tile Polygon Collider"));
            Assert.IsType<TilePolygonCollider>(tile.tileCollider);

            Pass(editor, k_Repaint, components);
            var popup = GUIHost.FindControl("Tile Polygon Collider");
            // A press 3 pixels right of the popup hits the control beside it, which opens the
            // collider window on the new collider.
            Pass(editor, Mouse(EventType.MouseDown, new Vector2(popup.xMax + 3, popup.center.y)), components);
            Assert.True(EditColliderWindow.IsOpen(tile.tileCollider));
            EditorWindow.focusedWindow.Close();

            // Add Component opens the tile's component menu window, whose entry adds the component
            // by its display name.
            Click(editor, "Add Component", components);
            Click(TileContextMenus.instance, "Asset Test Component");
            var component = tile.GetComponent<AssetTestComponent>();
            Assert.NotNull(component);

            var expanded = InternalEditorUtility.GetIsInspectorExpanded(component);
            // Clicking the component's title bar flips its folded state, whichever it was.
            Click(editor, "AssetTestComponent", components);
            Assert.NotEqual(expanded, InternalEditorUtility.GetIsInspectorExpanded(component));

            // Dropping the component's script over the Add Component area must use the event and
            // add a second instance.
            DragAndDrop.objectReferences = new Object[] { MonoScript.FromScriptableObject(component) };
            Pass(editor, k_Repaint, components);
            var drop = new Event { type = EventType.DragPerform, mousePosition = GUIHost.FindControl("Add Component").center };
            Assert.True(Pass(editor, drop, components));
            Assert.Equal(2, tile.GetComponents<AssetTestComponent>().Length);
            Object.DestroyImmediate(editor);
        }

        [Fact]
        public void Job4_PolygonEditorMovesInsertsAndRemovesPointsAndMapsGetTheNewCollider()
        {
            var f = Start();
            var tile = f.plain;
            using (new ComponentUtility.InEditorScope())
                tile.SetTileCollider(typeof(TileEdgeCollider));
            var edge = (TileEdgeCollider)tile.tileCollider;
            var map = f.CreateMap();
            Assert.True(Put(map, 0, 0, tile));
            // A local function, so each assert reads the cell's current collider.
            EdgeCollider2D Collider() => (EdgeCollider2D)map.GetCell(new Vector2Int(0, 0)).collider;

            // The 256-pixel window edits one cell in its middle 224 pixels, y up.
            EditColliderWindow.Open(new Rect(0, 0, 16, 16), edge);
            var window = EditorWindow.focusedWindow;
            // Maps cell coordinates from -0.5 to 0.5 onto window pixels: Gui(0.5, 0.5) = (128 +
            // 112, 128 - 112) = (240, 16).
            Vector2 Gui(float x, float y) => new Vector2(128 + x * 224, 128 - y * 224);
            // A full gesture: hover, press, drag, release.
            void Drag(Vector2 from, Vector2 to)
            {
                window.SendEvent(Mouse(EventType.MouseMove, from));
                window.SendEvent(Mouse(EventType.MouseDown, from));
                window.SendEvent(Mouse(EventType.MouseDrag, to));
                window.SendEvent(Mouse(EventType.MouseUp, to));
            }

            // Moving the corner at (0.5, 0.5) changes points[1] and the map's collider at once.
            // The collider's 5 points are the tile's 4, with the first repeated to close the loop.
            Drag(Gui(0.5f, 0.5f), Gui(0.25f, 0.25f));
            Assert.Equal(new Vector2(0.25f, 0.25f), edge.points[1]);
            Assert.Equal(new Vector2(0.25f, 0.25f), Collider().points[1]);
            Assert.Equal(5, Collider().pointCount);

            var inspector = UnityEditor.Editor.CreateEditor(edge);
            // Loop turns off, and after a frame the collider drops the closing point.
            Click(inspector, "Loop");
            Assert.False(edge.loop);
            StandInHost.RunFrame();
            Assert.Equal(4, Collider().pointCount);

            // A press on the bottom edge's midpoint inserts (0, -0.5) at index 3; the asserted
            // position shows that the drag in the same gesture does not move it.
            Drag(Gui(0, -0.5f), Gui(0, -0.4f));
            Assert.Equal(5, edge.points.Length);
            Assert.Equal(new Vector2(0, -0.5f), edge.points[3]);

            // Hovering picks the point each command acts on: Delete removes (0, -0.5) and
            // SoftDelete removes (0.5, -0.5), leaving 3.
            window.SendEvent(Mouse(EventType.MouseMove, Gui(0, -0.5f)));
            window.SendEvent(new Event { type = EventType.ExecuteCommand, commandName = "Delete" });
            window.SendEvent(Mouse(EventType.MouseMove, Gui(0.5f, -0.5f)));
            window.SendEvent(new Event { type = EventType.ExecuteCommand, commandName = "SoftDelete" });
            Assert.Equal(3, edge.points.Length);
            // Ctrl-presses at (-0.5, 0.5) leave the two points asserted below, and the open edge
            // collider gets exactly those points.
            for (int i = 0; i < 2; i++)
            {
                window.SendEvent(Mouse(EventType.MouseMove, Gui(-0.5f, 0.5f), true));
                window.SendEvent(Mouse(EventType.MouseDown, Gui(-0.5f, 0.5f), true));
            }
            Assert.Equal(new[] { new Vector2(0.25f, 0.25f), new Vector2(-0.5f, -0.5f) }, edge.points);
            Assert.Equal(edge.points, Collider().points);
            window.Close();
            Object.DestroyImmediate(inspector);

            // A polygon's path, and its combine fields.
            using (new ComponentUtility.InEditorScope())
                tile.SetTileCollider(typeof(TilePolygonCollider));
            var polygon = (TilePolygonCollider)tile.tileCollider;
            tile.ChangedCollider();
            EditColliderWindow.Open(new Rect(0, 0, 16, 16), polygon);
            window = EditorWindow.focusedWindow;
            // Dragging the corner (-0.5, -0.5) to (-0.25, 0) changes points[3] of the first path,
            // and the cell's PolygonCollider2D path must match it.
            Drag(Gui(-0.5f, -0.5f), Gui(-0.25f, 0));
            Assert.Equal(new Vector2(-0.25f, 0), polygon.paths[0].points[3]);
            var path = new System.Collections.Generic.List<Vector2>();
            ((PolygonCollider2D)map.GetCell(new Vector2Int(0, 0)).collider).GetPath(0, path);
            Assert.Equal(polygon.paths[0].points, path);
            window.Close();

            inspector = UnityEditor.Editor.CreateEditor(polygon);
            // Turning Is Combine on in the inspector is followed by the Is Split Map Collider
            // field showing.
            Click(inspector, "Is Combine");
            Assert.True(polygon.isCombine);
            GUIHost.FindControl("Is Split Map Collider");
            Object.DestroyImmediate(inspector);
        }

        [Fact]
        public void Job5_ContextMenusResetPasteComponentEditScriptAndTileSetReset()
        {
            var f = Start();
            var tile = f.plain;
            // 48 differs from the 32 that Reset must restore, while the tile keeps its tile set.
            tile.size = 48;
            using (new ComponentUtility.InEditorScope())
                tile.AddComponent<AssetTestComponent>().value = 7;
            // A new undo group, so the check below sees only what Reset recorded.
            Undo.IncrementCurrentGroup();
            Assert.True(EditorHost.ExecuteContextMenu("CONTEXT/Tile/Reset", tile));
            Assert.Equal(32, tile.size);
            Assert.Same(f.tileSet, tile.tileSet);
            Assert.Contains(tile, Undo.GetRecordedObjects(Undo.GetCurrentGroup()));

            // Copies the component holding 7 and pastes it onto another tile; the paste keeps the
            // value and points at its new tile.
            UnityEditorInternal.ComponentUtility.CopyComponent(tile.GetComponent<AssetTestComponent>());
            Assert.True(EditorHost.ExecuteContextMenu("CONTEXT/Tile/Paste Component As New", f.auto));
            var pasted = f.auto.GetComponent<AssetTestComponent>();
            Assert.Equal(7, pasted.value);
            Assert.Same(f.auto, pasted.tile);

            // Edit Script opens the script of Tile itself, read back from the last opened asset.
            Assert.True(EditorHost.ExecuteContextMenu("CONTEXT/Tile/Edit Script", tile));
            Assert.Equal(typeof(Tile), ((MonoScript)AssetDatabase.openedAssets[AssetDatabase.openedAssets.Count - 1]).GetClass());

            // Resetting the tile set empties it and destroys its tiles, so tile compares equal to
            // null through Unity's overloaded equality.
            Assert.True(EditorHost.ExecuteContextMenu("CONTEXT/TileSet/Reset", f.tileSet));
            Assert.Equal(0, f.tileSet.tileCount);
            Assert.True(tile == null);
        }

        [Fact]
        public void Job6_DeletingTileSetAssetDetachesItsMapsWithAWarning()
        {
            var f = Start();
            AssetDatabase.CreateAsset(f.tileSet, "Assets/Job6.asset");
            var map = f.CreateMap();
            // Console.Error is captured so the warning can be read, and restored in finally even
            // if the delete throws.
            var log = new StringWriter();
            var error = Console.Error;
            Console.SetError(log);
            try
            {
                Assert.True(AssetDatabase.DeleteAsset("Assets/Job6.asset"));
            }
            finally
            {
                Console.SetError(error);
            }
            Assert.Null(map.tileSet);
            // The map is detached, the warning names it, and the asset is gone.
            Assert.Contains("Warning: " + map, log.ToString());
            Assert.Null(AssetDatabase.LoadAssetAtPath<TileSet>("Assets/Job6.asset"));
        }

        [Fact]
        public void Job7_MapInspectorFieldsQualityWarningAndMapEditToolButton()
        {
            var f = Start();
            var map = f.CreateMap();
            var editor = UnityEditor.Editor.CreateEditor(map);
            // Anti-aliasing on brings up the quality warning with its Open Quality Settings
            // button.
            QualitySettings.antiAliasing = 2;
            Pass(editor, k_Repaint);
            foreach (var label in new[] { "Tile Set", "Sorting Layer", "Order in Layer", "Color" })
                GUIHost.FindControl(label);
            // Edge Combine starts on, so one click turns it off.
            Click(editor, "Edge Combine");
            Assert.False(map.edgeCombine);
            Click(editor, "Open Quality Settings");
            Assert.Equal("Project/Quality", SettingsService.lastOpenedSettingsPath);
            // QualitySettings is static state shared by every test in the process, so it is set
            // back before the last button.
            QualitySettings.antiAliasing = 0;
            Click(editor, "Open Map Edit Tool");
            Assert.Equal("MapEditToolWindow", EditorWindow.focusedWindow.GetType().Name);
            EditorWindow.focusedWindow.Close();
            Object.DestroyImmediate(editor);
        }
    }
}
