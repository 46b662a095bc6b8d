/*
 * Custom inspector for TileEdgeCollider that fills in the scene-view and property hooks of
 * TileColliderBaseInspector. A PolygonEditor is bound to the collider in OnEnable and released in
 * OnDisable. While the collider is being edited, the edge is drawn with an anti-aliased line and
 * the polygon editor handles point input.
 */
using App.Resources;
using Nostalgia;
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor
{
    [CustomEditor(typeof(TileEdgeCollider))]
    public class TileEdgeColliderInspector : TileColliderBaseInspector
    {
        private TileEdgeCollider m_TileEdgeCollider;
        private PolygonEditor m_Editor = new PolygonEditor();

        void OnEnable()
        {
            m_TileEdgeCollider = target as TileEdgeCollider;
            m_Editor.StartEditing(m_TileEdgeCollider);
        }

        void OnDisable()
        {
            m_Editor.StopEditing();
        }

        void DrawEdgeLine()
        {
            // The handle colour is saved and restored so that other scene-view drawing keeps its
            // own colour.
            var col = Handles.color;
            Handles.color = TileColliderBaseInspector.kColliderHandleColor;
            var offset = m_TileEdgeCollider.offset;
            var lines = m_TileEdgeCollider.points;
            var pointCount = lines.Length;
            var pointsMax = pointCount;
            // A looping edge with more than two points gets one extra entry that wraps through the
            // modulo back to the first point. For example, 4 points give 5 entries, the last being
            // points[0], which closes the shape.
            if (m_TileEdgeCollider.loop && pointCount > 2)
                pointsMax++;
            var aaLines = new Vector3[pointsMax];
            for (int i = 0; i < pointsMax; i++) {
                int calcIdx = i % pointCount;
                // Points are stored relative to the offset, so each one is shifted into the
                // collider's space.
                aaLines[i] = lines[calcIdx] + offset;
            }
            Handles.DrawAAPolyLine(aaLines);
            Handles.color = col;
        }

        protected override bool OnEditColliderGUI()
        {
            DrawEdgeLine();
            // The polygon editor's result is passed back as this hook's return value.
            return m_Editor.OnGUI();
        }

        protected override void PropertiesGUI()
        {
            // The first property can only be edited when the edge has more than two points.
            using (new EditorGUI.DisabledGroupScope(m_TileEdgeCollider.points.Length <= 2)) {
                EditorGUILayout.PropertyField(serializedObject.FindProperty(StringResources.StringResource437()), true);
            }
            // The second property is shown but always read-only.
            using (new EditorGUI.DisabledGroupScope(true)) {
                EditorGUILayout.PropertyField(serializedObject.FindProperty(StringResources.StringResource438()), true);
            }
        }
    }
}
