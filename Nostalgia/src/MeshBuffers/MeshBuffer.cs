/*
 * Builds tile geometry for chunks in shared static lists: one list per vertex attribute and one
 * triangle index list, all indexed by the same vertex number. Callers take the lists from the pool
 * with AllocateBuffers. They may load an existing mesh with ReadMesh, cut stale cells out with
 * RemoveSegment and add cells with AppendCell. They then copy the result into a Mesh with
 * WriteMesh or into a UI VertexHelper with EmitToVertexHelper, and return the lists with
 * ReleaseBuffers. AppendCell records on each cell the vertex and index span it wrote, which
 * RemoveSegment later uses to delete that span and renumber the indices after it.
 */
using System.Collections.Generic;
using UnityEngine;
using Nostalgia;
using Nostalgia.Pool;
using Localization;

namespace MeshBuffers
{
    internal static class MeshBuffer
    {
        /// <summary>
        /// Corners of a full one-unit quad, in the vertex order every quad here uses: 0 top-left, 1
        /// top-right, 2 bottom-left, 3 bottom-right. The triangles (0,1,2) and (2,1,3) built in
        /// AppendCell depend on this order.
        /// </summary>
        private static readonly Vector3 _OE = new Vector3(0, 1, 0);
        private static readonly Vector3 _IE = new Vector3(1, 1, 0);
        private static readonly Vector3 _OW = new Vector3(0, 0, 0);
        private static readonly Vector3 _IW = new Vector3(1, 0, 0);

        /// <summary>
        /// Half of a unit cell. The MD corners below describe a quarter quad, and AppendCell
        /// offsets four of them to cover a cell as 2x2.
        /// </summary>
        private static readonly float _Size = 0.5f;
        private static readonly Vector3 _OEMD = new Vector3(0, _Size, 0);
        private static readonly Vector3 _IEMD = new Vector3(_Size, _Size, 0);
        private static readonly Vector3 _OWMD = new Vector3(0, 0, 0);
        private static readonly Vector3 _IWMD = new Vector3(_Size, 0, 0);

        /// <summary>
        /// Every vertex gets this same normal, pointing along negative z, and the same tangent
        /// along x.
        /// </summary>
        private static readonly Vector3 _Normal = -Vector3.forward;
        private static readonly Vector4 _Tangent = new Vector4(1, 0, 0, -1);

        /// <summary>
        /// Null until AllocateBuffers and again after ReleaseBuffers, and every other method here
        /// assumes they are allocated. The six attribute lists must stay the same length, since
        /// vertex i reads entry i of each.
        /// </summary>
        private static List<Vector3> _Vertices = null;
        private static List<Vector3> _Normals = null;
        private static List<Vector4> _Tangents = null;
        private static List<Color> _Colors = null;
        private static List<Vector2> _UVs = null;
        private static List<Vector4> _UV2s = null;
        private static List<int> _Triangles = null;

        /// <summary>
        /// Must be paired with ReleaseBuffers, because a second call replaces the lists already
        /// held.
        /// </summary>
        public static void AllocateBuffers()
        {
            _Vertices = CollectionPool<List<Vector3>, Vector3>.Get();
            _Normals = CollectionPool<List<Vector3>, Vector3>.Get();
            _Tangents = CollectionPool<List<Vector4>, Vector4>.Get();
            _Colors = CollectionPool<List<Color>, Color>.Get();
            _UVs = CollectionPool<List<Vector2>, Vector2>.Get();
            _UV2s = CollectionPool<List<Vector4>, Vector4>.Get();
            _Triangles = CollectionPool<List<int>, int>.Get();
        }

        /// <summary>
        /// Returns every list to its pool and nulls the field, so any later use needs another
        /// AllocateBuffers.
        /// </summary>
        public static void ReleaseBuffers()
        {
            CollectionPool<List<Vector3>, Vector3>.Release(_Vertices);
            _Vertices = null;

            CollectionPool<List<Vector3>, Vector3>.Release(_Normals);
            _Normals = null;

            CollectionPool<List<Vector4>, Vector4>.Release(_Tangents);
            _Tangents = null;

            CollectionPool<List<Color>, Color>.Release(_Colors);
            _Colors = null;

            CollectionPool<List<Vector2>, Vector2>.Release(_UVs);
            _UVs = null;

            CollectionPool<List<Vector4>, Vector4>.Release(_UV2s);
            _UV2s = null;

            CollectionPool<List<int>, int>.Release(_Triangles);
            _Triangles = null;
        }

        /// <summary>
        /// Loads a mesh's current data so it can be edited in place. Only submesh 0 triangles are
        /// read, matching the submesh WriteMesh writes.
        /// </summary>
        public static void ReadMesh(Mesh mesh)
        {
            mesh.GetVertices(_Vertices);
            mesh.GetNormals(_Normals);
            mesh.GetTangents(_Tangents);
            mesh.GetColors(_Colors);
            mesh.GetUVs(0, _UVs);
            mesh.GetUVs(1, _UV2s);
            mesh.GetTriangles(_Triangles, 0);
        }

        /// <summary>
        /// Writes the same attribute set ReadMesh reads, so a read, edit, write cycle round-trips
        /// the data.
        /// </summary>
        public static void WriteMesh(Mesh mesh)
        {
            mesh.SetVertices(_Vertices);
            mesh.SetNormals(_Normals);
            mesh.SetTangents(_Tangents);
            mesh.SetColors(_Colors);
            mesh.SetUVs(0, _UVs);
            mesh.SetUVs(1, _UV2s);
            mesh.SetTriangles(_Triangles, 0);
        }

        /// <summary>
        /// Each vertex color is multiplied by tint. Each attribute list needs at least as many
        /// entries as _Vertices.
        /// </summary>
        public static void EmitToVertexHelper(UnityEngine.UI.VertexHelper vh, Color tint)
        {
            int countVertices, countTriangles;

            // Fetch valid count for cached data
            countVertices = _Vertices.Count;
            for (int i = 0; i < countVertices; i++)
            {
                vh.AddVert(_Vertices[i], _Colors[i] * tint, _UVs[i], _UV2s[i], _Normals[i], _Tangents[i]);
            }

            countTriangles = _Triangles.Count;
            // Indices are consumed three at a time; AppendCell adds six per quad, which keeps the
            // count a multiple of three.
            for (int i = 0; i < countTriangles; i += 3)
            {
                vh.AddTriangle(_Triangles[i], _Triangles[i + 1], _Triangles[i + 2]);
            }
        }

        /// <summary>
        /// Returns the UV of corner i of a quad whose minimum corner is uv, in the same units as
        /// width and height. sx = i % 2 picks the left or right edge and sz = i / 2 the near or far
        /// edge in v, with size added for the far ones; when x or z matches that edge the corner is
        /// pulled inward by shift. Example: uv (32, 0), size 16, texture 256x256, shift 0.5, x 0, z
        /// 0, i 1 gives u 48 and v 0.5, returned as (0.1875, 0.998046875).
        /// </summary>
        private static Vector2 ShiftUV(Vector2 uv, int x, int z, int i, float size, float width, float height, float shift)
        {
            int sx = i % 2, sz = i / 2;

            //Shift uv by edge, border of tiles
            if (sx == 0)
            {
                // For the combined quad, x and z equal sx and sz at every corner, so all four
                // edges are inset. For a quarter quad, only edges on the tile's outer border are
                // inset, not the seams between quarters.
                if (x == sx)
                    uv.x += shift;
            }
            else
            {
                uv.x += size;
                if (x == sx)
                    uv.x += -shift;
            }

            if (sz == 0)
            {
                if (z == sz)
                    uv.y += shift;
            }
            else
            {
                uv.y += size;
                if (z == sz)
                    uv.y += -shift;
            }

            // Dividing by width and height maps into 0..1, and subtracting from 1 flips v, so
            // vertex 0 (top) with sz 0 ends near v = 1.
            return new Vector2(uv.x / width, 1 - (uv.y / height));
        }

        /// <summary>
        /// Appends one cell at the end of the buffers and stores on the cell a MeshRange giving
        /// where it landed. When CheckCombineMesh returns true, the cell is one full quad of 4
        /// vertices and 6 indices. Otherwise it is four half-size quads, one per quadrant, each
        /// with its own parts index and per-corner colors, for 16 vertices and 24 indices.
        /// </summary>
        public static void AppendCell(Map map, Cell cell, float width, float height)
        {
            using (ProfilerScope profilerScope = new ProfilerScope(StringTable.GetString9()))
            {
                Tile tile = cell.tile;
                Vector3 position = map.MapPointToLocalPoint(cell.position, cellCenter : false);
                
                int animation = tile.animation;
                if (animation == 0) animation = 1; //for prevent error asset which animation might be 0
                // Every vertex of the cell shares this uv2: x is the animation value, y is the
                // parts width as a fraction of the texture width, z is the frame rate and w is 0.
                Vector4 uv2 = new Vector4(animation, tile.GetPartsWidth() / width, tile.animationFrameRate, 0);

                var color = tile.color;

                // Counts taken before any adds; they become the start of the stored range.
                int countVertices = _Vertices.Count;
                int countTriangles = _Triangles.Count;

                // Running totals for this cell, at most 16 vertices and 24 indices, so a byte
                // holds them.
                byte off = 0;
                byte offT = 0;

                if (cell.CheckCombineMesh(tile.type, out var pass, out var insideColor))
                {
                    // All four corners of the combined quad share the color from CheckCombineMesh
                    // multiplied by the tile color.
                    insideColor = insideColor * color;

                    _Vertices.Add(position + _OE);
                    _Vertices.Add(position + _IE);
                    _Vertices.Add(position + _OW);
                    _Vertices.Add(position + _IW);

                    _Normals.Add(_Normal);
                    _Normals.Add(_Normal);
                    _Normals.Add(_Normal);
                    _Normals.Add(_Normal);

                    _Tangents.Add(_Tangent);
                    _Tangents.Add(_Tangent);
                    _Tangents.Add(_Tangent);
                    _Tangents.Add(_Tangent);

                    Vector2 uv = tile.IndexToPos(pass, 0, 0, cell.tilePos);
                    for (int i = 0; i < 4; i++)
                    {
                        int x = i % 2, z = i / 2;

                        _UVs.Add(ShiftUV(uv, x, z, i, tile.size, width, height, tile.uvShiftInside));
                    }

                    _UV2s.Add(uv2);
                    _UV2s.Add(uv2);
                    _UV2s.Add(uv2);
                    _UV2s.Add(uv2);

                    _Colors.Add(insideColor);
                    _Colors.Add(insideColor);
                    _Colors.Add(insideColor);
                    _Colors.Add(insideColor);

                    // Indices are absolute within the buffer. A cell appended when 20 vertices
                    // exist uses 20..23 and emits (20,21,22) and (22,21,23).
                    var i4 = countVertices + off;
                    _Triangles.Add(i4);
                    _Triangles.Add(1 + i4);
                    _Triangles.Add(2 + i4);
                    _Triangles.Add(2 + i4);
                    _Triangles.Add(1 + i4);
                    _Triangles.Add(3 + i4);

                    off += 4;
                    offT += 6;
                }
                else
                {
                    for (int z = 0; z < 2; z++)
                    {
                        for (int x = 0; x < 2; x++)
                        {
                            int partsIndex = cell.GetPartsIndex(x, z);
                            // z = 0 is the upper half. So (x, z) = (1, 0) moves the quarter quad
                            // by (0.5, 0.5), and (0, 1) leaves it at the cell origin.
                            Vector3 posOff = position + new Vector3(x * _Size, (1 - z) * _Size, 0);

                            _Vertices.Add(posOff + _OEMD);
                            _Vertices.Add(posOff + _IEMD);
                            _Vertices.Add(posOff + _OWMD);
                            _Vertices.Add(posOff + _IWMD);

                            _Normals.Add(_Normal);
                            _Normals.Add(_Normal);
                            _Normals.Add(_Normal);
                            _Normals.Add(_Normal);

                            _Tangents.Add(_Tangent);
                            _Tangents.Add(_Tangent);
                            _Tangents.Add(_Tangent);
                            _Tangents.Add(_Tangent);

                            Vector2 uv = tile.IndexToPos(partsIndex, x, z, cell.tilePos);
                            for (int i = 0; i < 4; i++)
                            {
                                // Quarter quads span half the tile size in the texture.
                                _UVs.Add(ShiftUV(uv, x, z, i, tile.size * 0.5f, width, height, tile.uvShiftInside));
                            }

                            _UV2s.Add(uv2);
                            _UV2s.Add(uv2);
                            _UV2s.Add(uv2);
                            _UV2s.Add(uv2);

                            for (int i = 0; i < 4; i++)
                            {
                                // A corner uses TryGetVertexColor's color times the tile color
                                // when it returns true, and the tile color alone otherwise.
                                if (cell.TryGetVertexColor(x, z, i, out insideColor))
                                {
                                    _Colors.Add(insideColor * color);
                                }
                                else
                                {
                                    _Colors.Add(color);
                                }
                            }

                            // off already counts earlier quadrants, so the third quadrant (off 8)
                            // starts at countVertices + 8.
                            var i4 = countVertices + off;
                            _Triangles.Add(i4);
                            _Triangles.Add(1 + i4);
                            _Triangles.Add(2 + i4);
                            _Triangles.Add(2 + i4);
                            _Triangles.Add(1 + i4);
                            _Triangles.Add(3 + i4);

                            off += 4;
                            offT += 6;
                        }
                    }
                }

                // Both branches mark the range combinable. Chunk reads that flag to know the cell
                // has geometry in the buffers that must be cut before re-adding it.
                var range = default(Cell.MeshRange);
                range.combinable = true;
                range.verticesStart = countVertices;
                range.verticesCount = off;
                range.trianglesStart = countTriangles;
                range.trianglesCount = offT;

                cell.combinableHelper = range;
            }
        }

        /// <summary>
        /// Deletes one cell's span from every buffer and renumbers later indices. This relies on
        /// cells being appended as contiguous blocks, so every index after trianglesStart refers to
        /// a vertex after the removed span. Example: removing vertices 16..19 and indices 24..29
        /// turns the next cell's vertex reference 20 into 16.
        /// </summary>
        public static void RemoveSegment(Cell.MeshRange range)
        {
            _Vertices.RemoveRange(range.verticesStart, range.verticesCount);
            _Normals.RemoveRange(range.verticesStart, range.verticesCount);
            _Tangents.RemoveRange(range.verticesStart, range.verticesCount);
            _UVs.RemoveRange(range.verticesStart, range.verticesCount);
            _UV2s.RemoveRange(range.verticesStart, range.verticesCount);
            _Colors.RemoveRange(range.verticesStart, range.verticesCount);

            _Triangles.RemoveRange(range.trianglesStart, range.trianglesCount);
            for (int t = range.trianglesStart; t < _Triangles.Count; t++)
            {
                _Triangles[t] -= range.verticesCount;
            }
        }

        /// <summary>
        /// Empties the lists but keeps them allocated, so a following WriteMesh produces an empty
        /// mesh.
        /// </summary>
        public static void ClearBuffers()
        {
            _Vertices.Clear();
            _Normals.Clear();
            _Tangents.Clear();
            _Colors.Clear();
            _UVs.Clear();
            _UV2s.Clear();
            _Triangles.Clear();
        }
    }
}
