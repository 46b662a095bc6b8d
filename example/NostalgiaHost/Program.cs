// NostalgiaHost: a short console program that plays Unity's part for Nostalgia, and no more.
// By default it plays the editor: it starts the editor, imports the PNG given on its command line as an asset,
// creates a TileSet from it through the project's menu item, adds two tiles in the TileSet inspector and makes
// the second an autotile in its Type field, opens the Map Edit Tool through its menu, presses Create Map, sets
// the map's Tile Set in the Map inspector, picks tiles in the palette and paints and fills with scene-view
// mouse events.
// With --player it plays a built game: it makes a TileSet and a Map with the project's own classes and paints.
// Either way it then runs a frame and prints the map's cells and chunk mesh figures.
using System;
using System.IO;
using Nostalgia;
using NostalgiaEditor;
using UnityEditor;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        bool player = args.Length == 2 && args[0] == "--player";
        if (args.Length != (player ? 2 : 1))
        {
            Console.Error.WriteLine("usage: NostalgiaHost [--player] <tiles.png>");
            return 2;
        }
        var png = Path.GetFullPath(args[args.Length - 1]);
        // Unity loads the package's shaders; here they are shipped beside the host.
        Shader.AddSearchFolder(Path.Combine(AppContext.BaseDirectory, "Shaders"));
        if (player)
        {
            var texture = new Texture2D(2, 2);
            if (!texture.LoadImage(File.ReadAllBytes(png)))
            {
                Console.Error.WriteLine("not a PNG: " + png);
                return 1;
            }
            PlayGame(texture);
        }
        else
        {
            EditProject(png);
        }
        return 0;
    }

    // The editor: a fresh project folder holds the PNG under Assets/ and the editor's Library/.
    static void EditProject(string png)
    {
        var project = Path.Combine(Path.GetTempPath(), "NostalgiaHost-" + Environment.ProcessId);
        Directory.CreateDirectory(Path.Combine(project, "Assets"));
        Directory.SetCurrentDirectory(project);
        var asset = "Assets/" + Path.GetFileName(png);
        File.Copy(png, asset, true);

        EditorHost.StartEditor();
        NostalgiaSettings.languageMode = LanguageMode.Custom;
        NostalgiaSettings.language = SystemLanguage.English;
        AssetDatabase.ImportAsset(asset);
        Selection.activeObject = AssetDatabase.LoadAssetAtPath<Texture2D>(asset);
        EditorApplication.ExecuteMenuItem("Assets/Create/Nostalgia/TileSet from selected Texture or Material");
        var tileSet = (TileSet)Selection.activeObject;

        // The TileSet inspector's Add button, twice.
        var inspector = UnityEditor.Editor.CreateEditor(tileSet);
        for (int i = 0; i < 2; i++)
        {
            InspectorPass(inspector, new Event { type = EventType.Repaint });
            InspectorPass(inspector, Mouse(EventType.MouseDown, GUIHost.FindControl("Add").center));
        }
        tileSet.GetTile(0).name = "Plain";
        tileSet.GetTile(1).name = "Auto";
        // The added tile's details, under the list: its Type field.
        GUIHost.Enter("Type", Tile.Type.DOUBLE);
        InspectorPass(inspector, new Event { type = EventType.Repaint });

        EditorApplication.ExecuteMenuItem("Window/Nostalgia/MapEditTool");
        var window = EditorWindow.focusedWindow;
        StandInHost.RunFrame();
        Click(window, "Create Map");
        var map = ((MapEditToolWindow)window).activeMap;
        GUIHost.Enter("Tile Set", tileSet);
        InspectorPass(UnityEditor.Editor.CreateEditor(map), new Event { type = EventType.Repaint });

        Click(window, "Rectangle (U)");
        PickTile(window, 0);
        Scene(EventType.MouseDown, 1, 1);
        Scene(EventType.MouseDrag, 10, 6);
        Scene(EventType.MouseUp, 10, 6);
        Click(window, "Pencil (B)");
        PickTile(window, 1);
        Scene(EventType.MouseDown, 5, 1);
        for (int y = 2; y <= 6; y++)
            Scene(EventType.MouseDrag, 5, y);
        Scene(EventType.MouseUp, 5, 6);
        Click(window, "Bucket (G)");
        Scene(EventType.MouseDown, 2, 2);
        Scene(EventType.MouseUp, 2, 2);
        StandInHost.RunFrame();
        Print(map);
        window.Close();
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(project, true);
    }

    static Event Mouse(EventType type, Vector2 position)
    {
        return new Event { type = type, mousePosition = position, button = 0 };
    }

    static void InspectorPass(UnityEditor.Editor editor, Event e)
    {
        GUIHost.BeginPass(new Rect(0, 0, 400, 2000));
        Event.current = e;
        try
        {
            editor.OnInspectorGUI();
        }
        catch (ExitGUIException)
        {
        }
        Event.current = null;
    }

    // Draws the window, then clicks the control with that text or tooltip.
    static void Click(EditorWindow window, string control)
    {
        window.SendEvent(new Event { type = EventType.Repaint });
        window.SendEvent(Mouse(EventType.MouseDown, GUIHost.FindControl(control).center));
    }

    // The index-th 32 px cell of the tile palette, under its title bar.
    static void PickTile(EditorWindow window, int index)
    {
        window.SendEvent(new Event { type = EventType.Repaint });
        var title = GUIHost.FindControl("Tiles");
        window.SendEvent(Mouse(EventType.MouseDown, new Vector2(title.x + 16 + 32 * index, title.yMax + 16)));
    }

    // A scene-view mouse event over the centre of map cell (x, y).
    static void Scene(EventType type, int x, int y)
    {
        EditorHost.SendSceneEvent(Mouse(type, new Vector2(x * 32 + 16, -(y * 32 + 16))));
    }

    // The tile grid of the PNG is 16 px: a 2×3 autotile on the left, plain tiles on the right.
    static void PlayGame(Texture2D texture)
    {
        StandInHost.PlayBuiltGame();
        var material = new Material(Shader.Find("Nostalgia/Tiles"));
        material.mainTexture = texture;
        var tileSet = ScriptableObject.CreateInstance<TileSet>();
        tileSet.material = material;
        var plain = tileSet.AddTile();
        plain.name = "Plain";
        plain.size = 16;
        plain.position = new Vector2(32, 0);
        var auto = tileSet.AddTile();
        auto.name = "Auto";
        auto.type = Tile.Type.DOUBLE;
        auto.size = 16;

        var map = new GameObject("Map").AddComponent<Map>();
        map.tileSet = tileSet;
        map.FillTile(new Vector2Int(0, 0), 6, 4, plain, 0, false, false);
        map.FillTile(new Vector2Int(8, 2), 5, 5, auto, 0, true, false);
        map.RemoveTile(new Vector2Int(10, 4), true);
        map.BucketTile(new Vector2Int(1, 1), auto, 0, true, false);
        map.PutTile(new Vector2Int(2, 1), plain, 0, Vector2Int.zero, true, true, false);
        StandInHost.RunFrame();
        Print(map);
    }

    static void Print(Map map)
    {
        Console.WriteLine("Map {0}x{1}, {2} cells, editor: {3}", map.width, map.height, map.cellCount, Application.isEditor);
        for (int y = map.height - 1; y >= 0; y--)
        {
            var line = new char[map.width];
            for (int x = 0; x < map.width; x++)
            {
                var tile = map.GetTile(new Vector2Int(x, y));
                line[x] = tile == null ? '.' : tile.name[0];
            }
            Console.WriteLine(new string(line));
        }
        for (int i = 0; i < map.chunkCount; i++)
        {
            var mesh = map.GetChunk(i).GetComponent<MeshFilter>().sharedMesh;
            Console.WriteLine("chunk {0}: {1} vertices, {2} triangles", map.GetChunk(i).position, mesh.vertexCount, mesh.triangles.Length / 3);
        }
        var watermark = Array.Find(Resources.FindObjectsOfTypeAll<GameObject>(), go => go.name == "NostalgiaTrial");
        Console.WriteLine("trial watermark: {0}", watermark != null ? "shown" : "none");
    }
}
