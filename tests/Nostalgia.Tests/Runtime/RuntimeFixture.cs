/*
 * Sets up what the runtime tests share: the constructor prepares the host and an empty scene,
 * builds a material from the Nostalgia/Tiles shader found in the repository's Shaders folder, and
 * creates a TileSet holding three tiles; the helpers make maps, place tiles, read a chunk's mesh
 * and count cells.
 */
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Nostalgia.Tests.Runtime
{
    // A fresh scene and a TileSet on a 128×192 texture: a plain tile at (0,0), a 2×3 autotile at (32,0),
    // a 1×5 autotile strip at (96,0), all 32 px.
    internal sealed class RuntimeFixture
    {
        public readonly TileSet tileSet;
        public readonly Tile plain, auto, strip;

        // The repository's root folder, from this file's place in it.
        public static string Repo([CallerFilePath] string file = "")
        {
            // The file lies three folders below the root, in tests/Nostalgia.Tests/Runtime, so
            // three steps up from its directory reach the root.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..", ".."));
        }

        public RuntimeFixture()
        {
            StandInHost.PlayBuiltGame();
            StandInHost.ClearScene();
            Shader.AddSearchFolder(Path.Combine(Repo(), "Nostalgia", "Shaders"));
            var material = new Material(Shader.Find("Nostalgia/Tiles"));
            material.mainTexture = new Texture2D(128, 192);
            material.color = Color.white;
            tileSet = ScriptableObject.CreateInstance<TileSet>();
            tileSet.material = material;
            plain = AddTile(Tile.Type.Plane, 0);
            auto = AddTile(Tile.Type.DOUBLE, 32);
            strip = AddTile(Tile.Type.TRIPLE, 96);
        }

        public Tile AddTile(Tile.Type type, float x)
        {
            var tile = tileSet.AddTile();
            tile.type = type;
            tile.position = new Vector2(x, 0);
            return tile;
        }

        public Map CreateMap(bool canvas = false)
        {
            var go = canvas ? new GameObject("Map", typeof(RectTransform)) : new GameObject("Map");
            var map = go.AddComponent<Map>();
            map.tileSet = tileSet;
            return map;
        }

        public static bool Put(Map map, int x, int y, Tile tile, bool autoTiling = true)
        {
            // The other PutTile arguments are fixed at 0, a zero vector, true and false, so tests
            // vary only position, tile and autoTiling.
            return map.PutTile(new Vector2Int(x, y), tile, 0, Vector2Int.zero, autoTiling, true, false);
        }

        public static Mesh MeshOf(Chunk chunk)
        {
            return chunk.GetComponent<MeshFilter>().sharedMesh;
        }

        public static int Count(Map map, Tile tile)
        {
            int count = 0;
            // Compares each cell's tile by reference, walking indices from 0 up to cellCount.
            for (int i = 0; i < map.cellCount; i++)
                if (map.GetCell(i).tile == tile)
                    count++;
            return count;
        }
    }
}
