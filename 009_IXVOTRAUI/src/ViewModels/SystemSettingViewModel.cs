/*
 * Backs the top-level system settings menu: it builds eight localized tiles and, on a click, opens
 * the matching modal window. The tile list is rebuilt once that window closes, so the names follow
 * any language change made inside it. The control-setting entry picks a liquid or gas window
 * depending on the controller type. Control Center is overridden to play the key tone when enabled
 * and to open its own window.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.Generic;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class SystemSettingViewModel : WindowViewModelBase
    {


        /// <summary>
        /// Rebuilt as a new list after every dialog and on theme refresh.
        /// </summary>
        List<ShowSetting> _SystemShowSettings;
        /// <summary>
        /// 设置列表
        /// </summary>
        public List<ShowSetting> SystemShowSettings
        {
            get { return _SystemShowSettings; }
            set
            {
                SetProperty(ref _SystemShowSettings, value, nameof(SystemShowSettings));
            }
        }

        public ICommand ClickCommand { get; private set; }
        /// <summary>
        /// The owning window is stored before the command and tiles are built.
        /// </summary>
        public SystemSettingViewModel(SystemSettingWindow window)
        {
            this.systemSettingWindow = window;
            #region 命令

            ClickCommand = new RelayCommand<ShowSetting>(Click);
            #endregion
            // A theme change rebuilds the tiles from the current language resource.
            RefreshThemeAction = RefreshTheme;
            RefreshShowContent();
        }

        SystemSettingWindow systemSettingWindow;

        private void Click(ShowSetting obj)
        {
            // Each command maps to one opener, and anything else is ignored. Every command handled
            // here has a matching tile.
            switch (obj.SettingPageCommand)
            {
                case SettingPageCommand.OpenControlSetting:
                    OpenControlSetting();
                    break;
                case SettingPageCommand.OpenMeasureSetting:
                    OpenMeasureSetting();
                    break;
                case SettingPageCommand.OpenCommuncationSetting:
                    OpenCommuncationSetting();
                    break;
                case SettingPageCommand.OpenSystemService:
                    OpenSystemService();
                    break;
                case SettingPageCommand.OpenPersonalization:
                    OpenPersonalization();
                    break;
                case SettingPageCommand.OpenExpansionInterface:
                    OpenExpansionInterface();
                    break;
                case SettingPageCommand.OpenProductInformation:
                    OpenProductInformation();
                    break;
                case SettingPageCommand.OpenMaintenance:
                    OpenMaintenance();
                    break;
                default:
                    break;
            }
        }

        void RefreshShowContent()
        {
            Configuration.LanguageResource language = Configuration.LanguageHelper.LanguageResource;
            // Tiles appear in this order, which differs from the switch order; the order does not
            // affect dispatch.
            SystemShowSettings =
            [
                new ShowSetting { Name = language["ControlSetting"], Icon = "controlSetting_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.OpenControlSetting },
                new ShowSetting { Name = language["MeasureSetting"], Icon = "measureSetting_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.OpenMeasureSetting },
                new ShowSetting { Name = language["Personalization"], Icon = "personalization_SysSet_DrawingImage",SettingPageCommand = SettingPageCommand.OpenPersonalization},
                new ShowSetting { Name = language["Service"], Icon = "systemService_SysSet_DrawingImage",  SettingPageCommand = SettingPageCommand.OpenSystemService },
                new ShowSetting { Name = language["Communcation"], Icon = "commSetting_SysSet_DrawingImage",  SettingPageCommand = SettingPageCommand.OpenCommuncationSetting },
                new ShowSetting { Name = language["ExpansionInterface"], Icon = "expansionInterface_SysSet_DrawingImage",  SettingPageCommand = SettingPageCommand.OpenExpansionInterface },
                new ShowSetting { Name = language["Maintenance"], Icon = "maintenance_SysSet_DrawingImage",  SettingPageCommand = SettingPageCommand.OpenMaintenance },
                new ShowSetting { Name = language["Information"], Icon = "productInfo_SysSet_DrawingImage",  SettingPageCommand = SettingPageCommand.OpenProductInformation },


            ];
        }

        void RefreshTheme()
        {
            RefreshShowContent();
        }

        void OpenControlSetting()
        {
            // IsLiquidControl selects between the liquid and gas control setting windows; both
            // open modally.
            if (ControllerAPI.IsLiquidControl)
            {
                ControlSettingWindow dialog = new();
                _ = dialog.ShowDialog();
            }
            else
            {
                GasControlSettingWindow dialog = new();
                _ = dialog.ShowDialog();
            }

            // Rebuilt after the dialog closes, so any change made inside shows in the tile names.
            RefreshShowContent();
        }

        /// <summary>
        /// Like every opener below, this shows its window modally, waits until it closes, then
        /// rebuilds the tiles.
        /// </summary>
        void OpenMeasureSetting()
        {
            MeasureSettingWindow dialog = new();
            _ = dialog.ShowDialog();
            RefreshShowContent();
        }

        void OpenCommuncationSetting()
        {
            CommSettingWindow dialog = new();
            _ = dialog.ShowDialog();
            RefreshShowContent();
        }

        void OpenSystemService()
        {
            SystemServiceWindow dialog = new();
            _ = dialog.ShowDialog();
            RefreshShowContent();
        }

        void OpenPersonalization()
        {
            PersonalizationWindow dialog = new();
            _ = dialog.ShowDialog();
            RefreshShowContent();
        }

        void OpenMaintenance()
        {
            MaintenanceWindow dialog = new();
            _ = dialog.ShowDialog();
            RefreshShowContent();
        }

        void OpenExpansionInterface()
        {
            ExpansionInterfaceWindow dialog = new();
            _ = dialog.ShowDialog();
            RefreshShowContent();
        }

        void OpenProductInformation()
        {
            ProductInfoWindow dialog = new();
            _ = dialog.ShowDialog();
            RefreshShowContent();
        }

        /// <summary>
        /// Unlike SystemServiceViewModel, this override does not call base.ControlCenter.
        /// </summary>
        public override void ControlCenter()
        {
            // The tone plays before the window opens, and only when button tones are enabled in
            // the user configuration.
            if (UserConfig.Instance.IsEnableButtonTone) MaterialDesignThemesBase.SoundHelper.PlayKeyTone();
            ControlCenterWindow window = new();
            _ = window.ShowDialog();
            RefreshShowContent();
        }
    }
}
