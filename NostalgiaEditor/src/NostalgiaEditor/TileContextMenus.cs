/*
 * An Add Component dropdown for tiles. Menu stores the target tile and shows the window under the
 * given rect. Each OnGUI pass lists the concrete, non-generic TileComponent types whose display
 * name contains the shared search text, sorted by name. Clicking one adds it to the tile inside an
 * editor scope and closes the window.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using Nostalgia;

namespace NostalgiaEditor
{
	/// <summary>
	/// TileComponentを追加するドロップダウン (Add Component)
	/// </summary>
	public class TileContextMenus : EditorWindow
	{
		private const float WINDOW_HEIGHT = 320;

		private static TileContextMenus _instance;
		/// <summary>
		/// One shared window, created on first access; OnDestroy clears it so the next access makes
		/// a fresh one.
		/// </summary>
		public static TileContextMenus instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = CreateInstance<TileContextMenus>();
				}
				return _instance;
			}
		}

		private Tile _tile;
		private Vector2 _scroll;

		public void Menu(Tile tile, Rect rect)
		{
			_tile = tile;
			ShowAsDropDown(rect, new Vector2(rect.width, WINDOW_HEIGHT));
		}

		private void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}

		private static string GetName(Type type)
		{
			return ObjectNames.NicifyVariableName(type.Name);
		}

		private void OnGUI()
		{
			NostalgiaEditorCache.tileComponentSearch = EditorTools.DropdownSearchField(NostalgiaEditorCache.tileComponentSearch);
			var search = NostalgiaEditorCache.tileComponentSearch;

			// 検索語を名前に含むTileComponentの派生クラス
			var types = new List<Type>();
			foreach (var type in TypeCache.GetTypesDerivedFrom<TileComponent>())
			{
				if (!type.IsAbstract && !type.ContainsGenericParameters &&
					(string.IsNullOrEmpty(search) || GetName(type).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0))
				{
					types.Add(type);
				}
			}
			// An ordinal sort, so uppercase names come before lowercase ones, for example "Z"
			// before "a".
			types.Sort((a, b) => string.CompareOrdinal(GetName(a), GetName(b)));

			_scroll = EditorGUILayout.BeginScrollView(_scroll);
			foreach (var type in types)
			{
				if (GUILayout.Button(EditorTools.GetContent(GetName(type)), EditorStyles.label))
				{
					using (new ComponentUtility.InEditorScope())
					{
						_tile.AddComponent(type);
					}
					Close();
					// Stops this GUI pass right after closing, which skips the rest of the list
					// and EndScrollView.
					GUIUtility.ExitGUI();
				}
			}
			EditorGUILayout.EndScrollView();
		}
	}
}
