/*
 * Holds the cells of one square block of a map, chunkWidth cells per side, and turns them into
 * geometry through MeshBuffer. World maps get a MeshFilter and MeshRenderer mesh; canvas maps get
 * a ChunkGraphic that refills a UI VertexHelper. AddCell, MarkCellChanged and RemoveCell only
 * queue work: cell indices to append, and old MeshRanges to cut. UpdateMesh then either rebuilds
 * from every cell, or reads the current mesh back, cuts stale ranges in Populate, appends queued
 * cells and writes the mesh again. DestroyChunk or OnDestroy free the mesh once, guarded by
 * disposed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Nostalgia.Pool;
using MeshBuffers;
using Localization;

namespace Nostalgia
{
    [AddComponentMenu("")]
    [DontMove(true)]
    public sealed class Chunk : MonoBehaviour
    {
        [SerializeField]
        [FormerlySerializedAs("map")]
        private Map _Map;

        [SerializeField]
        private List<Cell> _Cells = new List<Cell>();

        /// <summary>
        /// Side length of a chunk in cells; also the width and height given to a canvas chunk's
        /// RectTransform.
        /// </summary>
        public const int chunkWidth = 32;

        /// <summary>
        /// Chunk coordinates, meaning a cell position divided by chunkWidth. worldPos multiplies
        /// this back.
        /// </summary>
        public Vector2Int position;

        [System.NonSerialized]
        public bool dirty; //bool to let map know to delete the chunk at the end of update if there are no cells in chunk

        /// <summary>
        /// Set by OnValidate so the next UpdateMesh rebuilds fully instead of reading the stored
        /// mesh.
        /// </summary>
        [System.NonSerialized]
        private bool _MeshAssetIsOutdated;

        [SerializeField]
        private MeshFilter _MeshFilter;

        [SerializeField]
        private MeshRenderer _MeshRenderer;

        [SerializeField]
        private ChunkGraphic _ChunkGraphic;

        /// <summary>
        /// Not serialized. It is created on demand by cachedMesh and freed by DestroyMesh.
        /// </summary>
        private Mesh _CachedMesh;

        private RectTransform _RectTransform;

        /// <summary>
        /// Lets DestroyChunk and OnDestroy run their cleanup only once between them.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Pooled queues that are null when empty: indices into _Cells to append, and MeshRanges of
        /// geometry to remove. Populate consumes and releases both.
        /// </summary>
        private HashSet<int> _ModifiedIndices;
        private List<Cell.MeshRange> _ModifiedCombinables;

        /// <summary>
        /// Integer division truncates toward zero, so (40, 5) gives (1, 0) and (-5, 0) gives (0,
        /// 0).
        /// </summary>
        public static Vector2Int CellPosToChunkPos(Vector2Int cellPos)
        {
            return cellPos / Chunk.chunkWidth;
        }

        public static Vector2Int CellToChunkPos(Cell cell)
        {
            return Chunk.CellPosToChunkPos(cell.position);
        }

        public Map map
        {
            get { return _Map; }
        }

        /// <summary>
        /// Number of cells on chunk.
        /// </summary>
        public int cellCount
        {
            get { return _Cells.Count; }
        }

        /// <summary>
        /// Get a cell on chunk by index.
        /// </summary>
        /// <param name="index"></param>
        public Cell GetCell(int index)
        {
            return _Cells[index];
        }

        /// <summary>
        /// Returns true if chunk contains any cell.
        /// </summary>
        public bool hasCells
        {
            get { return _Cells.Count > 0; }
        }

        /// <summary>
        /// With no MeshRenderer, as on canvas chunks, reads return 0 and writes are ignored.
        /// </summary>
        public int sortingLayerID
        {
            get { return _MeshRenderer == null ? 0 : _MeshRenderer.sortingLayerID; }
            set { if (_MeshRenderer != null) _MeshRenderer.sortingLayerID = value; }
        }

        public int sortingOrder
        {
            get { return _MeshRenderer == null ? 0 : _MeshRenderer.sortingOrder; }
            set { if (_MeshRenderer != null) _MeshRenderer.sortingOrder = value; }
        }

        /// <summary>
        /// Created on first access, hidden and not saved with the scene, and marked dynamic because
        /// it is rewritten on updates. After DestroyMesh, the next access makes a new one.
        /// </summary>
        public Mesh cachedMesh
        {
            get
            {
                if (_CachedMesh == null)
                {
                    _CachedMesh = new Mesh();
                    _CachedMesh.name = StringTable.GetString3();
                    _CachedMesh.hideFlags |= HideFlags.HideAndDontSave;
                    _CachedMesh.MarkDynamic();
                }

                return _CachedMesh;
            }
        }

        /// <summary>
        /// Looked up only for canvas maps; for other maps it stays null.
        /// </summary>
        private RectTransform rectTransform
        {
            get
            {
                if (map.isCanvas && _RectTransform == null)
                    _RectTransform = GetComponent<RectTransform>();

                return _RectTransform;
            }
        }

        /// <summary>
        /// The filter is repointed because the cached mesh is not serialized, so after loading, the
        /// getter may hand out a newly created mesh.
        /// </summary>
        private void Start()
        {
            dirty = true;

            if (_MeshFilter != null && _MeshFilter.sharedMesh != cachedMesh)
                _MeshFilter.sharedMesh = cachedMesh;
        }

        /// <summary>
        /// _Map must already be set, since this branches on map.isCanvas. Canvas chunks get a
        /// ChunkGraphic; others get a MeshFilter showing cachedMesh and a MeshRenderer, each added
        /// only if missing.
        /// </summary>
        private void Initialize()
        {
            dirty = true;

            if (map.isCanvas)
            {
                //UI Part
                if (_ChunkGraphic == null)
                {
                    _ChunkGraphic = ChunkGraphic.Attach(this);
                }
            }
            else
            {
                if (_MeshFilter == null)
                {
                    _MeshFilter = gameObject.AddComponent<MeshFilter>();
                }

                _MeshFilter.sharedMesh = cachedMesh;

                if (_MeshRenderer == null)
                {
                    _MeshRenderer = gameObject.AddComponent<MeshRenderer>();
                }
            }
        }

        private Vector2Int worldPos
        {
            get { return new Vector2Int(this.position.x * Chunk.chunkWidth, this.position.y * Chunk.chunkWidth); }
        }

        /// <summary>
        /// Pins a canvas chunk to its parent's lower-left corner at chunkWidth by chunkWidth.
        /// </summary>
        internal void ResetRectLayout()
        {
            var trans = this.rectTransform;

            trans.pivot = Vector2.zero;
            trans.anchorMin = Vector2.zero;
            trans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Chunk.chunkWidth);
            trans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Chunk.chunkWidth);
            trans.anchoredPosition = Vector2.zero;
        }

        [System.Obsolete("use hasCells property.")]
        public bool HasCells()
        {
            return hasCells;
        }

        /// <summary>
        /// Linear scan comparing each cell's tile with ==. An empty chunk returns false.
        /// </summary>
        internal bool ContainsTile(Tile tile)
        {
            for (int i = 0, count = _Cells.Count; i < count; i++)
            {
                if (_Cells[i].tile == tile)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills the allocated MeshBuffer lists. With rebuild, it drops queued work and appends
        /// every qualifying cell in list order into buffers that are expected to be empty. Without
        /// it, the buffers hold the previous mesh: queued ranges are cut first, then queued cells
        /// are appended at the end. Cells with no tile, or with a tile from another tile set, add
        /// no geometry in either path.
        /// </summary>
        private void Populate(bool rebuild)
        {
            // The buffers are emptied here so the mesh that gets written is blank.
            if (_Map == null || _Map.tileSet == null || _Map.tileSet.tileCount == 0)
            {
                MeshBuffer.ClearBuffers();
                return;
            }

            TileSet tileSet = _Map.tileSet;
            Texture texture = tileSet.material.mainTexture;

            // Without a texture, the UVs are divided by 1 and left unnormalized.
            float width = 1, height = 1;
            if(texture != null)
            {
                width = texture.width;
                height = texture.height;
            }

            if (rebuild)
            {
                if (_ModifiedIndices != null)
                {
                    CollectionPool<HashSet<int>, int>.Release(_ModifiedIndices);
                    _ModifiedIndices = null;
                }

                if (_ModifiedCombinables != null)
                {
                    CollectionPool<List<Cell.MeshRange>, Cell.MeshRange>.Release(_ModifiedCombinables);
                    _ModifiedCombinables = null;
                }

                //We populate all cells by queue order on full rebuild.
                for (int i = 0, count = _Cells.Count; i < count; i++)
                {
                    var cell = _Cells[i];

                    if (cell.tile != null && cell.tile.tileSet == tileSet)
                    {
                        MeshBuffer.AppendCell(_Map, cell, width, height);
                    }
                }
            }
            else
            {
                if (_ModifiedCombinables != null)
                {
                    // Ranges are sorted by MeshRange's own ordering and cut from the last back.
                    // After each cut, every combinable cell range that starts after it shifts
                    // down. Example: with ranges at vertices 0 (16), 16 (4) and 20 (16), cutting
                    // the one at 16 moves the third to vertex 16 and its indices from 30 to 24.
                    _ModifiedCombinables.Sort();

                    // Remove cell sorted in reverse so as to not cause data inconsistency
                    for (int i = _ModifiedCombinables.Count - 1; i >= 0 ; i--)
                    {
                        var removedRange = _ModifiedCombinables[i];

                        //Remove cell from mesh
                        MeshBuffer.RemoveSegment(removedRange);

                        for (int j = 0, count = _Cells.Count; j < count; j++)
                        {
                            var cell = _Cells[j];
                            
                            var range = cell.combinableHelper;

                            if (range.combinable && range.verticesStart > removedRange.verticesStart)
                            {
                                range.verticesStart -= removedRange.verticesCount;
                                range.trianglesStart -= removedRange.trianglesCount;
                                cell.combinableHelper = range;
                            }
                        }
                    }

                    CollectionPool<List<Cell.MeshRange>, Cell.MeshRange>.Release(_ModifiedCombinables);
                    _ModifiedCombinables = null;
                }

                if (_ModifiedIndices != null)
                {
                    // Queued cells go to the end of the buffers in HashSet order, and AppendCell
                    // gives each one a new range. A changed cell's old range was cut above, so it
                    // is not drawn twice.
                    foreach (var i in _ModifiedIndices)
                    {
                        var cell = _Cells[i];

                        if (cell.tile != null && cell.tile.tileSet == tileSet)
                        {
                            MeshBuffer.AppendCell(_Map, cell, width, height);
                        }
                    }

                    CollectionPool<HashSet<int>, int>.Release(_ModifiedIndices);
                    _ModifiedIndices = null;
                }
            }
        }

        /// <summary>
        /// Canvas chunks only update the material and mark the graphic's vertices dirty, leaving
        /// the rebuild to FillVertexHelper. Other chunks take pooled buffers and read the old mesh
        /// back unless rebuilding. They then clear the mesh, run Populate, write the buffers and
        /// release them. ReadMesh must come before mesh.Clear, because after it the buffers hold
        /// the only copy of the old geometry.
        /// </summary>
        public void UpdateMesh(bool rebuild)
        {
            using (ProfilerScope profilerScope = new ProfilerScope(StringTable.GetString4()))
            {
                // Mesh reconstruction might be required if asset was changed through inspector in Editor.
                rebuild |= _MeshAssetIsOutdated;
                _MeshAssetIsOutdated = false;

                if (_ChunkGraphic != null)
                {
                    _ChunkGraphic.material = map.material;
                    _ChunkGraphic.SetVerticesDirty();

                    return;
                }

                MeshBuffer.AllocateBuffers();

                var mesh = cachedMesh;

                if (!rebuild)
                    MeshBuffer.ReadMesh(mesh);
                mesh.Clear();

                // Returning here leaves the mesh cleared and any queued work still pending.
                if (map == null || map.tileSet == null || map.tileSet.material == null)
                    { MeshBuffer.ReleaseBuffers(); return; }

                //if mesh was destroyded
                if (_MeshFilter != null && _MeshFilter.sharedMesh != mesh)
                    _MeshFilter.sharedMesh = mesh;

                if (_MeshRenderer != null && _MeshRenderer.sharedMaterial != map.material)
                    _MeshRenderer.sharedMaterial = map.material;

                ComponentUtility.SetSelectedWireframeHidden(_MeshRenderer, true);

                Populate(rebuild);

                MeshBuffer.WriteMesh(mesh);

                // Normals are recomputed from the triangles, replacing those MeshBuffer wrote, and
                // bounds are refreshed to fit the new vertices.
                mesh.RecalculateNormals();
                mesh.RecalculateBounds();

                MeshBuffer.ReleaseBuffers();
            }
        }

        /// <summary>
        /// Called from ChunkGraphic.OnPopulateMesh. It rebuilds from every cell into fresh buffers,
        /// which also releases queued work, and color tints every vertex.
        /// </summary>
        internal void FillVertexHelper(UnityEngine.UI.VertexHelper vh, Color color)
        {
            vh.Clear();

            MeshBuffer.AllocateBuffers();

            Populate(rebuild: true);

            MeshBuffer.EmitToVertexHelper(vh, color);

            MeshBuffer.ReleaseBuffers();
        }

        private void DestroyMesh()
        {
            if (_CachedMesh != null)
            {
                ComponentUtility.DestroyImmediate(_CachedMesh);
                _CachedMesh = null;
            }
        }

        /// <summary>
        /// If DestroyChunk already ran, disposed skips a second DestroyMesh.
        /// </summary>
        private void OnDestroy()
        {
            if (!disposed)
            {
                DestroyMesh();
                disposed = true;
            }
        }

        /// <summary>
        /// The new object is parented to the map with an identity local transform, since AppendCell
        /// places vertices from the cell position alone with no per-chunk offset. Initialize runs
        /// after _Map is set because it reads map.isCanvas, and the sorting values are copied
        /// afterwards so the new MeshRenderer receives them.
        /// </summary>
        internal static Chunk Create(Map map, Vector2Int position)
        {
            // Canvas chunks need a RectTransform and a CanvasRenderer for ChunkGraphic to draw.
            GameObject go = map.isCanvas ? new GameObject(StringTable.GetString5() + position, typeof(Chunk), typeof(RectTransform), typeof(CanvasRenderer)) : new GameObject(StringTable.GetString5() + position, typeof(Chunk));
            go.hideFlags = HideFlags.HideInHierarchy;

            go.layer = map.gameObject.layer;

            var transform = go.transform;
            transform.SetParent(map.transform, false);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;

            var chunk = go.GetComponent<Chunk>();
            chunk._Map = map;
            chunk.position = position;

            chunk.Initialize();

            chunk.sortingLayerID = map.sortingLayerID;
            chunk.sortingOrder = map.sortingOrder;

            ComponentUtility.RegisterCreatedObjectUndo(go, StringTable.GetString6());

            return chunk;
        }

        /// <summary>
        /// Chunk material property block editor support.
        /// </summary>
        /// <param name="props"></param>
        internal void ApplyPropertyBlock(MaterialPropertyBlock props)
        {
            // Only chunks with a MeshRenderer take the block; canvas chunks ignore it.
            if (_MeshRenderer != null)
                _MeshRenderer.SetPropertyBlock(props);
        }

        /// <summary>
        /// Chunk material property block editor support.
        /// </summary>
        /// <param name="color"></param>
        internal void SetTint(Color color)
        {
            // Applies only to canvas chunks. Setting a Graphic's color marks its vertices dirty,
            // so FillVertexHelper reruns with the new tint.
            if (_ChunkGraphic != null)
                _ChunkGraphic.color = color;
        }

        /// <summary>
        /// The new cell is last in _Cells, so index Count - 1 is queued. The undo record is taken
        /// before the list changes.
        /// </summary>
        internal void AddCell(Cell cell)
        {
            ComponentUtility.RegisterCompleteObjectUndo(this, StringTable.GetString7());
            _Cells.Add(cell);
            ComponentUtility.SetDirty(this);


            if (_ModifiedIndices == null)
                _ModifiedIndices = CollectionPool<HashSet<int>, int>.Get();

            _ModifiedIndices.Add(_Cells.Count - 1);

            dirty = true;
        }

        /// <summary>
        /// Cells outside this chunk are ignored. A cell that already has geometry queues its old
        /// range for removal, and every changed cell queues its index so Populate appends it again;
        /// repeats are not queued twice.
        /// </summary>
        internal void MarkCellChanged(Cell cell)
        {
            var index = _Cells.IndexOf(cell);
            
            if (index < 0)
                return;
            
            if (cell.combinableHelper.combinable)
            {
                if (_ModifiedCombinables == null)
                    _ModifiedCombinables = CollectionPool<List<Cell.MeshRange>, Cell.MeshRange>.Get();

                if (!_ModifiedCombinables.Contains(cell.combinableHelper))
                    _ModifiedCombinables.Add(cell.combinableHelper);
            }

            if (_ModifiedIndices == null)
                _ModifiedIndices = CollectionPool<HashSet<int>, int>.Get();

            if (!_ModifiedIndices.Contains(index))
                _ModifiedIndices.Add(index);

            dirty = true;
        }

        /// <summary>
        /// Queues the removed cell's old range for cutting and renumbers pending indices, because
        /// RemoveAt shifts every later cell down by one. Example: pending {2, 5, 7} with index 5
        /// removed becomes {2, 6}.
        /// </summary>
        internal void RemoveCell(Cell cell)
        {
            var index = _Cells.IndexOf(cell);
            
            if (index < 0)
                return;

            ComponentUtility.RegisterCompleteObjectUndo(this, StringTable.GetString8());
            _Cells.RemoveAt(index);
            ComponentUtility.SetDirty(this);


            //Fix previous/new modified indices
            if (_ModifiedIndices != null)
            {
                //Remove index from modified list, but not removed at this point.
                if(_ModifiedIndices.Contains(index))
                    _ModifiedIndices.Remove(index);

                if (_ModifiedIndices.Count > 0)
                {
                    // The shifted indices go into a fresh pooled set while the old one is
                    // enumerated, and the old set is then released.
                    var tempHashSet = _ModifiedIndices;

                    _ModifiedIndices = CollectionPool<HashSet<int>, int>.Get();

                    foreach (var i in tempHashSet)
                    {
                        var modifiedIndex = i;

                        if (modifiedIndex > index)
                            modifiedIndex -= 1;

                        _ModifiedIndices.Add(modifiedIndex);
                    }

                    CollectionPool<HashSet<int>, int>.Release(tempHashSet);
                }
                else
                {
                    CollectionPool<HashSet<int>, int>.Release(_ModifiedIndices);
                    _ModifiedIndices = null;
                }
            }


            //Fix combinable modified indices
            if (cell.combinableHelper.combinable)
            {
                if (_ModifiedCombinables == null)
                    _ModifiedCombinables = CollectionPool<List<Cell.MeshRange>, Cell.MeshRange>.Get();

                if (!_ModifiedCombinables.Contains(cell.combinableHelper))
                    _ModifiedCombinables.Add(cell.combinableHelper);
            }

            dirty = true;
        }

        /// <summary>
        /// Enable/Disable chunk and cell's collider
        /// </summary>
        /// <param name="value"></param>
        internal void SetChunkActive(bool value)
        {
            // Colliders are toggled only for cells without a cellObject; cells that have one are
            // left as they are.
            this.gameObject.SetActive(value);

            for (int i = 0, count = _Cells.Count; i < count; i++)
            {
                var cell = _Cells[i];
                    
                if (cell.cellObject == null && cell.collider != null) //set the null collider of chunk
                    cell.collider.enabled = value;
            }
        }

        /// <summary>
        /// For Editor
        /// </summary>
        internal void HideEditorObjects()
        {
            // Cells with a cellObject get the object and its transform locked against editing,
            // with the collider shown but locked. Cells without one get their collider hidden from
            // the inspector and left editable.
            this.gameObject.hideFlags = HideFlags.HideInHierarchy;

            for (int i = 0, count = _Cells.Count; i < count; i++)
            {
                var cell = _Cells[i];

                if (cell.cellObject != null)
                {
                    cell.cellObject.transform.hideFlags |= HideFlags.NotEditable;
                    cell.cellObject.hideFlags |= HideFlags.NotEditable;
                    
                    if (cell.collider != null)
                    {
                        cell.collider.hideFlags &= ~HideFlags.HideInInspector;
                        cell.collider.hideFlags |= HideFlags.NotEditable;
                    }
                }
                else if (cell.collider != null)
                {
                    cell.collider.hideFlags &= ~HideFlags.NotEditable;
                    cell.collider.hideFlags |= HideFlags.HideInInspector;
                }
            }
        }

        /// <summary>
        /// Forces the next UpdateMesh to rebuild fully, since the stored mesh may no longer match
        /// the edited fields.
        /// </summary>
        private void OnValidate()
        {
            dirty = true; //for chunk removal test
            _MeshAssetIsOutdated = true;
        }

        /// <summary>
        /// Frees the mesh and destroys the GameObject, then detaches every cell: its draw info is
        /// reset, and its cellObject is discarded or, if there is none, its collider destroyed.
        /// disposed makes repeat calls and the later OnDestroy do nothing.
        /// </summary>
        internal void DestroyChunk()
        {
            if (!disposed)
            {
                DestroyMesh();

                ComponentUtility.Destroy(this.gameObject);

                // Need to clear all cells on chunk for complete cleanup
                for (int i = 0, count = _Cells.Count; i < count; i++)
                {
                    var cell = _Cells[i];

                    cell.ResetDrawInfo();

                    if (cell.cellObject != null)
                    {
                        cell.cellObject.Discard();
                    }
                    else if (cell.collider != null)
                    {
                        ComponentUtility.Destroy(cell.collider);
                    }
                }

                disposed = true;
            }
        }
    }
}
