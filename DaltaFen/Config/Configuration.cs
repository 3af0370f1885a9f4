using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace DaltaFen.Config
{
    /// <summary>
    /// Project-wide settings asset, always read through Instance.
    /// </summary>
    public class Configuration : ScriptableObject
    {
        private const string configPath = "DaltaFenConfig";

        private static Configuration _instance;
        /// <summary>
        /// Loaded on first access and cached; the asset must be named DaltaFenConfig and sit in a
        /// Resources folder.
        /// </summary>
        public static Configuration Instance
        {
            get
            {
                // Unity's null check is also true for a destroyed asset, so an unloaded asset is
                // loaded again here.
                if (_instance == null)
                {
                    _instance = UnityEngine.Resources.Load<Configuration>(configPath);
                    // Throws instead of returning null, so every caller of Instance can use the
                    // result directly.
                    if (_instance == null) throw new System.IO.FileNotFoundException("Failed to load daltaFen configuration." + 
                        "Go to the top menu item SimTools -> Settings to re-create the config file");
                }

                return _instance;
            }
        }

        /// <summary>
        /// The webhook url used to send messages to slack channels
        /// </summary>
        [Header("Slack")]
        [SerializeField]
        [Tooltip("The webhook url used to send messages to slack channels")]
        private string slackWebhookUrl = string.Empty;
        public string SlackWebhookUrl { get { return slackWebhookUrl; } }

        /// <summary>
        /// The default slack channel to post messages to
        /// </summary>
        [SerializeField]
        [Tooltip("The default slack channel to post messages to")]
        private string slackDefaultChannel = "#unity";
        public string SlackDefaultChannel { get { return slackDefaultChannel; } }

        /// <summary>
        /// The default username to use when posting to slack
        /// </summary>
        [SerializeField]
        [Tooltip("The default username to use when posting to slack")]
        private string slackDefaultUsername = "DaltaFen";
        public string SlackDefaultUsername { get { return slackDefaultUsername; } }

        /// <summary>
        /// The default emoticon to use for the slack avatar
        /// </summary>
        [SerializeField]
        [Tooltip("The default emoticon to use for the slack avatar")]
        private string slackDefaultAvatarEmoji = ":boom:";
        public string SlackDefaultAvatarEmoji { get { return slackDefaultAvatarEmoji; } }

        /// <summary>
        /// Whether editor notifications will be shown or always hidden
        /// </summary>
        [Header("Editor Tools")]
        [SerializeField]
        [Tooltip("Whether editor notifications will be shown or always hidden")]
        private bool showEditorNotifications = true;
        public bool ShowEditorNotifications { get { return showEditorNotifications; } }

        /// <summary>
        /// The google sheet data that should be downloaded by the google sheets downloader
        /// </summary>
        [Header("Google Sheets")]
        [SerializeField]
        [Tooltip("The google sheet data that should be downloaded by the google sheets downloader")]
        private GoogleSheetsData googleSheetsData;
        public GoogleSheetsData GoogleSheetsData { get { return googleSheetsData; } }
    }

    [System.Serializable]
    public class GoogleSheetsData
    {
        [SerializeField]
        [Tooltip("The path to the parent folder to save the sheets under")]
        private string parentSaveFolder;
        public string ParentSaveFolder => parentSaveFolder;

        [SerializeField]
        [Tooltip("List of google sheet share urls that will be downloaded into the project and their corresponding name")]
        private SheetData[] sheetData;

        /// <summary>
        /// Lazy iterator; the urls are rebuilt on each enumeration.
        /// </summary>
        public IEnumerable<SheetData> DownloadSheetData
        {
            get
            {
                // Loop through all google sheet data json objects
                foreach (SheetData data in sheetData)
                {
                    // SheetData is a struct, so this is a copy and the stored ShareUrl is never
                    // changed; GetShareUrl still returns the original share url.
                    SheetData exportData = data;

                    // Change the format to the one required for exportation
                    exportData.ShareUrl = exportData.ShareUrl.Substring(0, exportData.ShareUrl.LastIndexOf('/')) + "/export?format=xlsx";

                    // Return the new url
                    yield return exportData;
                }
            }
        }

        /// <summary>
        /// Get the share url for the sheet with the specified name or null if not found
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetShareUrl(string name)
        {
            // Ordinal, case-sensitive match; with duplicate names the first entry wins.
            foreach(SheetData data in sheetData)
            {
                if (data.Name == name) return data.ShareUrl;
            }

            return null;
        }

        /// <summary>
        /// Value type, so every read from the array yields an independent copy.
        /// </summary>
        [System.Serializable]
        public struct SheetData
        {
            [SerializeField]
            [Tooltip("The name of this google sheet (can contain '/' characters to store at filepath)")]
            public string Name;

            [SerializeField]
            [Tooltip("The share url for this google sheet")]
            public string ShareUrl;
        }
    }
}
