/*
 * Returns the sprite metadata entries of a texture importer by calling its GetSpriteMetaDatas
 * method.
 */
using UnityEditor;

namespace NostalgiaEditor.UnityEditorBridge {
    public static class TextureImporterUtility {
        public static SpriteMetaData[] GetSpriteMetaDatas(TextureImporter textureImporter) {
            return textureImporter.GetSpriteMetaDatas();
        }
    }
}
