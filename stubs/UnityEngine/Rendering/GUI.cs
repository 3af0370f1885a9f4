// Stand-in for UnityEngine.GUI, GUIContent, GUIStyle, GUIStyleState (+ TextClipping): immediate-mode GUI that keeps state and draws nothing.
using System;

namespace UnityEngine
{
    public enum TextClipping
    {
        Overflow = 0,
        Clip = 1,
    }

    public class GUI
    {
        private static Color s_Color = Color.white;
        private static Color s_ContentColor = Color.white;
        private static int s_Depth;

        static GUI()
        {
            EngineLoop.AfterReset += () =>
            {
                s_Color = Color.white;
                s_ContentColor = Color.white;
                s_Depth = 0;
            };
        }

        public static Color color
        {
            get { return s_Color; }
            set { s_Color = value; }
        }

        public static Color contentColor
        {
            get { return s_ContentColor; }
            set { s_ContentColor = value; }
        }

        public static int depth
        {
            get { return s_Depth; }
            set { s_Depth = value; }
        }

        /// <summary>
        /// Draws nothing, whereas Unity's GUI.DrawTexture draws the image stretched into the
        /// rectangle.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image)
        {
        }

        /// <summary>
        /// Draws nothing, as does the overload below, whereas Unity's GUI.Label draws the content
        /// with the given style.
        /// </summary>
        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
        }

        public static void Label(Rect position, Texture image, GUIStyle style)
        {
        }
    }

    public class GUIContent
    {
        private string m_Text;

        public GUIContent(string text)
        {
            m_Text = text ?? string.Empty;
        }

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public sealed class GUIStyleState
    {
        private Texture2D m_Background;

        public Texture2D background
        {
            get { return m_Background; }
            set { m_Background = value; }
        }
    }

    public sealed class GUIStyle
    {
        private const int DefaultFontSize = 13;

        private TextClipping m_Clipping = TextClipping.Overflow;
        private int m_FontSize;
        private GUIStyleState m_Normal = new GUIStyleState();
        private bool m_WordWrap;

        public GUIStyle()
        {
        }

        public TextClipping clipping
        {
            get { return m_Clipping; }
            set { m_Clipping = value; }
        }

        /// <summary>0 means the default font size.</summary>
        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public GUIStyleState normal
        {
            get { return m_Normal; }
            set { m_Normal = value; }
        }

        public bool wordWrap
        {
            get { return m_WordWrap; }
            set { m_WordWrap = value; }
        }

        /// <summary>
        /// Height of the content's text at this width: lines of 1.2 x font size, a character being
        /// half the font size wide; lines break at newlines and, with wordWrap, at the width.
        /// </summary>
        public float CalcHeight(GUIContent content, float width)
        {
            // The font is not used: height comes from fixed character widths, whereas Unity's
            // CalcHeight measures the text with the style's font, so heights here can differ from
            // Unity's.
            float size = m_FontSize > 0 ? m_FontSize : DefaultFontSize;
            string text = content != null ? content.text : string.Empty;
            int charactersPerLine = Math.Max(1, (int)(width / (size * 0.5f)));
            int lines = 0;
            foreach (string line in text.Split('\n'))
            {
                lines += m_WordWrap ? Math.Max(1, (line.Length + charactersPerLine - 1) / charactersPerLine) : 1;
            }

            return lines * size * 1.2f;
        }
    }
}
