/*
 * Builds the tile list of the communication settings screen, keeps it current and opens the
 * matching settings window when a tile is clicked. A one-shot System.Threading.Timer fires right
 * after construction. Each callback rebuilds SystemShowSettings on the UI thread and then re-arms
 * the timer for one more run a second later, until OnClosed sets _IsClosed. Tiles for WLAN and
 * IEEE488 appear only when the communication API reports that hardware, so the list can grow or
 * shrink between refreshes. Click maps a tile's SettingPageCommand to a window, and most openers
 * rebuild the list once that window returns.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xmas12.Log;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 通讯设置 ViewModel
    /// </summary>
    public class CommSettingViewModel : WindowViewModelBase
    {
        #region Field

        /// <summary>
        /// The timer is created stopped and then started as a one-shot. It never gets a period, so
        /// RefreshData schedules each further run explicitly.
        /// </summary>
        private System.Threading.Timer _DataTimer;

        /// <summary>
        /// Set when the window closes, so the timer is not re-armed and goes with the view model.
        /// </summary>
        private bool _IsClosed;
        
        /// <summary>
        /// The delay in milliseconds between the end of one refresh and the start of the next.
        /// </summary>
        private int _OneSecondInterval = 1000;

        /// <summary>
        /// 系统设置列表
        /// </summary>
        private ObservableCollection<ShowSetting> _SystemShowSettings = new ObservableCollection<ShowSetting>();

        /// <summary>
        /// 页面头
        /// </summary>
        private string _Title;

        #endregion Field

        #region Property

        /// <summary>
        /// 页面头
        /// </summary>
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                SetProperty(ref _Title, value);
            }
        }
        /// <summary>
        /// 系统设置列表
        /// </summary>
        public ObservableCollection<ShowSetting> SystemShowSettings
        {
            get
            {
                return _SystemShowSettings;
            }
            set
            {
                SetProperty(ref _SystemShowSettings, value);
            }
        }

        /// <summary>
        /// 单击命令
        /// </summary>
        public ICommand ClickCommand { get; private set; }

        #endregion Property

        /// <summary>
        /// 构造方法
        /// </summary>
        public CommSettingViewModel()
        {
            ClickCommand = new RelayCommand<ShowSetting>(new Action<ShowSetting>(Click));
            var languageResource = LanguageHelper.LanguageResource;
            Title = CombineMultiLanguage(new List<string>()
                {
                    languageResource["Communcation"]
                });
            // Due time and period are both Infinite, so constructing the timer does not start it.
            _DataTimer = new System.Threading.Timer(new System.Threading.TimerCallback(RefreshData), null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            // A due time of zero with an infinite period fires the callback once, right away, on a
            // thread-pool thread. Because no period is set, runs cannot overlap.
            _DataTimer.Change(TimeSpan.Zero, System.Threading.Timeout.InfiniteTimeSpan);
            // Lets the base class rebuild the tiles on a theme change, so the names and icon keys
            // are created again.
            RefreshThemeAction = RefreshTheme;
        }

        #region Override

        private void RefreshData(object state) 
        {
            // The timer callback runs off the UI thread while SystemShowSettings is bound to the
            // view, so the rebuild is marshalled to the dispatcher. Invoke blocks until the
            // rebuild finishes, which keeps the re-arming below after it.
            Application.Current.Dispatcher.Invoke(() =>
            {
                RefreshShowContent();
            });
            // Schedules a single further run one interval from now, while the screen is open.
            if (!_IsClosed) _DataTimer.Change(_OneSecondInterval, System.Threading.Timeout.Infinite);
        }

        private void Click(ShowSetting obj)
        {
            // A command with no matching case falls through to default and does nothing. The
            // SettingPageCommand values come from the tiles built in RefreshShowContent.
            switch (obj.SettingPageCommand)
            {
                case SettingPageCommand.OpenNetwork1:
                    OpenNetwork1();
                    break;
                case SettingPageCommand.OpenNetwork2:
                    OpenNetwork2();
                    break;
                case SettingPageCommand.OpenRS232:
                    OpenRS232();
                    break;
                case SettingPageCommand.OpenCommunicationProtocol:
                    OpenCommunicationProtocol();
                    break;
                case SettingPageCommand.OpenWiFi:
                    OpenWiFi();
                    break;
                case SettingPageCommand.OpenBluetooth:
                    OpenBluetooth();
                    break;
                case SettingPageCommand.OpenIEEE488:
                    OpenIEEE488();
                    break;
                case SettingPageCommand.OpenCloudService:
                    OpenCloudService();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 更新显示内容
        /// </summary>
        private void RefreshShowContent()
        {
            var languageResource = LanguageHelper.LanguageResource;
            // WLAN counts as present only when the Wifi object exists and carries a non-empty
            // interface GUID.
            var isWlan = CommunicationAPI.Wifi != null && !String.IsNullOrEmpty(CommunicationAPI.Wifi.WlanInterfaceGuid);
            var isGpib = CommunicationAPI.GetGPIBInfo() != null;
            // The collection is cleared and refilled in place rather than replaced, so the bound
            // view keeps the same instance. Three tiles are always added, and WLAN and IEEE488
            // only when detected, giving three to five tiles.
            SystemShowSettings.Clear();
            // Line1 1
            SystemShowSettings.Add(new ShowSetting
            {
                Name = languageResource["Protocol"],
                Icon = "communicationProtocol_SysSet_DrawingImage",
                SettingPageCommand = SettingPageCommand.OpenCommunicationProtocol
            });

            // Line1 2
            SystemShowSettings.Add(new ShowSetting
            {
                Name = languageResource["Ethernet"],
                Icon = "ethernet_SysSet_DrawingImage",
                SettingPageCommand = SettingPageCommand.OpenNetwork1
            });
            // Line1 3
            SystemShowSettings.Add(new ShowSetting
            {
                Name = languageResource["RS232"],
                Icon = "rs232_SysSet_DrawingImage",
                SettingPageCommand = SettingPageCommand.OpenRS232
            });
            // Line1 4
            if (isWlan)
                SystemShowSettings.Add(new ShowSetting
                {
                    Name = languageResource["WLAN"],
                    Icon = "wlan_SysSet_DrawingImage",
                    SettingPageCommand = SettingPageCommand.OpenWiFi
                });
            // Line1 5
            if (isGpib)
                SystemShowSettings.Add(new ShowSetting
                {
                    Name = "IEEE488",
                    Icon = "IEEE488_SysSet_DrawingImage",
                    SettingPageCommand = SettingPageCommand.OpenIEEE488
                });
        }

        /// <summary>
        /// 换肤事件
        /// </summary>
        private void RefreshTheme()
        {
            RefreshShowContent();
        }
        #endregion Override
        /// <summary>
        /// 网络设置
        /// </summary>
        private void OpenNetwork1()
        {
            // Opens the first adapter reported by the communication API. With no adapter list, or
            // an empty one, the click does nothing.
            if (CommunicationAPI.NngEthernets != null)
            {
                if (CommunicationAPI.NngEthernets.Enthernets.Count > 0)
                {
                    var win = new EthernetWindow(CommunicationAPI.NngEthernets.Enthernets[0].AdapterName);
                    // Show is not modal, so the rebuild below runs at once rather than after the
                    // Ethernet window closes.
                    win.Show();
                    RefreshShowContent();
                }
            }
        }
        /// <summary>
        /// 网络设置
        /// </summary>
        private void OpenNetwork2()
        {
            if (CommunicationAPI.NngEthernets != null)
            {
                // Needs at least two adapters and uses the second one; with fewer, the click is
                // ignored.
                if (CommunicationAPI.NngEthernets.Enthernets.Count > 1)
                {
                    var win = new EthernetWindow(CommunicationAPI.NngEthernets.Enthernets[1].AdapterName);
                    win.Show();
                    RefreshShowContent();
                }
            }
        }
        /// <summary>
        /// 打开RS232
        /// </summary>
        private void OpenRS232()
        {
            var win = new RS232Window();
            // ShowDialog blocks until the RS232 window closes, and the list is rebuilt whatever
            // the dialog result.
            var result = win.ShowDialog();
            RefreshShowContent();
        }

        /// <summary>
        /// 打开通讯协议
        /// </summary>
        private void OpenCommunicationProtocol()
        {
            var win = new CommunicationProtocolWindow();
            // Unlike the other openers, no rebuild follows here; the timer picks up any change on
            // its next run.
            win.ShowDialog();
        }
        /// <summary>
        /// 打开WiFi设置
        /// </summary>
        private void OpenWiFi()
        {
            var win = new WifiWindow();
            var result = win.ShowDialog();
            RefreshShowContent();
        }

        /// <summary>
        /// 打开蓝牙设置
        /// </summary>
        private void OpenBluetooth()
        {
            var win = new BluetoothWindow();
            win.ShowDialog();
            RefreshShowContent();
        }

        /// <summary>
        /// 打开IEEE488设置
        /// </summary>
        private void OpenIEEE488()
        {
            var win = new IEEE488Window();
            win.ShowDialog();
            RefreshShowContent();
        }

        /// <summary>
        /// 打开云端服务设置
        /// </summary>
        private void OpenCloudService()
        {
        }

        public override void ControlCenter()
        {
            // Base handling runs first, and then the tiles are rebuilt at once instead of waiting
            // for the next timer tick.
            base.ControlCenter();
            RefreshShowContent();
        }

        public override void OnClosed(EventArgs e)
        {
            // The flag is set before base.OnClosed, so a callback that checks it afterwards does
            // not schedule another run. A callback already past its check can still re-arm the
            // timer one more time.
            _IsClosed = true;
            base.OnClosed(e);
        }
    }
}
