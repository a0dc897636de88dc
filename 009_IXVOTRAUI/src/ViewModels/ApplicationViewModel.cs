/*
 * Builds the tile list for the application page from the current language resources, and opens a
 * modal tool window when a tile is clicked. ClickCommand hands the clicked ShowSetting to Click,
 * which switches on its SettingPageCommand to open the matching window. After each modal window
 * closes, RefreshShowContent rebuilds the list so that text changed in the meantime appears. The
 * theme refresh action and ControlCenter rebuild the list the same way.
 */
using Configuration;
using CommunityToolkit.Mvvm.Input;
using MaterialDesignThemesBase;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 应用视图模型
    /// </summary>
    public class ApplicationViewModel : WindowViewModelBase
    {
        private ApplicationWindow applicationWindow;

        public ApplicationViewModel(ApplicationWindow window)
        {
            applicationWindow = window;

            // The binding must pass a non-null ShowSetting as the command parameter, because Click
            // reads its SettingPageCommand without a check.
            ClickCommand = new RelayCommand<ShowSetting>(Click);

            //主题刷新
            RefreshThemeAction = new Action(RefreshTheme);

            // The list is built here so the page has its tiles before the view first binds.
            RefreshShowContent();
        }

        private List<ShowSetting> _SystemShowSettings;
        /// <summary>
        /// 应用页面
        /// </summary>
        public List<ShowSetting> SystemShowSettings
        {
            get { return _SystemShowSettings; }
            set { SetProperty(ref _SystemShowSettings, value); }
        }

        public ICommand ClickCommand { get; private set; }

        private void Click(ShowSetting obj)
        {
            // A command value with no matching case does nothing.
            switch (obj.SettingPageCommand)
            {
                case SettingPageCommand.OpenAutoStepTest:
                    OpenAutoStepTest();
                    break;
                case SettingPageCommand.OpenPressureSwitchTest:
                    OpenPressureSwitchTest();
                    break;
                case SettingPageCommand.OpenPressureUnitConversion:
                    OpenPressureUnitConversion();
                    break;
                case SettingPageCommand.OpenPressureLeakTest:
                    OpenPressureLeakTest();
                    break;
            }
        }

        private void OpenAutoStepTest()
        {
            AutoStepWindow window = new AutoStepWindow();
            // ShowDialog blocks until the window closes, so the rebuild below runs only after the
            // user is done with the tool.
            window.ShowDialog();
            RefreshShowContent();
        }

        private void OpenPressureSwitchTest()
        {
            PressureSwitchWindow window = new PressureSwitchWindow();
            window.ShowDialog();
            RefreshShowContent();
        }

        private void OpenPressureUnitConversion()
        {
            PressureUnitConversionWindow window = new PressureUnitConversionWindow();
            window.ShowDialog();
            RefreshShowContent();
        }

        private void OpenPressureLeakTest()
        {
            PressureLeakWindow window = new PressureLeakWindow();
            window.ShowDialog();
            RefreshShowContent();
        }

        private void RefreshShowContent()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            // Each call assigns a new list instance, and SetProperty compares by reference, so
            // PropertyChanged is always raised and the view rebinds.
            SystemShowSettings = new List<ShowSetting>()
            {
                new ShowSetting()
                {
                    // Name is looked up once, when the list is built, so a language change shows
                    // only after the next rebuild.
                    Name = languageResource["PressureUnitConversion"], Icon = "pressureUnitConversion_Application_DrawingImage",SettingPageCommand =SettingPageCommand.OpenPressureUnitConversion
                },
                new ShowSetting()
                {
                    Name = languageResource["PressureSwitchTest"], Icon = "Application_PressureSwitchTest_DrawingImage",SettingPageCommand =SettingPageCommand.OpenPressureSwitchTest
                },
                new ShowSetting()
                {
                   Name = languageResource["AutoStepTest"], Icon = "autoStepTest_Application_DrawingImage",SettingPageCommand = SettingPageCommand.OpenAutoStepTest
                }
            };
        }

        private void RefreshTheme()
        {
            // Theme changes reuse the same full rebuild rather than editing the existing entries.
            RefreshShowContent();
        }

        public override void ControlCenter()
        {
            // The key tone plays only when the user configuration enables button tones.
            if (UserConfig.Instance.IsEnableButtonTone)
                SoundHelper.PlayKeyTone();
            ControlCenterWindow window = new ControlCenterWindow();
            window.ShowDialog();
            RefreshShowContent();
        }

        public override void SystemSettings()
        {
            //进入系统设置界面
            SystemSettingWindow settingWindow = new SystemSettingWindow();
            // ShowDialog returns a nullable bool, which is true only when the window set its
            // DialogResult to true.
            var dialogResult = settingWindow.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
            }
        }
    }
}
