// Stand-in for UnityEngine.Screen and Display: a 1920x1080 full-screen window on one display.
namespace UnityEngine
{
    public sealed class Screen
    {
        private static int s_Width = 1920;
        private static int s_Height = 1080;
        private static bool s_FullScreen = true;

        static Screen()
        {
            EngineLoop.AfterReset += () =>
            {
                s_Width = 1920;
                s_Height = 1080;
                s_FullScreen = true;
            };
        }

        private Screen()
        {
        }

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }

        public static bool fullScreen
        {
            get { return s_FullScreen; }
            set { s_FullScreen = value; }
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
            if (width > 0 && height > 0)
            {
                s_Width = width;
                s_Height = height;
            }

            s_FullScreen = fullscreen;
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
