// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using BigGustave;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5,
    }

    // Keeps its pixels, row 0 at the bottom as in Unity. PNG is decoded by BigGustave.
    public sealed class Texture2D : Texture
    {
        private int m_Width;
        private int m_Height;
        private Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        // Pixels are kept as colours whatever the format; there are no mipmaps.
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }

        public bool alphaIsTransparency { get; }

        private void Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates repeat, as the default wrap mode does.
            x = Wrap(x, m_Width);
            y = Wrap(y, m_Height);
            return m_Pixels.Length == 0 ? default(Color) : m_Pixels[y * m_Width + x];
        }

        private static int Wrap(int v, int size)
        {
            if (size == 0)
                return 0;
            v %= size;
            return v < 0 ? v + size : v;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
                return;
            m_Pixels[y * m_Width + x] = color;
        }

        public void SetPixels(Color[] colors)
        {
            colors.CopyTo(m_Pixels, 0);
        }

        // Pixels are already where a reader finds them; there is no GPU copy to upload.
        public void Apply()
        {
        }

        public bool LoadImage(byte[] data)
        {
            Png png;
            try
            {
                png = Png.Open(data);
            }
            catch (System.Exception)
            {
                return false;
            }
            Resize(png.Width, png.Height);
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    var p = png.GetPixel(x, m_Height - 1 - y);
                    m_Pixels[y * m_Width + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            return true;
        }
    }
}
