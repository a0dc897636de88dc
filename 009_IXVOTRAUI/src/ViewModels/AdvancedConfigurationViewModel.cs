/*
 * Builds the role-dependent list of tiles for the advanced configuration page and opens the
 * matching modal window when a tile is clicked. The constructor stores the role before it calls
 * RefreshMenuContent, because both the tile list and several of the dialogs read _Role. Each tile
 * is a ShowSetting, and Click switches on its SettingPageCommand, so a tile does something only if
 * Click has a case for that command. Every window is opened with ShowDialog, so the page waits
 * until the dialog closes.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.Generic;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class AdvancedConfigurationViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Backing list for the tiles. It stays null until RefreshMenuContent assigns it. The list
        /// is replaced as a whole rather than edited in place, so SetProperty raises the change
        /// notification that rebinds the view.
        /// </summary>
        private List<ShowSetting>? _AdvancedConfigItems;
        public List<ShowSetting>? AdvancedConfigItems
        {
            get => _AdvancedConfigItems;
            set => SetProperty(ref _AdvancedConfigItems, value);
        }

        public ICommand ClickCommand { get; private set; }

        /// <summary>
        /// Public mutable field that defaults to User and is overwritten in the constructor. It
        /// decides which tiles appear, and it is passed on to the config browse and configuration
        /// management windows.
        /// </summary>
        public PasswordRole _Role = PasswordRole.User;

        public AdvancedConfigurationViewModel(PasswordRole role)
        {
            // Created before the menu is built, so the command exists when the view binds to it.
            // Its parameter is the clicked ShowSetting.
            ClickCommand = new RelayCommand<ShowSetting>(Click);
            _Role = role;
            RefreshMenuContent();
        }

        private void RefreshMenuContent()
        {
            // Tile names are looked up in the language resource that is current when this method
            // runs.
            var lang = LanguageHelper.LanguageResource;
            switch (_Role)
            {
                // The User role gets two tiles: configuration management and remote desktop
                // sharing.
                case PasswordRole.User:
                    AdvancedConfigItems = new List<ShowSetting>()
                    {
                        new ShowSetting(){
                            Name =lang["ConfigurationManagement"],
                            Icon="configurationManagement_Advanced_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenConfigurationManagement
                        },
                        new ShowSetting(){
                            Name =lang["RemoteDesktopSharing"],
                            Icon="remoteDesktopSharing_Advanced_DrawingImage",
                            SettingPageCommand = SettingPageCommand.RemoteDesktopSharing
                        }
                    };
                    break;
                // The Manufacturer and Engineer cases build identical six-tile lists, so changing
                // one role's menu means editing its case separately.
                case PasswordRole.Manufacturer:
                    AdvancedConfigItems = new List<ShowSetting>()
                    {
                        new ShowSetting(){
                            Name =lang["ConfigurationManagement"],
                            Icon="configurationManagement_Advanced_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenConfigurationManagement
                        },
                        new ShowSetting(){
                            Name =lang["ControlParameterEdit"],
                            Icon="paramEdit_Advanced_DrawingImage",
                            SettingPageCommand = SettingPageCommand.ControlParameterEdit
                        },
                        new ShowSetting(){
                            Name =lang["BasicInfoEdit"],
                            Icon="productInfoEdit_Advanced_DrawingImage",
                            SettingPageCommand = SettingPageCommand.BasicInfoEdit
                        },
                        new ShowSetting(){
                            Name =lang["ConfigFileEdit"],
                            Icon="configFileEdit_Advanced_DrawingImage",
                            SettingPageCommand = SettingPageCommand.ConfigFileEdit
                        },
                        new ShowSetting(){
                            Name =lang["ProductAuthorizationManagement"],
                            Icon="productAuthorization_Advanced_DrawingImage",
                            SettingPageCommand = SettingPageCommand.ConfigAuthorization
                        },
                        new ShowSetting(){
                            Name =lang["RemoteDesktopSharing"],
                            Icon="remoteDesktopSharing_Advanced_DrawingImage",
                            SettingPageCommand = SettingPageCommand.RemoteDesktopSharing
                        }
                    };
                    break;
                case PasswordRole.Engineer:
                    AdvancedConfigItems = new List<ShowSetting>()
                    {
                        new ShowSetting(){
                            Name =lang["ConfigurationManagement"],
                            Icon="configurationManagement_Advanced_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenConfigurationManagement
                        },
                        new ShowSetting(){
                            Name =lang["ControlParameterEdit"],
                            Icon="paramEdit_Advanced_DrawingImage",
                            SettingPageCommand = SettingPageCommand.ControlParameterEdit
                        },
                        new ShowSetting(){
                            Name =lang["BasicInfoEdit"],
                            Icon="productInfoEdit_Advanced_DrawingImage",
                            SettingPageCommand = SettingPageCommand.BasicInfoEdit
                        },
                        new ShowSetting(){
                            Name =lang["ConfigFileEdit"],
                            Icon="configFileEdit_Advanced_DrawingImage",
                            SettingPageCommand = SettingPageCommand.ConfigFileEdit
                        },
                        new ShowSetting(){
                            Name =lang["ProductAuthorizationManagement"],
                            Icon="productAuthorization_Advanced_DrawingImage",
                            SettingPageCommand = SettingPageCommand.ConfigAuthorization
                        },
                        new ShowSetting(){
                            Name =lang["RemoteDesktopSharing"],
                            Icon="remoteDesktopSharing_Advanced_DrawingImage",
                            SettingPageCommand = SettingPageCommand.RemoteDesktopSharing
                        }
                    };
                    break;
                // Any other role leaves AdvancedConfigItems unchanged, which is null right after
                // construction.
                default:
                    break;
            }
        }


        private void Click(ShowSetting obj)
        {
            // A command that has no case here does nothing.
            switch (obj.SettingPageCommand)
            {
                case SettingPageCommand.UnitCollectionConfig:
                    UnitCollectionConfigWindow? unitCollectionConfigWindow = new UnitCollectionConfigWindow();
                    unitCollectionConfigWindow.ShowDialog();
                    break;
                case SettingPageCommand.BasicInfoEdit:
                    BasicInfomationWindow? basicInfomationWindow = new BasicInfomationWindow();
                    basicInfomationWindow.ShowDialog();
                    break;
                case SettingPageCommand.ControlParameterEdit:
                    // This role check does not depend on the menu: a User role returns before the
                    // window is created, even if a tile with this command is clicked.
                    if (_Role == PasswordRole.User)
                        return;
                    ControlParameterEditWindow? controlParameterEditWindow = new ControlParameterEditWindow();
                    controlParameterEditWindow.ShowDialog();
                    break;
                case SettingPageCommand.ConfigFileEdit:
                    ConfigFileEdit();
                    break;
                case SettingPageCommand.ConfigAuthorization:
                    AuthorizationEditWindow? authorizationEditWindow = new AuthorizationEditWindow();
                    authorizationEditWindow.ShowDialog();
                    break;
                case SettingPageCommand.ScreenTest:
                    // Starts the screen check through ScreenCheckAPI directly, without opening a
                    // window.
                    ScreenCheckAPI.StartUpScreenCheck();
                    break;
                case SettingPageCommand.OpenConfigurationManagement:
                    OpenConfigurationManagement();
                    break;
                case SettingPageCommand.RemoteDesktopSharing:
                    OpenRemoteDesktopSharing();
                    break;
            }
        }

        private void ConfigFileEdit()
        {
            // Passes the role, ConfigType.CurrentConfig, an empty string and true to the browse
            // view model. The title is set after the window is constructed, so it shows the
            // localized "ConfigFileEdit" text.
            ConfigBrowseWindow? configBrowseWindow = new ConfigBrowseWindow(new ConfigBrowseViewModel(_Role, ConfigType.CurrentConfig, string.Empty, true));
            configBrowseWindow.Title = LanguageHelper.LanguageResource["ConfigFileEdit"];
            configBrowseWindow.ShowDialog();
        }

        private void OpenConfigurationManagement()
        {
            // The current role is handed to the management window's constructor.
            ConfigurationManagementWindow configurationManagementWindow = new ConfigurationManagementWindow(_Role);
            configurationManagementWindow.ShowDialog();
        }

        private void OpenRemoteDesktopSharing()
        {
            // Opened without a role argument, unlike configuration management.
            RemoteDesktopSharingWindow remoteDesktopSharingWindow = new RemoteDesktopSharingWindow();
            remoteDesktopSharingWindow.ShowDialog();
        }
    }
}
