/*
 * Inspector for TilePolygonCollider: a PolygonEditor is bound to the target in OnEnable and
 * released in OnDisable. The edit pass draws every path as a closed outline and then hands input
 * to that editor. The combine section shows map splitting only while combining is on, and the
 * points list is read-only.
 */
using UnityEditor;
using UnityEngine;
using Nostalgia;
using App.Resources;

namespace NostalgiaEditor
{
	//------------------------------------------------------------------------------
	// Tile
	//------------------------------------------------------------------------------
	[CustomEditor (typeof(TilePolygonCollider))]
	public class TilePolygonColliderInspector : TileColliderBaseInspector
	{
		private TilePolygonCollider _target;
		private PolygonEditor _editor = new PolygonEditor();

		void OnEnable()
		{
			_target = target as TilePolygonCollider;
			_editor.StartEditing(_target);
		}

		void OnDisable()
		{
			_editor.StopEditing();
		}

		private void _DrawPolygonCollider()
		{
			// Handles.color is saved and restored so the collider tint does not affect later
			// handles.
			var beforeColor = Handles.color;
			Handles.color = kColliderHandleColor;
			var offset = _target.offset;
			var paths = _target.paths;
			var pathCount = paths.Length;
			for(int i = 0; i < pathCount; i++)
			{
				var points = paths[i].points;
				var pointCount = points.Length;
				// One extra vertex closes the loop: with 4 points, k runs 0..4 and k % 4 gives
				// indices 0,1,2,3,0.
				var polyLineLength = pointCount + 1;
				var polyLine = new Vector3[polyLineLength];
				for(int k = 0; k < polyLineLength; k++)
				{
					var pointIndex = k % pointCount;
					polyLine[k] = points[pointIndex] + offset;
				}
				Handles.DrawAAPolyLine(polyLine);
			}
			Handles.color = beforeColor;
		}

		protected override void OnCombineGUI()
		{
			base.OnCombineGUI();

			var isCombine = serializedObject.FindProperty(StringResources.StringResource430());
			EditorGUILayout.PropertyField(isCombine);

			if(isCombine.boolValue)
			{
				var isSplitMapCollider = serializedObject.FindProperty(StringResources.StringResource431());
				EditorGUILayout.PropertyField(isSplitMapCollider);
			}
		}

		protected override bool OnEditColliderGUI()
		{
			_DrawPolygonCollider();
			// 編集操作
			return _editor.OnGUI();
		}

		protected override void PropertiesGUI()
		{
			// Points are displayed read-only; shape changes go through the polygon editor.
			using(new EditorGUI.DisabledGroupScope(true))
			{
				var points = serializedObject.FindProperty(StringResources.StringResource441());
				EditorGUILayout.PropertyField(points, true);
			}
		}
	}
}
