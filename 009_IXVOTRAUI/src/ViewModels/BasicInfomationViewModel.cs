/*
 * Builds the basic-information menu as five localized items, each tagged with a SettingPageCommand
 * value, and routes a click on an item by that tag. The host and control-board entries open their
 * edit windows modally, so the click handler returns only after the window closes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.UI.Views;
using System.Collections.Generic;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 基本信息显示
    /// </summary>
    public class BasicInfomationViewModel : MasterStyle.WindowViewModelBase
    {
        /// <summary>
        /// 基本信息菜单项
        /// </summary>
        private List<ShowSetting> _BasicInfoItems;
        public List<ShowSetting> BasicInfoItems
        {
            get { return _BasicInfoItems; }
            set { SetProperty(ref _BasicInfoItems, value); }
        }

        /// <summary>
        /// 点击命令
        /// </summary>
        public ICommand ClickCommand { get; private set; }

        public BasicInfomationViewModel()
        {
            ClickCommand = new RelayCommand<ShowSetting>(Click);
            LanguageResource resource = LanguageHelper.LanguageResource;
            // Names are looked up in the language resource once, when the view model is
            // constructed, so they keep the language active at that moment.
            BasicInfoItems = new List<ShowSetting>
            {
                new ShowSetting() {Name = resource["Host"], SettingPageCommand =  SettingPageCommand.BasicInfoHost },
                new ShowSetting() {Name =resource["ProductInfo_ControlBoard"], SettingPageCommand =  SettingPageCommand.BasicInfoControlBoard },
                new ShowSetting() {Name =resource["RunningInfo_IPMH"], SettingPageCommand =  SettingPageCommand.BasicInfoPMH },
                new ShowSetting() {Name =resource["RunningInfo_IPML"], SettingPageCommand =  SettingPageCommand.BasicInfoPML },
                new ShowSetting() {Name =resource["BarometerModule"], SettingPageCommand =  SettingPageCommand.BasicInfoBaro }
            };
        }

        /// <summary>
        /// Dispatches on SettingPageCommand rather than on the item's name, so translating or
        /// renaming a name does not change which window opens.
        /// </summary>
        private void Click(ShowSetting obj)
        {
            switch (obj.SettingPageCommand)
            {
                case SettingPageCommand.BasicInfoHost:
                    {
                        // ShowDialog blocks until the window closes; its result is not used.
                        HostEditWindow window = new HostEditWindow();
                        window.ShowDialog();
                        break;
                    }
                case SettingPageCommand.BasicInfoControlBoard:
                    {
                        // The control-board window reads the serial number from the controller
                        // when its view model is built.
                        ControlBoardEditWindow window = new ControlBoardEditWindow();
                        window.ShowDialog();
                        break;
                    }
                case SettingPageCommand.BasicInfoPMH:
                    {
                        break;
                    }
                case SettingPageCommand.BasicInfoPML:
                    {
                        break;
                    }
                case SettingPageCommand.BasicInfoBaro:
                    {
                        break;
                    }
            }
        }
    }
}
