// NostalgiaHost: a short console program that plays Unity's part for Nostalgia, and no more.
// It plays a built game: it loads the PNG given on its command line, makes a TileSet and a Map with the
// project's own classes, paints, runs one frame and prints the map's cells and chunk mesh figures.
using System;
using System.IO;
using Nostalgia;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: NostalgiaHost <tiles.png>");
            return 2;
        }
        var texture = new Texture2D(2, 2);
        if (!texture.LoadImage(File.ReadAllBytes(args[0])))
        {
            Console.Error.WriteLine("not a PNG: " + args[0]);
            return 1;
        }
        PlayGame(texture);
        return 0;
    }

    // The tile grid of the PNG is 16 px: a 2×3 autotile on the left, plain tiles on the right.
    static void PlayGame(Texture2D texture)
    {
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
