// Stand-in for UnityEngine.Light, RenderSettings and WindZone: lighting and wind settings that are kept, not applied.
namespace UnityEngine
{
    /// <summary>
    /// These values are only stored; in Unity a Light's colour, intensity and range change how the
    /// scene is lit.
    /// </summary>
    public sealed class Light : Behaviour
    {
        private Color m_Color = Color.white;
        private float m_Intensity = 1f;
        private float m_Range = 10f;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public float intensity
        {
            get { return m_Intensity; }
            set { m_Intensity = value; }
        }

        public float range
        {
            get { return m_Range; }
            set { m_Range = value; }
        }
    }

    public static class RenderSettings
    {
        private static float s_AmbientIntensity = 1f;
        private static Color s_AmbientLight = new Color(0.212f, 0.227f, 0.259f, 1f);

        static RenderSettings()
        {
            EngineLoop.AfterReset += () =>
            {
                s_AmbientIntensity = 1f;
                s_AmbientLight = new Color(0.212f, 0.227f, 0.259f, 1f);
            };
        }

        public static float ambientIntensity
        {
            get { return s_AmbientIntensity; }
            set { s_AmbientIntensity = value; }
        }

        public static Color ambientLight
        {
            get { return s_AmbientLight; }
            set { s_AmbientLight = value; }
        }
    }

    public sealed class WindZone : Component
    {
        private float m_WindMain = 1f;

        public float windMain
        {
            get { return m_WindMain; }
            set { m_WindMain = value; }
        }
    }
}
