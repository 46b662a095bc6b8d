/*
 * Keeps one TileEditor per component slot of a Tile, in slot order, and creates a Unity Editor for
 * each slot that holds a TileComponent. The constructor builds the list at once.
 * RebuildIfNecessary reuses wrappers whose component object still exists and destroys the editors
 * of wrappers that are no longer matched. ForceRebuild throws everything away and recreates it.
 * The owner must call Destroy or Dispose so the created editors are released. TileEditor also
 * keeps the inspector's expanded state for each component.
 */
using System.Collections.Generic;
using Nostalgia;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using ComponentUtility = Nostalgia.ComponentUtility;

namespace NostalgiaEditor
{
    public sealed class TileEditor
    {
        /// <summary>
        /// Used only while the component is not a valid object; true makes such entries start
        /// expanded.
        /// </summary>
        bool m_ExpandedState = true;
        public Object component;
        public Editor editor;

        public bool expanded
        {
            get {
                // For a valid component, the expanded flag is read from and written to the
                // inspector state Unity keeps for that object, not the local field.
                if (ComponentUtility.IsValidObject(component)) {
                    return InternalEditorUtility.GetIsInspectorExpanded(component);
                }
                return m_ExpandedState;
            }
            set {
                if (ComponentUtility.IsValidObject(component)) {
                    InternalEditorUtility.SetIsInspectorExpanded(component, value);
                } else {
                    m_ExpandedState = value;
                }
            }
        }
    }

    public sealed class TileEditorTracker
    {
        List<TileEditor> m_ActiveEditors = new List<TileEditor>();
        /// <summary>
        /// Maps each existing component object to its wrapper so that a rebuild can find earlier
        /// editors again.
        /// </summary>
        Dictionary<Object, TileEditor> m_ActiveCachedEditors = new Dictionary<Object, TileEditor>();
        Tile m_Tile;

        public TileEditor[] activeEditors
        {
            get { return m_ActiveEditors.ToArray(); }
        }

        public TileEditorTracker(Tile tile)
        {
            m_Tile = tile;
            ForceRebuild();
        }

        public void RebuildIfNecessary()
        {
            if (m_Tile == null) {
                return;
            }

            List<TileEditor> editors = new List<TileEditor>();
            Dictionary<Object, TileEditor> cachedEditors = new Dictionary<Object, TileEditor>();

            int count = m_Tile.tileComponentCount;
            for (int i = 0; i < count; ++i) {
                Object component = m_Tile.GetTileComponentObjectFromIndex(i);
                TileEditor activeEditor;
                // A reused wrapper is taken out of the old list, so whatever is left in that list
                // after the loop has no matching slot anymore.
                if (ComponentUtility.IsExistObject(component) && m_ActiveCachedEditors.TryGetValue(component, out activeEditor)) {
                    m_ActiveEditors.Remove(activeEditor);
                } else {
                    // Slots without a live object still get a wrapper, which keeps the list
                    // aligned with component indices. An editor is created only for a
                    // TileComponent.
                    activeEditor = new TileEditor();
                    activeEditor.component = component;
                    if (component is TileComponent) {
                        activeEditor.editor = Editor.CreateEditor(component);
                    }
                }
                editors.Add(activeEditor);
                // Only existing objects are keyed, so the wrapper of a missing slot is created
                // anew on every rebuild.
                if (ComponentUtility.IsExistObject(component)) {
                    cachedEditors.Add(component, activeEditor);
                }
            }

            // The remaining wrappers belong to components that were removed; their editors are
            // destroyed immediately because they are not reused.
            int activeCount = m_ActiveEditors.Count;
            for (int i = 0; i < activeCount; i++) {
                var editor = m_ActiveEditors[i];
                if (editor.editor != null) {
                    Object.DestroyImmediate(editor.editor);
                }
            }
            m_ActiveEditors.Clear();
            m_ActiveCachedEditors.Clear();
            // The new list and map take the place of the old ones only after the stale editors
            // have been cleaned up.
            m_ActiveEditors = editors;
            m_ActiveCachedEditors = cachedEditors;
        }

        public void ForceRebuild()
        {
            if (m_Tile == null) {
                return;
            }

            // Releases every current editor before rebuilding, so none is reused or left behind.
            Destroy();
            int count = m_Tile.tileComponentCount;
            for (int i = 0; i < count; ++i) {
                Object component = m_Tile.GetTileComponentObjectFromIndex(i);
                TileEditor activeEditor = new TileEditor();
                activeEditor.component = component;
                if (component is TileComponent) {
                    activeEditor.editor = Editor.CreateEditor(component);
                }
                m_ActiveEditors.Add(activeEditor);
                if (ComponentUtility.IsExistObject(component)) {
                    m_ActiveCachedEditors.Add(component, activeEditor);
                }
            }
        }

        /// <summary>
        /// Destroys all created editors and empties both collections; the tile reference is kept,
        /// so a later rebuild is still possible.
        /// </summary>
        public void Destroy()
        {
            int count = m_ActiveEditors.Count;
            for (int i = 0; i < count; i++) {
                var editor = m_ActiveEditors[i];
                if (editor.editor != null) {
                    Object.DestroyImmediate(editor.editor);
                }
            }
            m_ActiveEditors.Clear();
            m_ActiveCachedEditors.Clear();
        }

        public void Dispose()
        {
            Destroy();
        }
    }
}
