// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace UnityEditor
{
    // Handle state is kept; drawing is not rebuilt, so the Draw calls return without drawing.
    public static class Handles
    {
        public static Color color { get; set; } = Color.white;

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static Matrix4x4 inverseMatrix { get { return matrix.inverse; } }

        public static CompareFunction zTest { get; } = CompareFunction.Always;

        // The colour of a handle being dragged.
        public static Color selectedColor { get { return Color.yellow; } }

        public static void DrawAAPolyLine(params Vector3[] points)
        {
        }

        public static void DrawAAPolyLine(float width, params Vector3[] points)
        {
        }

        public static void DrawSolidDisc(Vector3 center, Vector3 normal, float radius)
        {
        }

        public static void DrawWireDisc(Vector3 center, Vector3 normal, float radius)
        {
        }

        public static void DrawSolidRectangleWithOutline(Vector3[] verts, Color faceColor, Color outlineColor)
        {
        }
    }

    // The scene view's one fixed orthographic mapping between GUI points and the world:
    // the camera looks down +z from z = -10, 32 GUI pixels make one world unit, the GUI origin is the
    // world origin and GUI y grows downwards, so  world = (gui.x / 32, -gui.y / 32).
    public static class HandleUtility
    {
        internal const float k_PixelsPerUnit = 32f;
        internal const float k_CameraZ = -10f;

        public static Ray GUIPointToWorldRay(Vector2 position)
        {
            return new Ray(new Vector3(position.x / k_PixelsPerUnit, -position.y / k_PixelsPerUnit, k_CameraZ), Vector3.forward);
        }

        // Drawing is not rebuilt: there is no line material to set up.
        internal static void ApplyWireMaterial()
        {
            ApplyWireMaterial(CompareFunction.Always);
        }

        internal static void ApplyWireMaterial(CompareFunction zTest)
        {
        }
    }

    public enum Tool
    {
        None = -1,
        Move = 1,
    }

    // The scene view's transform tool; the editor starts with Move.
    public static class Tools
    {
        public static Tool current { get; set; } = Tool.Move;
    }

    // A scene view is an editor window whose GUI pass raises duringSceneGui (EditorHost.SendSceneEvent
    // delivers the host's events to it). See HandleUtility for how its GUI points map to the world.
    public class SceneView : EditorWindow
    {
        static SceneView s_LastActive;

        public static event Action<SceneView> duringSceneGui;

        public static SceneView lastActiveSceneView { get { return s_LastActive != null ? s_LastActive : null; } }

        public static SceneView currentDrawingSceneView { get; private set; }

        // The point the view looks at.
        public Vector3 pivot { get; set; }

        // Half the height of the view, in world units.
        public float size { get { return position.height / (2f * HandleUtility.k_PixelsPerUnit); } }

        void OnEnable()
        {
            s_LastActive = this;
        }

        void OnGUI()
        {
            s_LastActive = this;
            currentDrawingSceneView = this;
            try
            {
                duringSceneGui?.Invoke(this);
            }
            finally
            {
                currentDrawingSceneView = null;
            }
        }

        public static void RepaintAll()
        {
            foreach (var window in openWindows)
                if (window is SceneView)
                    window.Repaint();
        }

        // Looks at the centre of the selected GameObjects. Returns whether there was one.
        public bool FrameSelected()
        {
            var selected = Selection.gameObjects;
            if (selected.Length == 0)
                return false;
            var bounds = new Bounds(selected[0].transform.position, Vector3.zero);
            foreach (var go in selected)
                bounds.Encapsulate(go.transform.position);
            pivot = bounds.center;
            return true;
        }
    }
}
