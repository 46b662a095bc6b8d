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
			var beforeColor = Handles.color;
			Handles.color = kColliderHandleColor;
			var pos = _target.offset;
			var array = _target.paths;
			var ln = array.Length;
			for(int i = 0; i < ln; i++)
			{
				var points = array[i].points;
				var pn = points.Length;
				var hpn = pn + 1;
				var v = new Vector3[hpn];
				for(int k = 0; k < hpn; k++)
				{
					var index = k % pn;
					v[k] = points[index] + pos;
				}
				Handles.DrawAAPolyLine(v);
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
				var combineMap = serializedObject.FindProperty(StringResources.StringResource431());
				EditorGUILayout.PropertyField(combineMap);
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
			using(new EditorGUI.DisabledGroupScope(true))
			{
				var points = serializedObject.FindProperty(StringResources.StringResource441());
				EditorGUILayout.PropertyField(points, true);
			}
		}
	}
}
