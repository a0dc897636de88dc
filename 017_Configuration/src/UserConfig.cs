/*
 * Keeps one shared settings object: the first read of Instance loads the JSON file from the config
 * directory, or falls back to the defaults below when the file is missing or reads as null, and
 * every later read returns that same object. Save writes the object back with the shared indented
 * options.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Configuration
{
    /// <summary>
    /// The user's settings, read from config/UserConfig.json and written back by Save.
    /// </summary>
    public class UserConfig
    {
        internal static string FilePath => Path.Combine(SystemConfig.ConfigDirectory, "UserConfig.json");
        /// <summary>
        /// Guards both the lazy load and Save, so the two never run at once.
        /// </summary>
        private static readonly object _lock = new object();
        private static UserConfig _instance;

        public static UserConfig Instance
        {
            get
            {
                lock (_lock)
                {
                    // A missing file makes Load return null, so the defaults apply; a file that
                    // fails to parse throws here, leaves _instance unset and is read again on the
                    // next call.
                    return _instance ??= SystemConfig.Load<UserConfig>(FilePath) ?? new UserConfig();
                }
            }
        }

        public ThemeType Theme { get; set; } = ThemeType.Light;
        public bool IsEnableButtonTone { get; set; } = true;
        public bool IsEnablePromptTone { get; set; } = true;
        public int SystemVolume { get; set; } = 50;
        public string CurrentCulture { get; set; } = "en";
        public bool IsCustomCulture { get; set; }
        public List<ExCultureInfo> ExCultureInfos { get; set; }
        public ExHandWriteCultureInfo HandWriteLanguageSelect { get; set; }
        public string DateFormat { get; set; } = "yyyy/MM/dd";
        public string TimeFormat { get; set; } = "HH:mm:ss";
        public string DateSeparator { get; set; } = "/";
        public List<ValveInfo> ValveList { get; set; }
        public List<ValveInfo> GasValveList { get; set; }
        public int OpenDelayTime { get; set; } = 5;
        public int CloseDelayTime { get; set; } = 5;
        public int CycleCount { get; set; } = 100;
        public bool CSVWithBOM { get; set; } = true;
        public string CSVListSeparator { get; set; } = ",";
        public string CSVLineBreak { get; set; } = "\r\n";

        public void Save()
        {
            lock (_lock)
            {
                // Creates the config folder first, since WriteAllText fails when the directory is
                // missing.
                Directory.CreateDirectory(SystemConfig.ConfigDirectory);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(this, SystemConfig.JsonOptions));
            }
        }
    }
}
