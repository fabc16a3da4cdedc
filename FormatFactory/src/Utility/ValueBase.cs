/*
 * Program-wide values: the settings read from setting.json in the user's application data folder,
 * keyed by SettingEnum names, and the source of the current purchase.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace FormatFactory.Utility
{
    public static class ValueBase
    {
        private static readonly string SettingFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FullFormatConverter", "setting.json");

        /// <summary>
        /// Default export folder. Starts as FullFormatConverter under My Documents, created here,
        /// so it is usable before LoadData runs.
        /// </summary>
        public static string ProjectFileFolder { get; set; } = CreateDefaultFolder();

        /// <summary>
        /// Saved culture code of the interface language; null when none is saved.
        /// </summary>
        public static string Language { get; set; }

        /// <summary>
        /// Names the feature that opened the purchase view.
        /// </summary>
        public static string purchaseSource { get; set; }

        /// <summary>
        /// Reads the saved settings; a missing file or key keeps the current value.
        /// </summary>
        public static void LoadData()
        {
            if (File.Exists(SettingFile))
            {
                var settings = JObject.Parse(File.ReadAllText(SettingFile));
                ProjectFileFolder = (string)settings[SettingEnum.ProjectFileFolder.ToString()] ?? ProjectFileFolder;
                Language = (string)settings[SettingEnum.Language.ToString()] ?? Language;
            }
        }

        private static string CreateDefaultFolder()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "FullFormatConverter");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
