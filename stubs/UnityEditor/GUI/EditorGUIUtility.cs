// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum MouseCursor { ResizeHorizontal }

    public sealed class EditorGUIUtility
    {
        static float s_LabelWidth;
        static Vector2 s_IconSize;
        static Texture2D s_WhiteTexture;
        static readonly Dictionary<string, Texture2D> s_Icons = new Dictionary<string, Texture2D>();

        // 0 means the default: a third of the view's width, at least 120.
        public static float labelWidth
        {
            get { return s_LabelWidth > 0 ? s_LabelWidth : Mathf.Max(GUIHost.position.width / 3, 120); }
            set { s_LabelWidth = value; }
        }

        public static float singleLineHeight { get { return 18; } }

        // The stand-in draws with the light (personal) skin.
        public static bool isProSkin { get { return false; } }

        public static Texture2D whiteTexture
        {
            get
            {
                if (s_WhiteTexture == null)
                {
                    s_WhiteTexture = new Texture2D(4, 4) { name = "WhiteTexture" };
                    var pixels = new Color[16];
                    for (int i = 0; i < pixels.Length; i++)
                        pixels[i] = Color.white;
                    s_WhiteTexture.SetPixels(pixels);
                    s_WhiteTexture.Apply();
                }
                return s_WhiteTexture;
            }
        }

        // The editor's built-in icons: one blank 16x16 texture per name (there is no icon art).
        public static Texture2D FindTexture(string name)
        {
            Texture2D texture;
            if (!s_Icons.TryGetValue(name, out texture) || texture == null)
            {
                texture = new Texture2D(16, 16) { name = name };
                s_Icons[name] = texture;
            }
            return texture;
        }

        internal static Texture2D FindTexture(Type type)
        {
            return FindTexture(type.Name + " Icon");
        }

        public static Object LoadRequired(string path)
        {
            return FindTexture(path);
        }

        public static GUIContent IconContent(string name)
        {
            return new GUIContent(FindTexture(name));
        }

        public static Vector2 GetIconSize()
        {
            return s_IconSize;
        }

        public static void SetIconSize(Vector2 size)
        {
            s_IconSize = size;
        }

        // Mouse cursors are part of painting: nothing to do.
        public static void AddCursorRect(Rect position, MouseCursor mouse, int controlID)
        {
        }
    }
}
