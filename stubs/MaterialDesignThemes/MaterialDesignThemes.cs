// Stand-in for the MaterialDesignThemes package, which is not served here: only the members the
// front end calls, with the package's names. The theme dictionaries hold the brushes the XAML uses.
using System.Windows;
using System.Windows.Input;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// The package's theme type; the front end only imports it.
    /// </summary>
    public class Theme
    {
        public const string LightSource = "pack://application:,,,/MaterialDesignThemes.Wpf;component/Themes/MaterialDesignTheme.Light.xaml";
        public const string DarkSource = "pack://application:,,,/MaterialDesignThemes.Wpf;component/Themes/MaterialDesignTheme.Dark.xaml";
    }

    /// <summary>
    /// Switches the application's light or dark base theme dictionary.
    /// </summary>
    public class PaletteHelper
    {
        public void SetLightDark(bool isDark)
        {
            var app = Application.Current;
            if (app == null)
                return;
            var dictionaries = app.Resources.MergedDictionaries;
            var old = dictionaries.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.Contains("/MaterialDesignThemes.Wpf;component/Themes/MaterialDesignTheme."));
            var theme = new ResourceDictionary { Source = new Uri(isDark ? Theme.DarkSource : Theme.LightSource) };
            if (old == null)
                dictionaries.Add(theme);
            else
                dictionaries[dictionaries.IndexOf(old)] = theme;
        }
    }

    public class DialogHost : System.Windows.Controls.ContentControl
    {
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand(nameof(CloseDialogCommand), typeof(DialogHost));
    }
}
