using Configuration;
using Xmas12.Core;

namespace IXVOTRA.UI
{
    /// <summary>
    /// Display texts of the application screens (leak and switch tests) in the current language.
    /// </summary>
    public static class ApplicationLanguageHelper
    {
        /// <summary>
        /// The pressure type's name from the language resources, keyed by the type's name
        /// ("Gauge", "Absolute", ...).
        /// </summary>
        public static string GetPTypeLanguage(PressureType pType)
        {
            return LanguageHelper.LanguageResource[pType.ToString()];
        }
    }
}
