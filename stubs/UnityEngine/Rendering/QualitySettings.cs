// Stand-in for UnityEngine.QualitySettings: the quality level and the few settings the game sets.
namespace UnityEngine
{
    public sealed class QualitySettings
    {
        /// <summary>
        /// A fixed list of six names; in Unity the levels and their names come from the project's
        /// quality settings.
        /// </summary>
        private static readonly string[] LevelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        private static int s_Level = 2;
        private static int s_AntiAliasing;
        private static int s_ParticleRaycastBudget = 4096;
        private static int s_VSyncCount = 1;

        static QualitySettings()
        {
            EngineLoop.AfterReset += () =>
            {
                s_Level = 2;
                s_AntiAliasing = 0;
                s_ParticleRaycastBudget = 4096;
                s_VSyncCount = 1;
            };
        }

        private QualitySettings()
        {
        }

        public static int antiAliasing
        {
            get { return s_AntiAliasing; }
            set { s_AntiAliasing = value; }
        }

        public static int particleRaycastBudget
        {
            get { return s_ParticleRaycastBudget; }
            set { s_ParticleRaycastBudget = value; }
        }

        public static int vSyncCount
        {
            get { return s_VSyncCount; }
            set { s_VSyncCount = value; }
        }

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        /// <summary>Indices outside the level list are ignored.</summary>
        public static void SetQualityLevel(int index)
        {
            if (index >= 0 && index < LevelNames.Length)
            {
                s_Level = index;
            }
        }
    }
}
