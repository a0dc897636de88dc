using System.IO;
using System.Text.Json;

namespace Configuration
{
    /// <summary>
    /// The UI strings of one language, by key. A key the strings lack gives the key itself.
    /// </summary>
    public class LanguageResource
    {
        private readonly Dictionary<string, string> _strings;

        internal LanguageResource(Dictionary<string, string> strings)
        {
            _strings = strings;
        }

        public string this[string key] => key != null && _strings.TryGetValue(key, out string text) ? text : key;
    }

    /// <summary>
    /// Picks the UI language and loads its strings from config/languages/&lt;LanguageName&gt;.json over English.
    /// </summary>
    public static class LanguageHelper
    {
        private const string DefaultLanguageName = "en-US";
        private static LanguageResource _languageResource;

        public static LanguageResource LanguageResource => _languageResource ??= GetCurrentLanguageResource();

        /// <summary>
        /// Switches to the culture the user or the back end chose, saves it and reloads the strings.
        /// </summary>
        public static void SetCurrentLanguage(string cultureCode, bool isCustom)
        {
            UserConfig.Instance.CurrentCulture = cultureCode;
            UserConfig.Instance.IsCustomCulture = isCustom;
            UserConfig.Instance.Save();
            GetCurrentLanguageResource();
        }

        /// <summary>
        /// (Re)loads the strings of UserConfig's current culture and makes them the current ones.
        /// </summary>
        public static LanguageResource GetCurrentLanguageResource()
        {
            UserConfig config = UserConfig.Instance;
            ExCultureInfo info = config.IsCustomCulture ? GetCurrentCustomCultureInfo(config.CurrentCulture) : GetCurrentCultureInfo(config.CurrentCulture);
            var strings = ReadStrings(DefaultLanguageName);
            if (info?.LanguageName != null && info.LanguageName != DefaultLanguageName)
            {
                foreach (var pair in ReadStrings(info.LanguageName))
                    strings[pair.Key] = pair.Value;
            }
            _languageResource = new LanguageResource(strings);
            return _languageResource;
        }

        /// <summary>
        /// The name of the culture's language dictionary in the UI resources, e.g. "en-US.xaml".
        /// </summary>
        public static string GetCurrentLanguageName(string cultureCode)
        {
            ExCultureInfo info = (UserConfig.Instance.IsCustomCulture ? GetCurrentCustomCultureInfo(cultureCode) : null) ?? GetCurrentCultureInfo(cultureCode);
            return (info?.LanguageName ?? DefaultLanguageName) + ".xaml";
        }

        /// <summary>
        /// The built-in culture with this code, or the default culture when none has it.
        /// </summary>
        public static ExCultureInfo GetCurrentCultureInfo(string cultureCode)
        {
            var cultures = SystemConfig.Instance.Cultures;
            return cultures.FirstOrDefault(c => c.SystemCode == cultureCode)
                ?? cultures.FirstOrDefault(c => c.SystemCode == SystemConfig.Instance.DefaultCulture)
                ?? cultures.FirstOrDefault();
        }

        public static ExCultureInfo GetCurrentCustomCultureInfo(string cultureCode)
        {
            return UserConfig.Instance.ExCultureInfos?.FirstOrDefault(c => c.SystemCode == cultureCode);
        }

        private static Dictionary<string, string> ReadStrings(string languageName)
        {
            string path = Path.Combine(SystemConfig.ConfigDirectory, "languages", languageName + ".json");
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }
    }
}
