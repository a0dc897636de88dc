/*
 * Creates the WPF Application at startup and fills its resources with theme, style, language, font
 * and font-size XAML dictionaries. Initialize starts logger setup on a background task, hooks the
 * language-change event and sets the default culture. It then creates the Application and loads
 * all dictionaries onto Application.Current. The theme comes from UserConfig.Instance.Theme.
 * Localisation dictionaries are read from a loose XAML file when it exists, and from embedded pack
 * resources when it is missing or fails to load. SettingsInitialize is separate and only copies
 * the tone switches into SoundHelper.
 */
using Configuration;
using Framework;
using Localizations;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemesBase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Xmas12.Log;
using ShutdownMode = System.Windows.ShutdownMode;

namespace IXVOTRA.UI
{
    public class AppInitializer
    {
        public AppInitializer()
        {
        }

        /// <summary>
        /// 应用程序初始化
        /// </summary>
        public Application Initialize()
        {
            // The task is not awaited, so logger setup runs alongside the resource loading below.
            // A LogHelper.Error call made during start-up may run before the config-file logger
            // exists.
            Task.Run(() =>
            {
                var path = Path.GetDirectoryName(typeof(AppInitializer).Assembly.Location);
                Xmas12.Log.LogHelper.CreateConfigFileLogger(Path.Combine(path, "Xmas12.Log.config"));
                // This is set in the same task after the logger is created, so it applies to the
                // configuration built from Xmas12.Log.config. The relative prefix matches the one
                // used for the custom-culture config folders below.
                Xmas12.Log.LogManager.Configuration.Variables["DynamicAddress"] = Xmas12.Log.Layouts.Layout.FromString(@"..\..\..\");
            });
            // Each call to Initialize adds another subscription, so calling it twice makes
            // SetCurrentLanguage run twice per event.
            IXVOTRA.NngClient.API.SystemAPI.LanguageChangedHandle += LanguageHelper.SetCurrentLanguage;
            LocalizationService.SetDefaultCulture();
            // Must run before InitialAppStyleResources, which reads Application.Current; WPF sets
            // that to the first Application constructed in the AppDomain.
            Application app = AppInit();
            InitialAppStyleResources();
            return app;
        }

        /// <summary>
        /// Not called by Initialize; the caller invokes it separately, and it reads the same
        /// UserConfig singleton.
        /// </summary>
        public void SettingsInitialize()
        {
            SoundHelper.IsEnablePromptTone = UserConfig.Instance.IsEnablePromptTone;
            SoundHelper.IsEnableKeyTone = UserConfig.Instance.IsEnableButtonTone;
        }

        /// <summary>
        /// 初始化APP
        /// </summary>
        /// <returns></returns>
        private Application AppInit()
        {
            var app = new Application();
            // Closing the last or main window does not end the process; it ends only when Shutdown
            // is called.
            app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            return app;
        }

        /// <summary>
        /// 初始化主题资源
        /// </summary>
        private static void InitialAppThemeResources(Application app)
        {
            // Removes every merged dictionary, including any added before this call. That is why
            // InitialAppStyleResources calls this first and appends the style and language
            // dictionaries afterwards.
            app.Resources.MergedDictionaries.Clear();
            var themeUris = new List<Uri>();
            // Any theme value other than Dark, including unknown ones, gets the Light pair.
            if (UserConfig.Instance.Theme == ThemeType.Dark)
            {
                // The custom theme is added before the Material theme; WPF resolves a key from the
                // last merged dictionary that defines it, so Material keys win on clashes.
                themeUris.Add(new Uri("pack://application:,,,/CustomDesignThemes;component/Themes/CustomDesignTheme.Dark.xaml"));
                themeUris.Add(new Uri("pack://application:,,,/MaterialDesignThemes.Wpf;component/Themes/MaterialDesignTheme.Dark.xaml"));
            }
            else
            {
                themeUris.Add(new Uri("pack://application:,,,/CustomDesignThemes;component/Themes/CustomDesignTheme.Light.xaml"));
                themeUris.Add(new Uri("pack://application:,,,/MaterialDesignThemes.Wpf;component/Themes/MaterialDesignTheme.Light.xaml"));
            }


            // The helper is created only to switch icons to dark when the theme is Dark; the
            // instance is not kept.
            IconPacks.SvgIconHelper iconHelper = new IconPacks.SvgIconHelper();
            iconHelper.SetLightDark(UserConfig.Instance.Theme == ThemeType.Dark);


            for (int i = 0; i < themeUris.Count; i++)
            {
                ResourceDictionary skin = new ResourceDictionary();
                // Setting Source loads the XAML at once; a missing pack resource throws here and
                // is not caught.
                skin.Source = themeUris[i];
                app.Resources.MergedDictionaries.Add(skin);
            }
        }

        /// <summary>
        /// 初始化样式资源
        /// </summary>
        private static void InitialAppStyleResources()
        {
            Application app = Application.Current;
            InitialAppThemeResources(app);
            ResizeService.Instance(app);

            // Appended after the theme dictionaries, so any key defined here overrides the same
            // key from the theme files.
            var styleUris = new List<Uri>() {
                //基础资源
                new Uri("pack://application:,,,/MaterialDesignThemes.Wpf;component/Themes/MaterialDesignTheme.Defaults.xaml"),
                new Uri("pack://application:,,,/CustomDesignThemes;component/Themes/CustomDesignTheme.Defaults.xaml"),
                new Uri("pack://application:,,,/MaterialDesignThemes.Wpf;component/Themes/Generic.xaml"),
                //系统主题色
                new Uri("pack://application:,,,/MaterialDesignColors;component/Themes/Recommended/Primary/MaterialDesignColor.LightBlue.xaml"),
                new Uri("pack://application:,,,/MaterialDesignColors;component/Themes/Recommended/Accent/MaterialDesignColor.LightBlue.xaml"),
                new Uri("pack://application:,,,/Framework;component/Resources/WindowStyle.xaml"),
                new Uri("pack://application:,,,/Framework;component/Pagination/Themes/Generic.xaml")
            };

            for (int i = 0; i < styleUris.Count; i++)
            {
                ResourceDictionary skin = new ResourceDictionary();
                skin.Source = styleUris[i];
                app.Resources.MergedDictionaries.Add(skin);
            }

            // The name is used unchanged as a file name and pack path, so it must already carry
            // its extension; the font paths below add ".xaml" themselves.
            var lanuageName = LanguageHelper.GetCurrentLanguageName(UserConfig.Instance.CurrentCulture);
            // Takes the custom branch only when the flag is set and the culture list exists; the
            // LoadCustomDefault helpers depend on that list being non-null.
            var isCustomCulture = UserConfig.Instance.IsCustomCulture && UserConfig.Instance.ExCultureInfos != null;

            if (!isCustomCulture)
            {
                // FontCode and FontSize are read from this object below, so a null result throws
                // before any dictionary is added.
                ExCultureInfo exCultureInfo = LanguageHelper.GetCurrentCultureInfo(UserConfig.Instance.CurrentCulture);
                string langPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"resources\languages", lanuageName);
                // Font and font-size files share the fonts folder, e.g. FontCode "Font.En" gives
                // BaseDirectory\resources\fonts\Font.En.xaml.
                string fontPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"resources\fonts", $"{exCultureInfo.FontCode}.xaml");
                string fontSizePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"resources\fonts", $"{exCultureInfo.FontSize}.xaml");
                // With no loose file, the embedded Localizations copy with the same name is used.
                if (File.Exists(langPath) == false)
                {
                    ResourceDictionary skin = new ResourceDictionary();
                    skin.Source = new Uri($"pack://application:,,,/Localizations;component/Language/{lanuageName}");
                    app.Resources.MergedDictionaries.Add(skin);
                }
                else
                {
                    try
                    {
                        using (FileStream fileStream = new FileStream(langPath, FileMode.Open, FileAccess.Read))
                        {
                            // If the file's root is not a ResourceDictionary, `as` yields null and
                            // the next line throws. The catch below then loads the embedded copy
                            // instead.
                            ResourceDictionary langDictionary = XamlReader.Load(fileStream) as ResourceDictionary;
                            langDictionary.Source = new Uri(langPath);
                            app.Resources.MergedDictionaries.Add(langDictionary);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Open or parse failures are logged, then the embedded copy is tried; if
                        // that resource is also missing, the exception leaves this method.
                        LogHelper.Error(ex);
                        ResourceDictionary skin = new ResourceDictionary();
                        skin.Source = new Uri($"pack://application:,,,/Localizations;component/Language/{lanuageName}");
                        app.Resources.MergedDictionaries.Add(skin);
                    }
                }

                // Same loose-file-then-embedded order as the language file, keyed by FontCode.
                if (File.Exists(fontPath) == false)
                {
                    ResourceDictionary skin = new ResourceDictionary();
                    skin.Source = new Uri($"pack://application:,,,/Localizations;component/Font/{exCultureInfo.FontCode}.xaml");
                    app.Resources.MergedDictionaries.Add(skin);
                }
                else
                {
                    try
                    {
                        using (FileStream fileStream = new FileStream(fontPath, FileMode.Open, FileAccess.Read))
                        {
                            ResourceDictionary fontDictionary = XamlReader.Load(fileStream) as ResourceDictionary;
                            fontDictionary.Source = new Uri(fontPath);
                            app.Resources.MergedDictionaries.Add(fontDictionary);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                        ResourceDictionary skin = new ResourceDictionary();
                        skin.Source = new Uri($"pack://application:,,,/Localizations;component/Font/{exCultureInfo.FontCode}.xaml");
                        app.Resources.MergedDictionaries.Add(skin);
                    }
                }

                // Same order again, keyed by FontSize; these files are looked up in the fonts
                // folder, but their embedded fallback lives under FontSize.
                if (File.Exists(fontSizePath) == false)
                {
                    ResourceDictionary skin = new ResourceDictionary();
                    skin.Source = new Uri($"pack://application:,,,/Localizations;component/FontSize/{exCultureInfo.FontSize}.xaml");
                    app.Resources.MergedDictionaries.Add(skin);
                }
                else
                {
                    try
                    {
                        using (FileStream fileStream = new FileStream(fontSizePath, FileMode.Open, FileAccess.Read))
                        {
                            ResourceDictionary fontSizeDictionary = XamlReader.Load(fileStream) as ResourceDictionary;
                            fontSizeDictionary.Source = new Uri(fontSizePath);
                            app.Resources.MergedDictionaries.Add(fontSizeDictionary);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                        ResourceDictionary skin = new ResourceDictionary();
                        skin.Source = new Uri($"pack://application:,,,/Localizations;component/FontSize/{exCultureInfo.FontSize}.xaml");
                        app.Resources.MergedDictionaries.Add(skin);
                    }
                }
            }
            else
            {
                ExCultureInfo langInfo = LanguageHelper.GetCurrentCustomCultureInfo(UserConfig.Instance.CurrentCulture);
                string langPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\..\config\ui\languages", lanuageName);
                string fontPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\..\config\ui\fonts", $"{langInfo.FontCode}.xaml");
                string fontSizePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\..\config\ui\fonts", $"{langInfo.FontSize}.xaml");

                // Unlike the built-in branch, the fallback here is always English, not a
                // same-named embedded file.
                if (File.Exists(langPath) == false)
                {
                    LoadCustomDefaultLanguage(app);
                }
                else
                {
                    try
                    {
                        using (FileStream fileStream = new FileStream(langPath, FileMode.Open, FileAccess.Read))
                        {
                            ResourceDictionary langDictionary = XamlReader.Load(fileStream) as ResourceDictionary;
                            langDictionary.Source = new Uri(langPath);
                            app.Resources.MergedDictionaries.Add(langDictionary);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                        LoadCustomDefaultLanguage(app);
                    }
                }

                if (File.Exists(fontPath) == false)
                {
                    LoadCustomDefaultFont(app);
                }
                else
                {
                    try
                    {
                        using (FileStream fileStream = new FileStream(fontPath, FileMode.Open, FileAccess.Read))
                        {
                            ResourceDictionary fontDictionary = XamlReader.Load(fileStream) as ResourceDictionary;
                            fontDictionary.Source = new Uri(fontPath);
                            app.Resources.MergedDictionaries.Add(fontDictionary);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                        LoadCustomDefaultFont(app);
                    }
                }

                if (File.Exists(fontSizePath) == false)
                {
                    LoadCustomDefaultFontSize(app);
                }
                else
                {
                    try
                    {
                        using (FileStream fileStream = new FileStream(fontSizePath, FileMode.Open, FileAccess.Read))
                        {
                            ResourceDictionary fontSizeDictionary = XamlReader.Load(fileStream) as ResourceDictionary;
                            fontSizeDictionary.Source = new Uri(fontSizePath);
                            app.Resources.MergedDictionaries.Add(fontSizeDictionary);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                        LoadCustomDefaultFontSize(app);
                    }
                }
            }
            // Runs after every language, font and size dictionary is merged; any return value is
            // not used.
            LanguageHelper.GetCurrentLanguageResource();

        }

        /// <summary>
        /// Loads embedded en-US.xaml. If the custom list has an entry with SystemCode exactly "en"
        /// (case-sensitive), it also switches and saves the current culture so the next start uses
        /// English. Without such an entry the config is left unchanged, so the missing file is
        /// looked for again on the next start.
        /// </summary>
        private static void LoadCustomDefaultLanguage(Application app)
        {
            ResourceDictionary skin = new ResourceDictionary();
            skin.Source = new Uri($"pack://application:,,,/Localizations;component/Language/en-US.xaml");
            app.Resources.MergedDictionaries.Add(skin);

            var index = UserConfig.Instance.ExCultureInfos.FindIndex(o => string.Equals(o.SystemCode, "en"));
            if (index != -1)
            {
                UserConfig.Instance.CurrentCulture = "en";
                UserConfig.Instance.Save();
            }
        }

        /// <summary>
        /// Loads the embedded English font and saves "Font.En" onto the "en" entry, not onto the
        /// current culture's entry. If no "en" entry exists, nothing is saved.
        /// </summary>
        private static void LoadCustomDefaultFont(Application app)
        {
            ResourceDictionary skin = new ResourceDictionary();
            skin.Source = new Uri($"pack://application:,,,/Localizations;component/Font/Font.En.xaml");
            app.Resources.MergedDictionaries.Add(skin);

            var index = UserConfig.Instance.ExCultureInfos.FindIndex(o => string.Equals(o.SystemCode, "en"));
            if (index != -1)
            {
                UserConfig.Instance.ExCultureInfos[index].FontCode = "Font.En";
                UserConfig.Instance.Save();
            }
        }

        /// <summary>
        /// Loads the embedded English font size and saves "FontSize.En" onto the "en" entry only.
        /// Each of these helpers saves separately, so one start-up can save the config up to three
        /// times.
        /// </summary>
        private static void LoadCustomDefaultFontSize(Application app)
        {
            ResourceDictionary skin = new ResourceDictionary();
            skin.Source = new Uri($"pack://application:,,,/Localizations;component/FontSize/FontSize.En.xaml");
            app.Resources.MergedDictionaries.Add(skin);

            var index = UserConfig.Instance.ExCultureInfos.FindIndex(o => string.Equals(o.SystemCode, "en"));
            if (index != -1)
            {
                UserConfig.Instance.ExCultureInfos[index].FontSize = "FontSize.En";
                UserConfig.Instance.Save();
            }
        }
    }
}
