/*
 * Drives the Map Edit Tool window end to end with synthetic IMGUI and scene-view events, then
 * checks the Map's cells, the Undo group names and the settings. Each test gets a fresh instance:
 * the constructor clears the saved settings, starts the editor, forces English so the English
 * labels and tooltips match, selects a new map and opens the window from its menu. Dispose closes
 * the window and clears the settings again. The helpers find toolbar controls by text through
 * GUIHost.FindControl, which only sees the last repaint, and they turn map cell coordinates into
 * scene-view mouse positions.
 */
using System;
using System.IO;
using Nostalgia.Tests.Runtime;
using NostalgiaEditor;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace Nostalgia.Tests.Editor
{
    // Issue 6: the Map Edit Tool window, driven as a user does: menu, selection, toolbar and palette
    // clicks, shortcut keys and scene-view mouse events. Each job asserts on the Map's cells.
    public class MapEditToolWindowTests : IDisposable
    {
        /// <summary>
        /// ResetSettings deletes this file so that settings saved by one test do not carry into the
        /// next.
        /// </summary>
        const string k_SettingsPath = "Library/NostalgiaSettings.asset";
        /// <summary>
        /// Supplies the tiles used below (plain, auto, strip) and the CreateMap and Put helpers.
        /// </summary>
        readonly RuntimeFixture f = new RuntimeFixture();
        readonly MapEditToolWindow window;
        readonly Map map;

        // Opens the window from its menu (shortcut context registered on the next frame) on a 16×16 map.
        public MapEditToolWindowTests()
        {
            // Runs before StartEditor so that no settings instance or file from an earlier test is
            // present when the editor starts.
            ResetSettings();
            EditorHost.StartEditor();
            // A Custom language mode set to English makes the window draw the English strings that
            // the tests click by, such as "Pencil (B)".
            NostalgiaSettings.languageMode = LanguageMode.Custom;
            NostalgiaSettings.language = SystemLanguage.English;
            map = f.CreateMap();
            Selection.activeGameObject = map.gameObject;
            // The menu item opens and focuses the window, which is then read back through
            // focusedWindow.
            Assert.True(EditorApplication.ExecuteMenuItem("Window/Nostalgia/MapEditTool"));
            window = (MapEditToolWindow)EditorWindow.focusedWindow;
            StandInHost.RunFrame();
            Repaint();
        }

        public void Dispose()
        {
            // Closes the window before clearing the settings, so the next test opens its own
            // window.
            window.Close();
            ResetSettings();
        }

        static void ResetSettings()
        {
            // Settings live both in memory and in the file, so both are cleared.
            UnityEngine.Object.DestroyImmediate(NostalgiaSettings.instance);
            if (File.Exists(k_SettingsPath))
                File.Delete(k_SettingsPath);
            // Setting Tools.current back to Move keeps a tool choice made in one test out of the
            // next.
            Tools.current = UnityEditor.Tool.Move;
        }

        /// <summary>
        /// A Repaint pass lays out and draws the window's controls, which records the rects that
        /// FindControl reads.
        /// </summary>
        void Repaint() { window.SendEvent(new Event { type = EventType.Repaint }); }

        // Repaints the window (so its controls are the last GUI pass), then clicks a point of it.
        void ClickAt(Func<Rect, Vector2> point, string control)
        {
            Repaint();
            // FindControl gives the named control's rect from the last pass, and point picks a
            // spot in it; button 0 is the left mouse button.
            window.SendEvent(new Event { type = EventType.MouseDown, mousePosition = point(GUIHost.FindControl(control)), button = 0 });
        }

        /// <summary>
        /// Clicks the centre of the control whose text or tooltip matches.
        /// </summary>
        void Click(string textOrTooltip) { ClickAt(r => r.center, textOrTooltip); }

        // The index-th 32 px cell under a grid's title bar (the tile palette, the stamp panel).
        void PickItem(string title, int index) { ClickAt(r => new Vector2(r.x + 16 + 32 * index, r.yMax + 16), title); }

        /// <summary>
        /// Clicks a toolbar button by its tooltip, then, for tile &gt;= 0, picks that palette
        /// index; the default of -1 keeps the current brush.
        /// </summary>
        void Tool(string tooltip, int tile = -1)
        {
            Click(tooltip);
            if (tile >= 0)
                PickItem("Tiles", tile);
        }

        // The scene view's GUI point over the centre of map cell (x, y) (32 px per unit, y up).
        static bool Scene(EventType type, float x, float y, bool shift = false)
        {
            // Example: cell (2, 1) maps to (80, -48); y is negated because GUI y grows downward
            // while map y grows upward.
            return EditorHost.SendSceneEvent(new Event { type = type, mousePosition = new Vector2(x * 32 + 16, -(y * 32 + 16)), button = 0, shift = shift });
        }

        /// <summary>
        /// Sends exactly one MouseDrag step, so tools see only the start and end cells, and
        /// rectangle tools take those as opposite corners.
        /// </summary>
        static void Drag(int x0, int y0, int x1, int y1, bool shift = false)
        {
            Scene(EventType.MouseDown, x0, y0, shift);
            Scene(EventType.MouseDrag, x1, y1, shift);
            Scene(EventType.MouseUp, x1, y1, shift);
        }

        /// <summary>
        /// A drag of zero length, so tools that act on MouseUp still receive one.
        /// </summary>
        static void ClickCell(int x, int y, bool shift = false) { Drag(x, y, x, y, shift); }

        /// <summary>
        /// Returns null for an empty cell, and also for the tile of a cell that does not exist.
        /// </summary>
        Tile TileAt(int x, int y) { var cell = map.GetCell(new Vector2Int(x, y)); return cell != null ? cell.tile : null; }

        /// <summary>
        /// Writes straight to the map through FillTile, bypassing the window, to set up a scene
        /// before a tool is tried.
        /// </summary>
        void Fill(int x, int y, int w, int h, Tile tile) { map.FillTile(new Vector2Int(x, y), w, h, tile, 0, true, false); }

        [Fact]
        public void Job1_MenuOpensTheWindowAndSelectionSetsItsMap()
        {
            Assert.Same(map, window.activeMap);
            Assert.Equal("Map Edit Tool", window.titleContent.text);
            var other = f.CreateMap();
            Selection.activeGameObject = other.gameObject;
            // Changing the selection retargets the window, which turns gizmos off on the newly
            // active map only.
            Assert.Same(other, window.activeMap);
            Assert.True(other.disableGizmos);
            Assert.False(map.disableGizmos);
            Assert.Equal(0, other.cellCount);

            // Sets the toolbar's object field, found by its current display text "name (Map)", to
            // the first map; the next Repaint applies the change.
            GUIHost.Enter(other.name + " (Map)", map);   // the toolbar's map field
            Repaint();
            Assert.Same(map, window.activeMap);
        }

        [Fact]
        public void Job2_CreateMapMakesAMapObjectWithUndo()
        {
            // The button makes a new empty 16×16 map, selects it and records its GameObject in a
            // "Create Map Object" Undo group.
            Click("Create Map");
            var created = window.activeMap;
            Assert.NotSame(map, created);
            Assert.Same(created.gameObject, Selection.activeGameObject);
            Assert.Equal("Create Map Object", Undo.GetCurrentGroupName());
            Assert.Contains(created.gameObject, Undo.GetRecordedObjects(Undo.GetCurrentGroup()));
            Assert.Equal(new Vector2Int(16, 16), new Vector2Int(created.width, created.height));
            Assert.Equal(0, created.cellCount);
        }

        [Fact]
        public void Job3_ToolbarShortcutsPaletteAndPartsPickerPick()
        {
            // Palette index 1 is f.auto, as the assert after the click shows.
            Tool("Pencil (B)", 1);
            Assert.Equal(ToolType.Pencil, NostalgiaSettings.selectedTool);
            ClickCell(1, 1);
            Assert.Same(f.auto, TileAt(1, 1));

            // Parallel arrays: key i must select tool i. The list ends with B, so Pencil is
            // selected again before the Insert Cell button is tried.
            var keys = new[] { KeyCode.U, KeyCode.G, KeyCode.S, KeyCode.D, KeyCode.J, KeyCode.L, KeyCode.I, KeyCode.B };
            var tools = new[] { ToolType.Rectangle, ToolType.Bucket, ToolType.Stamp, ToolType.Eraser, ToolType.RectangleEraser, ToolType.BucketEraser, ToolType.EyeDropper, ToolType.Pencil };
            for (int i = 0; i < keys.Length; i++)
            {
                Assert.True(EditorHost.SendShortcutKey(keys[i], EventModifiers.None));
                Assert.Equal(tools[i], NostalgiaSettings.selectedTool);
            }
            Click("Insert Cell Tool");
            Assert.Equal(ToolType.InsertCell, NostalgiaSettings.selectedTool);

            // The parts picker: the top-left corner toggle of the autotile's parts.
            Tool("Pencil (B)");
            ClickAt(r => new Vector2(r.x + 12, r.yMax + 12), "Parts");
            // With shift held, autotiling is skipped, so the parts chosen in the picker stay on
            // the cell and partsID is not 0.
            ClickCell(5, 5, true);
            Assert.Same(f.auto, TileAt(5, 5));
            Assert.NotEqual(0, map.GetCell(new Vector2Int(5, 5)).partsID);
        }

        [Fact]
        public void Job4_PencilPaintsTheBrushAndShiftSkipsAutotiling()
        {
            // A 2×2 brush. The single drag step paints only at the down point (1,1) and at the
            // drag point (5,1), so 8 cells are painted rather than a continuous strip.
            f.plain.width = f.plain.height = 2;
            Tool("Pencil (B)", 0);
            Drag(1, 1, 5, 1);
            Assert.Equal(8, RuntimeFixture.Count(map, f.plain));   // 2×2 at (0,0) and at (4,0)
            Assert.Same(f.plain, TileAt(0, 0));
            Assert.Same(f.plain, TileAt(5, 1));

            PickItem("Tiles", 1);
            ClickCell(10, 10);
            // The unshifted click lets autotiling set the parts (partsID not 0); the shifted click
            // leaves partsID at 0.
            ClickCell(12, 12, true);
            Assert.NotEqual(0, map.GetCell(new Vector2Int(10, 10)).partsID);
            Assert.Equal(0, map.GetCell(new Vector2Int(12, 12)).partsID);
        }

        [Fact]
        public void Job5_RectangleFillsTheDraggedRegionAndCancelStopsIt()
        {
            Tool("Rectangle (U)", 0);
            // The corners are given in either order: (2,3) to (4,1) covers x 2..4 and y 1..3,
            // which is 3×3 = 9 cells.
            Drag(2, 3, 4, 1);
            Assert.Equal(9, RuntimeFixture.Count(map, f.plain));
            Assert.Same(f.plain, TileAt(4, 3));
            // The whole rectangle is recorded as one Undo group named "Fill Tile".
            Assert.Equal("Fill Tile", Undo.GetCurrentGroupName());

            // A fill that runs past 0.1 s shows the progress bar; its Cancel stops the fill.
            map.Resize(128, 128, Map.HorizontalPivot.Left, Map.VerticalPivot.Bottom);
            f.plain.AddComponent<SlowFirstCell>();
            SlowFirstCell.pending = true;
            // Set before the drag so that the first progress-bar check reports Cancel.
            EditorUtility.progressBarCancelled = true;
            Drag(0, 0, 127, 127);
            EditorUtility.progressBarCancelled = false;
            // Some cells are filled before the check, but the cancelled fill never covers the
            // whole map.
            Assert.InRange(map.cellCount, 10, 128 * 128 - 1);
            // The progress bar is cleared even when the fill is cancelled.
            Assert.Null(EditorUtility.progressBarInfo);
        }

        // Makes a fill's first cell take 0.15 s, so that the window's progress check comes on any machine.
        public class SlowFirstCell : TileComponent, ITileCallbackReceiver
        {
            public static bool pending;
            /// <summary>
            /// pending is cleared before sleeping, so only one cell per fill is slow.
            /// </summary>
            public void OnAddCell(Map map, Cell cell) { if (pending) { pending = false; System.Threading.Thread.Sleep(150); } }
            public void OnRemoveCell(Map map, Cell cell) { }
        }

        [Fact]
        public void Job6_BucketFillsTheEnclosedRegion()
        {
            // A full row of plain tiles at y = 3 separates rows 0..2 from the rest of the map.
            Fill(0, 3, 16, 1, f.plain);
            Tool("Bucket (G)", 2);
            ClickCell(5, 1);
            // The bucket fills rows 0..2 with strip (palette index 2): 16 × 3 = 48 cells. Above
            // the wall, (5,5) stays empty.
            Assert.Equal(48, RuntimeFixture.Count(map, f.strip));
            Assert.Null(TileAt(5, 5));
        }

        [Fact]
        public void Job7_StampCropPutAndRemove()
        {
            // Plain tiles at (0,0) and (1,0) to crop stamps from.
            Fill(0, 0, 2, 1, f.plain);
            Tool("Stamp (S)");
            Click("Crop");
            // In crop mode, dragging (0,0)-(1,0) stores a stamp 2 wide, and the zero-length drag
            // stores one 1 wide, giving two stamps.
            Drag(0, 0, 1, 0);
            Drag(0, 0, 0, 0);
            Assert.Equal(2, map.stampCount);
            // The second Crop click leaves crop mode, so the next click places a stamp instead of
            // cropping.
            Click("Crop");
            PickItem("Stamps", 0);
            ClickCell(8, 8);
            // Stamp 0 is the 2-wide one. Placed by a click at (8,8), it covers (7,8) and (8,8), so
            // the clicked cell is its right end.
            Assert.Same(f.plain, TileAt(7, 8));
            Assert.Same(f.plain, TileAt(8, 8));
            // Removes the selected stamp 0, leaving the 1-wide stamp as the only one.
            Click("Remove");
            Assert.Equal(1, map.stampCount);
            Assert.Equal(1, map.GetStamp(0).width);
        }

        [Fact]
        public void Job8_EraserRectangleEraserAndBucketEraser()
        {
            Fill(0, 0, 8, 8, f.plain);
            Fill(10, 10, 3, 3, f.plain);
            Tool("Eraser (D)");
            ClickCell(0, 0);
            Assert.Null(TileAt(0, 0));
            Tool("Rectangle Eraser (J)");
            Drag(1, 1, 2, 2);
            // 64 + 9 filled cells, minus the erased (0,0), minus the 2×2 block (1,1)-(2,2), leaves
            // 68.
            Assert.Equal(64 + 9 - 5, map.cellCount);
            Tool("Bucket Eraser (L)");
            ClickCell(11, 11);
            // The bucket eraser removes the separate 3×3 block that is connected to (11,11): 68 −
            // 9 = 59.
            Assert.Equal(59, map.cellCount);
        }

        [Fact]
        public void Job9_EyeDropperPicksTheTileAndWithShiftItsParts()
        {
            Fill(0, 0, 3, 3, f.auto);
            var source = map.GetCell(new Vector2Int(0, 0));
            Tool("Eye Dropper (I)");
            // A shifted pick takes both the tile and its parts; the shifted pencil click then
            // writes those parts unchanged.
            ClickCell(0, 0, true);
            Tool("Pencil (B)");
            ClickCell(8, 8, true);
            Assert.Same(f.auto, TileAt(8, 8));
            Assert.Equal(source.partsID, map.GetCell(new Vector2Int(8, 8)).partsID);
            Tool("Eye Dropper (I)");
            // An unshifted pick takes only the tile, so the next shifted paint has partsID 0.
            ClickCell(0, 0);
            Tool("Pencil (B)");
            ClickCell(12, 12, true);
            Assert.Equal(0, map.GetCell(new Vector2Int(12, 12)).partsID);
        }

        [Fact]
        public void Job10_ColorBrushRadiusKeysAndRectangleColorBrush()
        {
            Fill(0, 0, 6, 6, f.plain);
            Tool("Color Brush Tool");
            GUIHost.Enter("Color", Color.red);
            Repaint();
            // Key events go to the scene view. Four increases and one decrease leave the radius at
            // 0.8.
            foreach (var key in new[] { KeyCode.RightBracket, KeyCode.RightBracket, KeyCode.RightBracket, KeyCode.RightBracket, KeyCode.LeftBracket })
                EditorHost.SendSceneEvent(new Event { type = EventType.KeyDown, keyCode = key });
            Assert.Equal(0.8f, NostalgiaSettings.brushRadius, 3);
            // Colours only vertices within the radius of (1,1); the vertex of (3,3) keeps its
            // white.
            ClickCell(1, 1, true);
            Assert.Equal(Color.red, map.GetCell(new Vector2Int(1, 1)).GetVertexColor(0, 0, 0));
            Assert.Equal(Color.white, map.GetCell(new Vector2Int(3, 3)).GetVertexColor(0, 0, 0));

            Tool("Rectangle Color Brush");
            GUIHost.Enter("Color", Color.blue);
            Repaint();
            // Colours the whole rectangle (3,3)-(5,5) blue; (0,5) lies outside it and stays white.
            Drag(3, 3, 5, 5, true);
            Assert.Equal(Color.blue, map.GetCell(new Vector2Int(4, 4)).GetVertexColor(0, 0, 0));
            Assert.Equal(Color.white, map.GetCell(new Vector2Int(0, 5)).GetVertexColor(0, 0, 0));
        }

        [Fact]
        public void Job11_InsertCellAndRemoveCellByTheDrag()
        {
            // A single plain tile at (3,5), used to track how columns and rows shift.
            Fill(3, 5, 1, 1, f.plain);
            Tool("Insert Cell Tool");
            // A horizontal drag from x = 2 to x = 4 inserts 4 − 2 = 2 columns: the width becomes
            // 18 and the tile moves to (5,5).
            Drag(2, 1, 4, 1);
            Assert.Equal(18, map.width);
            Assert.Same(f.plain, TileAt(5, 5));
            // A vertical drag from y = 2 to y = 3 inserts 1 row: the height becomes 17 and the
            // tile moves to (5,6).
            Drag(1, 2, 1, 3);
            Assert.Equal(17, map.height);
            Assert.Same(f.plain, TileAt(5, 6));

            Tool("Remove Cell Tool");
            // The same drag with the remove tool deletes the 2 columns, so the tile moves back to
            // x = 3.
            Drag(2, 1, 4, 1);
            Assert.Equal(16, map.width);
            Assert.Same(f.plain, TileAt(3, 6));
        }

        [Fact]
        public void Job12_ResizeAsksBeforeShrinkingAndAllClearIsOneUndoGroup()
        {
            Fill(0, 0, 16, 16, f.plain);
            Click("Resize Map");
            var resize = (MapResizeWindow)EditorWindow.focusedWindow;
            resize.SendEvent(new Event { type = EventType.Repaint });
            GUIHost.Enter("Width", 8);
            GUIHost.Enter("Height", 20);
            // Answering No to the shrink warning leaves the map unchanged, but a dialog message
            // was still shown.
            EditorUtility.dialogResult = false;
            var button = GUIHost.FindControl("Resize").center;
            resize.SendEvent(new Event { type = EventType.MouseDown, mousePosition = button, button = 0 });
            Assert.Equal(16, map.width);
            Assert.NotNull(EditorUtility.lastDialogMessage);

            // The anchor's top-right radio button, then Resize with "OK" to the dialog.
            EditorUtility.dialogResult = true;
            resize.SendEvent(new Event { type = EventType.Repaint });
            var anchor = GUIHost.FindControl("Anchor");
            resize.SendEvent(new Event { type = EventType.MouseDown, mousePosition = new Vector2(anchor.x + 80, anchor.yMax + 16), button = 0 });
            resize.SendEvent(new Event { type = EventType.MouseDown, mousePosition = button, button = 0 });
            // With the top-right anchor, the 8 right-hand columns are kept and 4 empty rows are
            // added at the bottom. That leaves 8 × 16 filled cells, (0,3) empty and (7,19) still
            // plain.
            Assert.Equal(new Vector2Int(8, 20), new Vector2Int(map.width, map.height));
            Assert.Equal(8 * 16, map.cellCount);
            Assert.Null(TileAt(0, 3));
            Assert.Same(f.plain, TileAt(7, 19));
            // Compared with ==, as Unity objects are, so that a window destroyed by a successful
            // resize counts as null.
            Assert.True(resize == null);
            Assert.Equal("Resize", Undo.GetCurrentGroupName());

            // Clearing all cells is recorded as one Undo group named "Clear All".
            Click("All Clear");
            Assert.Equal(0, map.cellCount);
            Assert.Equal("Clear All", Undo.GetCurrentGroupName());
        }

        [Fact]
        public void Job13_CopyComponentThenPasteComponentValues()
        {
            Fill(2, 2, 3, 1, f.auto);
            var other = f.CreateMap();
            RuntimeFixture.Put(other, 9, 9, f.plain);
            Assert.True(EditorHost.ExecuteContextMenu("CONTEXT/Map/Copy Component", map));
            // Pasting replaces the other map's cells: its own (9,9) cell goes away, and the 3
            // copied cells arrive with the same tiles and parts.
            Assert.True(EditorHost.ExecuteContextMenu("CONTEXT/Map/Paste Component Values", other));
            Assert.Equal(3, other.cellCount);
            Assert.Null(other.GetCell(new Vector2Int(9, 9)));
            Assert.Same(f.auto, other.GetCell(new Vector2Int(4, 2)).tile);
            Assert.Equal(map.GetCell(new Vector2Int(4, 2)).partsID, other.GetCell(new Vector2Int(4, 2)).partsID);
        }

        [Fact]
        public void Job14_GridAndColliderTogglesChangeTheSettingsAndOverlay()
        {
            Fill(0, 0, 2, 2, f.plain);
            // Grid display starts on, which is the default after ResetSettings.
            Assert.True(NostalgiaSettings.showGrid);
            Click("Grid");
            Click("Collider");
            Assert.False(NostalgiaSettings.showGrid);
            Assert.False(NostalgiaSettings.showCollider);
            // Repaints the scene view while both overlays are off, and again below while both are
            // on, to exercise both drawing paths.
            Scene(EventType.Repaint, 0, 0);
            Click("Grid");
            Click("Collider");
            Assert.True(NostalgiaSettings.showGrid && NostalgiaSettings.showCollider);
            Scene(EventType.Repaint, 0, 0);
            // The toggles change only display settings, not cells.
            Assert.Equal(4, map.cellCount);
        }
    }
}
