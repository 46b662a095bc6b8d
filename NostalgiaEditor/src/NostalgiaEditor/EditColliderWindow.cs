/*
 * Shows a single drop-down window for editing a tile collider's shape. Open reuses an existing
 * window and swaps in a fresh inspector for the new collider. Each GUI pass draws the tile and
 * maps the drawing area so that the cell centre is the origin and one cell spans one unit with y
 * pointing up. It then lets the inspector edit the shape and, on a change, tells the tile to
 * rebuild its colliders. The window closes itself once the collider or its inspector is gone.
 */
using UnityEditor;
using UnityEngine;
using Nostalgia;
using App.Resources;

namespace NostalgiaEditor
{
	/// <summary>
	/// タイルコライダーの形を編集するウィンドウ
	/// </summary>
	public class EditColliderWindow : EditorWindow
	{
		private const float WINDOW_SIZE = 256;
		private const float MARGIN = 16;

		private static EditColliderWindow _instance;

		private TileColliderBase _collider;
		private TileColliderBaseInspector _editor;

		public static bool IsOpen(TileColliderBase collider)
		{
			return _instance != null && _instance._collider == collider;
		}

		public static void Open(Rect rect, TileColliderBase collider)
		{
			if (_instance == null)
			{
				_instance = CreateInstance<EditColliderWindow>();
			}
			_instance.Init(rect, collider);
		}

		private void Init(Rect rect, TileColliderBase collider)
		{
			// The previous inspector is destroyed before a new one is made, so at most one
			// inspector exists per window.
			DestroyEditor();
			_collider = collider;
			_editor = Editor.CreateEditor(collider) as TileColliderBaseInspector;

			titleContent = new GUIContent(StringResources.StringResource8());
			wantsMouseMove = true;
			ShowAsDropDown(EditorTools.GUIToScreenRect(rect), new Vector2(WINDOW_SIZE, WINDOW_SIZE));
		}

		private void DestroyEditor()
		{
			if (_editor != null)
			{
				DestroyImmediate(_editor);
				_editor = null;
			}
		}

		private void OnDestroy()
		{
			DestroyEditor();
			// The static is cleared only when it still points at this window, so a newer window
			// stays registered.
			if (_instance == this)
			{
				_instance = null;
			}
		}

		private void OnGUI()
		{
			if (_collider == null || _editor == null)
			{
				Close();
				return;
			}

			using (new ComponentUtility.InEditorScope())
			{
				// セルの中心を原点、1セルを1単位(上向き)として編集
				var area = new Rect(MARGIN, MARGIN, position.width - MARGIN * 2, position.height - MARGIN * 2);
				EditorTools.DrawTile(area, _collider.tile);

				var matrix = Handles.matrix;
				// The scale is the area width and the negative area height. For the 256-pixel
				// window, the area is 224 px, so x runs from -0.5 to 0.5 and y is flipped to point
				// up.
				Handles.matrix = Matrix4x4.TRS(area.center, Quaternion.identity, new Vector3(area.width, -area.height, 1f));
				var dirty = _editor.EditColliderGUI();
				// The previous matrix is restored so later handle drawing is not affected by the
				// cell mapping.
				Handles.matrix = matrix;

				// タイルを使っているマップのコライダーを作り直す
				if (dirty)
				{
					_collider.tile.ChangedCollider();
				}
			}
		}
	}
}
