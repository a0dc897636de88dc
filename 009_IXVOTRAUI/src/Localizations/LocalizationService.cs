using System.Globalization;
using System.Threading;

namespace Localizations
{
    /// <summary>
    /// Numbers and dates are formatted and parsed one way whatever the display language, which
    /// switches only the resource dictionaries (LanguageHelper).
    /// </summary>
    public static class LocalizationService
    {
        public static void SetDefaultCulture()
        {
            CultureInfo culture = CultureInfo.GetCultureInfo("en-US");
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
