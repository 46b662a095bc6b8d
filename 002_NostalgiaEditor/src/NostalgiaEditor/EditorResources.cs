using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor
{
    public static class EditorResources
    {
        private const string ROOT_PATH = "Assets/Nostalgia/Editor/Resources/";

        private static readonly Dictionary<string, Texture2D> s_Textures = new Dictionary<string, Texture2D>();

        public static Texture2D LoadTexture(string path)
        {
            Texture2D texture;
            if (!s_Textures.TryGetValue(path, out texture) || texture == null)
            {
                texture = AssetDatabase.LoadAssetAtPath<Texture2D>(ROOT_PATH + path);
                if (texture == null)
                {
                    // アイコン画像は同梱されていないため、空の画像で代用する
                    texture = new Texture2D(16, 16);
                    texture.name = path;
                    texture.hideFlags = HideFlags.HideAndDontSave;
                }
                s_Textures[path] = texture;
            }

            return texture;
        }
    }
}
