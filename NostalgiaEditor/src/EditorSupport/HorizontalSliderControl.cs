/*
 * Draws a 6-pixel-wide drag handle inside the current layout and returns an x value moved by
 * horizontal mouse drags and clamped to [minX, maxX]. SliderValue is called once per GUI event.
 * Mouse down on the handle takes the hot control and records where inside the handle the press
 * landed. Drag adds the movement relative to that grab point to x, mouse up releases the hot
 * control, and repaint sets a resize cursor. The value is not stored here, so the caller must pass
 * the returned x back in on every call.
 */
namespace EditorSupport
{
    using System;
    using App.Resources;
    using UnityEngine;
    using UnityEditor;

    [Serializable]
    internal class HorizontalSliderControl
    {
        private Vector2 offset;
        /// <summary>
        /// A fixed hint hash, so GetControlID yields the same id for this handle across the events
        /// of one frame.
        /// </summary>
        private static readonly int _hashVerticalResizer = StringResources.StringResource164().GetHashCode();
        public float SliderValue(float x, float minX, float maxX)
        {
            // Setup
            Rect r = GUILayoutUtility.GetRect(-1f, 0f, new GUILayoutOption[]{ GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(true) });
            // The layout reserves a rect of default width; only the width is then forced to 6, and
            // height still expands.
            r.width = 6;

            int controlID = GUIUtility.GetControlID(_hashVerticalResizer, FocusType.Passive, r);
            Event e = Event.current;
            switch (e.GetTypeForControl(controlID))
            {
                case EventType.MouseDown:
                    if (e.button == 0 && e.clickCount == 1 && r.Contains(e.mousePosition))
                    {
                        GUIUtility.hotControl = controlID;
                        // Grab point inside the handle, so a drag measures movement from where the
                        // press landed. For example, with offset.x = 3 and the mouse at r.x + 8,
                        // dragDelta.x is 5.
                        offset = e.mousePosition - r.position;
                        e.Use();
                    }
                    break;
                case EventType.MouseDrag:
                    if (GUIUtility.hotControl == controlID)
                    {
                        var dragDelta = (e.mousePosition - r.position) - offset;
                        x = Mathf.Clamp(x + dragDelta.x, minX, maxX);
                        e.Use();
                    }
                    break;
                case EventType.MouseUp:
                    if (GUIUtility.hotControl == controlID)
                    {
                        // Releasing hot control lets other controls receive mouse events again.
                        GUIUtility.hotControl = 0;
                        e.Use();
                    }
                    break;
                case EventType.Repaint:
                    EditorGUIUtility.AddCursorRect(r, MouseCursor.ResizeHorizontal, controlID);
                    break;
            }
            return x;
        }
    }
}
