// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
// Controls answer the current event as Unity's do; painting does nothing.
using System;

namespace UnityEngine
{
    public static class GUI
    {
        static readonly GUISkin s_Skin = GUISkin.CreateBuiltin();

        public static GUISkin skin { get { return s_Skin; } }

        public static bool enabled = true;
        public static bool changed;
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static Color contentColor = Color.white;

        internal static void ResetState()
        {
            enabled = true;
            changed = false;
            color = Color.white;
            backgroundColor = Color.white;
            contentColor = Color.white;
        }

        public abstract class Scope : IDisposable
        {
            bool m_Disposed;

            protected abstract void CloseScope();

            public void Dispose()
            {
                if (m_Disposed)
                    return;
                m_Disposed = true;
                CloseScope();
            }
        }

        // A left-button MouseDown inside rect, on an enabled control, is taken (used) by that control.
        internal static bool Clicked(Rect rect)
        {
            Event e = Event.current;
            if (!enabled || e.type != EventType.MouseDown || e.button != 0 || !rect.Contains(e.mousePosition))
                return false;
            e.Use();
            changed = true;
            return true;
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            GUIHost.Record(position, text);
        }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            GUIHost.Record(position, content);
            return Clicked(position);
        }

        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
        {
            GUIHost.Record(position, content);
            return Clicked(position) ? !value : value;
        }

        // The segments share the rect's width equally; a click picks the one under the point.
        internal static int Toolbar(Rect position, int selected, GUIContent[] contents)
        {
            float width = position.width / Mathf.Max(1, contents.Length);
            int result = selected;
            for (int i = 0; i < contents.Length; i++)
            {
                var segment = new Rect(position.x + i * width, position.y, width, position.height);
                GUIHost.Record(segment, contents[i]);
                bool wasChanged = changed;
                if (Clicked(segment))
                {
                    result = i;
                    changed = wasChanged || i != selected;
                }
            }
            return result;
        }

        // The material GUI textures are blitted with; painting does nothing, so it only keeps its properties.
        static Material s_BlitMaterial;
        internal static Material blitMaterial { get { return s_BlitMaterial ?? (s_BlitMaterial = new Material((Shader)null)); } }

        public static void DrawTexture(Rect position, Texture image) { }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { }

        public static void BeginGroup(Rect position, GUIStyle style)
        {
            GUIClip.Push(position.position);
        }

        public static void EndGroup()
        {
            GUIClip.Pop();
        }
    }
}
