// Stand-in for UnityEngine.SpriteRenderer: keeps sprite and colour; its bounds are the sprite's box at the transform.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        private Sprite m_Sprite;
        private Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        internal override string DefaultShaderName
        {
            get { return "Sprites/Default"; }
        }

        internal override Bounds ComputeWorldBounds()
        {
            return m_Sprite != null ? LocalToWorldBounds(m_Sprite.bounds) : base.ComputeWorldBounds();
        }
    }
}
