/*
 * Drives the Nostalgia editor UI with synthetic events and checks what lands on scene objects,
 * materials and editor state. A test either sends MouseDown, MouseUp and Repaint events to a
 * window, or calls an inspector's OnInspectorGUI inside a GUIHost pass. It then finds drawn
 * controls by their text with GUIHost.FindControl and uses the returned rects as click targets and
 * for layout checks. Popup menus are answered through GenericMenu.lastShown, and material popup
 * values are queued with GUIHost.Enter before a repaint pass. xUnit makes a new instance per test,
 * so the constructor gives each test a cleared scene, a started editor and no selection.
 */
using System;
using System.IO;
using System.Reflection;
using BigGustave;
using NostalgiaEditor;
using NostalgiaEditor.UnityEditorBridge;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Nostalgia.Tests.Editor
{
    // Issue 9: the Sorting Layer window, the SortingLayer inspector and drawer, the NormalMap Generator,
    // and the tile material inspectors over the project's .shader files.
    public class SortingAndMaterialTests
    {
        /// <summary>
        /// A component whose int field carries [SortingLayerField], so its default inspector draws
        /// the sorting layer drawer that Job2 picks a layer with.
        /// </summary>
        public sealed class LayerHolder : MonoBehaviour
        {
            [SortingLayerField] public int layer;
        }

        public SortingAndMaterialTests()
        {
            StandInHost.ClearScene();
            EditorHost.StartEditor();
            // Adds the repository's shader folder so that Shader.Find can resolve the
            // Nostalgia/Tiles and Nostalgia/Tiles-Standard names used below.
            Shader.AddSearchFolder(Path.Combine(Runtime.RuntimeFixture.Repo(), "Nostalgia", "Shaders"));
            // Cleared so a selection left by an earlier test does not carry into the windows
            // opened here; Job3 selects its own tile set.
            Selection.activeObject = null;
        }

        /// <summary>
        /// Returns the unique ID of the Front sorting layer and adds the layer only when its name
        /// is not yet listed, so repeated runs reuse one layer instead of adding duplicates. An
        /// existing name is found by its index and turned into the unique ID, because
        /// sortingLayerID holds IDs, not indices.
        /// </summary>
        static int FrontLayer()
        {
            int index = Array.IndexOf(SortingLayerUtility.sortingLayerNames, "Front");
            return index < 0 ? EditorHost.AddSortingLayer("Front") : SortingLayerUtility.GetSortingLayerUniqueID(index);
        }

        /// <summary>
        /// Sends one left-button event to the window; clickCount 2 makes a MouseDown a double
        /// click, as used for framing in Job1.
        /// </summary>
        static void Send(EditorWindow window, EventType type, Vector2 at, int clickCount = 1)
        {
            window.SendEvent(new Event { type = type, mousePosition = at, button = 0, clickCount = clickCount });
        }

        /// <summary>
        /// A full click: press and release at one point, then a Repaint so the window draws again
        /// with the state the click produced before later FindControl lookups.
        /// </summary>
        static void Click(EditorWindow window, Vector2 at)
        {
            Send(window, EventType.MouseDown, at);
            Send(window, EventType.MouseUp, at);
            Send(window, EventType.Repaint, Vector2.zero);
        }

        /// <summary>
        /// Runs one inspector GUI pass without a window: BeginPass opens a 400×800 area,
        /// Event.current is set to the given event, and OnInspectorGUI handles it. A Repaint pass
        /// lays out the controls whose rects a following MouseDown targets.
        /// </summary>
        static void Inspect(UnityEditor.Editor editor, EventType type, Vector2 at)
        {
            GUIHost.BeginPass(new Rect(0, 0, 400, 800));
            Event.current = new Event { type = type, mousePosition = at, button = 0 };
            editor.OnInspectorGUI();
        }

        [Fact]
        public void Job1_SortingLayerWindowListsTogglesSelectsFramesAndOpensSettings()
        {
            int front = FrontLayer();
            new GameObject("Map").AddComponent<Map>();
            var sprite = new GameObject("Sprite").AddComponent<SpriteRenderer>();
            sprite.sortingLayerID = front;
            sprite.transform.position = new Vector3(3, 4, 0);
            new GameObject("Mesh", typeof(MeshRenderer), typeof(SortingLayer));
            new GameObject("Particles", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            // Opened first so the double click later has a scene view whose pivot can be read.
            var sceneView = EditorWindow.GetWindow<SceneView>();

            Assert.True(EditorApplication.ExecuteMenuItem("Window/Nostalgia/Sorting Layer"));
            var window = EditorWindow.GetWindow<SortingLayerWindow>();
            Send(window, EventType.Repaint, Vector2.zero);
            Click(window, GUIHost.FindControl("Front").center);
            Click(window, GUIHost.FindControl("Default").center);
            // Compares the top edges of drawn rows, where a smaller y is higher: Front's header,
            // its sprite, then Default's header, with Map, Mesh and Particles below it.
            Func<string, float> y = text => GUIHost.FindControl(text).y;
            Assert.True(y("Front") < y("Sprite") && y("Sprite") < y("Default") && y("Default") < y("Map"));
            Assert.True(y("Default") < y("Mesh") && y("Default") < y("Particles"));

            // The toggles left of the name: active above, enabled below; each records an undo.
            var name = GUIHost.FindControl("Sprite");
            Send(window, EventType.MouseDown, new Vector2(name.x - 40, name.center.y + 8));
            Assert.False(sprite.enabled);
            // The undo group is named after the action and the component type, so the enabled
            // toggle on a SpriteRenderer records Disable SpriteRenderer.
            Assert.Equal("Disable SpriteRenderer", Undo.GetCurrentGroupName());
            Send(window, EventType.MouseDown, new Vector2(name.x - 40, name.center.y - 8));
            Assert.False(sprite.gameObject.activeSelf);
            // Deactivating records the GameObject itself in the current undo group, which is what
            // lets Undo bring activeSelf back.
            Assert.Contains(sprite.gameObject, Undo.GetRecordedObjects(Undo.GetCurrentGroup()));

            Click(window, name.center);
            Assert.Same(sprite.gameObject, Selection.activeGameObject);
            // A MouseDown with clickCount 2 frames the row's object: the scene view pivot moves to
            // the sprite's position (3, 4, 0).
            Send(window, EventType.MouseDown, name.center, 2);
            Assert.Equal(new Vector3(3, 4, 0), sceneView.pivot);

            var header = GUIHost.FindControl("Front");
            // Presses 10 pixels left of where the OL Title style's right padding begins, at the
            // header's right end, where the settings button is drawn; it opens the tag manager on
            // the SortingLayers list.
            Send(window, EventType.MouseDown, new Vector2(header.xMax - ((GUIStyle)"OL Title").padding.right - 10, header.y + 8));
            Assert.Equal("SortingLayers", EditorHost.tagManagerShownList);

            // The help icon is found by its tooltip. Invoking a menu item through
            // GenericMenu.lastShown returns true when an item with that text exists, and the last
            // opened URL must be the localized official-site entry.
            Click(window, GUIHost.FindControl(EditorContents.helpIcon.tooltip).center);
            Assert.True(GenericMenu.lastShown.Invoke(EditorContents.officialSite.text));
            Assert.Equal(NostalgiaEditor.Localization.GetWord("htUrlOfficialSite"), Help.openedURLs[Help.openedURLs.Count - 1]);
            // The preferences button reacts to a MouseDown alone and opens the Nostalgia page of
            // Preferences.
            Send(window, EventType.MouseDown, GUIHost.FindControl(EditorContents.preferencesPopup.tooltip).center);
            Assert.Equal("Preferences/Nostalgia", SettingsService.lastOpenedSettingsPath);
            window.Close();
            sceneView.Close();
        }

        [Fact]
        public void Job2_SortingLayerInspectorAndDrawerPickTheLayer()
        {
            int front = FrontLayer();
            var go = new GameObject("Quad", typeof(MeshRenderer), typeof(SortingLayer));
            // CreateEditor must pick the project's SortingLayerInspector for the SortingLayer
            // component.
            var inspector = UnityEditor.Editor.CreateEditor(go.GetComponent<SortingLayer>());
            Assert.IsType<SortingLayerInspector>(inspector);
            Inspect(inspector, EventType.Repaint, Vector2.zero);
            // FindControl throws ArgumentException when no drawn control has the text
            // (UpdateCheckTests relies on that), so this line checks that Order in Layer is drawn.
            GUIHost.FindControl("Order in Layer");
            // The layer popup shows the current layer, Default; pressing it opens a menu, and
            // picking Front writes Front's unique ID to the renderer's sortingLayerID.
            Inspect(inspector, EventType.MouseDown, GUIHost.FindControl("Default").center);
            Assert.True(GenericMenu.lastShown.Invoke("Front"));
            Assert.Equal(front, go.GetComponent<MeshRenderer>().sortingLayerID);

            // The same pick through the attribute drawer: the chosen layer's unique ID lands in
            // the plain int field.
            var holder = new GameObject("Holder").AddComponent<LayerHolder>();
            var editor = UnityEditor.Editor.CreateEditor(holder);
            Inspect(editor, EventType.Repaint, Vector2.zero);
            Inspect(editor, EventType.MouseDown, GUIHost.FindControl("Default").center);
            Assert.True(GenericMenu.lastShown.Invoke("Front"));
            Assert.Equal(front, holder.layer);
        }

        // A plain tile at (0,0) beside a 2×3 autotile of its combination group at (32,0); heights black, the autotile white.
        [Theory]
        [InlineData(CombinationSideFlags.All, 0.276f)]
        [InlineData(CombinationSideFlags.None, 0.5f)]
        public void Job3_NormalMapGeneratorReadsAcrossTheTileBorderOnlyOnCombinationSides(CombinationSideFlags sides, float red)
        {
            // A 96×96 image with alpha: the 32-pixel band at the left is black and the rest white,
            // the band lying under the plain tile and the remainder under the autotile.
            var png = PngBuilder.Create(96, 96, true);
            for (int y = 0; y < 96; y++)
                for (int x = 0; x < 96; x++)
                    png.SetPixel(new Pixel((byte)(x < 32 ? 0 : 255), (byte)(x < 32 ? 0 : 255), (byte)(x < 32 ? 0 : 255), 255, false), x, y);
            var path = Path.Combine(Path.GetTempPath(), "SortingAndMaterialTests-height.png");
            File.WriteAllBytes(path, png.Save());
            // Imported so that LoadAssetAtPath returns the texture for the material.
            AssetDatabase.ImportAsset(path);
            var tileSet = ScriptableObject.CreateInstance<TileSet>();
            tileSet.material = new Material(Shader.Find("Nostalgia/Tiles"));
            tileSet.material.mainTexture = AssetDatabase.LoadAssetAtPath<Texture2D>(path);
            var plain = tileSet.AddTile();
            plain.combinationGroupName = "g";
            // With All, the plain tile combines with group g on every side, so its edge reads the
            // white autotile next to it; with None, the read stays inside the tile.
            plain.combinationSideFlags = sides;
            var auto = tileSet.AddTile();
            auto.type = Tile.Type.DOUBLE;
            auto.position = new Vector2(32, 0);
            auto.combinationGroupName = "g";

            // The tile set is selected before the generator opens, and the normal map is read
            // right after opening, with no other event sent.
            Selection.activeObject = tileSet;
            Assert.True(EditorApplication.ExecuteMenuItem("Window/Nostalgia/NormalMap Generator"));
            var window = EditorWindow.GetWindow<TileSetNormalMapGenerator>();
            // normalMap is private, so it is read by reflection.
            var normalMap = (Texture2D)typeof(TileSetNormalMapGenerator).GetField("normalMap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
            // Pixel (31, 8) from the top, the plain tile's right edge: its right height comes from the autotile's inside.
            Assert.Equal(red, normalMap.GetPixel(31, 95 - 8).r, 2);
            // Row 8 from the top is y = 95 - 8 = 87, because Texture2D rows count from the bottom.
            // At x = 15 both horizontal neighbours are black, so the slope is zero and red is 0.5,
            // the flat value; at x = 31 only the All case differs from 0.5.
            Assert.Equal(0.5f, normalMap.GetPixel(15, 95 - 8).r, 2);
            Send(window, EventType.Repaint, Vector2.zero);
            // Checks that the localized Create and Save button is drawn; FindControl throws if it
            // is missing.
            GUIHost.FindControl(NostalgiaEditor.Localization.GetWord(Words.htCreateAndSave));
            window.Close();
        }

        [Fact]
        public void Job4_MaterialInspectorsSetStencilCutoffAndColorMaskAndConvertShaders()
        {
            var material = new Material(Shader.Find("Nostalgia/Tiles"));
            Assert.Equal(Color.white, material.color);
            var editor = UnityEditor.Editor.CreateEditor(material);
            // The stencil popups; the colour mask they bring up, whose items flip Unity's ColorWriteMask bits (A 1, B 2, G 4, R 8).
            GUIHost.Enter("Stencil Comparison", nameof(CompareFunction.Equal));
            GUIHost.Enter("Stencil Pass", nameof(StencilOp.Replace));
            // GUIHost.Enter queues a value for the labelled popup, and the next inspector pass
            // takes it. The mask starts with all four bits, 15: choosing B clears 2 to give 13,
            // then A clears 1 to give 12, the value checked below.
            GUIHost.Enter("Color Mask", "B");
            Inspect(editor, EventType.Repaint, Vector2.zero);
            GUIHost.Enter("Color Mask", "A");
            Inspect(editor, EventType.Repaint, Vector2.zero);
            Assert.True(material.IsKeywordEnabled("_ALPHATEST_ON"));
            Assert.Equal(12f, material.GetFloat("_ColorMask"));
            // Each label must be drawn by the Tiles inspector; FindControl throws on the first
            // missing one.
            Array.ForEach(new[] { "Stencil ID", "Color Mask", "Alpha Cutoff", "Pixel Snap" }, label => GUIHost.FindControl(label));

            // To Standard and back: the Default inspector redoes its settings for a tile material.
            var standard = Shader.Find("Nostalgia/Tiles-Standard");
            ((MaterialEditor)editor).SetShader(standard);
            // SetShader swaps the shader through the material editor, so the shader GUI's handling
            // of a newly assigned shader runs.
            Assert.Same(standard, material.shader);
            // _StencilComp is zeroed while on Standard. Going back to Tiles then restores
            // ColorMask to 15 and turns the alpha test keyword off.
            material.SetFloat("_StencilComp", 0);
            ((MaterialEditor)editor).SetShader(Shader.Find("Nostalgia/Tiles"));
            Assert.Equal(15f, material.GetFloat("_ColorMask"));
            Assert.False(material.IsKeywordEnabled("_ALPHATEST_ON"));

            // From a legacy cutout shader, the Standard inspector picks the Cutout mode.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SortingAndMaterialTests-legacy")).FullName;
            // A shader file holding only the legacy cutout name, which is enough for Shader.Find
            // to resolve that name from the added folder.
            File.WriteAllText(Path.Combine(folder, "Cutout.shader"), "Shader \"Legacy Shaders/Transparent/Cutout/Diffuse\"\n{\n}\n");
            Shader.AddSearchFolder(folder);
            var legacy = new Material(Shader.Find("Legacy Shaders/Transparent/Cutout/Diffuse"));
            ((MaterialEditor)UnityEditor.Editor.CreateEditor(legacy)).SetShader(standard);
            // Switching from this legacy shader to Standard sets _Mode to 1 and the queue to 2450,
            // the same queue the Cutout row of the theory below expects.
            Assert.Equal(1f, legacy.GetFloat("_Mode"));
            Assert.Equal(2450, legacy.renderQueue);

            var standardEditor = UnityEditor.Editor.CreateEditor(new Material(standard));
            Inspect(standardEditor, EventType.Repaint, Vector2.zero);
            // The Standard inspector draws a NormalMap Generator button; pressing it must create a
            // generator window, found among all loaded objects.
            Inspect(standardEditor, EventType.MouseDown, GUIHost.FindControl("NormalMap Generator").center);
            Assert.NotEmpty(Resources.FindObjectsOfTypeAll<TileSetNormalMapGenerator>());
            EditorWindow.GetWindow<TileSetNormalMapGenerator>().Close();
        }

        /// <summary>
        /// Each row pairs a rendering mode with its blend factors, its ZWrite value, the one alpha
        /// keyword that must be on, and its queue. Opaque expects no keyword and queue -1, Unity's
        /// value for using the shader's own queue. Fade blends SrcAlpha/OneMinusSrcAlpha, while
        /// Transparent uses One/OneMinusSrcAlpha for premultiplied colour.
        /// </summary>
        [Theory]
        [InlineData(TilesStandardShaderGUI.BlendMode.Opaque, BlendMode.One, BlendMode.Zero, 1, null, -1)]
        [InlineData(TilesStandardShaderGUI.BlendMode.Cutout, BlendMode.One, BlendMode.Zero, 1, "_ALPHATEST_ON", 2450)]
        [InlineData(TilesStandardShaderGUI.BlendMode.Fade, BlendMode.SrcAlpha, BlendMode.OneMinusSrcAlpha, 0, "_ALPHABLEND_ON", 3000)]
        [InlineData(TilesStandardShaderGUI.BlendMode.Transparent, BlendMode.One, BlendMode.OneMinusSrcAlpha, 0, "_ALPHAPREMULTIPLY_ON", 3000)]
        public void RenderingModeSetsBlendZWriteKeywordAndQueue(TilesStandardShaderGUI.BlendMode mode, BlendMode src, BlendMode dst, int zWrite, string keyword, int queue)
        {
            var material = new Material(Shader.Find("Nostalgia/Tiles-Standard"));
            GUIHost.Enter("Rendering Mode", mode.ToString());
            Inspect(UnityEditor.Editor.CreateEditor(material), EventType.Repaint, Vector2.zero);
            Assert.Equal((float)src, material.GetFloat("_SrcBlend"));
            Assert.Equal((float)dst, material.GetFloat("_DstBlend"));
            Assert.Equal(zWrite, material.GetFloat("_ZWrite"));
            // All three keywords are checked, so a mode that leaves another mode's keyword on
            // fails; for Opaque, keyword is null and every comparison expects the keyword off.
            foreach (var k in new[] { "_ALPHATEST_ON", "_ALPHABLEND_ON", "_ALPHAPREMULTIPLY_ON" })
                Assert.Equal(k == keyword, material.IsKeywordEnabled(k));
            Assert.Equal(queue, material.renderQueue);
        }
    }
}
