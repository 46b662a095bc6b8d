/*
 * Drop-down window for picking a new width, height and anchor pivot for a map, then resizing it.
 * Show creates the window, and Init copies the map's current size and opens it below the given GUI
 * rect. OnGUI edits only the pending values in the fields. Pressing the resize button calls
 * Map.Resize with them, after a confirmation dialog when either dimension shrinks, and then closes
 * the window.
 */
namespace NostalgiaEditor
{
	using App.Resources;
	using Nostalgia;
	using UnityEditor;
	using UnityEngine;

	public class MapResizeWindow : EditorWindow
	{
		private Map _map;

		private int                      _width;
		private int                      _height;
		/// <summary>
		/// Vertical pivot starts at Bottom; horizontal starts at the enum's zero value.
		/// </summary>
		private Map.VerticalPivot        _vPivot    = Map.VerticalPivot.Bottom;
		private Map.HorizontalPivot      _hPivot;

		//////////////////////////////////////////////////////////////////////////

		public static void Show(Map map, Rect rect)
		{
			var inst = CreateInstance<MapResizeWindow>();
			inst.Init(map, rect);
		}

		//////////////////////////////////////////////////////////////////////////

		private void Init(Map map, Rect rect)
		{
			_map     = map;
			_width   = map.width;
			_height  = map.height;
			// ShowAsDropDown expects screen coordinates, so the rect's corner is converted from
			// GUI space.
			var p    = GUIUtility.GUIToScreenPoint(new Vector2(rect.x, rect.y));
			rect.x   = p.x;
			rect.y   = p.y;
			ShowAsDropDown(rect, new Vector2(200, 220));
		}

		//////////////////////////////////////////////////////////////////////////

		private void OnGUI()
		{
			using (new ComponentUtility.InEditorScope())
			{
				GUI.BeginGroup(new Rect(0, 0, position.width, position.height), Styles.backgroundStyle);

				// Size
				EditorGUILayout.LabelField(StringResources.StringResource155(), EditorStyles.boldLabel);
				EditorGUI.indentLevel++;

				// - Width
				EditorGUILayout.BeginHorizontal();
				EditorGUILayout.LabelField(StringResources.StringResource120(), GUILayout.Width(50));
				// Entered sizes are clamped to at least 1.
				_width  = Mathf.Max(EditorGUILayout.IntField(_width), 1);
				EditorGUILayout.EndHorizontal();

				// - Height
				EditorGUILayout.BeginHorizontal();
				EditorGUILayout.LabelField(StringResources.StringResource121(), GUILayout.Width(50));
				_height = Mathf.Max(EditorGUILayout.IntField(_height), 1);
				EditorGUILayout.EndHorizontal();
				
				EditorGUI.indentLevel--;

				GUILayout.Label(GUIContent.none, Styles.dividerStyle);

				EditorGUILayout.LabelField(StringResources.StringResource156(), EditorStyles.boldLabel);

				// The pivot pair maps to a 3x3 grid cell: index = h + v*3. For example, h 2 and v
				// 1 give 5, and 5 % 3 and 5 / 3 map back at the end.
				var toggleIndex = (int)_hPivot + (int)_vPivot * 3;
				EditorGUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				EditorGUILayout.BeginVertical();
				for (var y = 0; y < 3; y++)
				{
					EditorGUILayout.BeginHorizontal();
					for (var x = 0; x < 3; x++)
					{
						var index = x + y * 3;
						// The selected cell draws on and returns true, keeping its index; a
						// clicked cell returns true and takes over the selection.
						if (EditorGUILayout.Toggle(index == toggleIndex, EditorStyles.radioButton, GUILayout.Width(32), GUILayout.Height(32)))
						{
							toggleIndex = index;
						}
					}
					EditorGUILayout.EndHorizontal();
				}
				_hPivot = (Map.HorizontalPivot)(toggleIndex % 3);
				_vPivot = (Map.VerticalPivot)(toggleIndex / 3);
				EditorGUILayout.EndVertical();
				GUILayout.FlexibleSpace();
				EditorGUILayout.EndHorizontal();

				GUILayout.Label(GUIContent.none, Styles.dividerStyle);

				// Buttons
				GUI.backgroundColor = new Color(1, 1, 1, 0.7f);
				if (GUILayout.Button(StringResources.StringResource105()))
				{
					var ok = true;
					// The confirmation is asked only when the width or height becomes smaller than
					// the map's current size.
					if (_width < _map.width || _height < _map.height)
					{
						ok = EditorUtility.DisplayDialog(
							StringResources.StringResource105(), 
							StringResources.StringResource157(),
							StringResources.StringResource158(),
							StringResources.StringResource159());
					}

					if (ok)
					{
						// Names the undo group that the Resize call's changes fall into.
						Undo.SetCurrentGroupName(StringResources.StringResource105());
						_map.Resize(_width, _height, _hPivot, _vPivot);
						Close();
						// ExitGUI stops the rest of this OnGUI, including EndGroup, from running
						// on the closed window.
						GUIUtility.ExitGUI();
					}
				}
				GUI.backgroundColor = Color.white;

				GUI.EndGroup();
			}
		}

		//////////////////////////////////////////////////////////////////////////

		private class Styles
		{
			public static GUIStyle backgroundStyle = StringResources.StringResource380();
			public static GUIStyle dividerStyle    = StringResources.StringResource381();
		}
	}
}
