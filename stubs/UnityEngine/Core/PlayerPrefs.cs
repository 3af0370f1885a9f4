// Stand-in for UnityEngine.PlayerPrefs: integer preferences kept in PlayerPrefs.json under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        private static Dictionary<string, int> ints;
        private static string loadedFrom;

        internal static void Reset()
        {
            ints = null;
            loadedFrom = null;
        }

        public static int GetInt(string key, int defaultValue)
        {
            Load();
            return ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        /// <summary>Written to the file at once.</summary>
        public static void SetInt(string key, int value)
        {
            Load();
            ints[key] = value;
            // Each SetInt rewrites the whole file here, while Unity's PlayerPrefs writes to disk
            // only on Save or when the application quits.
            File.WriteAllText(FilePath(), JsonConvert.SerializeObject(ints, Formatting.Indented));
        }

        private static string FilePath()
        {
            return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        }

        private static void Load()
        {
            string path = FilePath();
            if (ints != null && loadedFrom == path)
            {
                return;
            }
            loadedFrom = path;
            ints = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(path)) ?? new Dictionary<string, int>()
                : new Dictionary<string, int>();
        }
    }
}
