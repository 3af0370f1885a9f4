/*
 * Stores the import settings for one spreadsheet as a Unity asset: column types and key flags, a
 * script asset, a Resources path and the hash of the last imported file. Each is serialized
 * through a private field exposed by a plain get/set property. GetClassName derives a type name
 * from the asset's own name.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace DaltaFen.Utilities.Excel
{
    public class ExcelImporter : ScriptableObject
    {  
        [Serializable]
        public class ExcelColumn
        {
            public ColumnType Type;
            public bool IsKey;
        }

        [SerializeField]
        private ExcelColumn[] columns;
        [SerializeField]
        private TextAsset entityScript;
        [SerializeField]
        private string resourcesPath;

        [SerializeField]
        private byte[] lastImportFileHash;

        public ExcelColumn[] Columns
        {
            get { return columns; }
            set { columns = value; }
        }

        public TextAsset EntityScript
        {
            get { return entityScript; }
            set { entityScript = value; }
        }

        public string ResourcesPath
        {
            get { return resourcesPath; }
            set { resourcesPath = value; }
        }

        public byte[] LastImportFileHash
        {
            get { return lastImportFileHash; }
            set { lastImportFileHash = value; }
        }

        /// <summary>
        /// Cleans up the importers filename to return a valid class name.
        /// </summary>
        /// <returns>A valid class name</returns>
        public string GetClassName()
        {
            // For an asset named 'enemy stats.imp', the text before the first dot is 'enemy
            // stats', and capitalising each space-separated word gives 'EnemyStats'. With
            // 'a.b.imp', everything from the first dot on is dropped.
            string rawName = name;

            //Remove the '.imp' data in the filename.
            if (rawName.Contains('.'))
            {
                rawName = rawName.Substring(0, rawName.IndexOf('.'));
            }

            //Split it at spaces and make it upper camel case.
            var split = rawName.Split(new[] { ' ' });
            return split
                .Select(e => e.Substring(0, 1).ToUpper() + (e.Length > 1 ? e.Substring(1) : ""))
                .Aggregate((a, b) => a + b);
        }
    }
}
