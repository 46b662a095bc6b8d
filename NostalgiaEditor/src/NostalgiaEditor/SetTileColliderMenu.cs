/*
 * Opens a drop-down listing None and every concrete, non-generic subclass of TileColliderBase,
 * sorted by display name, with the current choice checked. Picking an entry calls onSelect with
 * the chosen type, or with null for None.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using Nostalgia;
using App.Resources;

namespace NostalgiaEditor
{
	/// <summary>
	/// タイルコライダーの種類を選ぶメニュー
	/// </summary>
	public static class SetTileColliderMenu
	{
		public static string GetName(Type type)
		{
			// Example: a type named BoxTileCollider is shown as "Box Tile Collider".
			return ObjectNames.NicifyVariableName(type.Name);
		}

		/// <summary>
		/// Noneと、TileColliderBaseの派生クラスを並べる
		/// </summary>
		public static void Open(Rect rect, Type current, GenericMenu.MenuFunction2 onSelect)
		{
			var types = new List<Type>();
			foreach (var type in TypeCache.GetTypesDerivedFrom<TileColliderBase>())
			{
				// Abstract types and open generic types cannot be instantiated, so they are left
				// out of the menu.
				if (!type.IsAbstract && !type.ContainsGenericParameters)
				{
					types.Add(type);
				}
			}
			// Ordinal comparison of the display names gives an order that does not depend on
			// culture.
			types.Sort((a, b) => string.CompareOrdinal(GetName(a), GetName(b)));

			var menu = new GenericMenu();
			menu.AddItem(new GUIContent(StringResources.StringResource170()), current == null, onSelect, null);
			menu.AddSeparator(string.Empty);
			foreach (var type in types)
			{
				menu.AddItem(new GUIContent(GetName(type)), type == current, onSelect, type);
			}
			menu.DropDown(rect);
		}
	}
}
