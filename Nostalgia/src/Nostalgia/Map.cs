using System;
using System.Collections.Generic;

using UnityEngine;

using Localization;
using MeshBuffers;
using Nostalgia.Pool;

namespace Nostalgia {

    /// <summary>
    /// 2Dマップを扱うコンポーネント。
    /// </summary>
    [AddComponentMenu("Nostalgia/Map")]
    [DontMove(false)]
    [ExecuteInEditMode]
    [HelpURL("https://nostalgia-docs.velvizo.com/inspector/components/Nostalgia/map.html")]
    [Internal.DocumentManual("/manual/map/_index.md")]
    public sealed class Map: MonoBehaviour {

        #region serialize field
        /// <summary>
        /// Change this through tileSet, so the old TileSet is detached, cells are reattached and
        /// missing tiles are pruned.
        /// </summary>
        [SerializeField]
        private TileSet _TileSet;

        [SerializeField]
        private Color _Color = Color.white;

        [SerializeField]
        private bool _EdgeCombine = true;

        /// <summary>
        /// Width and height are the map bounds. IsInside accepts 0 to width-1 and 0 to height-1.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private int _Width = 16;

        [SerializeField]
        [HideInInspector]
        private int _Height = 16;

        [SerializeField]
        [Internal.DocumentLabel("Sorting Layer")]
        private int _SortingLayerID = 0;

        [SerializeField]
        [Internal.DocumentLabel("Order in Layer")]
        private int _SortingOrder = 0;

        /// <summary>
        /// Used only by the serialize-version migration in OnUpdate. Case 200 empties it after
        /// moving the cells into chunks.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private List<Cell> _Cells = new List<Cell>();

        /// <summary>
        /// Destroyed by the version-0 migration. OnValidate only hides it in the inspector if it is
        /// still present.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private MeshRenderer _DummyRenderer;

        [SerializeField]
        [HideInInspector]
        private List<MapCollider> _MapColliders = new List<MapCollider>();

        [SerializeField]
        [HideInInspector]
        private List<Chunk> _Chunks = new List<Chunk>();

        [SerializeField]
        [HideInInspector]
        private List<Stamp> _Stamps = new List<Stamp>();

        /// <summary>
        /// Stepped up by OnUpdate until it equals k_SerializeVersion.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private int _SerializeVersion;
        #endregion serialize field


        #region map list

        /// <summary>
        /// Every Map that ran Awake is listed here until OnDestroy removes it. Inactive or disabled
        /// maps stay in the list, so readers check activeInHierarchy and enabled.
        /// </summary>
        private static List<Map> s_Maps = new List<Map>();

        #endregion map list


        #region find cell from collider

        /// <summary>
        /// One table for all maps, mapping a per-cell collider to its map and cell position. An
        /// entry has to be removed before its collider is destroyed or its cell moves, or the
        /// stored position goes stale.
        /// </summary>
        private static Dictionary<Collider2D, ColliderEntry> s_FastColliders = new Dictionary<Collider2D, ColliderEntry>();

        private struct ColliderEntry {
            public Map map;
            public Vector2Int position;
        }

        #endregion find cell from collider


        #region internal instance field

        /// <summary>
        /// OnUpdate loops until _SerializeVersion equals this value. Any value below it that the
        /// field can hold needs its own case there.
        /// </summary>
        private const int k_SerializeVersion = 210;

        /// <summary>
        /// The shader property id is looked up once and shared by all maps. SetupProperty guards it
        /// with s_IsSetupProperty.
        /// </summary>
        private static int s_PropertyIDColor;
        private static bool s_IsSetupProperty = false;
        /// <summary>
        /// Static, so the antialiasing warning is logged at most once per domain, not once per map.
        /// </summary>
        private static bool s_IsInitializeWarning = false;

        private TileSet m_TileSet;
        private Material m_Material;
        private Texture m_Texture;
        private Color m_MapColor = Color.white;
        private bool m_IsMaterialDirty;
        private bool m_IsMapColliderDirty;
        private bool m_DestroyedSubComponents;
        private MaterialPropertyBlock m_MaterialPropertyBlock;
        private RectTransform m_RectTransform;
        /// <summary>
        /// Positions of placed cells for each tile, kept by NotifyCellAdded and NotifyCellRemoved.
        /// The lists come from CollectionPool and go back when they empty.
        /// </summary>
        private Dictionary<Tile, List<Vector2Int>> m_TileCellPositions = new Dictionary<Tile, List<Vector2Int>>();
        /// <summary>
        /// When set, the next read of cellLookup rebuilds it from the chunks.
        /// </summary>
        private bool m_ResetCellLookup;
        /// <summary>
        /// Built lazily. While it is null, incremental updates elsewhere skip it through null
        /// checks.
        /// </summary>
        private Dictionary<Collider2D, Vector2Int> m_ColliderLookup;
        [NonSerialized]
        private Dictionary<Vector2Int, Chunk> m_ChunkDictionary;
        private Dictionary<PolygonCollider2D, MapCollider> m_PolygonColliderToMapCollider;
        /// <summary>
        /// Collision caches stay alive between callbacks. Handle_CollisionEnterOrStayOrExit resets
        /// their contacts on each call rather than clearing the dictionaries.
        /// </summary>
        private Dictionary<Cell, CollisionCell> m_CellToCachedCollision = new Dictionary<Cell, CollisionCell>();
        private Dictionary<Tile, CollisionTile> m_TileToCachedCollision = new Dictionary<Tile, CollisionTile>();

        /// <summary>
        /// Null on a GameObject without a RectTransform. Awake uses that to set isCanvas.
        /// </summary>
        private RectTransform rectTransform {
            get {
                if(m_RectTransform == null) {
                    m_RectTransform = GetComponent<RectTransform>();
                }
                return m_RectTransform;
            }
        }

        public event OnRepainted onRepainted;

        #endregion internal instance field


        /// <summary>
        /// Position-to-cell lookup, rebuilt from the chunks when it is null or m_ResetCellLookup is
        /// set.
        /// </summary>
        private Dictionary<Vector2Int, Cell> m_CellLookup;

        [NonSerialized]
        [Internal.HideInDocument]
        public bool disableGizmos = false;

        #region property

        public int width {
            get {
                return _Width;
            }
        }

        public int height {
            get {
                return _Height;
            }
        }

        public TileSet tileSet {
            get {
                return _TileSet;
            }
            set {
                if(_TileSet != value) {
                    // The undo records below are collapsed into one group, so changing the tile
                    // set is a single undo step.
                    ComponentUtility.IncrementCurrentGroup();
                    int group = ComponentUtility.GetCurrentGroup();
                    ComponentUtility.SetCurrentGroupName(StringTable.GetString14());
                    ComponentUtility.RecordObject(this, StringTable.GetString14());
                    ComponentUtility.RegisterCompleteObjectUndo(this, StringTable.GetString14());

                    // 登録解除
                    if(_TileSet != null) {
                        // Detach from the old set before assigning, so the map is never attached
                        // to both sets.
                        _TileSet.DetachMap(this);
                    }
                    // 値の変更
                    _TileSet = value;
                    // 削除したものを再配置したり、最新の状態に修正する
                    SetupTileSet();
                    // タイルが見つからないセルを取り除く
                    RemoveMissingTiles();

                    ComponentUtility.CollapseUndoOperations(group);
                    ComponentUtility.SetDirty(this);
                }
            }
        }

        /// <summary>
        /// With no TileSet, all cells and stamps are cleared, but only when chunk data exists. With
        /// a TileSet, the map attaches to it and cells and stamp cells whose tile is null are
        /// dropped.
        /// </summary>
        private void RemoveMissingTiles() {
            if(_TileSet == null) {
                // マップデータがある時
                if(_Chunks.Count > 0) {
                    Debug.LogWarning(this.ToString() + StringTable.GetString15(), this);
                    AllClear();
                    ComponentUtility.RecordObject(this, StringTable.GetString16());
                    _Stamps.Clear();
                }
                return;
            }

            _TileSet.AttachMap(this);
            int deleteCount = 0;
            bool dirty = false;
            // Walks backwards, because RemoveTile can take an emptied chunk out of _Chunks and
            // null chunks are removed in place.
            for(int chunkIndex = _Chunks.Count - 1; chunkIndex >= 0; --chunkIndex) {
                Chunk chunk = _Chunks[chunkIndex];
                if(chunk != null) {
                    // Cells are also walked backwards, because RemoveTile takes the cell out of
                    // this chunk.
                    for(int cellIndex = chunk.cellCount - 1; cellIndex >= 0; --cellIndex) {
                        Cell cell = chunk.GetCell(cellIndex);
                        if(cell.tile == null) {
                            if(RemoveTile(cell, false)) {
                                dirty = true;
                                ++deleteCount;
                            }
                        }
                    }
                } else {
                    ComponentUtility.RecordObject(this, StringTable.GetString17());
                    _Chunks.RemoveAt(chunkIndex);
                    dirty = true;
                }
            }

            if(deleteCount != 0) {
                Debug.LogWarning(this.ToString() + StringTable.GetString18() + deleteCount + StringTable.GetString19(), this);
            }

            ComponentUtility.RecordObject(this, StringTable.GetString16());
            // A stamp left with no cells is removed completely.
            for(int i = _Stamps.Count - 1; i >= 0; --i) {
                Stamp stamp = _Stamps[i];
                for(int j = stamp.cells.Count - 1; j >= 0; --j) {
                    if(stamp.cells[j].tile == null) {
                        stamp.cells.RemoveAt(j);
                        dirty = true;
                    }
                }
                if(stamp.cells.Count == 0) {
                    _Stamps.RemoveAt(i);
                    dirty = true;
                }
            }

            if(dirty) {
                ComponentUtility.SetDirty(this);
            }
        }

        /// <summary>
        /// 辺繋ぎにするか
        /// </summary>
        public bool edgeCombine {
            get {
                return _EdgeCombine;
            }
            // SetDirty(true) rebuilds colliders and repaints straight away.
            set {
                if(_EdgeCombine != value) {
                    ComponentUtility.RecordObject(this, StringTable.GetString14());
                    _EdgeCombine = value;
                    SetDirty(true);
                    ComponentUtility.SetDirty(this);
                }
            }
        }

        /// <summary>
        /// Set once in Awake from whether a RectTransform is present.
        /// </summary>
        public bool isCanvas {
            get;
            private set;
        }

        /// <summary>
        /// Returns a snapshot list, so callers can move or remove cells while iterating it.
        /// </summary>
        private List<Cell> AllCells() {
            List<Cell> cells = new List<Cell>();
            for(int chunkIndex = 0, chunkNum = _Chunks.Count; chunkIndex < chunkNum; ++chunkIndex) {
                Chunk chunk = _Chunks[chunkIndex];
                for(int cellIndex = 0, cellNum = chunk.cellCount; cellIndex < cellNum; ++cellIndex) {
                    cells.Add(chunk.GetCell(cellIndex));
                }
            }
            return cells;
        }

        #region cell

        /// <summary>
        /// タイル数
        /// </summary>
        public int cellCount {
            get {
                int count = 0;
                for(int chunkIndex = 0, chunkNum = _Chunks.Count; chunkIndex < chunkNum; ++chunkIndex) {
                    Chunk chunk = _Chunks[chunkIndex];
                    count += chunk.cellCount;
                }
                return count;
            }
        }

        /// <summary>
        /// 指定インデックスのタイルを取得
        /// </summary>
        public Cell GetCell(int index) {
            for(int chunkIndex = 0, chunkNum = _Chunks.Count; chunkIndex < chunkNum; ++chunkIndex) {
                Chunk chunk = _Chunks[chunkIndex];
                if(index < chunk.cellCount) {
                    return chunk.GetCell(index);
                }

                index -= chunk.cellCount;
            }
            return null;
        }

        #endregion cell

        #region chunk

        /// <summary>
        /// チャンク数を取得
        /// </summary>
        public int chunkCount {
            get {
                return _Chunks.Count;
            }
        }

        /// <summary>
        /// 指定インデックスのチャンクを取得
        /// </summary>
        public Chunk GetChunk(int index) {
            // The list indexer throws when the index is out of range. There is no null fallback
            // like GetStamp has.
            return _Chunks[index];
        }

        #endregion chunk

        #region map collider

        /// <summary>
        /// マップコライダーの数を取得
        /// </summary>
        public int mapColliderCount {
            get {
                return _MapColliders.Count;
            }
        }

        /// <summary>
        /// 指定インデックスのマップコライダーを取得
        /// </summary>
        public MapCollider GetMapCollider(int index) {
            return _MapColliders[index];
        }

        #endregion map collider

        #region stamp

        /// <summary>
        /// スタンプの数を取得
        /// </summary>
        public int stampCount {
            get {
                return _Stamps.Count;
            }
        }

        /// <summary>
        /// 指定インデックスのスタンプを取得
        /// </summary>
        public Stamp GetStamp(int index) {
            // Out-of-range indices return null instead of throwing.
            if(0 <= index && index < _Stamps.Count) {
                return _Stamps[index];
            }
            return null;
        }

        /// <summary>
        /// スタンプのインデックスを取得
        /// </summary>
        public int IndexOfStamp(Stamp stamp) {
            return _Stamps.IndexOf(stamp);
        }

        #endregion stamp

        /// <summary>
        /// 色
        /// </summary>
        public Color color {
            get {
                return _Color;
            }
            // Nothing is marked dirty here. Repaint compares the combined colour on every call, so
            // the change shows on the next LateUpdate.
            set {
                _Color = value;
            }
        }

        private static void SetupProperty() {
            if(!s_IsSetupProperty) {
                s_PropertyIDColor = Shader.PropertyToID(StringTable.GetString20());
                s_IsSetupProperty = true;
            }
        }

        /// <summary>
        /// ソートするレイヤーのID
        /// </summary>
        public int sortingLayerID {
            get {
                return _SortingLayerID;
            }
            // Pushes the value into existing chunks. OnValidate reapplies the same values to every
            // non-null chunk.
            set {
                if(_SortingLayerID != value) {
                    _SortingLayerID = value;

                    for(int chunkIndex = 0, chunkNum = _Chunks.Count; chunkIndex < chunkNum; ++chunkIndex) {
                        Chunk chunk = _Chunks[chunkIndex];
                        if(chunk != null) {
                            chunk.sortingLayerID = _SortingLayerID;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// レイヤー内での優先順位
        /// </summary>
        public int sortingOrder {
            get {
                return _SortingOrder;
            }
            set {
                if(_SortingOrder != value) {
                    _SortingOrder = value;

                    for(int chunkIndex = 0, chunkNum = _Chunks.Count; chunkIndex < chunkNum; ++chunkIndex) {
                        Chunk chunk = _Chunks[chunkIndex];
                        if(chunk != null) {
                            chunk.sortingOrder = _SortingOrder;
                        }
                    }
                }
            }
        }

        #region cell from pos

        private Dictionary<Vector2Int, Cell> cellLookup {
            get {
                // Dictionary.Add throws on a duplicate position, so two cells may never share one.
                if(m_CellLookup == null || m_ResetCellLookup) {
                    m_CellLookup = new Dictionary<Vector2Int, Cell>();
                    for(int chunkIndex = 0, chunkNum = _Chunks.Count; chunkIndex < chunkNum; ++chunkIndex) {
                        Chunk chunk = _Chunks[chunkIndex];
                        for(int cellIndex = 0, cellNum = chunk.cellCount; cellIndex < cellNum; ++cellIndex) {
                            Cell cell = chunk.GetCell(cellIndex);
                            m_CellLookup.Add(cell.position, cell);
                        }
                    }
                    m_ResetCellLookup = false;
                }
                return m_CellLookup;
            }
        }

        #endregion cell from pos

        #region=== Collider ===

        #region== find cell from collider ==

        private Dictionary<Collider2D, Vector2Int> colliderLookup {
            get {
                // Only built when null. It is not reset by m_ResetCellLookup, so code that moves
                // cells removes and re-adds their entries itself.
                if(m_ColliderLookup == null) {
                    m_ColliderLookup = new Dictionary<Collider2D, Vector2Int>();
                    for(int chunkIndex = 0, chunkNum = _Chunks.Count; chunkIndex < chunkNum; ++chunkIndex) {
                        Chunk chunk = _Chunks[chunkIndex];
                        if(chunk != null) {
                            for(int cellIndex = 0, cellNum = chunk.cellCount; cellIndex < cellNum; ++cellIndex) {
                                Cell cell = chunk.GetCell(cellIndex);
                                if(cell.collider != null) {
                                    m_ColliderLookup.Add(cell.collider, cell.position);
                                }
                            }
                        }
                    }
                }
                return m_ColliderLookup;
            }
        }

        #endregion find cell from collider

        #region chunk list

        private Dictionary<Vector2Int, Chunk> chunkDictionary {
            get {
                if(m_ChunkDictionary == null) {
                    m_ChunkDictionary = new Dictionary<Vector2Int, Chunk>();
                    // Every entry of _Chunks must be non-null with a unique position here, or the
                    // build throws.
                    for(int chunkIndex = 0, chunkNum = _Chunks.Count; chunkIndex < chunkNum; ++chunkIndex) {
                        Chunk chunk = _Chunks[chunkIndex];
                        m_ChunkDictionary.Add(chunk.position, chunk);
                    }
                }
                return m_ChunkDictionary;
            }
        }

        #endregion chunk list

        #endregion

        /// <summary>
        /// マップの枚数を取得
        /// </summary>
        public static int mapCount {
            get {
                return s_Maps.Count;
            }
        }

        /// <summary>
        /// 指定インデックスのマップを取得
        /// </summary>
        public static Map GetMap(int index) {
            var instance = s_Maps[index];
            // Inactive maps still count in mapCount, so callers looping up to mapCount have to
            // skip nulls.
            if(!instance.gameObject.activeInHierarchy || !instance.enabled) {
                // 非アクティブ状態のものは外してnullを返す
                return null;
            }
            return instance;
        }

        #endregion property


        /// <summary>
        /// Migrations run in sequence, each moving _SerializeVersion one step forward. A version-0
        /// map goes through case 0 and then case 200 in the same call.
        /// </summary>
        private void OnUpdate() {
            // シリアライズバージョン毎の移行処理
            while(_SerializeVersion != k_SerializeVersion) {
                switch(_SerializeVersion) {
                case 0: {
                    #region Cellの参照を付け直す

                    for(int i = _Cells.Count - 1; i >= 0; --i) {
                        Cell cell = _Cells[i];

                        // mapに再代入する
                        cell.map = this;

                        // tileIDObsoleteから新しいtileに変換する
                        _TileSet.ReattachCell(cell);
                    }

                    if(_DummyRenderer) {
                        // 全消しする
                        DestroyImmediate(_DummyRenderer, true);
                        _DummyRenderer = null;
                    }
                    SetDirty(false);
                    _SerializeVersion = 200;
                    ComponentUtility.SetDirty(this);

                    #endregion Cellの参照を付け直す
                }
                break;
                case 200: {
                    #region Mapが持っていたCellのリストをChunkに移動させる

                    for(int i = 0, iMax = _Cells.Count; i < iMax; ++i) {
                        Cell cell = _Cells[i];
                        (GetChunk(cell) ?? CreateChunk(Chunk.CellToChunkPos(cell))).AddCell(cell);
                    }
                    _Cells.Clear();
                    _SerializeVersion = 210;
                    ComponentUtility.SetDirty(this);

                    #endregion Mapが持っていたCellのリストをChunkに移動させる
                }
                break;
                }
            }
        }

        /// <summary>
        /// Tile Setが変更された時に呼ばれる
        /// </summary>
        [Internal.HideInDocument]
        public event Action<Map> onChangedTileSet;


        /// <summary>
        /// With no TileSet, all cells and stamps are cleared. Either way, the material and merged
        /// colliders are marked dirty so the next LateUpdate rebuilds them.
        /// </summary>
        private void SetupTileSet() {
            if(_TileSet != null) {
                // 検出したセルに手を入れる。
                for(int chunkIndex = 0, chunkNum = _Chunks.Count; chunkIndex < chunkNum; ++chunkIndex) {
                    Chunk chunk = _Chunks[chunkIndex];
                    for(int cellIndex = chunk.cellCount - 1; cellIndex >= 0; --cellIndex) {
                        Cell cell = chunk.GetCell(cellIndex);
                        _TileSet.ReattachCell(cell);
                    }
                }

                // スタンプのタイルも付け直す
                for(int stampIndex = 0, stampNum = _Stamps.Count; stampIndex < stampNum; ++stampIndex) {
                    Stamp stamp = _Stamps[stampIndex];
                    _TileSet.ReattachStamp(stamp);
                }
            } else {
                // NOTE: TileSetが無い時の巻き戻し対応
                ComponentUtility.RecordObject(this, StringTable.GetString14());
                _Stamps.Clear();
                AllClear();
            }

            m_IsMaterialDirty = true;
            m_IsMapColliderDirty = true;

            onChangedTileSet?.Invoke(this);
        }

        /// <summary>
        /// Runs only in play mode and only until the first warning check. The static flag covers
        /// every map.
        /// </summary>
        private static void InitializeWarning() {
            if(!Application.isPlaying || s_IsInitializeWarning) {
                return;
            }

            if(QualitySettings.antiAliasing != 0) {
                Debug.LogWarning(StringTable.GetString21());
            }

            s_IsInitializeWarning = true;
        }

        /// <summary>
        /// The map registers itself before anything else. isCanvas has to be set before
        /// AdjustRectTransform, which does nothing without it.
        /// </summary>
        void Awake() {
            InitializeWarning();

            s_Maps.Add(this);
            isCanvas = this.rectTransform != null;
            AdjustRectTransform();
            RemoveMissingTiles();

            if(_TileSet != null && _TileSet.material != null) {
                SetupProperty();
                // Seeds m_MapColor with the material colour. With _Color left white, the first
                // Repaint then sees no difference and sets no property block.
                m_MapColor = _TileSet.material.GetColor(s_PropertyIDColor);
            }
        }

        /// <summary>
        /// Migrations run first so every cell is in a chunk. Any earlier tile tracking is then
        /// reported as removed before each cell is reported as added again.
        /// </summary>
        void Start() {
            OnUpdate();
            NotifyAllCellsRemoved();

            foreach(var chunk in _Chunks) {
                if(chunk == null) {
                    continue;
                }

                chunk.HideEditorObjects();

                for(int cellIndex = 0, cellNum = chunk.cellCount; cellIndex < cellNum; ++cellIndex) {
                    var cell = chunk.GetCell(cellIndex);
                    // A collider already in the static table keeps its first entry.
                    if(cell.collider != null && !s_FastColliders.ContainsKey(cell.collider)) {
                        var entry = new ColliderEntry() {
                            map = this,
                            position = cell.position,
                        };
                        s_FastColliders.Add(cell.collider, entry);
                    }

                    NotifyCellAdded(cell);
                }
            }

            foreach(var mapCollider in _MapColliders) {
                if(mapCollider == null) {
                    continue;
                }

                mapCollider.SetupHideFlags();
            }
        }

        /// <summary>
        /// セルの追加をタイルのコールバックに通知する。
        /// </summary>
        internal void NotifyCellAdded(Cell cell) {
            var tile = cell.tile;
            if(tile == null) {
                return;
            }

            List<Vector2Int> cells;
            if(!m_TileCellPositions.TryGetValue(tile, out cells)) {
                cells = CollectionPool<List<Vector2Int>, Vector2Int>.Get();
                m_TileCellPositions.Add(tile, cells);
            }
            cells.Add(cell.position);

            using(CollectionPool<List<ITileCallbackReceiver>, ITileCallbackReceiver>.Get(out var callbackReceivers)) {
                tile.GetComponents(callbackReceivers);
                for(int i = 0, max = callbackReceivers.Count; i < max; ++i) {
                    callbackReceivers[i].OnAddCell(this, cell);
                }
            }
        }

        /// <summary>
        /// 指定したTileを配置しているCellのリストを取得する。
        /// </summary>
        public bool TryGetCells(Tile tile, List<Cell> cells) {
            if(tile == null) {
                return false;
            }

            List<Vector2Int> positions;
            if(!m_TileCellPositions.TryGetValue(tile, out positions)) {
                return false;
            }

            for(int i = 0, max = positions.Count; i < max; ++i) {
                cells.Add(GetCell(positions[i]));
            }
            return true;
        }

        /// <summary>
        /// セルの削除をタイルのコールバックに通知する。
        /// </summary>
        internal void NotifyCellRemoved(Cell cell) {
            var tile = cell.tile;
            if(tile == null) {
                return;
            }

            List<Vector2Int> cells;
            if(!m_TileCellPositions.TryGetValue(tile, out cells)) {
                return;
            }

            // A position that is not tracked returns early, so no OnRemoveCell callback is sent
            // for it.
            if(!cells.Remove(cell.position)) {
                return;
            }

            // An emptied list goes back to the pool, and the tile's key is dropped with it.
            if(cells.Count == 0) {
                CollectionPool<List<Vector2Int>, Vector2Int>.Release(cells);
                m_TileCellPositions.Remove(tile);
            }

            using(CollectionPool<List<ITileCallbackReceiver>, ITileCallbackReceiver>.Get(out var callbackReceivers)) {
                tile.GetComponents(callbackReceivers);
                for(int i = 0, max = callbackReceivers.Count; i < max; ++i) {
                    callbackReceivers[i].OnRemoveCell(this, cell);
                }
            }
        }

        /// <summary>
        /// 全てのセルの削除をタイルのコールバックに通知する。
        /// </summary>
        internal void NotifyAllCellsRemoved() {
            foreach(var pair in m_TileCellPositions) {
                var tile = pair.Key;
                var cells = pair.Value;

                using(CollectionPool<List<ITileCallbackReceiver>, ITileCallbackReceiver>.Get(out var callbackReceivers)) {
                    tile.GetComponents(callbackReceivers);
                    for(int i = 0, max = callbackReceivers.Count; i < max; ++i) {
                        var callbackReceiver = callbackReceivers[i];
                        for(int j = 0, jMax = cells.Count; j < jMax; ++j) {
                            var cell = GetCell(cells[j]);
                            callbackReceiver.OnRemoveCell(this, cell);
                        }
                    }
                }
                CollectionPool<List<Vector2Int>, Vector2Int>.Release(cells);
            }
            m_TileCellPositions.Clear();
        }

        /// <summary>
        /// Find a cell from the world space coordinates.
        /// </summary>
        public static CellResult FindCell(Vector3 worldPos) {
            for(int mapIndex = 0, mapNum = s_Maps.Count; mapIndex < mapNum; ++mapIndex) {
                var map = s_Maps[mapIndex];
                if(!map.gameObject.activeInHierarchy || !map.enabled) {
                    continue;
                }

                var cell = map.GetCellFromWorldPos(worldPos);
                if(cell != null) {
                    return new CellResult() {
                        map = map,
                        cell = cell,
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// Find the cell from the world space coordinates(All match).
        /// </summary>
        public static CellResult[] FindCells(Vector3 worldPos) {
            var results = new List<CellResult>();
            for(int mapIndex = 0, mapNum = s_Maps.Count; mapIndex < mapNum; ++mapIndex) {
                var map = s_Maps[mapIndex];
                if(!map.gameObject.activeInHierarchy || !map.enabled) {
                    continue;
                }

                var cell = map.GetCellFromWorldPos(worldPos);
                if(cell != null) {
                    var result = new CellResult();
                    result.map = map;
                    result.cell = cell;
                    results.Add(result);
                }
            }

            return results.ToArray();
        }

        /// <summary>
        /// Collider2Dから直接Cellを検出する
        /// </summary>
        public static Cell FindCell(Collider2D collider) {
            ColliderEntry entry;
            if(s_FastColliders.TryGetValue(collider, out entry)) {
                if(entry.map != null) {
                    return entry.map.GetCell(entry.position);
                }
            }
            return null;
        }

        /// <summary>
        /// The range is half-open. On a 16x16 map, (15,15) is inside and (16,0) is not.
        /// </summary>
        internal bool IsInside(Vector2Int pos) {
            return 0 <= pos.x && pos.x < _Width && 0 <= pos.y && pos.y < _Height;
        }

        /// <summary>
        /// 座標指定でCellを取得する
        /// </summary>
        public Cell GetCell(Vector2Int pos) {
            Cell cell = null;
            if(cellLookup.TryGetValue(pos, out cell)) {
                return cell;
            }
            return null;
        }

        /// <summary>
        /// ワールド座標で指定した位置のCellを検出して返す
        /// </summary>
        public Cell GetCellFromWorldPos(Vector3 worldPos) {
            return GetCell(WorldPointToMapPoint(worldPos));
        }

        /// <summary>
        /// Collider2Dから直接Cellを検出する
        /// </summary>
        public Cell GetCellFromCollider(Collider2D collider) {
            Vector2Int pos;
            if(colliderLookup.TryGetValue(collider, out pos)) {
                return GetCell(pos);
            }
            return null;
        }

        /// <summary>
        /// 座標指定でTileを取得する
        /// </summary>
        public Tile GetTile(Vector2Int pos) {
            Cell cell = GetCell(pos);
            if(cell != null) {
                return cell.tile;
            }
            return null;
        }

        /// <summary>
        /// The chunk dictionary is updated only if it is already built. Otherwise its next lazy
        /// build includes the new chunk.
        /// </summary>
        private Chunk CreateChunk(Vector2Int position) {
            Chunk chunk = Chunk.Create(this, position);
            ComponentUtility.RegisterCompleteObjectUndo(this, StringTable.GetString6());
            _Chunks.Add(chunk);
            ComponentUtility.SetDirty(this);
            if(m_ChunkDictionary != null) {
                m_ChunkDictionary.Add(position, chunk);
            }
            return chunk;
        }

        private Chunk GetChunk(Vector2Int pos) {
            Chunk chunk = null;
            if(chunkDictionary.TryGetValue(pos, out chunk)) {
                return chunk;
            }
            return null;
        }

        private Chunk GetChunk(Cell cell) {
            Vector2Int chunkPos = Chunk.CellToChunkPos(cell);
            return GetChunk(chunkPos);
        }

        #region convert coordinate

        /// <summary>
        /// MapPointからローカル空間での座標に変換する
        /// </summary>
        public Vector3 MapPointToLocalPoint(Vector2Int pos, bool cellCenter = false) {
            Vector3 localPos = new Vector3(pos.x, pos.y, 0.0f);
            if(cellCenter) {
                localPos.x += 0.5f;
                localPos.y += 0.5f;
            }
            return localPos;
        }

        /// <summary>
        /// MapPointからワールド空間での座標に変換する
        /// </summary>
        public Vector3 MapPointToWorldPoint(Vector2Int pos, bool cellCenter = false) {
            return transform.TransformPoint(MapPointToLocalPoint(pos, cellCenter));
        }

        /// <summary>
        /// ローカル空間での座標からMapPointに変換する
        /// </summary>
        public Vector2Int LocalPointToMapPoint(Vector3 localPos) {
            // Floors rather than truncates, so -0.2 maps to -1, which is outside the map, not to
            // cell 0.
            return new Vector2Int(Mathf.FloorToInt(localPos.x), Mathf.FloorToInt(localPos.y));
        }

        /// <summary>
        /// ワールド座標からMapPointに変換する
        /// </summary>
        public Vector2Int WorldPointToMapPoint(Vector3 worldPos) {
            return LocalPointToMapPoint(transform.InverseTransformPoint(worldPos));
        }

        /// <summary>
        /// 光線を飛ばしてマップ内にあるか調べる
        /// </summary>
        public bool RayToPoint(Ray ray, out Vector2Int pos) {
            // The ray is tested against the plane through the map origin along transform.forward.
            // A ray that is parallel or points away gives false and a default position.
            var plane = new Plane(transform.forward, transform.position);
            var dist = 0.0f;
            if(plane.Raycast(ray, out dist)) {
                var worldPos = ray.GetPoint(dist);
                pos = WorldPointToMapPoint(worldPos);
                return IsInside(pos);
            }
            pos = default(Vector2Int);
            return false;
        }

        /// <summary>
        /// The local position is set whenever the plane is hit, even when the result is false
        /// because the point is outside the map.
        /// </summary>
        public bool Raycast(Ray ray, out Vector2 localPos) {
            var plane = new Plane(transform.forward, transform.position);
            var dist = 0f;
            if(plane.Raycast(ray, out dist)) {
                var worldPos = ray.GetPoint(dist);
                localPos = transform.InverseTransformPoint(worldPos);
                var mapPos = LocalPointToMapPoint(localPos);
                return IsInside(mapPos);
            }
            localPos = default(Vector2);
            return false;
        }

        #endregion    convert coordinate

        /// <summary>
        /// Two passes: every cell leaves its old chunk, collider and tracking before any cell is
        /// placed again. That way a cell moving onto another moving cell's old spot finds it
        /// already empty. m_CellLookup is not updated here, so callers set m_ResetCellLookup
        /// afterwards.
        /// </summary>
        private void MoveCells(List<CellMove> moves) {
            int movesCount = moves.Count;
            for(int i = 0; i < movesCount; ++i) {
                Cell cell = moves[i].cell;

                // 現在のチャンクとマップコライダーから外す
                NotifyCellRemoved(cell);
                // Assumes the cell's current chunk exists.
                GetChunk(cell).RemoveCell(cell);
                MapCollider mapCollider = GetMapCollider(cell);
                if(mapCollider != null) {
                    mapCollider.RemoveCell(cell);
                }
                // These entries hold the old position. UpdateCollider re-adds them once the cell
                // has moved.
                if(cell.collider != null) {
                    m_ColliderLookup?.Remove(cell.collider);
                    s_FastColliders.Remove(cell.collider);
                }
            }

            for(int i = 0; i < movesCount; ++i) {
                CellMove move = moves[i];
                Cell cell = move.cell;
                cell.position += move.size;
                if(cell.cellObject != null) {
                    cell.cellObject.position = cell.position;
                }

                // 移動後のチャンクを探して要素移動
                Vector2Int chunkPos = Chunk.CellToChunkPos(cell);
                Chunk newChunk = GetChunk(chunkPos);
                if(newChunk == null) {
                    newChunk = CreateChunk(chunkPos);
                }
                newChunk.AddCell(cell);

                // Runs after AddCell, because SetupCollider looks up the cell's new chunk for undo
                // recording.
                UpdateCollider(cell);
                NotifyCellAdded(cell);
            }
        }

        /// <summary>
        /// Removes chunks and MapColliders left empty after cells moved or were removed. Both lists
        /// are walked backwards because entries are removed in place.
        /// </summary>
        private void OnDiscardChunkCollider() {
            ComponentUtility.RegisterCompleteObjectUndo(this, StringTable.GetString22());

            // 空になったチャンクを消去する
            for(int i = _Chunks.Count - 1; i >= 0; --i) {
                Chunk chunk = _Chunks[i];
                if(chunk != null && !chunk.hasCells) {
                    var pos = chunk.position;
                    if(_Chunks.Remove(chunk)) {
                        chunk.DestroyChunk();
                    }

                    if(m_ChunkDictionary != null) {
                        m_ChunkDictionary.Remove(pos);
                    }
                }
            }

            // 配置されていないMapColliderを全て削除
            for(int i = _MapColliders.Count - 1; i >= 0; --i) {
                MapCollider mapCollider = _MapColliders[i];
                if(mapCollider != null && !mapCollider.hasCells) {
                    if(_MapColliders.Remove(mapCollider)) {
                        if(m_PolygonColliderToMapCollider != null) {
                            m_PolygonColliderToMapCollider.Remove(mapCollider.polygonCollider);
                        }
                        mapCollider.Discard();
                    }
                }
            }

            ComponentUtility.SetDirty(this);
        }

        /// <summary>
        /// マップの手動リサイズ
        /// </summary>
        public void Resize(int width, int height, HorizontalPivot horizontalPivot, VerticalPivot verticalPivot) {
            if(_Width == width && _Height == height) {
                return;
            }

            RegisterRecord(StringTable.GetString22());

            Vector2Int offset = new Vector2Int(0, 0);

            // 固定場所(左揃えを基準にして右に行くほど大きく)
            switch(horizontalPivot) {
            case HorizontalPivot.Left:
                offset.x = 0;
                break;
            case HorizontalPivot.Center:
                // Integer division truncates toward zero. Width 10 to 14 gives offset 2, 10 to 13
                // gives 1, and 10 to 7 gives -1.
                offset.x = (width - _Width) / 2;
                break;
            case HorizontalPivot.Right:
                // Growing from 10 to 14 shifts cells right by 4. Shrinking to 7 shifts them left
                // by 3, dropping the three leftmost columns.
                offset.x = width - _Width;
                break;
            default:
                break;
            }

            // 固定場所(下揃えを基準にして上に行くほど大きく)
            switch(verticalPivot) {
            case VerticalPivot.Top:
                offset.y = height - _Height;
                break;
            case VerticalPivot.Center:
                offset.y = (height - _Height) / 2;
                break;
            case VerticalPivot.Bottom:
                offset.y = 0;
                break;
            default:
                break;
            }

            RectInt rect = new RectInt(0, 0, width, height);

            List<CellMove> moves = new List<CellMove>();

            List<Cell> allCells = AllCells();
            for(int i = 0, count = allCells.Count; i < count; ++i) {
                Cell cell = allCells[i];
                // Cells that stay inside but have a zero offset are not moved at all.
                if(rect.Contains(cell.position + offset)) {
                    if(offset.x != 0 || offset.y != 0) {
                        moves.Add(new CellMove(cell, offset));
                    }
                } else {
                    RemoveTile(cell, false);
                }
            }

            // Cells move before the size changes. MoveCells does not check bounds.
            MoveCells(moves);

            ComponentUtility.RecordObject(this, StringTable.GetString22());

            _Width = width;
            _Height = height;
            // The lookup only needs a rebuild when cells moved. RemoveTile already took removed
            // cells out of it.
            m_ResetCellLookup = offset.x != 0 || offset.y != 0;

            ComponentUtility.SetDirty(this);

            // チャンクの刈り取り
            OnDiscardChunkCollider();
            // 再描画
            AdjustRectTransform();
        }

        /// <summary>
        /// マップの大きさを指定位置に挿入する
        /// </summary>
        public void InsertCell(Vector2Int pos, Vector2Int size) {
            if(size.x < 0) {
                pos.x -= 1;
                size.x = -size.x;
            }

            if(size.y < 0) {
                pos.y -= 1;
                size.y = -size.y;
            }

            RegisterRecord(StringTable.GetString23());

            // The map grows before the moves, so shifted cells stay inside the bounds.
            _Width += size.x;
            _Height += size.y;

            List<CellMove> moves = new List<CellMove>();

            {
                List<Cell> allCells = AllCells();
                for(int i = 0, count = allCells.Count; i < count; ++i) {
                    Cell cell = allCells[i];

                    Vector2Int moveSize = Vector2Int.zero;

                    // Both axes are tested on their own. A cell above and to the right of pos
                    // moves diagonally.
                    if(pos.x < cell.position.x) {
                        moveSize.x = size.x;
                    }

                    if(pos.y < cell.position.y) {
                        moveSize.y = size.y;
                    }

                    if(moveSize.x != 0 || moveSize.y != 0) {
                        moves.Add(new CellMove(cell, moveSize));
                    }
                }
            }

            MoveCells(moves);

            m_ResetCellLookup = size.x != 0 || size.y != 0;

            ComponentUtility.SetDirty(this);

            // チャンクの刈り取り
            OnDiscardChunkCollider();
        }

        /// <summary>
        /// マップの大きさを指定位置から削除する
        /// </summary>
        public void RemoveCell(Vector2Int pos, Vector2Int size) {
            RegisterRecord(StringTable.GetString8());

            Vector2Int start = pos;
            if(size.x < 0) {
                pos.x -= 1;
                start.x += size.x;
                size.x = -size.x;
            } else {
                start.x += 1;
            }

            if(size.y < 0) {
                pos.y -= 1;
                start.y += size.y;
                size.y = -size.y;
            } else {
                start.y += 1;
            }
            // The range is clamped to the map, so the size used for moving and shrinking matches
            // what was actually removed.
            if(start.x + size.x > _Width) {
                size.x = _Width - start.x;
            }
            if(start.x < 0) {
                size.x += start.x;
                start.x = 0;
            }

            if(start.y + size.y > _Height) {
                size.y = _Height - start.y;
            }
            if(start.y < 0) {
                size.y += start.y;
                start.y = 0;
            }

            // 削除する列と行にあるマップタイルは削除する
            ComponentUtility.RecordObject(this, StringTable.GetString8());
            // Uses flat indices from the end, because each RemoveTile shrinks the cells after the
            // removed one.
            for(int i = cellCount - 1; i >= 0; i--) {
                var cell = GetCell(i);
                bool inColumns = start.x <= cell.position.x && cell.position.x < start.x + size.x;
                bool inRows = start.y <= cell.position.y && cell.position.y < start.y + size.y;
                // A cell in a removed column or a removed row goes, so removing both at once
                // clears a cross shape.
                if(!inColumns && !inRows) {
                    continue;
                }

                RemoveTile(cell, false);
            }

            // 削除した範囲を詰める
            ComponentUtility.RecordObject(this, StringTable.GetString8());
            {
                List<CellMove> moves = new List<CellMove>();

                List<Cell> allCells = AllCells();
                for(int i = 0, count = allCells.Count; i < count; ++i) {
                    Cell cell = allCells[i];

                    Vector2Int moveSize = Vector2Int.zero;

                    // Cells past pos move back by the removed amount. With pos.x 3 and size 2, x 6
                    // moves to 4.
                    if(pos.x < cell.position.x) {
                        moveSize.x = size.x;
                    }

                    if(pos.y < cell.position.y) {
                        moveSize.y = size.y;
                    }

                    if(moveSize.x != 0 || moveSize.y != 0) {
                        moves.Add(new CellMove(cell, moveSize.Negative()));
                    }
                }

                MoveCells(moves);
            }

            ComponentUtility.RecordObject(this, StringTable.GetString8());
            _Width -= size.x;
            _Height -= size.y;
            m_ResetCellLookup = size.x != 0 || size.y != 0;

            ComponentUtility.SetDirty(this);

            // チャンクの刈り取り
            OnDiscardChunkCollider();
        }

        // NOTE: Mod演算を行うと-Mod~0~+Modとなってしまいインデックス的に都合が悪くなるので、再計算を行うようにする
        private int Mod(int x, int m) {
            int r = x % m;
            return r < 0 ? r + m : r;
        }

        /// <summary>
        /// 単体でMapChipを設置する
        /// </summary>
        public bool PutTile(Vector2Int pos, Tile tile, ushort partsID, Vector2Int tilePos, bool autoTiling, bool changeParts, bool isCreateCellObject) {
            using(var profile = new ProfilerScope(StringTable.GetString24())) {
                // タイルが無い場合は拒否
                if(tile == null) {
                    return false;
                }

                bool dirty = false;

                // 範囲外の場合は拒否
                using(new ProfilerScope(StringTable.GetString25())) {
                    if(!IsInside(pos)) {
                        return false;
                    }
                }

                // チャンクの位置を作成
                Vector2Int chunkPos = Chunk.CellPosToChunkPos(pos);
                // Mapの座標から、セルの対応しているチャンクを検索
                Chunk chunk = GetChunk(chunkPos);
                if(chunk == null) {
                    // 無かった場合は作成
                    chunk = CreateChunk(chunkPos);
                    dirty = true;
                }

                // Mapの座標からセルを検索
                Cell cell = GetCell(pos);
                if(cell == null) {
                    // 無かったら新規に作る
                    using(new ProfilerScope(StringTable.GetString26())) {
                        cell = new Cell(this, pos, tile);
                        // The cell joins its chunk and the lookup (if built) before
                        // NotifyCellAdded, so callbacks can already reach it through GetCell.
                        chunk.AddCell(cell);
                        AddToCellLookup(cell);
                        NotifyCellAdded(cell);
                    }
                    dirty = true;
                } else if(cell.tile != tile) {
                    // Tileが違う時
                    using(new ProfilerScope(StringTable.GetString27())) {
                        // Removal is reported under the old tile before the swap, because tracking
                        // is keyed by tile.
                        NotifyCellRemoved(cell);

                        ComponentUtility.RecordObject(chunk, StringTable.GetString28());
                        cell.tile = tile;
                        cell.tileIDObsolete = tile ? tile.tileSet.IndexOfTile(tile) : 0;
                        ComponentUtility.SetDirty(chunk);
                        chunk.MarkCellChanged(cell);

                        NotifyCellAdded(cell);

                        dirty = true;
                    }
                }

                // タイル内の位置
                var tilePosition = tile.type == Tile.Type.Plane
                    ? new Vector2Int(Mod(tilePos.x, tile.width), Mod(tilePos.y, tile.height))
                    : Vector2Int.zero;
                if(cell.tilePos != tilePosition) {
                    using(new ProfilerScope(StringTable.GetString29())) {
                        ComponentUtility.RecordObject(chunk, StringTable.GetString28());
                        cell.tilePos = tilePosition;
                        ComponentUtility.SetDirty(chunk);
                        chunk.MarkCellChanged(cell);

                        dirty = true;
                    }
                }

                // The cell object is created or discarded to match isCreateCellObject.
                if(isCreateCellObject && cell.cellObject == null) {
                    using(new ProfilerScope(StringTable.GetString2())) {
                        var cellObject = CellObject.CreateInstance(this, cell.position);

                        ComponentUtility.RecordObject(chunk, StringTable.GetString28());
                        cell.cellObject = cellObject;
                        ComponentUtility.SetDirty(chunk);
                    }
                } else if(!isCreateCellObject && cell.cellObject != null) {
                    using(new ProfilerScope(StringTable.GetString30())) {
                        var cellObject = cell.cellObject;

                        ComponentUtility.RecordObject(chunk, StringTable.GetString28());
                        cell.cellObject = null;
                        cellObject.Discard();

                        ComponentUtility.SetDirty(chunk);
                    }
                }

                // コライダーの更新
                SetupCollider(cell, false);

                if(changeParts) {
                    // 自動パーツ変更モードか
                    if(autoTiling) {
                        // 自動パーツ変更
                        using(new ProfilerScope(StringTable.GetString31())) {
                            if(OnUpdateCellParts(cell)) {
                                dirty = true;
                            }
                            // The eight neighbours are recomputed too, because their parts depend
                            // on this cell's tile.
                            for(int i = -1; i <= 1; ++i) {
                                for(int j = -1; j <= 1; ++j) {
                                    if(i != 0 || j != 0) {
                                        var roundCell = GetCell(pos + new Vector2Int(i, j));
                                        if(roundCell != null) {
                                            if(OnUpdateCellParts(roundCell)) {
                                                dirty = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    } else {
                        // それ以外は普通に代入
                        if(cell.partsID != partsID) {
                            using(new ProfilerScope(StringTable.GetString32())) {
                                ComponentUtility.RecordObject(chunk, StringTable.GetString28());
                                cell.partsID = partsID;
                                ComponentUtility.SetDirty(chunk);
                                chunk.MarkCellChanged(cell);
                                dirty = true;
                            }
                        }
                    }
                }

                return dirty;
            }
        }

        /// <summary>
        /// 矩形塗りつぶし
        /// </summary>
        public bool FillTile(Vector2Int pos, int width, int height, Tile tile, ushort partsID, bool autoTiling, bool isCreateCellObject) {
            using(var profile = new ProfilerScope(StringTable.GetString33())) {
                using(CollectionPool<HashSet<Vector2Int>, Vector2Int>.Get(out var autoTilingPoints)) {
                    var dirty = false;
                    for(int i = 0; i < width; i++) {
                        for(int j = 0; j < height; j++) {
                            // Rows are flipped for the tile position. With height 3, rows 0, 1 and
                            // 2 get tile y 2, 1 and 0.
                            Vector2Int tileinsidePos = new Vector2Int(i, (height - j - 1));
                            Vector2Int point = pos + new Vector2Int(i, j);
                            if(!IsInside(point)) {
                                continue;
                            }
                            // Without autoTiling, unchanged cells are skipped. With it, every
                            // inside point is collected even when unchanged.
                            if(!PutTile(point, tile, partsID, tileinsidePos, false, !autoTiling, isCreateCellObject) && !autoTiling) {
                                continue;
                            }

                            autoTilingPoints.Add(point);
                            dirty = true;
                        }
                    }

                    if(autoTiling && UpdateAutoTiles(autoTilingPoints, false)) {
                        dirty = true;
                    }

                    return dirty;
                }
            }
        }

        /// <summary>
        /// 矩形塗りつぶし(非同期)
        /// </summary>
        public Async FillTileAsync(Vector2Int pos, int width, int height, Tile tile, ushort partsID, bool autoTiling, bool isCreateCellObject) {
            // Only queues positions. Placement happens later in PutTileAsync, and outside
            // positions are never queued.
            using(var profile = new ProfilerScope(StringTable.GetString34())) {
                var async = new PutTileAsync(this, tile, partsID, autoTiling, isCreateCellObject, StringTable.GetString35(), StringTable.GetString35());
                for(int i = 0; i < width; i++) {
                    for(int j = 0; j < height; j++) {
                        Vector2Int tileinsidePos = new Vector2Int(i, (height - j - 1));
                        if(!IsInside(pos + new Vector2Int(i, j))) {
                            continue;
                        }

                        async.Add(pos + new Vector2Int(i, j), tileinsidePos);
                    }
                }

                return async;
            }
        }

        /// <summary>
        /// スタンプを作成する
        /// </summary>
        public Stamp CreateStamp(Vector2Int pos, int width, int height) {
            Stamp stamp = new Stamp();
            stamp.map = this;
            stamp.width = Mathf.Min(width, _Width - pos.x);
            stamp.height = Mathf.Min(height, _Height - pos.y);
            for(int i = 0; i < stamp.width; i++) {
                for(int j = 0; j < stamp.height; j++) {
                    // スタンプ内の座標
                    Vector2Int stampPos = new Vector2Int(i, j);

                    // Map上の座標
                    Vector2Int mapPos = pos + stampPos;

                    var cell = GetCell(mapPos);
                    if(cell == null) {
                        continue;
                    }

                    Stamp.Cell stampCell = new Stamp.Cell();
                    stampCell.position = stampPos;
                    stampCell.tile = cell.tile;
                    stampCell.tilePos = cell.tilePos;
                    stampCell.partsID = cell.partsID;
                    stamp.cells.Add(stampCell);
                }
            }

            if(stamp.cells.Count == 0) {
                return null;
            }

            ComponentUtility.RegisterCompleteObjectUndo(this, StringTable.GetString36());
            _Stamps.Add(stamp);
            ComponentUtility.SetDirty(this);

            return stamp;
        }

        /// <summary>
        /// スタンプを削除する
        /// </summary>
        public void RemoveStamp(Stamp stamp) {
            ComponentUtility.RegisterCompleteObjectUndo(this, StringTable.GetString16());
            _Stamps.Remove(stamp);
            ComponentUtility.SetDirty(this);
        }

        /// <summary>
        /// スタンプを使って塗りつぶし
        /// </summary>
        public bool PutStamp(Vector2Int pos, Stamp stamp, bool autoTiling, bool isCreateCellObject) {
            using(var profile = new ProfilerScope(StringTable.GetString37())) {
                using(CollectionPool<HashSet<Vector2Int>, Vector2Int>.Get(out var autoTilingPoints)) {
                    bool dirty = false;
                    for(int i = 0, iMax = stamp.cells.Count; i < iMax; ++i) {
                        var stampCell = stamp.cells[i];
                        Vector2Int point = pos + stampCell.position;
                        if(!IsInside(point)) {
                            continue;
                        }
                        if(!PutTile(point, stampCell.tile, stampCell.partsID, stampCell.tilePos, false, true, isCreateCellObject) && !autoTiling) {
                            continue;
                        }

                        autoTilingPoints.Add(point);
                        dirty = true;
                    }

                    if(autoTiling && UpdateAutoTiles(autoTilingPoints, true)) {
                        dirty = true;
                    }
                    return dirty;
                }
            }
        }

        /// <summary>
        /// 既に配置しているセルのパーツを再計算する
        /// </summary>
        public bool UpdateAutoTiles(HashSet<Vector2Int> points, bool aroundOnly = false) {
            using(CollectionPool<HashSet<Vector2Int>, Vector2Int>.Get(out var aroundPoints)) {
                bool dirty = false;
                foreach(var p in points) {
                    var cell = GetCell(p);
                    if(cell != null && !aroundOnly) {
                        if(OnUpdateCellParts(cell)) {
                            dirty = true;
                        }
                    }
                    for(int i = -1; i <= 1; ++i) {
                        for(int j = -1; j <= 1; ++j) {
                            if(i == 0 && j == 0) {
                                continue;
                            }

                            var neighbour = p + new Vector2Int(i, j);
                            if(!IsInside(neighbour)) {
                                continue;
                            }
                            if(points.Contains(neighbour)) {
                                continue;
                            }
                            aroundPoints.Add(neighbour);
                        }
                    }
                }

                foreach(var p in aroundPoints) {
                    var cell = GetCell(p);
                    if(cell != null) {
                        if(OnUpdateCellParts(cell)) {
                            dirty = true;
                        }
                    }
                }
                return dirty;
            }
        }

        /// <summary>
        /// Same scheme as UpdateAutoTiles, but driven by a CellSelection's segments and the cells
        /// around them.
        /// </summary>
        internal bool UpdateRegionAutoTiles(CellSelection selection, bool aroundOnly = false) {
            bool dirty = false;
            if(!aroundOnly) {
                foreach(var segment in selection.EnumerateSegments()) {
                    using(var e = segment.EnumeratePoints()) {
                        while(e.MoveNext()) {
                            var pos = e.Current;
                            var cell = GetCell(pos);
                            if(cell != null && OnUpdateCellParts(cell)) {
                                dirty = true;
                            }
                        }
                    }
                }
            }

            foreach(var pos in selection.EnumerateAround()) {
                var cell = GetCell(pos);
                if(cell != null && OnUpdateCellParts(cell)) {
                    dirty = true;
                }
            }
            return dirty;
        }

        /// <summary>
        /// バケツツール
        /// </summary>
        public bool BucketTile(Vector2Int pos, Tile tile, ushort partsID, bool autoTiling, bool isCreateCellObject) {
            using(var profile = new ProfilerScope(StringTable.GetString38())) {
                using(CollectionPool<HashSet<Vector2Int>, Vector2Int>.Get(out var autoTilingPoints)) {
                    bool dirty = false;
                    // The FloodFiller goes back to the pool when this block ends, and its
                    // OnRelease resets map and stack.
                    using(GenericPool<FloodFiller>.Get(out var fillTool)) {
                        var selection = new CellSelection();
                        fillTool.map = this;
                        fillTool.FillToSearch(pos, selection);
                        foreach(var segment in selection.EnumerateSegments()) {
                            using(var e = segment.EnumeratePoints()) {
                                while(e.MoveNext()) {
                                    var point = e.Current;
                                    Vector2Int tilePos = point - pos;
                                    // y is negated so rows above the start count down. Two rows up
                                    // gives tilePos.y -2, which PutTile then wraps.
                                    tilePos.y = -tilePos.y;
                                    if(!PutTile(point, tile, partsID, tilePos, false, !autoTiling, isCreateCellObject) && !autoTiling) {
                                        continue;
                                    }
                                    autoTilingPoints.Add(point);
                                    dirty = true;
                                }
                            }
                        }
                        if(autoTiling && UpdateAutoTiles(autoTilingPoints, false)) {
                            dirty = true;
                        }
                        return dirty;
                    }
                }
            }
        }

        /// <summary>
        /// バケツツール(非同期)
        /// </summary>
        public Async BucketTileAsync(Vector2Int pos, Tile tile, ushort partsID, bool autoTiling, bool isCreateCellObject) {
            // The flood search runs now. Only the placement is deferred, and the selection is
            // handed to BucketTileAsync.
            using(var profile = new ProfilerScope(StringTable.GetString39())) {
                using(GenericPool<FloodFiller>.Get(out var fillTool)) {
                    var selection = new CellSelection();
                    fillTool.map = this;
                    fillTool.FillToSearch(pos, selection);
                    return new BucketTileAsync(this, tile, partsID, pos, autoTiling, isCreateCellObject, selection, StringTable.GetString40(), StringTable.GetString40());
                }
            }
        }

        /// <summary>
        /// 単体で削除する
        /// </summary>
        public bool RemoveTile(Cell cell, bool autoTiling) {
            using(var profile = new ProfilerScope(StringTable.GetString41())) {
                if(cell == null) {
                    return false;
                }

                // マップチップを削除する前の下準備
                cell.PrepareRemove();

                // 現在のチャンクを探す
                {
                    using(new ProfilerScope(StringTable.GetString42())) {
                        Vector2Int chunkPos = Chunk.CellToChunkPos(cell);
                        Chunk nowChunk = GetChunk(chunkPos);
                        if(nowChunk != null) {
                            // 削除
                            NotifyCellRemoved(cell);
                            nowChunk.RemoveCell(cell);

                            // An emptied chunk is destroyed right away and taken out of the
                            // dictionary.
                            if(!nowChunk.hasCells) {
                                using(new ProfilerScope(StringTable.GetString43())) {
                                    ComponentUtility.RegisterCompleteObjectUndo(this, StringTable.GetString44());
                                    if(_Chunks.Remove(nowChunk)) {
                                        nowChunk.DestroyChunk();
                                        ComponentUtility.SetDirty(this);
                                    }

                                    // チャンクを削除
                                    if(m_ChunkDictionary != null) {
                                        m_ChunkDictionary.Remove(chunkPos);
                                    }
                                }
                            }
                        }
                    }
                }

                // オブジェクトを削除
                using(new ProfilerScope(StringTable.GetString45())) {
                    // A cell object carries the cell's collider, so discarding the object takes
                    // the collider with it. A per-cell collider without an object is destroyed
                    // directly, and otherwise the cell leaves its merged MapCollider.
                    if(cell.cellObject != null) {
                        if(cell.collider != null) {
                            m_ColliderLookup?.Remove(cell.collider);
                            s_FastColliders.Remove(cell.collider);
                        }
                        cell.cellObject.Discard();
                    } else if(cell.collider != null) {
                        using(new ProfilerScope(StringTable.GetString46())) {
                            if(m_ColliderLookup != null && m_ColliderLookup.ContainsKey(cell.collider)) {
                                m_ColliderLookup.Remove(cell.collider);
                            }
                            s_FastColliders.Remove(cell.collider);
                            ComponentUtility.Destroy(cell.collider);
                        }
                    } else {
                        var mapCollider = GetMapCollider(cell);
                        if(mapCollider != null) {
                            using(new ProfilerScope(StringTable.GetString47())) {
                                mapCollider.RemoveCell(cell);

                                // A MapCollider left with no cells is discarded and removed from
                                // both the list and the dictionary.
                                if(!mapCollider.hasCells) {
                                    // 中身がもう無いのなら削除
                                    using(new ProfilerScope(StringTable.GetString48())) {
                                        using(new ProfilerScope(StringTable.GetString49())) {
                                            ComponentUtility.RegisterCompleteObjectUndo(this, StringTable.GetString44());
                                        }
                                        if(_MapColliders.Remove(mapCollider)) {
                                            if(m_PolygonColliderToMapCollider != null) {
                                                m_PolygonColliderToMapCollider.Remove(mapCollider.polygonCollider);
                                            }
                                            mapCollider.Discard();
                                            ComponentUtility.SetDirty(this);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Removed from the lookup last, after every step above that still reads
                    // cell.position.
                    RemoveFromCellLookup(cell);
                }

                // 自動整形を行って周りもパーツを変更する必要があるのなら
                if(autoTiling) {
                    using(new ProfilerScope(StringTable.GetString50())) {
                        for(int i = -1; i <= 1; ++i) {
                            for(int j = -1; j <= 1; ++j) {
                                if(i != 0 || j != 0) {
                                    Vector2Int pos = cell.position + new Vector2Int(i, j);
                                    var rCell = GetCell(pos);
                                    if(rCell != null) {
                                        OnUpdateCellParts(rCell);
                                    }
                                }
                            }
                        }
                    }
                }

                ComponentUtility.SetDirty(this);

                return true;
            }
        }

        /// <summary>
        /// 単体で削除する
        /// </summary>
        public bool RemoveTile(Vector2Int pos, bool autoTiling) {
            // A position with no cell gives false.
            var cell = GetCell(pos);
            return RemoveTile(cell, autoTiling);
        }

        /// <summary>
        /// 矩形消しゴムツール
        /// </summary>
        public bool RemoveRectangleTile(Vector2Int pos, int width, int height, bool autoTiling) {
            using(var profile = new ProfilerScope(StringTable.GetString51())) {
                bool dirty = false;
                for(int i = 0; i < width; ++i) {
                    for(int j = 0; j < height; ++j) {
                        if(RemoveTile(pos + new Vector2Int(i, j), autoTiling)) {
                            dirty = true;
                        }
                    }
                }
                return dirty;
            }
        }

        /// <summary>
        /// 矩形消しゴムツール(非同期)
        /// </summary>
        public Async RemoveRectangleTileAsync(Vector2Int pos, int width, int height, bool autoTiling) {
            // Returns null when the rectangle holds no cells.
            using(var profile = new ProfilerScope(StringTable.GetString52())) {
                RemoveTileAsync async = null;
                for(int i = 0; i < width; ++i) {
                    for(int j = 0; j < height; ++j) {
                        Vector2Int setPos = pos + new Vector2Int(i, j);
                        var cell = GetCell(setPos);
                        if(cell != null) {
                            if(async == null) {
                                async = new RemoveTileAsync(this, autoTiling, StringTable.GetString53(), StringTable.GetString53());
                            }
                            async.Add(cell);
                        }
                    }
                }
                return async;
            }
        }

        /// <summary>
        /// バケツ消しゴムツール
        /// </summary>
        public bool RemoveBucketTile(Vector2Int pos, bool autoTiling) {
            // An empty start cell returns false, so the erase never floods an empty area.
            using(var profile = new ProfilerScope(StringTable.GetString54())) {
                using(CollectionPool<HashSet<Vector2Int>, Vector2Int>.Get(out var autoTilingPoints)) {
                    bool dirty = false;
                    if(GetTile(pos) == null) {
                        return false;
                    }

                    using(GenericPool<FloodFiller>.Get(out var fillTool)) {
                        var selection = new CellSelection();
                        fillTool.map = this;
                        fillTool.FillToSearch(pos, selection);
                        foreach(var segment in selection.EnumerateSegments()) {
                            using(var e = segment.EnumeratePoints()) {
                                while(e.MoveNext()) {
                                    var point = e.Current;
                                    // Points whose removal failed are still collected when
                                    // autoTiling is on, so their surroundings get recomputed.
                                    if(!RemoveTile(point, false) && !autoTiling) {
                                        continue;
                                    }
                                    autoTilingPoints.Add(point);
                                    dirty = true;
                                }
                            }
                        }
                        if(autoTiling && UpdateAutoTiles(autoTilingPoints, false)) {
                            dirty = true;
                        }
                        return dirty;
                    }
                }
            }
        }

        /// <summary>
        /// バケツ消しゴムツール(非同期)
        /// </summary>
        public Async RemoveBucketTileAsync(Vector2Int pos, bool autoTiling) {
            // Returns null when the start cell is empty. The flood search itself runs now.
            using(var profile = new ProfilerScope(StringTable.GetString39())) {
                if(GetTile(pos) == null) {
                    return null;
                }

                using(GenericPool<FloodFiller>.Get(out var fillTool)) {
                    var selection = new CellSelection();
                    fillTool.map = this;
                    fillTool.FillToSearch(pos, selection);
                    return new RemoveBucketTileAsync(this, autoTiling, selection, StringTable.GetString55(), StringTable.GetString55());
                }
            }
        }

        /// <summary>
        /// 色を塗る
        /// </summary>
        public bool ColorBrush(Vector2 center, float radius, Color color, bool halftile) {
            using(var profile = new ProfilerScope(StringTable.GetString56())) {
                Vector2 size = new Vector2(radius, radius);
                Vector2Int min = LocalPointToMapPoint(center - size);
                Vector2Int max = LocalPointToMapPoint(center + size);

                const float gridSize = 0.5f;

                bool isHit = false;

                Vector2Int pos = default(Vector2Int);
                for(int x = min.x; x <= max.x; ++x) {
                    pos.x = x;

                    for(int y = min.y; y <= max.y; ++y) {
                        pos.y = y;

                        var cell = GetCell(pos);
                        if(cell == null) {
                            continue;
                        }

                        var chunk = GetChunk(cell);
                        Vector2 rootPos = this.MapPointToLocalPoint(cell.position);

                        for(int i = 0; i < 2; ++i) {
                            for(int j = 0; j < 2; ++j) {
                                // 中心点を作成
                                var cellLocalPos = rootPos + new Vector2(j * gridSize, (1 - i) * gridSize);

                                var corners = new Vector2[]{
                                    cellLocalPos + new Vector2(0, gridSize),
                                    cellLocalPos + new Vector2(gridSize, gridSize),
                                    cellLocalPos + new Vector2(0, 0),
                                    cellLocalPos + new Vector2(gridSize, 0),
                                };

                                bool onBrush = true;
                                for(int corner = 0; corner < 4; ++corner) {
                                    if(halftile) {
                                        if((corners[corner] - center).magnitude > radius) {
                                            onBrush = false;
                                        }
                                    } else {
                                        // 色を変更
                                        var weight = 1 - Mathf.Clamp01((corners[corner] - center).magnitude / radius);
                                        var newColor = Color.Lerp(cell.GetVertexColor(j, i, corner), color, weight);

                                        ComponentUtility.RecordObject(chunk, StringTable.GetString57());
                                        cell.SetVertexColor(j, i, corner, newColor);
                                        ComponentUtility.SetDirty(chunk);
                                        if(weight != 0) {
                                            isHit = true;
                                        }
                                    }
                                }

                                // 四隅一括カラー
                                if(halftile && onBrush) {
                                    for(int corner = 0; corner < 4; ++corner) {
                                        ComponentUtility.RecordObject(chunk, StringTable.GetString57());
                                        cell.SetVertexColor(j, i, corner, color);

                                        ComponentUtility.SetDirty(chunk);
                                    }
                                    isHit = true;
                                }
                            }
                        }

                        // Every visited cell is marked changed, even when no corner was hit.
                        if(chunk != null) {
                            chunk.MarkCellChanged(cell);
                        }
                    }
                }
                return isHit;
            }
        }

        /// <summary>
        /// 矩形で色を塗る
        /// </summary>
        public bool ColorBrushRectangle(Vector2 pos, float width, float height, Color color, bool halftile) {
            using(var profile = new ProfilerScope(StringTable.GetString58())) {
                Rect rect = new Rect(pos.x, pos.y, width, height);
                Vector2Int min = LocalPointToMapPoint(pos);
                Vector2Int max = LocalPointToMapPoint(pos + new Vector2(width, height));

                const float gridSize = 0.5f;

                bool isHit = false;

                Vector2Int mapPos = default(Vector2Int);
                for(int x = min.x; x <= max.x; ++x) {
                    mapPos.x = x;

                    for(int y = min.y; y <= max.y; ++y) {
                        mapPos.y = y;

                        var cell = GetCell(mapPos);
                        if(cell == null) {
                            continue;
                        }

                        var chunk = GetChunk(cell);
                        Vector2 rootPos = this.MapPointToLocalPoint(cell.position);

                        for(int i = 0; i < 2; ++i) {
                            for(int j = 0; j < 2; ++j) {
                                // 中心点を作成
                                var cellLocalPos = rootPos + new Vector2(j * gridSize, (1 - i) * gridSize);

                                var corners = new Vector2[]{
                                    cellLocalPos + new Vector2(0, gridSize),
                                    cellLocalPos + new Vector2(gridSize, gridSize),
                                    cellLocalPos + new Vector2(0, 0),
                                    cellLocalPos + new Vector2(gridSize, 0),
                                };

                                bool onBrush = true;
                                for(int corner = 0; corner < 4; ++corner) {
                                    if(halftile) {
                                        if(!rect.Contains(corners[corner])) {
                                            onBrush = false;
                                        }
                                    } else {
                                        // 色を変更
                                        if(rect.Contains(corners[corner])) {
                                            ComponentUtility.RecordObject(chunk, StringTable.GetString57());
                                            cell.SetVertexColor(j, i, corner, color);
                                            ComponentUtility.SetDirty(chunk);
                                            isHit = true;
                                        }
                                    }
                                }

                                // 四隅一括カラー
                                if(halftile && onBrush) {
                                    for(int corner = 0; corner < 4; ++corner) {
                                        ComponentUtility.RecordObject(chunk, StringTable.GetString57());
                                        cell.SetVertexColor(j, i, corner, color);

                                        ComponentUtility.SetDirty(chunk);
                                    }
                                    isHit = true;
                                }
                            }
                        }

                        if(chunk != null) {
                            chunk.MarkCellChanged(cell);
                        }
                    }
                }
                return isHit;
            }
        }

        /// <summary>
        /// Records the map, every chunk and every MapCollider for undo before a bulk edit.
        /// </summary>
        private void RegisterRecord(string name) {
            ComponentUtility.RegisterCompleteObjectUndo(this, name);

            int chunkNum = _Chunks.Count;
            for(int i = 0; i < chunkNum; ++i) {
                ComponentUtility.RegisterCompleteObjectUndo(_Chunks[i], name);
            }

            int mapColliderNum = _MapColliders.Count;
            for(int i = 0; i < mapColliderNum; ++i) {
                ComponentUtility.RegisterCompleteObjectUndo(_MapColliders[i], name);
            }
        }

        /// <summary>
        /// Drops all lazy lookups. Each is rebuilt from the serialized lists the next time it is
        /// read.
        /// </summary>
        private void ClearMapCache() {
            if(m_CellLookup != null) {
                m_CellLookup.Clear();
                m_CellLookup = null;
            }
            if(m_ChunkDictionary != null) {
                m_ChunkDictionary.Clear();
                m_ChunkDictionary = null;
            }
            if(m_ColliderLookup != null) {
                m_ColliderLookup.Clear();
                m_ColliderLookup = null;
            }
            if(m_PolygonColliderToMapCollider != null) {
                m_PolygonColliderToMapCollider.Clear();
                m_PolygonColliderToMapCollider = null;
            }
        }

        internal void AddToCellLookup(Cell cell) {
            if(m_CellLookup != null) {
                // Only updates a lookup that is already built. Add throws if the position is
                // already taken.
                m_CellLookup.Add(cell.position, cell);
            }
        }

        internal void RemoveFromCellLookup(Cell cell) {
            if(m_CellLookup != null) {
                m_CellLookup.Remove(cell.position);
            }
        }

        /// <summary>
        /// Removes only this map's cell colliders from the shared static table.
        /// </summary>
        private void ClearFastColliders() {
            foreach(var chunk in _Chunks) {
                for(int cellIndex = 0, cellNum = chunk.cellCount; cellIndex < cellNum; ++cellIndex) {
                    var cell = chunk.GetCell(cellIndex);
                    if(cell.collider != null) {
                        s_FastColliders.Remove(cell.collider);
                    }
                }
            }
        }

        /// <summary>
        /// 全てのMapChipとMapColliderを開放する
        /// </summary>
        public void AllClear() {
            using(var profile = new ProfilerScope(StringTable.GetString59())) {
                RegisterRecord(StringTable.GetString60());
                NotifyAllCellsRemoved();
                ClearMapCache();
                ClearFastColliders();

                var chunks = _Chunks.ToArray();
                _Chunks.Clear();
                var mapColliders = _MapColliders.ToArray();
                _MapColliders.Clear();

                foreach(var chunk in chunks) {
                    chunk.DestroyChunk();
                }
                foreach(var mapCollider in mapColliders) {
                    mapCollider.Discard();
                }
            }
        }

        [Obsolete("use Map.AllClear method")]
        public Async AllClearAsync() {
            AllClear();
            return null;
        }

        /// <summary>
        /// Cellのパーツを再計算する
        /// </summary>
        private bool OnUpdateCellParts(Cell cell) {
            ushort oldPartsID = cell.partsID;

            var chunk = GetChunk(cell);
            ComponentUtility.RecordObject(chunk, StringTable.GetString61());

            // partsID starts from 0 so SetPartsIndex builds it from scratch. The result is
            // compared with oldPartsID.
            cell.partsID = 0;

            Vector2Int neighbourPos = new Vector2Int();
            var tile = cell.tile;
            for(int i = 0; i < 2; ++i) {
                for(int j = 0; j < 2; ++j) {
                    // j 0 looks left and j 1 right. i 0 looks up and i 1 down.
                    int dx = (j % 2) == 0 ? -1 : 1;
                    int dy = (i % 2) == 0 ? 1 : -1;

                    Tile verticalTile = tile;
                    neighbourPos.x = (cell.position.x);
                    neighbourPos.y = (cell.position.y + dy);
                    if(IsInside(neighbourPos)) {
                        verticalTile = GetTile(neighbourPos);
                    } else {
                        // Past the map edge, the neighbour counts as the same tile when
                        // edgeCombine is on, and as empty otherwise.
                        if(!_EdgeCombine) {
                            verticalTile = null;
                        }
                    }

                    var verticalFlag = (dy == -1) ? CombinationSideFlags.BottomCenter : CombinationSideFlags.TopCenter;
                    bool verticalSideOpen = (tile.combinationSideFlags & verticalFlag) == verticalFlag;
                    bool verticalConnected = tile.IsCombinationTile(verticalTile);

                    Tile horizontalTile = tile;
                    neighbourPos.x = (cell.position.x + dx);
                    neighbourPos.y = (cell.position.y);
                    if(IsInside(neighbourPos)) {
                        horizontalTile = GetTile(neighbourPos);
                    } else {
                        if(!_EdgeCombine) {
                            horizontalTile = null;
                        }
                    }
                    var horizontalFlag = (dx == -1) ? CombinationSideFlags.CenterLeft : CombinationSideFlags.CenterRight;
                    bool horizontalSideOpen = (tile.combinationSideFlags & horizontalFlag) == horizontalFlag;
                    bool horizontalConnected = tile.IsCombinationTile(horizontalTile);

                    Tile diagonalTile = tile;
                    neighbourPos.x = (cell.position.x + dx);
                    neighbourPos.y = (cell.position.y + dy);
                    if(IsInside(neighbourPos)) {
                        diagonalTile = GetTile(neighbourPos);
                    } else {
                        if(!_EdgeCombine) {
                            diagonalTile = null;
                        }
                    }

                    CombinationSideFlags diagonalFlag;
                    if(dx == -1) {
                        diagonalFlag = (dy == -1) ? CombinationSideFlags.BottomLeft : CombinationSideFlags.TopLeft;
                    } else {
                        diagonalFlag = (dy == -1) ? CombinationSideFlags.BottomRight : CombinationSideFlags.TopRight;
                    }

                    bool diagonalSideOpen = (tile.combinationSideFlags & diagonalFlag) == diagonalFlag;

                    bool diagonalConnected = tile.IsCombinationTile(diagonalTile);
                    // The checks are tried in priority order 0, 3, 2, 1, with 4 as the fallback. A
                    // quarter with the same tile above, beside and diagonally, and both sides
                    // open, gets 0.
                    int partsIndex = 4;
                    if(horizontalConnected && horizontalSideOpen && verticalConnected && verticalSideOpen && diagonalConnected) {
                        partsIndex = 0;
                    } else if(horizontalConnected && verticalConnected && diagonalSideOpen) {
                        partsIndex = 3;
                    } else if(verticalConnected && verticalSideOpen) {
                        partsIndex = 2;
                    } else if(horizontalConnected && horizontalSideOpen) {
                        partsIndex = 1;
                    }

                    cell.SetPartsIndex(j, i, partsIndex);
                }
            }

            if(cell.partsID != oldPartsID) {
                if(chunk != null) {
                    chunk.MarkCellChanged(cell);
                }
                // 変化した
                return true;
            }

            return false;
        }

        /// <summary>
        /// Serialized lists may have changed, so every lazy lookup is dropped. The heavier rebuild
        /// waits for DelayCall.
        /// </summary>
        private void OnValidate() {
            using(new ComponentUtility.InEditorScope()) {
                ClearMapCache();
                var chunkNum = _Chunks.Count;
                for(int i = 0; i < chunkNum; i++) {
                    var chunk = _Chunks[i];
                    if(chunk == null) {
                        continue;
                    }
                    chunk.HideEditorObjects();
                    chunk.sortingLayerID = _SortingLayerID;
                    chunk.sortingOrder = _SortingOrder;
                    chunk.dirty = true;
                }

                foreach(var mapCollider in _MapColliders) {
                    if(mapCollider == null) {
                        continue;
                    }
                    mapCollider.SetupHideFlags();
                }

                if(_DummyRenderer != null) {
                    _DummyRenderer.hideFlags |= HideFlags.HideInInspector;
                }

                ComponentUtility.DelayCall(OnValidateDelayed);
            }
        }

        private void OnValidateDelayed() {
            // The component can be destroyed between OnValidate and this delayed call.
            if(this == null) {
                return;
            }

            using(new ComponentUtility.InEditorScope()) {
                SetDirty(true);
                SearchMapCollider();
            }
        }

        /// <summary>
        /// Adopts MapColliders on this GameObject that point at this map but are missing from
        /// _MapColliders. One that duplicates an existing position and tile is discarded instead.
        /// </summary>
        void SearchMapCollider() {
            // 同じGameObjectのMapColliderで足りてないものがあったら登録する
            var components = gameObject.GetComponents<MapCollider>();
            foreach(var collider in components) {
                if(collider.map != this) {
                    continue;
                }

                // 自分が登録していなかった
                if(!_MapColliders.Contains(collider)) {
                    // 同じ位置とタイルのMapColliderが無い
                    if(SearchMapCollider(collider.position, collider.tile) == null) {
                        _MapColliders.Add(collider);
                    } else {
                        collider.Discard();
                    }
                }
            }
        }

        /// <summary>
        /// マップギズモ表示
        /// </summary>
        void OnDrawGizmos() {
            if(gameObject.activeInHierarchy && enabled && !disableGizmos) {
                // 中心点
                Vector3 center = new Vector3(_Width * 0.5f, _Height * 0.5f, 0.0f);
                // ボックスの大きさ
                Vector3 size = new Vector3(_Width, _Height, 0.01f);
                // ボックス行列
                Gizmos.matrix = this.transform.localToWorldMatrix;
                // ボックスの色
                Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.2f);
                Gizmos.DrawWireCube(center, size);

                // 不透過度0でCubeを描いてGameObjectが選択できるように調整
                Gizmos.color = Color.clear;

                Gizmos.DrawCube(center, size);
            }
        }

        /// <summary>
        /// コライダーの更新が必要か
        /// </summary>
        private bool IsUpdateCollider(Cell cell) {
            bool move = false;
            var tile = cell.tile;
            if(tile != null && tile.tileCollider != null) {
                const float gridSize = 0.5f;

                var rootPos = this.MapPointToLocalPoint(cell.position);
                // The offset is the cell's centre in local space. Cell (2,3) gives (2.5,3.5).
                var offset = new Vector2(rootPos.x + gridSize, rootPos.y + gridSize);

                if(UsingCombination(tile.tileCollider)) {
                    move = true;
                } else {
                    move = tile.tileCollider.IsUpdateCollider(cell.collider, offset);
                }
            } else {
                // タイルが無く、セルにコライダーが張り付いていた
                if(cell.collider != null) {
                    move = true;
                }
                // MapColliderに登録されていた
                else if(GetMapCollider(cell) != null) {
                    move = true;
                }
            }
            return move;
        }

        private bool UsingCombination(TileColliderBase tileCollider) {
            var combination = tileCollider as ITileColliderCombinable;
            return combination != null && combination.isCombine;
        }

        /// <summary>
        /// PolygonCollider2DからMapColliderを引く辞書
        /// </summary>
        private Dictionary<PolygonCollider2D, MapCollider> mapColliderDictionary {
            get {
                if(m_PolygonColliderToMapCollider == null) {
                    m_PolygonColliderToMapCollider = new Dictionary<PolygonCollider2D, MapCollider>();
                    for(int i = 0, iMax = _MapColliders.Count; i < iMax; ++i) {
                        MapCollider mapCollider = _MapColliders[i];
                        // Dictionary.Add throws if two MapColliders share a polygon collider.
                        m_PolygonColliderToMapCollider.Add(mapCollider.polygonCollider, mapCollider);
                    }
                }
                return m_PolygonColliderToMapCollider;
            }
        }

        /// <summary>
        /// Cellからコライダーを作成し設置する。
        /// </summary>
        private bool SetupCollider(Cell cell, bool forceDiscard) {
            using(var profile = new ProfilerScope(StringTable.GetString62())) {
                bool dirty = false;

                var tile = cell.tile;
                var chunk = GetChunk(cell);

                if(tile != null && tile.tileCollider != null) {
                    const float gridSize = 0.5f;

                    var rootPos = this.MapPointToLocalPoint(cell.position);
                    var offset = new Vector2(rootPos.x + gridSize, rootPos.y + gridSize);

                    var gameObject = this.gameObject;
                    var cellObject = cell.cellObject;
                    var hasCellObject = cellObject != null;
                    if(hasCellObject) {
                        gameObject = cellObject.gameObject;
                        // The cell object already sits at the cell, so its collider needs no
                        // offset.
                        offset = Vector2.zero;
                    }

                    Collider2D newCollider = null;

                    // MapColliderを使用しない場合
                    var mapCollider = GetMapCollider(cell);
                    if(hasCellObject || !UsingCombination(tile.tileCollider)) {
                        // 繋ぎあわせ系から外す
                        if(mapCollider != null) {
                            mapCollider.RemoveCell(cell);
                            mapCollider = null;
                        }
                        newCollider = tile.tileCollider.UpdateCollider(cell.collider, gameObject, offset, hasCellObject, out dirty);
                    } else {
                        bool isSplit = ((tile.tileCollider as ITileColliderCombinable).isSplitMapCollider);
                        // Without splitting, every cell of a tile shares one MapCollider at (0,0).
                        Vector2Int pos = (isSplit) ? MapCollider.CellToColliderPos(cell) : Vector2Int.zero;

                        var targetMapCollider = SearchMapCollider(pos, tile);
                        if(targetMapCollider == null) {
                            targetMapCollider = MapCollider.CreateInstance(this, pos, tile);

                            ComponentUtility.RecordObject(this, StringTable.GetString63());
                            _MapColliders.Add(targetMapCollider);
                            if(m_PolygonColliderToMapCollider != null) {
                                m_PolygonColliderToMapCollider.Add(targetMapCollider.polygonCollider, targetMapCollider);
                            }
                            ComponentUtility.SetDirty(this);
                        }

                        // コライダーが同じでない場合
                        if(mapCollider != null && (forceDiscard || targetMapCollider != mapCollider)) {
                            mapCollider.RemoveCell(cell);
                            mapCollider = null;
                        }

                        // コライダーにセルを登録
                        if(mapCollider == null) {
                            targetMapCollider.AddCell(cell);
                        }

                        dirty = true;
                    }

                    // 要素が別のコライダーに差し変わった時は古いコライダーを消す
                    if(cell.collider != null && cell.collider != newCollider) {
                        if(m_ColliderLookup != null && m_ColliderLookup.ContainsKey(cell.collider)) {
                            m_ColliderLookup.Remove(cell.collider);
                        }
                        s_FastColliders.Remove(cell.collider);
                        ComponentUtility.Destroy(cell.collider);
                        dirty = true;
                    }

                    // 新しいコライダーをセット
                    ComponentUtility.RecordObject(chunk, StringTable.GetString63());
                    cell.collider = newCollider;
                    ComponentUtility.SetDirty(chunk);

                    // 高速参照用にも登録
                    if(cell.collider != null) {
                        if(m_ColliderLookup != null && !m_ColliderLookup.ContainsKey(cell.collider)) {
                            m_ColliderLookup.Add(cell.collider, cell.position);
                        }

                        // An existing static entry is kept as it is, so it must have been removed
                        // before the cell moved.
                        if(!s_FastColliders.ContainsKey(cell.collider)) {
                            var entry = new ColliderEntry() {
                                map = this,
                                position = cell.position,
                            };
                            s_FastColliders.Add(cell.collider, entry);
                        }
                    }
                } else {
                    // コライダーを外す
                    if(cell.collider != null) {
                        if(m_ColliderLookup != null && m_ColliderLookup.ContainsKey(cell.collider)) {
                            m_ColliderLookup.Remove(cell.collider);
                        }
                        s_FastColliders.Remove(cell.collider);

                        var collider = cell.collider;
                        ComponentUtility.RecordObject(chunk, StringTable.GetString63());
                        cell.collider = null;
                        ComponentUtility.SetDirty(chunk);

                        ComponentUtility.Destroy(collider);

                        dirty = true;
                    } else {
                        var mapCollider = GetMapCollider(cell);
                        if(mapCollider != null) {
                            mapCollider.RemoveCell(cell);
                            mapCollider = null;
                        }
                    }
                }

                return dirty;
            }
        }

        /// <summary>
        /// Forces the cell out of and back into its MapCollider. Used after a move or a copy.
        /// </summary>
        public bool UpdateCollider(Cell cell) {
            return SetupCollider(cell, true);
        }

        /// <summary>
        /// 存在するコライダーを検索
        /// </summary>
        private MapCollider SearchMapCollider(Vector2Int pos, Tile tile) {
            int mapColliderCount = _MapColliders.Count;
            for(int mapColliderIndex = 0; mapColliderIndex < mapColliderCount; mapColliderIndex++) {
                MapCollider mapCollider = _MapColliders[mapColliderIndex];
                if(mapCollider.position == pos && mapCollider.tile == tile) {
                    return mapCollider;
                }
            }
            return null;
        }

        /// <summary>
        /// マップコライダーを取得する
        /// </summary>
        public MapCollider GetMapCollider(PolygonCollider2D collider) {
            MapCollider mapCollider;
            if(mapColliderDictionary.TryGetValue(collider, out mapCollider)) {
                return mapCollider;
            }
            return null;
        }

        /// <summary>
        /// マップコライダーを取得する
        /// </summary>
        public MapCollider GetMapCollider(Cell cell) {
            int mapColliderCount = _MapColliders.Count;
            for(int mapColliderIndex = 0; mapColliderIndex < mapColliderCount; mapColliderIndex++) {
                MapCollider mapCollider = _MapColliders[mapColliderIndex];
                if(mapCollider.Contains(cell)) {
                    return mapCollider;
                }
            }
            return null;
        }

        /// <summary>
        /// A map-wide dirty flag rebuilds every MapCollider fully. Otherwise only dirty ones
        /// update, with a full rebuild only where needsRebuild is set.
        /// </summary>
        public void UpdateMapCollider() {
            using(var profile = new ProfilerScope(StringTable.GetString64())) {
                // colliderが更新されていない場合は更新
                for(int i = _MapColliders.Count - 1; i >= 0; i--) {
                    var mapCollider = _MapColliders[i];
                    if(m_IsMapColliderDirty || mapCollider.dirty || mapCollider.needsRebuild) {
                        mapCollider.UpdateCollider(m_IsMapColliderDirty || mapCollider.needsRebuild);
                        mapCollider.needsRebuild = false;
                        mapCollider.dirty = false;
                    }
                }
                m_IsMapColliderDirty = false;
            }
        }

        [Obsolete("Because it became to refresh according to the change of Tile.", true)]
        public bool Refresh() {
            return false;
        }

        [Obsolete("Because it became to refresh according to the change of Tile.", true)]
        public Async RefreshAsync() {
            return null;
        }

        /// <summary>
        /// Mapにdirtyを立てて再描画させる
        /// </summary>
        public void SetDirty(bool repaint) {
            m_ChunkDictionary = null;
            m_IsMaterialDirty = true;
            m_IsMapColliderDirty = true;
            m_ResetCellLookup = true;

            if(repaint) {
                UpdateMapCollider();
                this.Repaint();
            }
        }

        public Material material {
            get {
                return m_Material;
            }
        }

        /// <summary>
        /// A material or texture change rebuilds every chunk mesh. A colour change only reapplies
        /// the property block. onRepainted fires only when some mesh was rebuilt.
        /// </summary>
        public void Repaint() {
            #region Check Material
            // TileSet自体が切り替わった場合
            if(_TileSet != m_TileSet) {
                m_IsMaterialDirty = true;
                m_TileSet = _TileSet;
            }

            bool isColorDirty = false;
            {
                using(new ProfilerScope(StringTable.GetString65())) {
                    // 最新のColorを取っておく
                    Color materialcolor = _Color;
                    SetupProperty();
                    if(_TileSet != null) {
                        if(_TileSet.material != m_Material) {
                            m_Material = _TileSet.material;
                            m_IsMaterialDirty = true;
                        }

                        if(_TileSet.material != null) {
                            if(_TileSet.material.mainTexture != m_Texture) {
                                m_Texture = _TileSet.material.mainTexture;
                                m_IsMaterialDirty = true;
                            }
                            // The map colour is multiplied into the material colour. (1,0.5,1,1)
                            // times (0.5,1,1,1) gives (0.5,0.5,1,1).
                            materialcolor *= _TileSet.material.GetColor(s_PropertyIDColor);
                        } else {
                            if(m_Texture != null) {
                                m_Texture = null;
                                m_IsMaterialDirty = true;
                            }
                        }
                    } else {
                        m_Material = null;
                        m_Texture = null;
                    }

                    //更新前と後で色に差異あり
                    if(m_MapColor != materialcolor) {
                        if(m_MaterialPropertyBlock == null) {
                            m_MaterialPropertyBlock = new MaterialPropertyBlock();
                        }
                        m_MaterialPropertyBlock.SetColor(s_PropertyIDColor, materialcolor);
                        m_MapColor = materialcolor;

                        isColorDirty = true;
                    }
                }
            }
            #endregion

            bool painted = false;

            // 更新を受け取っていた場合はUpdateする
            using(new ProfilerScope(StringTable.GetString66())) {
                for(int i = 0, chunkNum = _Chunks.Count; i < chunkNum; ++i) {
                    var chunk = _Chunks[i];
                    if(chunk != null) {
                        if(m_IsMaterialDirty || chunk.dirty) {
                            chunk.UpdateMesh(m_IsMaterialDirty);
                            chunk.dirty = false;
                            painted = true;
                        }

                        if(isColorDirty) {
                            chunk.ApplyPropertyBlock(m_MaterialPropertyBlock);
                            if(isCanvas) {
                                // Canvas chunks are also tinted with _Color alone.
                                chunk.SetTint(color);
                            }
                        }
                    }
                }
            }

            if(painted && onRepainted != null) {
                onRepainted();
            }
            // Cleared only after every chunk has had its chance to rebuild.
            m_IsMaterialDirty = false;
        }

        /// <summary>
        /// Sizes the RectTransform to the map and moves the pivot to (0,0) without moving the rect.
        /// With pivot (0.5,0.5), size 16x16 and scale 1, anchoredPosition drops by (8,8). After the
        /// first run, the delta is zero.
        /// </summary>
        private void AdjustRectTransform() {
            if(!isCanvas) {
                return;
            }

            var rectTransform = this.rectTransform;
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _Width);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _Height);

            Vector2 newPivot = Vector2.zero;
            Vector2 pivotDelta = rectTransform.pivot - newPivot;
            pivotDelta.Scale(rectTransform.sizeDelta);
            pivotDelta.Scale(rectTransform.localScale);
            rectTransform.pivot = newPivot;
            rectTransform.anchoredPosition -= pivotDelta;

            for(int i = 0, chunkNum = _Chunks.Count; i < chunkNum; ++i) {
                _Chunks[i].ResetRectLayout();
            }
        }

        void LateUpdate() {
            // Outside the editor, once WatermarkOverlay reports its time limit reached, this
            // component is destroyed and nothing below runs.
            if(!Application.isEditor) {
                WatermarkOverlay.EnsureInstance();
                if(WatermarkOverlay.IsTimeLimitReached()) {
                    WatermarkOverlay.ReportErrorOnce();
                    UnityEngine.Object.Destroy(this);
                    return;
                }
            }
            // Colliders update before Repaint, and the rect adjusts last.
            UpdateMapCollider();
            Repaint();
            AdjustRectTransform();
        }

        private void SetChunkAndColliderActive(bool value) {
            var chunkCount = _Chunks.Count;
            for(int i = 0; i < chunkCount; ++i) {
                var chunk = _Chunks[i];
                if(chunk != null) {
                    chunk.SetChunkActive(value);
                }
            }
            var mapColliderCount = _MapColliders.Count;
            for(int i = 0; i < mapColliderCount; ++i) {
                var collider = _MapColliders[i];
                if(collider != null) {
                    collider.SetActive(value);
                }
            }
        }

        private void OnEnable() {
            RemoveMissingTiles();

            SetChunkAndColliderActive(enabled);
        }

        private void OnDisable() {
            SetChunkAndColliderActive(enabled);
        }

        /// <summary>
        /// Clears this map and its stamps, then copies size, tile set, sorting and colour. Every
        /// cell is rebuilt as a new Cell with fresh colliders, and the stamps are copied.
        /// </summary>
        public void Copy(Map source) {
            AllClear();
            _Stamps.Clear();

            _Width = source._Width;
            _Height = source._Height;
            _TileSet = source._TileSet;
            _SortingLayerID = source._SortingLayerID;
            _SortingOrder = source._SortingOrder;
            _Color = source._Color;

            var chunkCount = source._Chunks.Count;
            for(int i = 0; i < chunkCount; i++) {
                var chunk = source._Chunks[i];
                var newChunk = CreateChunk(chunk.position);

                int cellCount = chunk.cellCount;
                for(int j = 0; j < cellCount; j++) {
                    Cell cell = chunk.GetCell(j);
                    var newCell = new Cell(this, cell);
                    newChunk.AddCell(newCell);

                    // Runs after AddCell, because SetupCollider looks up the cell's chunk for undo
                    // recording.
                    UpdateCollider(newCell);
                    NotifyCellAdded(newCell);
                }
            }

            // Merged colliders are built now rather than on the next LateUpdate.
            UpdateMapCollider();

            ComponentUtility.RegisterCompleteObjectUndo(this, StringTable.GetString67());

            var stampCount = source._Stamps.Count;
            for(int i = 0; i < stampCount; i++) {
                var srcStamp = source._Stamps[i];
                var newStamp = new Stamp(this, srcStamp);
                _Stamps.Add(newStamp);
            }

            ComponentUtility.SetDirty(this);
        }

        [ContextMenu("Copy Component")]
        void OnMenu_Copy() {
            ComponentUtility.CopyMap(this);
        }

        [ContextMenu("Paste Component Values", true)]
        bool OnMenu_PasteValues() {
            return ComponentUtility.ValidatePasteMapValues();
        }

        [ContextMenu("Paste Component Values")]
        void OnMenu_Paste() {
            using(new ComponentUtility.InEditorScope()) {
                ComponentUtility.PasteMapValues(this);
            }
        }

        [ContextMenu("Remove Component")]
        void OnMenu_Remove() {
            using(new ComponentUtility.InEditorScope()) {
                // Deferred through DelayCall. Sub-components are destroyed before the Map itself.
                ComponentUtility.DelayCall(OnMenu_RemoveDelayed);
            }
        }

        void OnMenu_RemoveDelayed() {
            using(new ComponentUtility.InEditorScope()) {
                DestroySubComponents();
                ComponentUtility.Destroy(this);
            }
        }

        /// <summary>
        /// Static collider entries and tile callbacks are cleared first, while the cells can still
        /// be reached. Sub-components are destroyed here only in play mode.
        /// </summary>
        void OnDestroy() {
            ClearFastColliders();
            NotifyAllCellsRemoved();

            if(Application.isPlaying) {
                DestroySubComponents();
            }

            if(_TileSet != null) {
                _TileSet.DetachMap(this);
            }
            s_Maps.Remove(this);
        }

        /// <summary>
        /// Only marks meshes for rebuild. Colliders are handled by UpdateCollidersOfTile.
        /// </summary>
        internal void RefreshTileCells(Tile tile) {
            int chunkCount = _Chunks.Count;
            for(int i = 0; i < chunkCount; ++i) {
                Chunk chunk = _Chunks[i];

                if(chunk == null) {
                    continue;
                }

                int cellCount = chunk.cellCount;
                for(int j = 0; j < cellCount; j++) {
                    Cell cell = chunk.GetCell(j);
                    if(cell.tile == tile) {
                        chunk.MarkCellChanged(cell);
                    }
                }
            }
        }

        /// <summary>
        /// Merged colliders of the tile are only flagged and rebuild on the next UpdateMapCollider.
        /// Per-cell colliders are redone now.
        /// </summary>
        internal void UpdateCollidersOfTile(Tile tile) {
            int mapColliderCount = _MapColliders.Count;
            for(int i = 0; i < mapColliderCount; i++) {
                var mapCollider = _MapColliders[i];
                if(mapCollider == null) {
                    continue;
                }

                if(mapCollider.tile == tile) {
                    mapCollider.needsRebuild = true;
                }
            }

            int chunkCount = _Chunks.Count;
            for(int i = 0; i < chunkCount; ++i) {
                Chunk chunk = _Chunks[i];

                if(chunk == null) {
                    continue;
                }

                int cellCount = chunk.cellCount;
                for(int j = 0; j < cellCount; j++) {
                    Cell cell = chunk.GetCell(j);
                    if(cell.tile == tile) {
                        UpdateCollider(cell);
                    }
                }
            }
        }

        internal void RemoveAllTileCells(Tile tile) {
            int erased = 0;
            // Walks backwards, because RemoveTile can take emptied chunks out of _Chunks.
            for(int i = _Chunks.Count - 1; i >= 0; --i) {
                Chunk chunk = _Chunks[i];
                if(chunk == null) {
                    continue;
                }

                for(int j = chunk.cellCount - 1; j >= 0; --j) {
                    Cell cell = chunk.GetCell(j);
                    if(cell.tile == tile) {
                        if(RemoveTile(cell, false)) {
                            ++erased;
                        }
                    }
                }
            }

            if(erased != 0) {
                Debug.LogWarning(this.ToString() + StringTable.GetString18() + erased + StringTable.GetString19(), this);
            }

            ComponentUtility.RecordObject(this, StringTable.GetString44());
            for(int i = _Stamps.Count - 1; i >= 0; --i) {
                Stamp stamp = _Stamps[i];
                if(stamp != null) {
                    for(int j = stamp.cells.Count - 1; j >= 0; --j) {
                        if(stamp.cells[j].tile == tile) {
                            stamp.cells.RemoveAt(j);
                        }
                    }

                    // A stamp is removed once none of its cells has a tile left. A null stamp
                    // stays in the list.
                    bool valid = false;
                    for(int j = stamp.cells.Count - 1; j >= 0; --j) {
                        if(stamp.cells[j].tile != null) {
                            valid = true;
                            break;
                        }
                    }

                    if(!valid) {
                        _Stamps.RemoveAt(i);
                    }
                }
            }
            ComponentUtility.SetDirty(this);
        }

        /// <summary>
        /// Runs at most once per instance. The chunk and collider lists are left as they are.
        /// </summary>
        public void DestroySubComponents() {
            if(m_DestroyedSubComponents) {
                return;
            }

            RegisterRecord(StringTable.GetString68());

            if(_DummyRenderer != null) {
                ComponentUtility.RegisterCompleteObjectUndo(_DummyRenderer, StringTable.GetString68());
            }

            var chunkCount = _Chunks.Count;
            for(int i = 0; i < chunkCount; i++) {
                var chunk = _Chunks[i];
                if(chunk == null) {
                    continue;
                }
                chunk.DestroyChunk();
            }

            var mapColliderCount = _MapColliders.Count;
            for(int i = 0; i < mapColliderCount; i++) {
                _MapColliders[i].Discard();
            }

            if(_DummyRenderer != null) {
                ComponentUtility.Destroy(_DummyRenderer);
            }

            m_DestroyedSubComponents = true;
        }

        /// <summary>
        /// Contacts from the last call are reset first. Entries stay in the cache with zero
        /// contacts.
        /// </summary>
        private void Handle_CollisionEnterOrStayOrExit(Collision2D collision) {
            // キャッシュをクリアする
            foreach(var pair in m_CellToCachedCollision) {
                pair.Value.ResetContact();
            }

            // otherCollider is the collider on the map's side of the contact, which is looked up
            // as a per-cell collider.
            var otherCollider = collision.otherCollider;

            var cell = GetCellFromCollider(otherCollider);
            if(cell != null) {
                CollisionCell cached = null;
                if(!m_CellToCachedCollision.TryGetValue(cell, out cached)) {
                    cached = new CollisionCell(cell);
                    m_CellToCachedCollision.Add(cell, cached);
                }

                for(int i = 0; i < collision.contactCount; ++i) {
                    cached.AddContact(collision.GetContact(i));
                }
            } else {
                // 接触点に最も近いセルを探す
                for(int i = 0; i < collision.contactCount; ++i) {
                    var contact = collision.GetContact(i);
                    var position = contact.point;
                    var mapPos = WorldPointToMapPoint(position);

                    Cell bestCell = null;
                    float bestDistance = float.MaxValue;
                    for(int x = -1; x <= 1; ++x) {
                        for(int y = -1; y <= 1; ++y) {
                            var pos = new Vector2Int(mapPos.x + x, mapPos.y + y);

                            var cell2 = GetCell(pos);
                            if(cell2 == null || cell2.tile == null || cell2.tile.tileCollider == null || cell2.tile.tileCollider.isTrigger) {
                                continue;
                            }

                            var cellPosition = MapPointToWorldPoint(pos, true);

                            var distance = Vector3.Distance(position, cellPosition);
                            if(bestCell == null || distance < bestDistance) {
                                bestCell = cell2;
                                bestDistance = distance;
                            }
                        }
                    }

                    if(bestCell != null) {
                        CollisionCell cached = null;
                        if(!m_CellToCachedCollision.TryGetValue(bestCell, out cached)) {
                            cached = new CollisionCell(bestCell);
                            m_CellToCachedCollision.Add(bestCell, cached);
                        }

                        cached.AddContact(contact);
                    }
                }
            }

            // Tile caches are rebuilt from cells with contacts. Tiles whose cells were not hit
            // stay in the cache with a count of zero, and the callbacks skip them.
            foreach(var pair in m_TileToCachedCollision) {
                pair.Value.ResetCollision();
            }

            foreach(var pair in m_CellToCachedCollision) {
                var cached = pair.Value;

                if(cached.contactCount == 0) {
                    continue;
                }

                var tile = cached.cell.tile;
                CollisionTile tileCached = null;
                if(!m_TileToCachedCollision.TryGetValue(tile, out tileCached)) {
                    tileCached = new CollisionTile(this);
                    m_TileToCachedCollision.Add(tile, tileCached);
                }
                tileCached.collision = collision;
                tileCached.AddCollision(cached);
            }
        }

        /// <summary>
        /// Enter, stay and exit share one handler, so each callback only sees the contacts of the
        /// collision passed to it.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D collision) {
            Handle_CollisionEnterOrStayOrExit(collision);

            foreach(var pair in m_TileToCachedCollision) {
                var cached = pair.Value;

                if(cached.collisionCellCount == 0) {
                    continue;
                }

                var tile = pair.Key;
                using(CollectionPool<List<ITileCollisionReceiver>, ITileCollisionReceiver>.Get(out var receivers)) {
                    tile.GetComponents(receivers);

                    for(int i = 0, max = receivers.Count; i < max; ++i) {
                        receivers[i].OnCollisionEnter(cached);
                    }
                }
            }
        }

        private void OnCollisionStay2D(Collision2D collision) {
            Handle_CollisionEnterOrStayOrExit(collision);

            foreach(var pair in m_TileToCachedCollision) {
                var cached = pair.Value;
                if(cached.collisionCellCount == 0) {
                    continue;
                }

                var tile = pair.Key;
                using(CollectionPool<List<ITileCollisionReceiver>, ITileCollisionReceiver>.Get(out var receivers)) {
                    tile.GetComponents(receivers);

                    for(int i = 0, max = receivers.Count; i < max; ++i) {
                        receivers[i].OnCollisionStay(cached);
                    }
                }
            }
        }

        private void OnCollisionExit2D(Collision2D collision) {
            Handle_CollisionEnterOrStayOrExit(collision);

            foreach(var pair in m_TileToCachedCollision) {
                var cached = pair.Value;
                if(cached.collisionCellCount == 0) {
                    continue;
                }

                var tile = pair.Key;
                using(CollectionPool<List<ITileCollisionReceiver>, ITileCollisionReceiver>.Get(out var receivers)) {
                    tile.GetComponents(receivers);

                    for(int i = 0, max = receivers.Count; i < max; ++i) {
                        receivers[i].OnCollisionExit(cached);
                    }
                }
            }
        }

        public class CellResult {
            public Map map;
            public Cell cell;
        }

        /// <summary>
        /// size is a delta added to the cell position, not an absolute target.
        /// </summary>
        private struct CellMove {
            public Cell cell;
            public Vector2Int size;

            public CellMove(Cell a, Vector2Int offset) {
                cell = a;
                size = offset;
            }
        }

        /// <summary>
        /// 上下固定
        /// </summary>
        public enum VerticalPivot {

            /// <summary>
            /// 上揃え
            /// </summary>
            Top,

            /// <summary>
            /// 中央揃え
            /// </summary>
            Center,

            /// <summary>
            /// 下揃え
            /// </summary>
            Bottom,
        }

        /// <summary>
        /// 左右固定
        /// </summary>
        public enum HorizontalPivot {

            /// <summary>
            /// 左揃え
            /// </summary>
            Left,

            /// <summary>
            /// 中央揃え
            /// </summary>
            Center,

            /// <summary>
            /// 右揃え
            /// </summary>
            Right,
        }

        /// <summary>
        /// 再描画された時に呼ばれるイベントデリゲート
        /// </summary>
        public delegate void OnRepainted();
    }
}
