// Stand-in for the IconPacks icon library, which is not served here: SvgIconHelper swaps the light
// or dark icon dictionary; Themes/SVGIcons.*.xaml hold one plain placeholder drawing for each icon
// key the front end asks for.
using System.Windows;

namespace IconPacks
{
    public class SvgIconHelper
    {
        private const string SourcePrefix = "pack://application:,,,/IconPacks;component/Themes/SVGIcons.";

        public void SetLightDark(bool isDark)
        {
            var app = Application.Current;
            if (app == null)
                return;
            var dictionaries = app.Resources.MergedDictionaries;
            var old = dictionaries.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.StartsWith(SourcePrefix));
            var icons = new ResourceDictionary { Source = new Uri(SourcePrefix + (isDark ? "Dark" : "Light") + ".xaml") };
            if (old == null)
                dictionaries.Add(icons);
            else
                dictionaries[dictionaries.IndexOf(old)] = icons;
        }
    }
}
