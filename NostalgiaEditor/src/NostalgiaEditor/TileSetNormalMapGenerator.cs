/*
 * Editor window that derives a normal map from a tile set's texture. The selected TileSet's
 * material texture is read back from its asset file as a height map, and an output texture of the
 * same size is filled with a flat normal and then rewritten tile by tile. For each tile, cell,
 * part, quadrant and animation frame, every output pixel takes four neighbouring heights; a
 * neighbour outside its quadrant is fetched from the adjoining quadrant, cell or combination-group
 * tile, or clamped to the quadrant's own edge. A selection change rebuilds everything through
 * SetTileSet, while edits to the source texture, step size or cutoff in OnGUI rerun
 * UpdateNormalMap.
 */
using App.Resources;
using Nostalgia;
using NostalgiaEditor.UpdateCheck;
using System;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor
{
    public class TileSetNormalMapGenerator : EditorWindow
    {
        /// <summary>
        /// Texture whose asset file supplies the heights; it is an asset reference, not created
        /// here, so it is only cleared and never destroyed.
        /// </summary>
        private Texture2D normalMapTexture;

        /// <summary>
        /// Readable copy decoded from the file bytes of normalMapTexture; owned by the window and
        /// destroyed when replaced and in OnDestroy.
        /// </summary>
        private Texture2D heightTexture;
        /// <summary>
        /// Generated output, ARGB32 without mipmaps and sized like the material's main texture;
        /// owned by the window and destroyed whenever the tile set is set again.
        /// </summary>
        private Texture2D normalMap;

        /// <summary>
        /// Multiplier on grayscale heights; larger values give steeper normals, and 0 makes every
        /// height 0 so every pixel gets the flat normal.
        /// </summary>
        private float stepSize = 1f;
        /// <summary>
        /// Height pixels whose alpha is below this value count as height 0; OnGUI clamps it to
        /// 0..1.
        /// </summary>
        private float cutoff = 0.01f;

        [MenuItem("Window/Nostalgia/NormalMap Generator")]
        public static void Open()
        {
            // GetWindow focuses an open instance if there is one and creates one otherwise.
            GetWindow<TileSetNormalMapGenerator>();
        }

        /// <summary>
        /// Null when the selection is not a TileSet; OnGUI then shows only a warning.
        /// </summary>
        private TileSet tileSet;

        private void OnEnable()
        {
            titleContent = new GUIContent("Tile Set NormalMap Generator");
            
            // The as cast yields null for anything that is not a TileSet, which clears the window.
            SetTileSet(Selection.activeObject as TileSet);
        }

        /// <summary>
        /// Destroys only the two textures this window created; normalMapTexture belongs to the
        /// project and is just dropped.
        /// </summary>
        private void OnDestroy()
        {
            if (normalMap != null)
            {
                DestroyImmediate(normalMap);
                normalMap = null;
            }
            normalMapTexture = null;
            if (heightTexture != null)
            {
                DestroyImmediate(heightTexture);
                heightTexture = null;
            }
        }

        private void OnSelectionChange()
        {
            // Every selection change discards and regenerates the map, even when the same tile set
            // is selected again.
            SetTileSet(Selection.activeObject as TileSet);
            Repaint();
        }

        /// <summary>
        /// Resets the output, then for a tile set whose material has a Texture2D main texture loads
        /// the height source, builds a flat map of the same size and runs UpdateNormalMap.
        /// </summary>
        private void SetTileSet(TileSet ts)
        {
            if (normalMap != null)
            {
                DestroyImmediate(normalMap);
                normalMap = null;
            }
            normalMapTexture = null;
            tileSet = ts;

            if (tileSet == null)
            {
                return;
            }

            // With no material, or a main texture that is not a Texture2D, normalMap stays null,
            // so nothing is generated and the preview has no map to show.
            if (tileSet.material != null && tileSet.material.mainTexture is Texture2D)
            {
                Texture2D tex = tileSet.material.mainTexture as Texture2D;
                SetHeightTexture(tex);
                this.normalMap = new Texture2D(tex.width, tex.height, TextureFormat.ARGB32, false);
                for (int y = 0; y < normalMap.height; y++)
                {
                    for (int x = 0; x < normalMap.width; x++)
                    {
                        // (0.5, 0.5, 1) is the encoding of the straight-up normal (0, 0, 1) under
                        // n * 0.5 + 0.5, so pixels no tile covers stay flat.
                        normalMap.SetPixel(x, y, new Color(0.5f, 0.5f, 1f, 1f));
                    }
                }
                normalMap.Apply();
                // Overwrites only the pixels covered by tiles; it returns at once if no height
                // texture could be loaded.
                UpdateNormalMap();
            }
        }

        private void SetHeightTexture(Texture2D tex)
        {
            if (heightTexture != null)
            {
                DestroyImmediate(heightTexture);
                heightTexture = null;
            }
            // The new texture is stored even when it cannot be loaded, so the object field keeps
            // showing the user's choice.
            normalMapTexture = tex;

            if (normalMapTexture == null)
            {
                return;
            }

            // Textures that are not saved as assets have no path; heightTexture then stays null
            // and UpdateNormalMap leaves the map flat.
            var path = AssetDatabase.GetAssetPath(normalMapTexture);
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            // The 0 by 0 size is a placeholder: LoadImage resizes the texture to the image in the
            // file and leaves it CPU-readable, which the GetPixel calls in UpdateNormalMap rely
            // on.
            heightTexture = new Texture2D(0, 0);
            heightTexture.LoadImage(File.ReadAllBytes(path));
        }

        /// <summary>
        /// Linear scan that returns the first non-plane tile, in index order, with the given group
        /// name, or null if none matches; it runs once per edge pixel that needs a combination
        /// neighbour, so its cost grows with tileCount.
        /// </summary>
        private Tile GetTileWithCombinationGroupName(string combinationGroupName)
        {
            int tileCount = tileSet.tileCount;
            for (int i = 0; i < tileCount; ++i)
            {
                Tile tile = tileSet.GetTile(i);
                if (tile.type != Tile.Type.Plane && tile.combinationGroupName == combinationGroupName)
                {
                    return tile;
                }
            }
            return null;
        }

        /// <summary>
        /// For each tile, the loops below visit each cell, part, quadrant and animation frame and
        /// then each pixel of that quadrant, derive a normal from the heights left, right, above
        /// and below, and write it at the same position in normalMap.
        /// </summary>
        private void UpdateNormalMap()
        {
            // Both textures are required; without either the flat fill from SetTileSet stays as it
            // is.
            if (heightTexture == null || normalMap == null)
            {
                return;
            }

            {
                int tileCount = tileSet.tileCount;
                for (int tileIndex = 0; tileIndex < tileCount; ++tileIndex)
                {
                    var tile = tileSet.GetTile(tileIndex);
                    // Non-plane tiles are handled as a single cell; plane tiles span width by
                    // height cells, and each cell is visited in turn.
                    Vector2Int tileSize = new Vector2Int(1, 1);
                    if (tile.type == Tile.Type.Plane)
                    {
                        tileSize.x = tile.width;
                        tileSize.y = tile.height;
                    }

                    Vector2Int tilePos = default(Vector2Int);
                    for (tilePos.x = 0; tilePos.x < tileSize.x; ++tilePos.x)
                    {
                        for (tilePos.y = 0; tilePos.y < tileSize.y; ++tilePos.y)
                        {
                            // A plane tile has one part per cell; any other tile has five,
                            // numbered 0 to 4, which the neighbour rules below treat differently.
                            int partCount = (tile.type == Tile.Type.Plane) ? 1 : 5;
                            for (int part = 0; part < partCount; ++part)
                            {
                                // isRight and isDown choose one of four half-size quadrants of the
                                // part, and IndexToPos turns part, quadrant and cell into the
                                // quadrant's pixel origin.
                                for (int isRight = 0; isRight < 2; ++isRight)
                                {
                                    for (int isDown = 0; isDown < 2; ++isDown)
                                    {
                                        var tilePixelPos = tile.IndexToPos(part, isRight, isDown, tilePos);

                                        // Animation frames sit side by side, one tile size apart
                                        // in x; a tile whose animation is 0 writes no pixels.
                                        for (int frame = 0; frame < tile.animation; frame++)
                                        {
                                            // For example with size 16, frame 2 is drawn 32 pixels
                                            // to the right of frame 0.
                                            var drawPosition = tilePixelPos + new Vector2(tile.size * frame, 0);
                                            // The drawPosition terms cancel, so drawSize is (size
                                            // / 2, size / 2); with size 16 each quadrant is 8 by 8
                                            // and x and y run from 0 to 7.
                                            var drawSize = drawPosition + new Vector2(tile.size * 0.5f, tile.size * 0.5f) - drawPosition;

                                            for (int x = 0; x < drawSize.x; ++x)
                                            {
                                                for (int y = 0; y < drawSize.y; ++y)
                                                {
                                                    #region Height pos calc

                                                    // Default left sample: the pixel one column to the
                                                    // left in the same quadrant.
                                                    Vector2Int heightL = new Vector2Int((int)(drawPosition.x + x - 1), (int)(drawPosition.y + y));

                                                    // Each flag is true when that neighbour would lie
                                                    // outside this quadrant; a corner pixel sets two
                                                    // flags, and the corner flags then choose the
                                                    // combination side.
                                                    bool left = (x - 1) < 0;
                                                    bool right = (x + 1) >= drawSize.x;
                                                    bool up = (y - 1) < 0;
                                                    bool down = (y + 1) >= drawSize.y;

                                                    // Left neighbour outside the quadrant: sidePart
                                                    // names the part to read from, or -1 when there is
                                                    // none and the sample is clamped.
                                                    if (left)
                                                    {
                                                        Tile sideTile = tile;
                                                        int sidePart = part;

                                                        // Cases not listed, such as part 1, keep sidePart
                                                        // equal to part, so the sample comes from the other
                                                        // horizontal half of the same part.
                                                        switch (part)
                                                        {
                                                            case 0:
                                                                // Only the left half of a plane tile's leftmost cell
                                                                // can reach past the tile itself; every other plane
                                                                // cell reads from its neighbour cell below.
                                                                if (isRight == 0 && tile.type == Tile.Type.Plane && tilePos.x - 1 < 0)
                                                                {
                                                                    // Top-row pixels test TopLeft, bottom-row pixels
                                                                    // BottomLeft and all others CenterLeft.
                                                                    CombinationSideFlags combinationSideFlags = up ? CombinationSideFlags.TopLeft : down ? CombinationSideFlags.BottomLeft : CombinationSideFlags.CenterLeft;
                                                                    // All bits of the chosen flag must be set, and the
                                                                    // group name must be non-empty, before a combination
                                                                    // tile is used.
                                                                    if (string.IsNullOrEmpty(tile.combinationGroupName) == false && (tile.combinationSideFlags & combinationSideFlags) == combinationSideFlags)
                                                                    {
                                                                        // The neighbour is read from part 0 of the first
                                                                        // non-plane tile in the same group.
                                                                        var newTile = GetTileWithCombinationGroupName(tile.combinationGroupName);
                                                                        if (newTile != null)
                                                                        {
                                                                            sideTile = newTile;
                                                                            sidePart = 0;
                                                                        }
                                                                        else
                                                                        {
                                                                            // No tile in the group to borrow from: clamp.
                                                                            sidePart = -1;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Edge is not open to the combination group: clamp.
                                                                        sidePart = -1;
                                                                    }
                                                                }
                                                                break;
                                                            // Parts 2 and 4 have nothing to their left, so their
                                                            // left half clamps; their right half reads from
                                                            // their own left half.
                                                            case 2:
                                                            case 4:
                                                                if (isRight == 0)
                                                                {
                                                                    sidePart = -1;
                                                                }
                                                                break;
                                                            // The left half of part 3 continues into part 1,
                                                            // read from the opposite half given below.
                                                            case 3:
                                                                if (isRight == 0)
                                                                {
                                                                    sidePart = 1;
                                                                }
                                                                break;
                                                        }

                                                        // The neighbour quadrant is in the opposite
                                                        // horizontal half and the same vertical half.
                                                        if (sidePart != -1)
                                                        {
                                                            var sideTilePos = tilePos;
                                                            if (sideTile.type == Tile.Type.Plane)
                                                            {
                                                                // A plane neighbour's left half steps to the
                                                                // previous cell when there is one; otherwise the
                                                                // cell stays the same and only the half changes.
                                                                if (isRight == 0)
                                                                {
                                                                    if (tilePos.x - 1 >= 0)
                                                                    {
                                                                        sideTilePos.x = tilePos.x - 1;
                                                                    }
                                                                }
                                                            }
                                                            // Adding the frame offset keeps the sample in the
                                                            // same animation frame as the pixel being written.
                                                            var sidePixelPos = sideTile.IndexToPos(sidePart, (isRight + 1) % 2, isDown, sideTilePos) + new Vector2(tile.size * frame, 0);
                                                            // left is only true at x = 0, so this is the
                                                            // neighbour origin plus size / 2 - 1, its rightmost
                                                            // column; with size 16 that is origin.x + 7.
                                                            heightL.x = (int)((sidePixelPos + new Vector2(tile.size * 0.5f, tile.size * 0.5f)).x - x - 1);
                                                            heightL.y = (int)(sidePixelPos.y + y);
                                                        }
                                                        else
                                                        {
                                                            // Clamped: the column becomes the quadrant's first
                                                            // column, which is the pixel's own column, so the
                                                            // left sample equals the centre height.
                                                            heightL.x = (int)drawPosition.x;
                                                        }
                                                    }

                                                    // Positions are counted from the top, while
                                                    // Texture2D rows count from the bottom, so y is
                                                    // flipped; in a 256-pixel-high texture, row 0 reads
                                                    // pixel row 255.
                                                    Color pixelLeft = heightTexture.GetPixel(heightL.x, heightTexture.height - 1 - heightL.y);
                                                    // Height is grayscale times stepSize, or 0 where
                                                    // alpha is below cutoff; for example grayscale 0.5
                                                    // with stepSize 2 gives 1.
                                                    float heightLeft = (pixelLeft.a >= cutoff) ? pixelLeft.grayscale * stepSize : 0f;

                                                    // Right neighbour: mirrors the left rule with the
                                                    // halves swapped.
                                                    Vector2Int heightR = new Vector2Int((int)(drawPosition.x + x + 1), (int)(drawPosition.y + y));
                                                    if (right)
                                                    {
                                                        Tile sideTile = tile;
                                                        int sidePart = part;

                                                        switch (part)
                                                        {
                                                            case 0:
                                                                // Only the right half of the rightmost cell of a
                                                                // plane tile can reach past the tile; the flag
                                                                // follows the pixel's row as on the left side.
                                                                if (isRight == 1 && tile.type == Tile.Type.Plane && tilePos.x + 1 >= tileSize.x)
                                                                {
                                                                    CombinationSideFlags combinationSideFlags = up ? CombinationSideFlags.TopRight : down ? CombinationSideFlags.BottomRight : CombinationSideFlags.CenterRight;
                                                                    if (string.IsNullOrEmpty(tile.combinationGroupName) == false && (tile.combinationSideFlags & combinationSideFlags) == combinationSideFlags)
                                                                    {
                                                                        var newTile = GetTileWithCombinationGroupName(tile.combinationGroupName);
                                                                        if (newTile != null)
                                                                        {
                                                                            sideTile = newTile;
                                                                            sidePart = 0;
                                                                        }
                                                                        else
                                                                        {
                                                                            sidePart = -1;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        sidePart = -1;
                                                                    }
                                                                }
                                                                break;
                                                            // Parts 2 and 4 have nothing to their right, so
                                                            // their right half clamps.
                                                            case 2:
                                                            case 4:
                                                                if (isRight == 1)
                                                                {
                                                                    sidePart = -1;
                                                                }
                                                                break;
                                                            // The right half of part 3 continues into part 1.
                                                            case 3:
                                                                if (isRight == 1)
                                                                {
                                                                    sidePart = 1;
                                                                }
                                                                break;
                                                        }

                                                        if (sidePart != -1)
                                                        {
                                                            var sideTilePos = tilePos;
                                                            if (sideTile.type == Tile.Type.Plane)
                                                            {
                                                                // Steps to the next cell only when one exists within
                                                                // the tile.
                                                                if (isRight == 1 && tilePos.x + 1 < tileSize.x)
                                                                {
                                                                    sideTilePos.x = tilePos.x + 1;
                                                                }
                                                            }
                                                            var sidePixelPos = sideTile.IndexToPos(sidePart, (isRight + 1) % 2, isDown, sideTilePos) + new Vector2(tile.size * frame, 0);
                                                            // right is only true at x = drawSize.x - 1, so (x +
                                                            // 1) % drawSize.x is 0 and the sample is the
                                                            // neighbour's first column; with size 16, x = 7
                                                            // gives 8 % 8 = 0.
                                                            heightR.x = (int)(sidePixelPos.x + (x + 1) % drawSize.x);
                                                            heightR.y = (int)(sidePixelPos.y + y);
                                                        }
                                                        else
                                                        {
                                                            // Clamped to the quadrant's last column, which is
                                                            // the pixel's own column.
                                                            heightR.x = (int)(drawPosition.x + drawSize.x - 1);
                                                        }
                                                    }

                                                    Color pixelRight = heightTexture.GetPixel(heightR.x, heightTexture.height - 1 - heightR.y);
                                                    float heightRight = (pixelRight.a >= cutoff) ? pixelRight.grayscale * stepSize : 0f;

                                                    // heightD samples row y - 1 and feeds heightDown;
                                                    // heightT below samples row y + 1 and feeds
                                                    // heightTop.
                                                    Vector2Int heightD = new Vector2Int((int)(drawPosition.x + x), (int)(drawPosition.y + y - 1));

                                                    if (up)
                                                    {
                                                        Tile sideTile = tile;
                                                        int sidePart = part;

                                                        // Same scheme as horizontally, but along y: parts 1
                                                        // and 4 have no neighbour past their top half, and
                                                        // part 3's top half continues into part 2.
                                                        switch (part)
                                                        {
                                                            case 0:
                                                                // Only the top half of a plane tile's top cell can
                                                                // reach past the tile itself.
                                                                if (isDown == 0 && tile.type == Tile.Type.Plane && tilePos.y - 1 < 0)
                                                                {
                                                                    // Left-column pixels test TopLeft, right-column
                                                                    // pixels TopRight and all others TopCenter.
                                                                    CombinationSideFlags combinationSideFlags = left ? CombinationSideFlags.TopLeft : right ? CombinationSideFlags.TopRight : CombinationSideFlags.TopCenter;
                                                                    if (string.IsNullOrEmpty(tile.combinationGroupName) == false && (tile.combinationSideFlags & combinationSideFlags) == combinationSideFlags)
                                                                    {
                                                                        var newTile = GetTileWithCombinationGroupName(tile.combinationGroupName);
                                                                        if (newTile != null)
                                                                        {
                                                                            sideTile = newTile;
                                                                            sidePart = 0;
                                                                        }
                                                                        else
                                                                        {
                                                                            sidePart = -1;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        sidePart = -1;
                                                                    }
                                                                }
                                                                break;
                                                            case 1:
                                                            case 4:
                                                                if (isDown == 0)
                                                                {
                                                                    sidePart = -1;
                                                                }
                                                                break;
                                                            case 3:
                                                                if (isDown == 0)
                                                                {
                                                                    sidePart = 2;
                                                                }
                                                                break;
                                                        }

                                                        if (sidePart != -1)
                                                        {
                                                            var sideTilePos = tilePos;
                                                            if (sideTile.type == Tile.Type.Plane)
                                                            {
                                                                // A plane neighbour's top half steps to the cell
                                                                // above when there is one.
                                                                if (isDown == 0)
                                                                {
                                                                    if (tilePos.y - 1 >= 0)
                                                                    {
                                                                        sideTilePos.y = tilePos.y - 1;
                                                                    }
                                                                }
                                                            }
                                                            // The neighbour quadrant is in the opposite vertical
                                                            // half and the same horizontal half.
                                                            var sidePixelPos = sideTile.IndexToPos(sidePart, isRight, (isDown + 1) % 2, sideTilePos) + new Vector2(tile.size * frame, 0);
                                                            var heightCenter = sidePixelPos + new Vector2(tile.size * 0.5f, tile.size * 0.5f);
                                                            heightD.x = (int)(sidePixelPos.x + x);
                                                            // up is only true at y = 0, so this is the neighbour
                                                            // origin plus size / 2 - 1, its last row; with size
                                                            // 16 that is origin.y + 7.
                                                            heightD.y = (int)(heightCenter.y - y - 1);
                                                        }
                                                        else
                                                        {
                                                            // Clamped to the quadrant's first row, the pixel's
                                                            // own row.
                                                            heightD.y = (int)(drawPosition.y);
                                                        }
                                                    }

                                                    Color pixelDown = heightTexture.GetPixel(heightD.x, heightTexture.height - 1 - heightD.y);
                                                    float heightDown = (pixelDown.a >= cutoff) ? pixelDown.grayscale * stepSize : 0f;

                                                    Vector2Int heightT = new Vector2Int((int)(drawPosition.x + x), (int)(drawPosition.y + y + 1));

                                                    if (down)
                                                    {
                                                        Tile sideTile = tile;
                                                        int sidePart = part;

                                                        switch (part)
                                                        {
                                                            case 0:

                                                                // Only the bottom half of a plane tile's bottom cell
                                                                // can reach past the tile itself.
                                                                if (isDown == 1 && tile.type == Tile.Type.Plane && tilePos.y + 1 >= tileSize.y)
                                                                {
                                                                    CombinationSideFlags combinationSideFlags = left ? CombinationSideFlags.BottomLeft : right ? CombinationSideFlags.BottomRight : CombinationSideFlags.BottomCenter;
                                                                    if (string.IsNullOrEmpty(tile.combinationGroupName) == false && (tile.combinationSideFlags & combinationSideFlags) == combinationSideFlags)
                                                                    {
                                                                        var newTile = GetTileWithCombinationGroupName(tile.combinationGroupName);
                                                                        if (newTile != null)
                                                                        {
                                                                            sideTile = newTile;
                                                                            sidePart = 0;
                                                                        }
                                                                        else
                                                                        {
                                                                            sidePart = -1;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        sidePart = -1;
                                                                    }
                                                                }
                                                                break;
                                                            // Parts 1 and 4 have no neighbour past their bottom
                                                            // half; part 3's bottom half continues into part 2.
                                                            case 1:
                                                            case 4:
                                                                if (isDown == 1)
                                                                {
                                                                    sidePart = -1;
                                                                }
                                                                break;
                                                            case 3:
                                                                if (isDown == 1)
                                                                {
                                                                    sidePart = 2;
                                                                }
                                                                break;
                                                        }

                                                        if (sidePart != -1)
                                                        {
                                                            var sideTilePos = tilePos;
                                                            if (sideTile.type == Tile.Type.Plane)
                                                            {
                                                                // Steps to the next cell down only when one exists
                                                                // within the tile.
                                                                if (isDown == 1 && tilePos.y + 1 < tileSize.y)
                                                                {
                                                                    sideTilePos.y = tilePos.y + 1;
                                                                }
                                                            }
                                                            var sidePixelPos = sideTile.IndexToPos(sidePart, isRight, (isDown + 1) % 2, sideTilePos) + new Vector2(tile.size * frame, 0);
                                                            heightT.x = (int)(sidePixelPos.x + x);
                                                            // down is only true at y = drawSize.y - 1, so (y +
                                                            // 1) % drawSize.y is 0 and the sample is the
                                                            // neighbour's first row.
                                                            heightT.y = (int)(sidePixelPos.y + (y + 1) % drawSize.y);
                                                        }
                                                        else
                                                        {
                                                            // Clamped to the quadrant's last row, the pixel's
                                                            // own row.
                                                            heightT.y = (int)(drawPosition.y + drawSize.y - 1);
                                                        }
                                                    }

                                                    Color pixelTop = heightTexture.GetPixel(heightT.x, heightTexture.height - 1 - heightT.y);
                                                    float heightTop = (pixelTop.a >= cutoff) ? pixelTop.grayscale * stepSize : 0f;

                                                    #endregion Height pos calc

                                                    //NORMAL

                                                    Vector3 normal = new Vector3(-0.5f * (heightRight - heightLeft), 0.5f * (heightTop - heightDown), 1f);
                                                    // The normal comes from central differences, (-0.5 *
                                                    // (right - left), 0.5 * (top - down), 1); for
                                                    // example right 1 and left 0 give (-0.5, 0, 1),
                                                    // about (-0.447, 0, 0.894) once normalized.
                                                    normal.Normalize();
                                                    // Maps each component from -1..1 to 0..1; the
                                                    // example above becomes about (0.276, 0.5, 0.947),
                                                    // and a flat area gives (0.5, 0.5, 1).
                                                    normal = (normal + Vector3.one) * 0.5f;
                                                    // Written with the same y flip as the height reads,
                                                    // so output and source pixels line up.
                                                    normalMap.SetPixel((int)(drawPosition.x + x), normalMap.height - 1 - (int)(drawPosition.y + y), new Color(normal.x, normal.y, normal.z, 1f));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // A single Apply after all SetPixel calls uploads the finished map at once.
            normalMap.Apply();
        }

        /// <summary>
        /// The preview style is built once, on first use, and shared by all windows.
        /// </summary>
        private static class PreviewStyles
        {
            public static GUIStyle PreviewStyle = StringResources.StringResource444();
        }

        private void DrawPreview(Rect rect)
        {
            // Draws the generated map, not the source texture, into the given rect.
            EditorTools.DrawPreviewTexture(rect, normalMap, PreviewStyles.PreviewStyle);
        }

        private void Toolbar()
        {
            using (new EditorGUILayout.HorizontalScope(EditorStyles.toolbar, GUILayout.ExpandWidth(true)))
            {
                // The flexible space pushes both buttons to the right end of the toolbar.
                GUILayout.FlexibleSpace();

                Rect buttonRect;
                // buttonRect is the rect of the help button; the dropdown below opens from it.
                if (EditorTools.IconButton(EditorContents.helpIcon, out buttonRect))
                {
                    var menu = new GenericMenu();
                    // Each entry opens its page through Localization.GetWord, so the URL can
                    // differ by language.
                    menu.AddItem(EditorContents.assetStore, false, () => NostalgiaVersion.OpenAssetStore());
                    menu.AddSeparator(string.Empty);
                    menu.AddItem(EditorContents.officialSite, false, () => Help.BrowseURL(Localization.GetWord(Words.htUrlOfficialSite)));
                    menu.AddItem(EditorContents.manual, false, () => Help.BrowseURL(Localization.GetWord(Words.htUrlOnline)));
                    menu.AddItem(EditorContents.inspectorReference, false, () => Help.BrowseURL(Localization.GetWord(Words.htUrlInspectorReference)));
                    menu.AddItem(EditorContents.scriptReference, false, () => Help.BrowseURL(Localization.GetWord(Words.htUrlScriptReference)));
                    menu.AddSeparator(string.Empty);
                    menu.AddItem(EditorContents.windowManual, false, () => Help.BrowseURL(Localization.GetWord(Words.htUrlWindow)));
                    menu.AddSeparator(string.Empty);
                    menu.AddItem(EditorContents.releaseNotes, false, () => Help.BrowseURL(Localization.GetWord(Words.htUrlReleaseNotes)));
                    menu.AddItem(EditorContents.forum, false, () => Help.BrowseURL(Localization.GetWord(Words.htUrlForum)));
                    menu.DropDown(buttonRect);
                }
                if (EditorTools.IconButton(EditorContents.preferencesPopup))
                {
                    NostalgiaSettings.OpenPreferences();
                }
            }
        }

        /// <summary>
        /// The toolbar is drawn in every state; with no tile set selected only a warning follows.
        /// </summary>
        private void OnGUI()
        {
            Toolbar();

            if (tileSet == null)
            {
                EditorGUILayout.HelpBox(Localization.GetWord(Words.htIfTileMapNotSelectantWindowWillNotOpen), MessageType.Warning);
                return;
            }

            // Collects edits from all three controls, so at most one regeneration runs per OnGUI
            // pass.
            bool changed = false;

            EditorGUI.BeginChangeCheck();
            // Choosing another texture replaces only the height source; normalMap keeps the size
            // taken from the material texture. Scene objects are not accepted.
            Texture2D tex = EditorGUILayout.ObjectField(StringResources.StringResource287(), normalMapTexture, typeof(Texture2D), false) as Texture2D;
            if (EditorGUI.EndChangeCheck())
            {
                SetHeightTexture(tex);
                changed = true;
            }

            EditorGUI.BeginChangeCheck();
            // The slider limits stepSize to 0..10.
            stepSize = EditorGUILayout.Slider(StringResources.StringResource288(), stepSize, 0, 10);
            if (EditorGUI.EndChangeCheck())
            {
                changed = true;
            }
            EditorGUI.BeginChangeCheck();
            cutoff = EditorGUILayout.FloatField(StringResources.StringResource289(), cutoff);
            if (EditorGUI.EndChangeCheck())
            {
                // Typed values are clamped after the edit, so 2 becomes 1 and -0.5 becomes 0.
                cutoff = Mathf.Clamp01(cutoff);
                changed = true;
            }

            if (changed)
            {
                // Regeneration runs synchronously inside OnGUI, so large textures delay the
                // redraw.
                UpdateNormalMap();
            }

            // Without a source texture the window stops here and shows no preview.
            if (normalMapTexture == null)
            {
                EditorGUILayout.HelpBox(Localization.GetWord(Words.htTexture), MessageType.Warning);
                return;
            }

            EditorGUI.BeginDisabledGroup(true);
            GUILayout.Button(Localization.GetTextContent(Words.htCreateAndSave));
            EditorGUI.EndDisabledGroup();

            EditorGUILayout.HelpBox(Localization.GetWord(Words.htNotImplemented), MessageType.Error);

            // The preview takes whatever space is left below the controls.
            Rect rect = GUILayoutUtility.GetRect(0, 0, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
            DrawPreview(rect);
        }
    }
}
