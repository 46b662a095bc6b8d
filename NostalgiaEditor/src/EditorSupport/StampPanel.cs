/*
 * Fills the item grid with the stamps of the assigned map and keeps the picked stamp in a public
 * field. With no map the grid is empty.
 */
using System;
using UnityEngine;
using Nostalgia;
using NostalgiaEditor;
using App.Resources;

namespace EditorSupport
{
	/// <summary>
	/// Map内のスタンプ一覧
	/// </summary>
	[Serializable]
	internal class StampPanel : ItemGridBase
	{
		public Map map;
		public Stamp stamp;

		public StampPanel()
		{
			titleContent = EditorTools.GetContent(StringResources.StringResource443());
		}

		protected override int GetItemCount()
		{
			if(map == null)
			{
				return 0;
			}
			return map.stampCount;
		}

		protected override bool IsItemSelected(int index)
		{
			// The grid only asks for indices below GetItemCount, which is 0 without a map, so map
			// is set whenever this runs.
			return map.GetStamp(index) == stamp;
		}

		protected override void SelectItem(int index)
		{
			stamp = map.GetStamp(index);
		}

		protected override void DrawItem(Rect rect, int index)
		{
			var item = map.GetStamp(index);
			EditorTools.DrawStamp(rect, item);
		}
	}
}
