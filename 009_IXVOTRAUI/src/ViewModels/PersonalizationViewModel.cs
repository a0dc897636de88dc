/*
 * Shows the personalization menu as ShowSetting tiles, each with a localized name, an icon
 * resource key, and a SettingPageCommand, all built in RefreshShowContent. ClickCommand sends a
 * tile to its modal window. The tiles are rebuilt after the date/time and sound windows, and after
 * the language window only when it returns true, so captions follow the current language. The same
 * rebuild is wired to RefreshThemeAction and to ControlCenter. The rate and temperature helpers
 * fetch unit lists from ModuleAPI, fill a SelectUnitWindow with them, and send back a changed
 * selection, showing a message if that fails.
 */
using Configuration;
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 个性化窗口Viewmodel
    /// </summary>
    public class PersonalizationViewModel : WindowViewModelBase
    {
        /// <summary>
        /// 系统显示内容
        /// </summary>
        private List<ShowSetting> _SystemShowSettings;
        /// <summary>
        /// RefreshShowContent replaces this list as a whole instead of changing it in place, so
        /// SetProperty raises a change and the view rebinds.
        /// </summary>
        public List<ShowSetting> SystemShowSettings
        {
            get => _SystemShowSettings;
            set
            {
                SetProperty(ref _SystemShowSettings, value);
            }
        }

        /// <summary>
        /// 自定义按钮点击命令
        /// </summary>
        public ICommand ClickCommand { get; private set; }

        public PersonalizationViewModel()
        {
            ClickCommand = new RelayCommand<ShowSetting>(Click);
            RefreshShowContent();
            // RefreshThemeAction is inherited from WindowViewModelBase; assigning it here routes
            // that callback to a rebuild of the tiles.
            RefreshThemeAction = RefreshTheme;
        }

        /// <summary>
        /// 自定义按钮点击逻辑
        /// </summary>
        /// <param name="obj"></param>
        private void Click(ShowSetting obj)
        {
            // A null tile throws NullReferenceException. Commands without a case fall to default
            // and are ignored.
            switch (obj.SettingPageCommand)
            {
                case SettingPageCommand.OpenDateTime:
                    OpenDateTime();
                    break;
                case SettingPageCommand.Display:
                    OpenDisplay();
                    break;
                case SettingPageCommand.OpenSound:
                    OpenSound();
                    break;
                case SettingPageCommand.OpenLanguage:
                    OpenLanguage();
                    break;
                case SettingPageCommand.SystemUnit:
                    OpenSystemUnit();
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// 打开自定义压力单位界面
        /// </summary>
        private void OpenCustomPressureUnit()
        {
            CustomUnitWindow customUnitWindow = new CustomUnitWindow();
            // The dialog result is not used.
            bool? result = customUnitWindow.ShowDialog();
        }

        /// <summary>
        /// 打开速率单位切换界面
        /// </summary>
        private void OpenVelocityUnit()
        {
            // A null reply skips the dialog entirely.
            NngUnits nngUnits = IXVOTRA.NngClient.API.Module.ModuleAPI.GetRateUnits();
            if (nngUnits != null)
            {
                SelectUnitWindow selectWindow = new SelectUnitWindow(string.Empty, int.MinValue, true);
                // The as cast yields null if the window's view model is another type, in which
                // case the GetUnitColor call below throws.
                SelectUnitViewModel viewModel = selectWindow._ViewModel as SelectUnitViewModel;
                List<UnitDataInfo> list = new List<UnitDataInfo>();
                for (int i = 0; i < nngUnits.Units.Count; i++)
                {
                    // A row is checked when its Id equals SelectedUnitId. Its colour comes from
                    // GetUnitColor using the custom flag, and its enabled state comes from the
                    // unit's Enable flag.
                    list.Add(new UnitDataInfo() { Id = nngUnits.Units[i].Id, Unit = nngUnits.Units[i].Name, IsChecked = (nngUnits.SelectedUnitId == nngUnits.Units[i].Id), IsEnabled = nngUnits.Units[i].Enable, IsCustom = nngUnits.Units[i].IsCustomized, Color = viewModel.GetUnitColor(nngUnits.Units[i].IsCustomized) });
                }
                viewModel.IsShowCustomUnitButton = false;
                viewModel.IsShowPagingButton = false;
                viewModel.ShowDatas = new ObservableCollection<UnitDataInfo>(list);
                // The nullable ShowDialog result is cast straight to bool.
                bool result = (bool)selectWindow.ShowDialog();
                if (result)
                {
                    int s = viewModel.SelectUnitID;
                    // Only a changed selection is sent, with the Id passed as its decimal string,
                    // so 7 becomes "7". A failed set shows a Save/Failed message.
                    if (s != nngUnits.SelectedUnitId)
                    {


                        bool resultSet = IXVOTRA.NngClient.API.Module.ModuleAPI.SetRateUnits(s.ToString());
                        if (!resultSet)
                        {
                            InformationDialog informationWindow = new InformationDialog(LanguageHelper.LanguageResource["Tip"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { LanguageHelper.LanguageResource["Save"], LanguageHelper.LanguageResource["Failed"] }), true);
                            informationWindow.ShowDialog();
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 打开温度单位切换界面
        /// </summary>
        private void OpenTemperatureUnit()
        {
            // This follows the same flow as the rate units, but uses GetTUnits and SetTUnits.
            NngUnits nngUnits = IXVOTRA.NngClient.API.Module.ModuleAPI.GetTUnits();
            if (nngUnits != null)
            {
                SelectUnitWindow selectWindow = new SelectUnitWindow(string.Empty, int.MinValue, true);
                SelectUnitViewModel viewModel = selectWindow._ViewModel as SelectUnitViewModel;
                List<UnitDataInfo> list = new List<UnitDataInfo>();
                for (int i = 0; i < nngUnits.Units.Count; i++)
                {
                    list.Add(new UnitDataInfo() { Id = nngUnits.Units[i].Id, Unit = nngUnits.Units[i].Name, IsChecked = (nngUnits.SelectedUnitId == nngUnits.Units[i].Id), IsEnabled = nngUnits.Units[i].Enable, IsCustom = nngUnits.Units[i].IsCustomized, Color = viewModel.GetUnitColor(nngUnits.Units[i].IsCustomized) });
                }
                viewModel.IsShowCustomUnitButton = false;
                viewModel.IsShowPagingButton = false;
                viewModel.ShowDatas = new ObservableCollection<UnitDataInfo>(list);
                bool result = (bool)selectWindow.ShowDialog();
                if (result)
                {
                    int s = viewModel.SelectUnitID;
                    if (s != nngUnits.SelectedUnitId)
                    {


                        bool resultSet = IXVOTRA.NngClient.API.Module.ModuleAPI.SetTUnits(s.ToString());
                        if (!resultSet)
                        {
                            InformationDialog informationWindow = new InformationDialog(LanguageHelper.LanguageResource["Tip"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { LanguageHelper.LanguageResource["Save"], LanguageHelper.LanguageResource["Failed"] }), true);
                            informationWindow.ShowDialog();
                        }
                    }

                }
            }
        }
        /// <summary>
        /// 打开时间设置窗口
        /// </summary>
        private void OpenDateTime()
        {
            var win = new SystemTimeSettingWindow();
            var result = win.ShowDialog();
            // The tiles are rebuilt whatever the dialog returned.
            RefreshShowContent();
        }
        /// <summary>
        /// 打开亮度调节界面
        /// </summary>
        private void OpenDisplay()
        {
            var win = new DisplayWindow();
            win.ShowDialog();
        }

        /// <summary>
        /// 打开音量调节界面
        /// </summary>
        private void OpenSound()
        {
            var win = new VoiceWindow();
            var result = win.ShowDialog();
            RefreshShowContent();
        }
        /// <summary>
        /// 打开语言界面
        /// </summary>
        private void OpenLanguage()
        {
            var win = new LanguageWindow();
            var result = win.ShowDialog();
            // Only a true result rebuilds, which matches LanguageViewModel.GoBack closing with
            // true.
            if (result.HasValue && result.Value == true)
            {
                RefreshShowContent();
            }
        }
        /// <summary>
        /// 打开系统单位窗口
        /// </summary>
        private void OpenSystemUnit()
        {
            var win = new SystemUnitWindow();
            win.ShowDialog();
        }
        private void RefreshShowContent()
        {
            LanguageResource language = LanguageHelper.LanguageResource;
            // Names are read from LanguageHelper.LanguageResource at call time, which is why
            // rebuilding picks up a changed language. The date/time tile joins two resources
            // through CombineMultiLanguage.
            SystemShowSettings = new List<ShowSetting>()
            {
                new ShowSetting(){Name=CombineMultiLanguage(new List<string>(){ language["Date"], language["Time"] }),Icon="date_SysSet_DrawingImage", SettingPageCommand=SettingPageCommand.OpenDateTime },
                new ShowSetting(){Name=language["Display"],Icon="personalization_display_DrawingImage", SettingPageCommand=SettingPageCommand.Display},
                new ShowSetting(){Name=language["Sound"],Icon="sound_SysSet_DrawingImage",SettingPageCommand=SettingPageCommand.OpenSound},
                new ShowSetting(){Name=language["Language"],Icon="language_SysSet_DrawingImage",SettingPageCommand=SettingPageCommand.OpenLanguage},
                new ShowSetting(){Name=language["SystemUnit"],Icon="systemUnit_SysSet_DrawingImage",SettingPageCommand=SettingPageCommand.SystemUnit},
            };
        }
        private void RefreshTheme()
        {
            RefreshShowContent();
        }
        public override void ControlCenter()
        {
            // The base behaviour runs first, then the tiles are rebuilt.
            base.ControlCenter();
            RefreshShowContent();
        }
    }
}
