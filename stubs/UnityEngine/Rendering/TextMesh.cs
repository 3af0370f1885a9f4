// Stand-in for UnityEngine.TextMesh, Font (+ FontStyle): 3D text that keeps its text, colour, font and size.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3,
    }

    public sealed class Font : Object
    {
        /// <summary>
        /// Only code in this assembly can create a Font in this stub, unlike Unity, whose Font has
        /// public constructors.
        /// </summary>
        internal Font()
        {
        }
    }

    public sealed class TextMesh : Component
    {
        private string m_Text = string.Empty;
        private Color m_Color = Color.white;
        private Font m_Font;
        private int m_FontSize;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }
    }
}
