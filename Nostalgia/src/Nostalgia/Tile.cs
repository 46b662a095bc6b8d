/*
 * ScriptableObject describing one tile of a TileSet: its kind, cell size, texture position,
 * animation and combination settings, plus a collider and components kept as sub-assets of the
 * tile. Setters route through Change, which ignores equal values; otherwise it marks the asset
 * dirty and asks the tile set to refresh the maps that use this tile. OnValidate and Reset send
 * the same refresh. IndexToPos turns a cell quarter into a texture pixel position for each tile
 * kind, and Kill destroys the sub-assets.
 */
using System.Collections.Generic;
using UnityEngine;
using Localization;

namespace Nostalgia
{
	/// <summary>
	/// TileSetのサブアセットとして保存されるタイル。
	/// </summary>
	public sealed class Tile : ScriptableObject
	{
		/// <summary>
		/// タイルの種類
		/// </summary>
		public enum Type
		{
			/// <summary>
			/// width×heightセルの一枚絵
			/// </summary>
			Plane,

			/// <summary>
			/// 2×3タイルのオートタイル (上段:単体, 内角 / 下段2×2:外周と内側)
			/// </summary>
			DOUBLE,

			/// <summary>
			/// 1×5タイルを縦に並べたオートタイル (上からパーツ0～4)
			/// </summary>
			TRIPLE,
		}

		[SerializeField]
		[HideInInspector]
		private TileSet _TileSet;

		[SerializeField]
		private Type _Type = Type.Plane;

		[SerializeField]
		private int _Width = 1;

		[SerializeField]
		private int _Height = 1;

		/// <summary>
		/// Pixels per cell; a quarter is half of this.
		/// </summary>
		[SerializeField]
		private int _Size = 32;

		[SerializeField]
		private Vector2 _Position = Vector2.zero;

		[SerializeField]
		private Color _Color = Color.white;

		[SerializeField]
		private int _Animation = 1;

		[SerializeField]
		private float _AnimationFrameRate = 1.0f;

		[SerializeField]
		private float _UVShiftInside = 0.0f;

		[SerializeField]
		private CombinationSideFlags _CombinationSideFlags = CombinationSideFlags.All;

		[SerializeField]
		private string _CombinationGroupName = string.Empty;

		/// <summary>
		/// Held as a UnityEngine.Object. tileCollider casts it and gives null when it is not a
		/// TileColliderBase.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		private UnityEngine.Object _TileCollider;

		[SerializeField]
		[HideInInspector]
		private List<TileComponent> _TileComponents = new List<TileComponent>();

		public TileSet tileSet
		{
			get { return _TileSet; }
		}

		public Type type
		{
			get { return _Type; }
			set { Change(ref _Type, value); }
		}

		/// <summary>
		/// 横のセル数
		/// </summary>
		public int width
		{
			get { return _Width; }
			set { Change(ref _Width, value); }
		}

		/// <summary>
		/// 縦のセル数
		/// </summary>
		public int height
		{
			get { return _Height; }
			set { Change(ref _Height, value); }
		}

		/// <summary>
		/// 1セルのピクセルサイズ
		/// </summary>
		public int size
		{
			get { return _Size; }
			set { Change(ref _Size, value); }
		}

		/// <summary>
		/// テクスチャ左上からのピクセル位置
		/// </summary>
		public Vector2 position
		{
			get { return _Position; }
			set { Change(ref _Position, value); }
		}

		public Color color
		{
			get { return _Color; }
		}

		/// <summary>
		/// アニメーションのコマ数 (横に並ぶ)
		/// </summary>
		public int animation
		{
			get { return _Animation; }
		}

		public float animationFrameRate
		{
			get { return _AnimationFrameRate; }
		}

		/// <summary>
		/// タイルの外周のUVを内側にずらすピクセル数
		/// </summary>
		public float uvShiftInside
		{
			get { return _UVShiftInside; }
		}

		public CombinationSideFlags combinationSideFlags
		{
			get { return _CombinationSideFlags; }
			set { Change(ref _CombinationSideFlags, value); }
		}

		public string combinationGroupName
		{
			get { return _CombinationGroupName; }
			set { Change(ref _CombinationGroupName, value); }
		}

		public TileColliderBase tileCollider
		{
			get { return _TileCollider as TileColliderBase; }
		}

		public UnityEngine.Object tileColliderObj
		{
			get { return _TileCollider; }
		}

		public int tileComponentCount
		{
			get { return _TileComponents.Count; }
		}

		internal static Tile Create(TileSet tileSet)
		{
			var tile = CreateInstance<Tile>();
			// Hidden in the hierarchy, since it is saved as a sub-asset of the tile set.
			tile.hideFlags |= HideFlags.HideInHierarchy;
			tile._TileSet = tileSet;

			ComponentUtility.RegisterCreatedObjectUndo(tile, StringTable.GetString102());

			return tile;
		}

		void Change<T>(ref T field, T value)
		{
			// Equal values stop here, so writing width 2 over width 2 neither dirties the asset
			// nor refreshes maps.
			if (EqualityComparer<T>.Default.Equals(field, value))
				return;

			field = value;
			ComponentUtility.SetDirty(this);

			Changed();
		}

		void Changed()
		{
			// A tile without a tile set has no maps to refresh.
			if (_TileSet != null)
				_TileSet.UpdateTileInMaps(this);
		}

		void OnValidate()
		{
			Changed();
		}

		void Reset()
		{
			// Reset refreshes both the drawing and the colliders in maps.
			Changed();
			ChangedCollider();
		}

		/// <summary>
		/// 同じタイル、または同じ結合グループのタイルか
		/// </summary>
		public bool IsCombinationTile(Tile tile)
		{
			if (tile == null)
				return false;

			if (tile == this)
				return true;

			// Distinct tiles combine only when both share a non-empty group name; two tiles with
			// empty names never match.
			return !string.IsNullOrEmpty(_CombinationGroupName) && _CombinationGroupName == tile._CombinationGroupName;
		}

		/// <summary>
		/// アニメーション1コマ分のピクセル幅
		/// </summary>
		public int GetPartsWidth()
		{
			// A DOUBLE tile spans two cells per frame, a TRIPLE tile one, and a Plane tile its
			// width; size 32 and width 3 give 96.
			switch (_Type)
			{
				case Type.DOUBLE:
					return _Size * 2;
				case Type.TRIPLE:
					return _Size;
				default:
					return _Size * _Width;
			}
		}

		/// <summary>
		/// セルの1/4 (x:0=左, y:0=上) が使うテクスチャのピクセル位置 (左上原点)
		/// </summary>
		public Vector2 IndexToPos(int parts, int x, int y, Vector2Int tilePos)
		{
			// Each quarter is half a cell. Results are _Position plus an offset in pixels from the
			// texture's top-left.
			float half = _Size * 0.5f;
			Vector2 pos = _Position;

			switch (_Type)
			{
				case Type.DOUBLE:
					switch (parts)
					{
						case 0:	// 内側 : 下段2×2の中央
							// With size 32, quarter (1,1) reads from (32, 64) past _Position, the
							// centre of the lower block.
							return pos + new Vector2((1 + x) * half, _Size + (1 + y) * half);
						case 1:	// 上下の辺 : 下段2×2の上端/下端
							// y*3*half picks the top strip when y is 0 and the strip three
							// half-cells down when y is 1. With size 32, quarter (0,1) gives (16,
							// 80).
							return pos + new Vector2((1 + x) * half, _Size + y * 3 * half);
						case 2:	// 左右の辺 : 下段2×2の左端/右端
							// This is the same as the edges above, but along x: with size 32,
							// quarter (1,0) gives (48, 48).
							return pos + new Vector2(x * 3 * half, _Size + (1 + y) * half);
						case 3:	// 内角 : 上段右
							return pos + new Vector2(_Size + x * half, y * half);
						// Parts 4 and any other value use the outer corner.
						default:	// 外角 : 上段左
							return pos + new Vector2(x * half, y * half);
					}
				case Type.TRIPLE:
					// Parts are stacked one cell apart. With size 32, parts 3 and quarter (1,1)
					// give (16, 112).
					return pos + new Vector2(x * half, parts * _Size + y * half);
				default:
					// tilePos counts whole cells. With size 32, tilePos (2,1) and quarter (1,0)
					// give (80, 32).
					return pos + new Vector2(tilePos.x * _Size + x * half, tilePos.y * _Size + y * half);
			}
		}

		#region collider

		public void SetTileCollider(System.Type type)
		{
			// Recorded before the old collider is destroyed. A null type just clears it, and a new
			// collider is stored inside this tile's asset.
			ComponentUtility.RecordObject(this, StringTable.GetString89());

			if (_TileCollider != null)
				ComponentUtility.Destroy(_TileCollider);

			_TileCollider = type != null ? TileColliderBase.Create(type, this) : null;

			if (_TileCollider != null)
				ComponentUtility.AddObjectToAsset(_TileCollider, this);

			ComponentUtility.SetDirty(this);
		}

		/// <summary>
		/// タイルを使っているマップのコライダーを作り直させる
		/// </summary>
		public void ChangedCollider()
		{
			if (_TileSet != null)
				_TileSet.UpdateTileCollidersInMaps(this);
		}

		#endregion collider

		#region component

		public TileComponent AddComponent(System.Type type)
		{
			// A type that is not a TileComponent is logged and gives null, leaving the tile
			// unchanged.
			if (!TypeUtility.IsSubclassOf(type, typeof(TileComponent)))
			{
				Debug.LogError(type + StringTable.GetString101(), this);
				return null;
			}

			var component = TileComponent.Create(type, this);

			// The component is created first; then the list change is recorded and the component
			// is stored inside this tile's asset.
			ComponentUtility.RecordObject(this, StringTable.GetString90());
			_TileComponents.Add(component);
			ComponentUtility.AddObjectToAsset(component, this);
			ComponentUtility.SetDirty(this);

			return component;
		}

		public T AddComponent<T>() where T : TileComponent
		{
			return AddComponent(typeof(T)) as T;
		}

		public void RemoveComponent(TileComponent component)
		{
			ComponentUtility.RecordObject(this, StringTable.GetString68());
			// Only a component found in the list is destroyed.
			if (_TileComponents.Remove(component))
			{
				ComponentUtility.Destroy(component);
				ComponentUtility.SetDirty(this);
			}
		}

		public UnityEngine.Object GetTileComponentObjectFromIndex(int index)
		{
			// Valid indices are 0..tileComponentCount-1; any other index throws from the list
			// indexer.
			return _TileComponents[index];
		}

		public TileComponent GetComponent(System.Type type)
		{
			// Returns the first match in list order, skipping null entries. IsInstanceOfType lets
			// interfaces and base types match.
			foreach (var component in _TileComponents)
			{
				if (component != null && type.IsInstanceOfType(component))
					return component;
			}
			return null;
		}

		public T GetComponent<T>() where T : class
		{
			return GetComponent(typeof(T)) as T;
		}

		public TileComponent[] GetComponents(System.Type type)
		{
			var components = new List<TileComponent>();
			foreach (var component in _TileComponents)
			{
				if (component != null && type.IsInstanceOfType(component))
					components.Add(component);
			}
			return components.ToArray();
		}

		public T[] GetComponents<T>() where T : class
		{
			var components = new List<T>();
			GetComponents(components);
			return components.ToArray();
		}

		public void GetComponents<T>(List<T> results) where T : class
		{
			// Appends to results without clearing them.
			foreach (var component in _TileComponents)
			{
				var c = component as T;
				if (component != null && c != null)
					results.Add(c);
			}
		}

		#endregion component

		/// <summary>
		/// TileSetから外された時に、持っているサブアセットを破棄する
		/// </summary>
		internal void Kill()
		{
			if (_TileCollider != null)
				ComponentUtility.Destroy(_TileCollider);

			foreach (var component in _TileComponents)
			{
				if (component != null)
					ComponentUtility.Destroy(component);
			}
		}
	}
}
