// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using BigGustave;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    // Keeps its pixels, row 0 at the bottom as in Unity. PNG goes through BigGustave.
    public sealed class Texture2D : Texture
    {
        private int m_Width;
        private int m_Height;
        private Color[] m_Pixels;
        private TextureFormat m_Format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Format = textureFormat;
            Resize(width, height);
        }

        public override int width { get { return m_Width; } set { } }
        public override int height { get { return m_Height; } set { } }

        public TextureFormat format { get { return m_Format; } }

        public bool alphaIsTransparency { get; set; }

        private void Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates wrap or clamp by the wrap mode.
            x = Wrap(x, m_Width);
            y = Wrap(y, m_Height);
            return m_Pixels.Length == 0 ? default(Color) : m_Pixels[y * m_Width + x];
        }

        private int Wrap(int v, int size)
        {
            if (size == 0)
                return 0;
            if (wrapMode == TextureWrapMode.Clamp)
                return Mathf.Clamp(v, 0, size - 1);
            v %= size;
            return v < 0 ? v + size : v;
        }

        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }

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

        public byte[] EncodeToPNG()
        {
            var builder = PngBuilder.Create(m_Width, m_Height, true);
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    builder.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, m_Height - 1 - y);
                }
            return builder.Save();
        }
    }
}
