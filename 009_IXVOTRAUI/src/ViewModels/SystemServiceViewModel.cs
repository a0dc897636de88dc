/*
 * Backs the system service menu: it builds four localized tiles and, on a tile click, opens the
 * matching window. Calibration, advanced configuration, restore factory and configuration
 * management first show a password keyboard and continue only when it returns true. The entered
 * password is mapped to a role, which most of these pass to their window. Firmware update opens
 * without a password. The tile list is rebuilt from the current language on construction, on theme
 * refresh, on Control Center and after calibration.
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
    public class SystemServiceViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Built in the constructor from the System and Service language entries.
        /// </summary>
        string _Title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set
            {
                SetProperty(ref _Title, value, nameof(Title));

            }
        }



        /// <summary>
        /// Always replaced as a whole list, so the setter's notification is what refreshes the
        /// bound view.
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
        public SystemServiceViewModel()
        {
            #region 命令

            // The clicked tile itself is the command parameter.
            ClickCommand = new RelayCommand<ShowSetting>(Click);
            #endregion
            Configuration.LanguageResource language = Configuration.LanguageHelper.LanguageResource;
            Title = CombineMultiLanguage(new List<string> { language["System"], language["Service"] });
            // A theme change rebuilds the tiles, so the names are read again from the language
            // resource.
            RefreshThemeAction = RefreshTheme;
            RefreshShowContent();
        }

        private void Click(ShowSetting obj)
        {
            // Maintenance, battery management and unknown commands do nothing. Of the five
            // commands that open a window, only four have a tile in RefreshShowContent.
            switch (obj.SettingPageCommand)
            {
                case (SettingPageCommand.OpenSystemCalibration):
                    OpenSystemCalibration();
                    break;
                case SettingPageCommand.OpenAdvancedConfiguration:
                    OpenAdvancedConfiguration();
                    break;
                case SettingPageCommand.OpenRestoreFactory:
                    OpenRestoreFactory();
                    break;
                case SettingPageCommand.OpenFirmwareUpdate:
                    OpenFirmWareUpgrade();
                    break;
                case SettingPageCommand.OpenConfigurationManagement:
                    OpenConfigurationManagement();
                    break;
                case SettingPageCommand.OpenMaintenance:
                    break;
                case SettingPageCommand.OpenBatteryManagement:
                    break;
                default:
                    break;
            }
        }

        void RefreshShowContent()
        {
            Configuration.LanguageResource language = Configuration.LanguageHelper.LanguageResource;
            SystemShowSettings =
            [
                 new ShowSetting { Name = language["SystemCalibration"], Icon = "systemCalibration_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.OpenSystemCalibration },
                new ShowSetting { Name = language["AdvancedConfiguration"], Icon = "advancedConfiguration_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.OpenAdvancedConfiguration },
                new ShowSetting { Name = language["RestoreFactory"], Icon = "restoreFactory_SysSet_DrawingImage",  SettingPageCommand = SettingPageCommand.OpenRestoreFactory },
                new ShowSetting { Name = language["FirmwareUpdate"], Icon = "firmwareUpdate_SysSet_DrawingImage",  SettingPageCommand = SettingPageCommand.OpenFirmwareUpdate },

            ];
        }

        void RefreshTheme()
        {
            RefreshShowContent();
        }

        void OpenSystemCalibration()
        {
            // The keyboard writes the entered text here even when it is cancelled.
            var password = string.Empty;

            var passwordRet = OpenPasswordKeyboard(ref password);
            if (passwordRet == true)
            {
                // Calibration uses the calibration-role mapping, while advanced configuration and
                // configuration management use PasswordRole.
                var role = GetUserRole(password);
                SystemCalibrationWindow dialog = new(role);
                var ret = dialog.ShowDialog();
                if (ret != null && (bool)ret)
                {

                }
            }
            // Runs whether or not the password was accepted.
            RefreshShowContent();
        }

        void OpenAdvancedConfiguration()
        {
            var password = string.Empty;
            var language = Configuration.LanguageHelper.LanguageResource;
            var passwordRet = OpenPasswordKeyboard(ref password);
            if (passwordRet == true)
            {
                var role = GetPasswordRole(password);
                AdvancedConfigurationView dialog = new(role);
                _ = dialog.ShowDialog();
            }
        }

		void OpenRestoreFactory()
        {
            var password = string.Empty;

            var passwordRet = OpenPasswordKeyboard(ref password);
            if (passwordRet == true)
            {
                var role = GetUserRole(password);

                RestoreFactoryWindow dialog = new();
                _ = dialog.ShowDialog();
            }
        }

        void OpenFirmWareUpgrade()
        {
            // Opens directly, with no password prompt.
            FirmWareUpgradeWindow dialog = new();
            _ = dialog.ShowDialog();
        }

        void OpenConfigurationManagement()
        {
            var password = string.Empty;

            var passwordRet = OpenPasswordKeyboard(ref password);
            if (passwordRet == true)
            {
                var role = GetPasswordRole(password);

                ConfigurationManagementWindow dialog = new(role);
                _ = dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Passwords are compared in the order User, Manufacturer, Engineer, so the first match
        /// wins, and an unmatched password also yields User. Example: a password equal only to
        /// EngineerPassword gives Engineer.
        /// </summary>
        PasswordRole GetPasswordRole(string password)
        {
            var role = PasswordRole.User;
            if (password == SystemConfig.Instance.UserPassword)
                role = PasswordRole.User;
            else if (password == SystemConfig.Instance.ManufacturerPassword)
                role = PasswordRole.Manufacturer;
            else if (password == SystemConfig.Instance.EngineerPassword)
                role = PasswordRole.Engineer;

            return role;
        }

        /// <summary>
        /// Passes the configured password list and the error text to the keyboard. It returns the
        /// keyboard's dialog result and copies its ReturnValue into the ref argument.
        /// </summary>
        bool? OpenPasswordKeyboard(ref string strReturnValue)
        {
            var language = Configuration.LanguageHelper.LanguageResource;
            var password = language["Password"].ToString();
            var passwordlist = SystemConfig.Instance.Passwords;
            var error = language["PasswordIsError"];
            DigitalKeyboard passwowrdkeyboard = new(password, string.Empty, 0, false, true, passwordlist: passwordlist, showErrorInfo: true, errInfo: error);

            var ret = passwowrdkeyboard.ShowDialog();
            strReturnValue = passwowrdkeyboard.ReturnValue;

            return ret;
        }

        /// <summary>
        /// 获取密码对应权限
        /// </summary>
        /// <param name="password">密码</param>
        /// <returns>权限</returns>
        NngCalibrationRole GetUserRole(string password)
        {
            // Same order and fallback as GetPasswordRole, but producing the calibration role type.
            var role = NngCalibrationRole.User;

            if (password == SystemConfig.Instance.UserPassword)
                role = NngCalibrationRole.User;
            else if (password == SystemConfig.Instance.ManufacturerPassword)
                role = NngCalibrationRole.Manufacturer;
            else if (password == SystemConfig.Instance.EngineerPassword)
                role = NngCalibrationRole.Engineer;

            return role;
        }

        /// <summary>
        /// Runs the base behaviour, then rebuilds the tiles.
        /// </summary>
        public override void ControlCenter()
        {
            base.ControlCenter();
            RefreshShowContent();
        }

    }
}
