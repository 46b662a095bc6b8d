/*
 * Collects the package version string, the tile shader name, its material property and keyword
 * names, and the labels for the stencil area and the color-mask channels.
 */
namespace NostalgiaEditor
{
    public static class Constants
    {
        public const string VERSION = "2.1.0";

        // シェーダー
        public const string SHADER_NAME = "Nostalgia/Tiles";
        /// <summary>
        /// These names must match the properties declared in the shader named above, because
        /// materials look properties up by string.
        /// </summary>
        public const string ALBEDO_MAP = "_MainTex";
        public const string ALBEDO_COLOR = "_Color";
        public const string STENCIL_COMP = "_StencilComp";
        public const string STENCIL = "_Stencil";
        public const string STENCIL_READ_MASK = "_StencilReadMask";
        public const string STENCIL_WRITE_MASK = "_StencilWriteMask";
        public const string STENCIL_OP = "_StencilOp";
        public const string COLOR_MASK = "_ColorMask";
        public const string CUTOFF = "_Cutoff";
        public const string PIXEL_SNAP = "PixelSnap";
        public const string ALPHATEST_ON_KEYWORD = "_ALPHATEST_ON";

        /// <summary>
        /// Labels for the stencil section and for each of the four color-mask channels.
        /// </summary>
        public const string STENCIL_AREA = "Stencil";
        public const string COLOR_MASK_R = "R";
        public const string COLOR_MASK_G = "G";
        public const string COLOR_MASK_B = "B";
        public const string COLOR_MASK_A = "A";
    }
}
