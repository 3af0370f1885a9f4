// Stand-in for UnityEngine.Material: a shader plus named float, colour and texture values.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Values are kept per name in plain lists (so that a copy made by Instantiate gets its own).
    /// Every material has "_Color" (white) and "_MainTex"; other names exist once set.
    /// </summary>
    public class Material : Object
    {
        private const string ColorName = "_Color";
        private const string MainTextureName = "_MainTex";

        private Shader m_Shader;
        private List<string> m_FloatNames = new List<string>();
        private List<float> m_FloatValues = new List<float>();
        private List<string> m_ColorNames = new List<string> { ColorName };
        private List<Color> m_ColorValues = new List<Color> { Color.white };
        private List<string> m_TextureNames = new List<string> { MainTextureName };
        private List<Texture> m_TextureValues = new List<Texture> { null };
        private Vector2 m_MainTextureOffset = Vector2.zero;
        private Vector2 m_MainTextureScale = Vector2.one;

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            if (source == null)
            {
                return;
            }

            name = source.name;
            m_Shader = source.m_Shader;
            m_FloatNames = new List<string>(source.m_FloatNames);
            m_FloatValues = new List<float>(source.m_FloatValues);
            m_ColorNames = new List<string>(source.m_ColorNames);
            m_ColorValues = new List<Color>(source.m_ColorValues);
            m_TextureNames = new List<string>(source.m_TextureNames);
            m_TextureValues = new List<Texture>(source.m_TextureValues);
            m_MainTextureOffset = source.m_MainTextureOffset;
            m_MainTextureScale = source.m_MainTextureScale;
        }

        /// <summary>For Resources.Load placeholders.</summary>
        internal Material()
        {
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public Color color
        {
            get { return GetColor(ColorName); }
            set { SetColor(ColorName, value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(MainTextureName); }
            set { SetTexture(MainTextureName, value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return m_MainTextureOffset; }
            set { m_MainTextureOffset = value; }
        }

        public Vector2 mainTextureScale
        {
            get { return m_MainTextureScale; }
            set { m_MainTextureScale = value; }
        }

        /// <summary>
        /// Only names set on this material or the two built-in ones count, whereas Unity's
        /// HasProperty asks the shader, so after SetFloat this is true even where Unity would give
        /// false for a shader without that property.
        /// </summary>
        public bool HasProperty(string name)
        {
            return m_FloatNames.Contains(name) || m_ColorNames.Contains(name) || m_TextureNames.Contains(name);
        }

        public void SetFloat(string name, float value)
        {
            int index = m_FloatNames.IndexOf(name);
            if (index < 0)
            {
                m_FloatNames.Add(name);
                m_FloatValues.Add(value);
            }
            else
            {
                m_FloatValues[index] = value;
            }
        }

        public Color GetColor(string name)
        {
            int index = m_ColorNames.IndexOf(name);
            return index >= 0 ? m_ColorValues[index] : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string name, Color value)
        {
            int index = m_ColorNames.IndexOf(name);
            if (index < 0)
            {
                m_ColorNames.Add(name);
                m_ColorValues.Add(value);
            }
            else
            {
                m_ColorValues[index] = value;
            }
        }

        public void SetTexture(string name, Texture value)
        {
            int index = m_TextureNames.IndexOf(name);
            if (index < 0)
            {
                m_TextureNames.Add(name);
                m_TextureValues.Add(value);
            }
            else
            {
                m_TextureValues[index] = value;
            }
        }

        /// <summary>
        /// Private here, though Unity's Material.GetTexture is public.
        /// </summary>
        private Texture GetTexture(string name)
        {
            int index = m_TextureNames.IndexOf(name);
            return index >= 0 ? m_TextureValues[index] : null;
        }
    }
}
