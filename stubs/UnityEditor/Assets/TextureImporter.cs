// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using UnityEngine;

namespace UnityEditor
{
    public enum SpriteImportMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
    }

    public struct SpriteMetaData
    {
        public string name;
        public Rect rect;
    }

    // The import settings of a texture: its filter mode and how it is cut into sprites.
    public sealed class TextureImporter : AssetImporter
    {
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public SpriteImportMode spriteImportMode { get; set; }

        public SpriteMetaData[] spritesheet { get; set; } = new SpriteMetaData[0];

        // The sprites the import makes: the sheet's for Multiple, the whole texture for Single, none for None.
        internal SpriteMetaData[] GetSpriteMetaDatas()
        {
            switch (spriteImportMode)
            {
                case SpriteImportMode.Multiple:
                    return spritesheet;
                case SpriteImportMode.Single:
                    var texture = AssetDatabase.LoadAssetAtPath<Texture2D>(assetPath);
                    return new[] { new SpriteMetaData { name = texture.name, rect = new Rect(0, 0, texture.width, texture.height) } };
                default:
                    return new SpriteMetaData[0];
            }
        }
    }
}
