using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Configuration
{
    /// <summary>
    /// The product's fixed settings, read from config/SystemConfig.json.
    /// </summary>
    public class SystemConfig
    {
        internal static string ConfigDirectory { get; set; } = Path.Combine(AppContext.BaseDirectory, "config");
        internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { WriteIndented = true };
        private static SystemConfig _instance;

        public static SystemConfig Instance => _instance ??= Load<SystemConfig>(Path.Combine(ConfigDirectory, "SystemConfig.json")) ?? new SystemConfig();

        public string ProductID { get; set; } = "MPC.UI";
        public string DefaultCulture { get; set; } = "en";
        public List<ExCultureInfo> Cultures { get; set; } = new List<ExCultureInfo>();
        public List<ExHandWriteCultureInfo> HandWriteCultures { get; set; } = new List<ExHandWriteCultureInfo>();
        public List<ExDateFormatInfo> DateFormats { get; set; } = new List<ExDateFormatInfo>();
        public List<ExSeparatorInfo> DateSeparators { get; set; } = new List<ExSeparatorInfo>();
        public List<ExTimeZoneInfo> TimeZoneList { get; set; } = new List<ExTimeZoneInfo>();
        public string UserPassword { get; set; }
        public string EngineerPassword { get; set; }
        public string ManufacturerPassword { get; set; }

        /// <summary>
        /// The passwords a password keyboard accepts.
        /// </summary>
        [JsonIgnore]
        public List<string> Passwords => new List<string> { UserPassword, EngineerPassword, ManufacturerPassword };

        /// <summary>
        /// The file that lists the NTP servers, a JSON array of host names.
        /// </summary>
        [JsonIgnore]
        public string NTPServerJson => Path.Combine(ConfigDirectory, "NTPServer.json");

        /// <summary>
        /// Set while a software upgrade runs; the status manager then leaves the screens alone.
        /// </summary>
        [JsonIgnore]
        public bool IsUpgrading { get; set; }

        internal static T Load<T>(string path) where T : class
        {
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), JsonOptions) : null;
        }
    }
}
