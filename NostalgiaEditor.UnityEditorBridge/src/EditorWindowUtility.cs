/*
 * Two helpers built on Unity's view classes: one finds the window behind the GUI view now drawing,
 * and the other opens a window as a fixed-size drop-down fitted next to a button.
 */
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor.UnityEditorBridge {
    public static class EditorWindowUtility {
        public static EditorWindow current {
            get {
                // The cast gives null when the current view is not a HostView, and current then
                // returns null.
                var view = GUIView.current as HostView;
                if (view == null) {
                    return null;
                }

                return view.actualView;
            }
        }

        public static void ShowAsDropDown(EditorWindow window, Rect buttonRect, Vector2 windowSize) {
            window.position = window.ShowAsDropDownFitToScreen(buttonRect, windowSize, null);
            window.ShowPopup();

            // The fitted rect is computed again after ShowPopup, then used as both min and max
            // size so the drop-down cannot be resized.
            window.position = window.ShowAsDropDownFitToScreen(buttonRect, windowSize, null);
            window.minSize = new Vector2(window.position.width, window.position.height);
            window.maxSize = new Vector2(window.position.width, window.position.height);
            if (EditorWindow.focusedWindow != window) {
                window.Focus();
            } else {
                window.Repaint();
            }

            // Keeps the containing window out of the saved editor layout.
            window.m_Parent.window.m_DontSaveToLayout = true;
        }
    }
}
