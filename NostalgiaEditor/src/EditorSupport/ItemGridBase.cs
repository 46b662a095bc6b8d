/*
 * Draws a toolbar title and, below it, a scrollable grid of 32-pixel square cells. Subclasses
 * supply the item count, the selection state, the selecting action and the drawing. Each GUI pass
 * measures the available width, derives the column count from it, reserves one rect for the whole
 * grid and places the cells row by row. A left click inside a cell selects it and consumes the
 * event; a repaint draws the cell frame, highlighted when selected, and then the item.
 */
using System;
using UnityEngine;
using UnityEditor;
using NostalgiaEditor;

namespace EditorSupport
{
	/// <summary>
	/// タイトルバー付きで、項目を正方形のセルに並べて選択させるグリッド
	/// </summary>
	[Serializable]
	internal abstract class ItemGridBase
	{
		const float k_CellSize = 32f;

		public GUIContent titleContent;

		[SerializeField]
		private Vector2 _ScrollPosition;
		/// <summary>
		/// Last measured width. It starts at one cell, so the first pass lays out a single column.
		/// </summary>
		private float _ViewWidth = k_CellSize;

		protected abstract int GetItemCount();
		protected abstract bool IsItemSelected(int index);
		protected abstract void SelectItem(int index);
		protected abstract void DrawItem(Rect rect, int index);

		public void OnGUILayout(params GUILayoutOption[] options)
		{
			// タイトルバー
			EditorGUILayout.BeginHorizontal(EditorStyles.toolbar, GUILayout.ExpandWidth(true));
			EditorGUILayout.LabelField(titleContent, EditorStyles.miniBoldLabel, GUILayout.ExpandWidth(true));
			EditorGUILayout.EndHorizontal();

			_ScrollPosition = EditorGUILayout.BeginScrollView(_ScrollPosition, options);
			{
				// 幅が分かるパスで列数を決める
				var widthRect = GUILayoutUtility.GetRect(0f, 0f, GUILayout.ExpandWidth(true));
				// During the layout event GetRect returns a placeholder of width 1, so only widths
				// from real passes update _ViewWidth.
				if (widthRect.width > 1f)
				{
					_ViewWidth = widthRect.width;
				}

				int count = GetItemCount();
				// Example: 200 px / 32 = 6.25, floored to 6 columns; a view narrower than one cell
				// still gets 1 column.
				int columns = Mathf.Max(1, Mathf.FloorToInt(_ViewWidth / k_CellSize));
				// Ceiling division: 10 items in 4 columns gives (10 + 3) / 4 = 3 rows, and 0 items
				// gives 0 rows.
				int rows = (count + columns - 1) / columns;
				var gridRect = GUILayoutUtility.GetRect(columns * k_CellSize, rows * k_CellSize, GUILayout.ExpandWidth(false));

				var current = Event.current;
				for (int i = 0; i < count; i++)
				{
					var rect = new Rect(gridRect.x + (i % columns) * k_CellSize, gridRect.y + (i / columns) * k_CellSize, k_CellSize, k_CellSize);

					if (current.type == EventType.MouseDown && current.button == 0 && rect.Contains(current.mousePosition))
					{
						SelectItem(i);
						GUI.changed = true;
						current.Use();
					}
					else if (current.type == EventType.Repaint)
					{
						Styles.border.Draw(rect, GUIContent.none, false, false, IsItemSelected(i), false);
						DrawItem(rect, i);
					}
				}
			}
			EditorGUILayout.EndScrollView();
		}
	}
}
