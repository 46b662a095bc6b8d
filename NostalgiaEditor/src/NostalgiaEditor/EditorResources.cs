/*
 * Loads editor textures by path relative to a fixed resources folder. When nothing is found there,
 * it returns a blank, hidden 16×16 texture named after the path.
 */
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor
{
    public static class EditorResources
    {
        private const string ROOT_PATH = "Assets/Nostalgia/Editor/Resources/";

        public static Texture2D LoadTexture(string path)
        {
            var texture = AssetDatabase.LoadAssetAtPath<Texture2D>(ROOT_PATH + path);
            if (texture == null)
            {
                // アイコン画像は同梱されていないため、空の画像で代用する
                texture = new Texture2D(16, 16);
                texture.name = path;
                // Each failed load creates a new texture. The hide flags keep it out of the
                // hierarchy and out of saved scenes.
                texture.hideFlags = HideFlags.HideAndDontSave;
            }

            return texture;
        }
    }
}
