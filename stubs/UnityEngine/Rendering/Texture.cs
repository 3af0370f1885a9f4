// Stand-in for UnityEngine.Texture, Texture2D (+ TextureFormat) and RenderTexture: sizes, and real pixel storage for Texture2D.
namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public class Texture : Object
    {
        private int m_Width;
        private int m_Height;

        protected Texture()
        {
        }

        public virtual int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public virtual int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }
    }

    /// <summary>Pixels are kept (allocated on first use); coordinates wrap around, as with the default Repeat mode.</summary>
    public sealed class Texture2D : Texture
    {
        private TextureFormat m_Format = TextureFormat.RGBA32;
        private Color[] m_Pixels;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            m_Format = format;
        }

        /// <summary>For Resources.Load placeholders: 100 x 100.</summary>
        internal Texture2D()
            : this(100, 100)
        {
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (width <= 0 || height <= 0)
            {
                return;
            }

            if (m_Pixels == null)
            {
                m_Pixels = new Color[width * height];
            }

            m_Pixels[PixelIndex(x, y)] = color;
        }

        /// <summary>Nothing is uploaded; the pixels are already in place.</summary>
        public void Apply()
        {
        }

        private int PixelIndex(int x, int y)
        {
            x %= width;
            y %= height;
            if (x < 0)
            {
                x += width;
            }

            if (y < 0)
            {
                y += height;
            }

            return y * width + x;
        }
    }

    public class RenderTexture : Texture
    {
        private int m_Depth;
        private string m_GlobalShaderProperty;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            m_Depth = depth;
        }

        /// <summary>For Resources.Load placeholders.</summary>
        internal RenderTexture()
            : this(256, 256, 0)
        {
        }

        /// <summary>Would bind this texture to a global shader property; the name is kept only.</summary>
        public void SetGlobalShaderProperty(string propertyName)
        {
            m_GlobalShaderProperty = propertyName;
        }

        public static RenderTexture GetTemporary(int width, int height)
        {
            return new RenderTexture(width, height, 0);
        }

        /// <summary>Nothing to give back: temporary textures are ordinary objects here.</summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }
}
