/*
 * Base inspector for tile colliders. It draws the shared offset, physics material and trigger
 * fields, then a combine section, then the subclass's own fields, all within one serialized-object
 * update. It also exposes the shape-editing hook that EditColliderWindow calls. Subclasses supply
 * the per-collider fields and the shape editor, which reports whether the shape changed.
 */
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor
{
	//------------------------------------------------------------------------------
	// TileColliderBase
	//------------------------------------------------------------------------------
	public abstract class TileColliderBaseInspector : Editor
	{
		/// <summary>
		/// コライダーの線の色
		/// </summary>
		public static readonly Color kColliderHandleColor = new Color(0.5f, 1f, 0.5f, 0.8f);

		/// <summary>
		/// 詳細描画 : 共通項目、結合、コライダー毎の項目の順
		/// </summary>
		public override void OnInspectorGUI()
		{
			// Update comes before all fields and ApplyModifiedProperties after them, subclass
			// fields included, so every edit in this pass is written back with undo.
			serializedObject.Update();

			EditorGUILayout.PropertyField(serializedObject.FindProperty("offset"));
			EditorGUILayout.PropertyField(serializedObject.FindProperty("physicsMaterial"));
			EditorGUILayout.PropertyField(serializedObject.FindProperty("isTrigger"));

			OnCombineGUI();
			PropertiesGUI();

			serializedObject.ApplyModifiedProperties();
		}

		/// <summary>
		/// EditColliderWindowから形の編集を呼ぶ
		/// </summary>
		/// <returns>コライダーが変更された</returns>
		internal bool EditColliderGUI()
		{
			// This internal wrapper lets the window call the protected hook. Its result decides
			// whether the tile rebuilds colliders.
			return OnEditColliderGUI();
		}

		/// <summary>
		/// 形の編集 (EditColliderWindow内)
		/// </summary>
		/// <returns>コライダーが変更された</returns>
		protected abstract bool OnEditColliderGUI();

		/// <summary>
		/// コライダー毎の項目
		/// </summary>
		protected abstract void PropertiesGUI();

		/// <summary>
		/// 結合の項目 : 共通項目との区切り
		/// </summary>
		protected virtual void OnCombineGUI()
		{
			// The default only adds spacing between the common fields and the subclass fields.
			EditorGUILayout.Space();
		}
	}
}
