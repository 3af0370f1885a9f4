// Stand-in for UnityEngine.Screen and Display: a window on one display, 1920x1080 full screen at first; the player keeps its size and mode in PlayerPrefs between starts.
namespace UnityEngine
{
    public sealed class Screen
    {
        private static int s_Width = 1920;
        private static int s_Height = 1080;
        private static bool s_FullScreen = true;
        private static string s_LoadedFrom;

        static Screen()
        {
            EngineLoop.AfterReset += () => s_LoadedFrom = null;
        }

        private Screen()
        {
        }

        public static int width
        {
            get
            {
                Load();
                return s_Width;
            }
        }

        public static int height
        {
            get
            {
                Load();
                return s_Height;
            }
        }

        public static bool fullScreen
        {
            get
            {
                Load();
                return s_FullScreen;
            }
            set { SetResolution(width, height, value); }
        }

        /// <summary>The modes the (imagined) monitor offers, smallest first.</summary>
        public static Resolution[] resolutions
        {
            get
            {
                return new Resolution[]
                {
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1366, height = 768 },
                    new Resolution { width = 1600, height = 900 },
                    new Resolution { width = 1920, height = 1080 },
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Load();
            if (width > 0 && height > 0)
            {
                s_Width = width;
                s_Height = height;
            }

            s_FullScreen = fullscreen;
            PlayerPrefs.SetInt("Screen Width", s_Width);
            PlayerPrefs.SetInt("Screen Height", s_Height);
            PlayerPrefs.SetInt("Screen Full Screen", s_FullScreen ? 1 : 0);
        }

        // What the player kept from the last run in this data folder, else the first start's window.
        private static void Load()
        {
            if (s_LoadedFrom == EngineLoop.PersistentDataPath)
            {
                return;
            }
            s_LoadedFrom = EngineLoop.PersistentDataPath;
            s_Width = PlayerPrefs.GetInt("Screen Width", 1920);
            s_Height = PlayerPrefs.GetInt("Screen Height", 1080);
            s_FullScreen = PlayerPrefs.GetInt("Screen Full Screen", 1) != 0;
        }
    }

    public class Display
    {
        /// <summary>One display, the main one.</summary>
        public static Display[] displays = new Display[] { new Display() };

        internal Display()
        {
        }

        public int renderingWidth
        {
            get { return Screen.width; }
        }

        public int renderingHeight
        {
            get { return Screen.height; }
        }
    }
}
