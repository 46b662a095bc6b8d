/*
 * Enumerates the editor's tools, with None set to -1 below the tool range.
 */
using UnityEngine;
using UnityEditor;
using Debug = UnityEngine.Debug;
using Nostalgia;
using NostalgiaEditor;
using System.Diagnostics;
using UnityEngine.Events;

namespace NostalgiaEditor
{
    public enum ToolType
    {
        /// <summary>
        /// Pencil takes 0 and each later tool counts up, so RemoveCell is 11.
        /// </summary>
        None = -1,
        Pencil,
        Rectangle,
        Bucket,
        Stamp,
        Eraser,
        RectangleEraser,
        BucketEraser,
        EyeDropper,
        ColorBrush,
        RectangleColorBrush,
        InsertCell,
        RemoveCell,
    }
}
