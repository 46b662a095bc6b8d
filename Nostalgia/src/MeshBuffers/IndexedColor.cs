/*
 * Pairs an integer index with a Unity Color, marked Serializable.
 */
using System;
using UnityEngine;

namespace MeshBuffers
{
	[Serializable]
	internal struct IndexedColor
	{
		public int index;

		public Color color;
	}
}
