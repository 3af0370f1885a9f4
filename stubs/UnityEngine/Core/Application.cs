// Stand-in for UnityEngine.Application and RuntimePlatform: platform and paths are the host's settings; Quit ends the run.
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        Switch = 32,
    }

    public class Application
    {
        internal static int targetFrameRateValue = -1;

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static RuntimePlatform platform
        {
            get { return EngineLoop.Platform; }
        }

        /// <summary>EngineLoop.PersistentDataPath, created when first asked for.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = EngineLoop.PersistentDataPath;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static int targetFrameRate
        {
            get { return targetFrameRateValue; }
            set { targetFrameRateValue = value; }
        }

        /// <summary>Quits at the end of the frame: then OnApplicationQuit goes to every live component and EngineLoop.QuitRequested is set.</summary>
        public static void Quit()
        {
            EngineLoop.QuitPending = true;
        }
    }
}
