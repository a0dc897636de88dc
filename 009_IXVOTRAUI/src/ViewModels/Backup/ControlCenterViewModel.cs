/*
 * Drives a control center panel: clock text, wired and wireless network status, volume, backlight
 * brightness, light or dark theme, a live warning list, and commands that open settings windows,
 * lock the screen or restart. The constructor starts a one-shot thread-pool timer that re-arms
 * itself every 300 ms until the cancellation token is cancelled. It also reads the current
 * network, volume and brightness, and subscribes to static CommunicationAPI and SystemAPI events
 * that push later changes into the bound properties. Volume and brightness go to
 * PersonalizationAPI; volume and theme choices are also saved to UserConfig. GoBack and LockScreen
 * unsubscribe those events before asking to close.
 */
using CommunityToolkit.Mvvm.Input;
using Framework;
using ICSharpCode.SharpZipLib.Zip;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Properties;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO.Ports;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Collections.ObjectModel;
using Configuration;

using System.Threading.Tasks;
using System.Windows;

using Xmas12.DotNetEx;
using Xmas12.DotNetEx.Time;
using Xmas12.OS.Command;
using Xmas12.OS.Linux;
using Xmas12.Log;
using Xmas12.OS.Windows;
using Xmas12.OS.Native;
using Xmas12.DotNetEx.Compression;
using System.Windows.Input;
using LiveChartsCore.Defaults;

using System.Diagnostics;
using IXVOTRA.NngComm.BusinessModel.Notify;
using IXVOTRA.NngComm.BusinessModel.SysData.NngExceptions;
using Xmas12.DotNetEx.Compression.Files;
using IXVOTRA.Common.Mesage;


using IXVOTRA.NngClient.DataCenter.Entities;
using Xmas12.Core.Extend;
using IXVOTRA.DataCenter.DTO;

using Debug = System.Diagnostics.Debug;
using System.Windows.Threading;
using IXVOTRA.NngClient.Model;
using System.Globalization;
using IXVOTRA.UI.ViewModels.Backup;

namespace IXVOTRA.UI.ViewModels.Backup
{
    /// <summary>
    /// 控制中心
    /// </summary>
    public class ControlCenterViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Cancelled by GoBack and WindowQuit. RefreshTime checks it before re-arming the timer, so
        /// cancelling ends the clock loop.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// One-shot timer: created disarmed, started once in the constructor, and re-armed by
        /// RefreshTime after each tick.
        /// </summary>
        Timer _SystemTimeTimer;

        /// <summary>
        /// Delay in milliseconds before the next clock refresh, used as the timer's due time. With
        /// a period of -1, each arming fires only once.
        /// </summary>
        int _OneSecondInterval = 300;

        #region Notification


        private readonly int _volumeSpan = 10;// 音量每次调节范围
        private readonly int _lightSpan = 10; // 亮度每次调节范围



        #endregion

        #region Item Property

        /// <summary>
        /// Loaded from UserConfig in the constructor and changed by EditTheme; it decides which
        /// image keys RefreshThemeSource picks.
        /// </summary>
        public ThemeType CurrentTheme { get; set; } = ThemeType.Light;

        private string _CurrentTime; // 当前时间
        private string _CurrentDate; // 当前日期

        private string _IpAddress; // IP地址

        /// <summary>
        /// Image resource keys. Only one of the pair carries "Open", marking the active theme; the
        /// starting pair matches the Light default of CurrentTheme.
        /// </summary>
        private string _LightThemeSource = "lightTheme_Open_DrawingImage";
        public string LightThemeSource
        {
            get { return _LightThemeSource; }
            set { SetProperty(ref _LightThemeSource, value); }
        }
        private string _DarkThemeSource = "darkTheme_Close_DrawingImage";
        public string DarkThemeSource
        {
            get { return _DarkThemeSource; }
            set { SetProperty(ref _DarkThemeSource, value); }
        }


        /// <summary>
        /// Kept in step with the live diagnosis list by exception code; its contents are changed
        /// only on the UI dispatcher.
        /// </summary>
        private ObservableCollection<SystemWarningInfo> _ItemInfoList = new ObservableCollection<SystemWarningInfo>();
        /// <summary>
        /// 警告信息集
        /// </summary>
        public ObservableCollection<SystemWarningInfo> ItemInfoList
        {
            get { return _ItemInfoList; }
            set { SetProperty(ref _ItemInfoList, value, nameof(ItemInfoList)); }
        }

        /// <summary>
        /// 当前时间
        /// </summary>
        public string CurrentTime
        {
            get => _CurrentTime;
            set { SetProperty(ref _CurrentTime, value); }
        }

        /// <summary>
        /// 当前日期
        /// </summary>
        public string CurrentDate
        {
            get => _CurrentDate;
            set { SetProperty(ref _CurrentDate, value); }
        }

        /// <summary>
        /// IP地址
        /// </summary>
        public string IpAddress
        {
            get => _IpAddress;
            set
            {
                if (SetProperty(ref _IpAddress, value))
                {
                    if (string.IsNullOrEmpty(IpAddress))
                    {
                        IpAddress = "0.0.0.0";
                    }

                }
            }
        }

        /// <summary>
        /// 0 when the first adapter is IP-enabled, 1 when it is not, and 2 when reading the adapter
        /// fails; starts at 0.
        /// </summary>
        private int _CurrentInternetStatus = 0;
        public int CurrentInternetStatus
        {
            get => _CurrentInternetStatus;
            set
            {
                SetProperty(ref _CurrentInternetStatus, value);
            }
        }


        private int _VolumeSize;
        public int VolumeSize
        {
            get => _VolumeSize;
            // Every real change is pushed to the device through SetVoice, and assigning the same
            // value does nothing. So the constructor's read-back value is written to the device
            // again when it differs from 0.
            set
            {
                if (SetProperty(ref _VolumeSize, value))
                {
                    SetVoice(value);
                }
            }
        }

        private int _currentBrightness;
        public int CurrentBrightness
        {
            get => _currentBrightness;
            // The device is set first, and the field changes only if SetBackLightBrightness
            // reports success, so a rejected value leaves the old brightness shown. Values use the
            // 0 to 100 scale that SetBackLightBrightness maps to the device range.
            set
            {
                if (_currentBrightness != value)
                {
                    int brightness = value;
                    bool res = SetBackLightBrightness(brightness);
                    if (res)
                    {
                        SetProperty(ref _currentBrightness, brightness);
                    }
                }
            }
        }

        private bool _WiFiIsConnected;
        public bool WiFiIsConnected { get => _WiFiIsConnected; set => SetProperty(ref _WiFiIsConnected, value); }

        private string _WifiName;
        public string WifiName
        {
            get => _WifiName;
            set { SetProperty(ref _WifiName, value); }
        }

        /// <summary>
        /// Image key; it stays on the closed icon until the wifi handler sets it.
        /// </summary>
        private string _WiFiSignalStrength = "wifi_Close_DrawingImage";
        public string WiFiSignalStrength
        {
            get => _WiFiSignalStrength;
            set => SetProperty(ref _WiFiSignalStrength, value);
        }

        private string _WifiIp;
        public string WifiIp
        {
            get => _WifiIp;
            set { SetProperty(ref _WifiIp, value); }
        }


        /// <summary>
        /// 窗口退出按钮
        /// </summary>
        public ICommand WindowQuitCommand { get; private set; }
        /// <summary>
        /// 编辑主题
        /// </summary>
        public ICommand EditThemeCommand { get; private set; }
        /// <summary>
        /// 测试窗口按钮
        /// </summary>
        public ICommand TestWindowCommand { get; private set; }
        /// <summary>
        /// 记录时间命令
        /// </summary>
        public ICommand OpenDateCommand { get; private set; }

        /// <summary>
        /// 打开网络命令
        /// </summary>
        public ICommand OpenInternetCommand { get; private set; }

        public ICommand OpenInternet2Command { get; private set; }


        /// <summary>
        /// Takes an absolute target value, unlike the Up and Down commands, which move by a fixed
        /// step.
        /// </summary>
        public RelayCommand<int> ControlVoiceCommand { get; set; }

        public RelayCommand<int> ControlLightCommand { get; set; }

        /// <summary>
        /// 减音量
        /// </summary>
        public ICommand DownVolumeCommand { get; private set; }
        /// <summary>
        /// 加音量
        /// </summary>
        public ICommand UpVolumeCommand { get; private set; }
        /// <summary>
        /// 减亮度
        /// </summary>
        public ICommand DownLightCommand { get; private set; }
        /// <summary>
        /// 加亮度
        /// </summary>
        public ICommand UpLightCommand { get; private set; }

        /// <summary>
        /// 记录通知命令
        /// </summary>
        public ICommand ViewHistoricalNotificationsCommand { get; private set; }
        /// <summary>
        /// 锁屏按钮
        /// </summary>
        public ICommand LockScreenCommand { get; private set; }

        /// <summary>
        /// 打开wifi按钮
        /// </summary>
        public ICommand OpenWifiCommand { get; private set; }
        


        #endregion

        #region Constructor

        public ControlCenterViewModel()
        {
            // Created before the timer so that the first tick, which fires immediately, finds an
            // active token and re-arms.
            _cancellationTokenSource = new CancellationTokenSource();
            _SystemTimeTimer = new Timer(RefreshTime, null, Timeout.Infinite, Timeout.Infinite);
            // Due time zero with an infinite period fires RefreshTime once, straight away; the 300
            // ms loop comes from RefreshTime re-arming itself.
            _SystemTimeTimer.Change(TimeSpan.Zero, Timeout.InfiniteTimeSpan);

            // The current snapshot is applied before subscribing, so the network state shows
            // without waiting for the next event.
            RefreshEthernetStatus(CommunicationAPI.NngEthernets);
            CommunicationAPI.NngEthernetsReceived += RefreshEthernetStatus;

            // Reading the device runs the VolumeSize setter, which writes the value back when it
            // differs from the starting 0.
            VolumeSize = GetVoice();
            // If the read value differs from 0, the setter writes it back through the mapping. For
            // example, a device value of 39 reads as 32 and is written back as 38, because both
            // directions use integer division.
            CurrentBrightness = GetBackLightBrightness();

            WindowQuitCommand = new RelayCommand(WindowQuit);
            EditThemeCommand = new RelayCommand<string>(EditTheme);
            TestWindowCommand = new RelayCommand(TestWindow);
            OpenDateCommand = new RelayCommand(OpenDate);
            OpenInternetCommand = new RelayCommand(OpenInternet);
            OpenInternet2Command = new RelayCommand(OpenInternet2);

            ControlVoiceCommand = new RelayCommand<int>(ControlVoice);
            ControlLightCommand = new RelayCommand<int>(ControlLight);

            DownVolumeCommand = new RelayCommand(DownVolume);
            UpVolumeCommand = new RelayCommand(UpVolume);
            DownLightCommand = new RelayCommand(DownLight);
            UpLightCommand = new RelayCommand(UpLight);

            ViewHistoricalNotificationsCommand = new RelayCommand(ViewHistoricalNotifications);
            LockScreenCommand = new RelayCommand(LockScreen);

            OpenWifiCommand = new RelayCommand(OpenWifi);

            // CurrentTheme is set directly rather than through EditTheme, so only the image keys
            // are refreshed here and the palette is not reapplied.
            CurrentTheme = Configuration.UserConfig.Instance.Theme;
            RefreshThemeSource();

            SystemAPI.LiveDiagnosisCollectionsChange += SystemAPI_LiveDiagnosisCollectionsChange;

            // Run once to show the current wifi state before subscribing to its changes.
            CommunicationAPI_WifiReceivedChanged();

            CommunicationAPI.WifiReceivedChanged += CommunicationAPI_WifiReceivedChanged;
        }

        /// <summary>
        /// Matches ItemInfoList to the incoming diagnosis list by ExceptionCode: entries whose code
        /// is gone are removed, and codes not yet listed are added. For example, listed A and B
        /// with incoming B and C removes A, adds C and keeps B's existing entry. A null argument
        /// leaves the list untouched.
        /// </summary>
        private void SystemAPI_LiveDiagnosisCollectionsChange(NngDiagnosisCollections nngLiveDiagnosis)
        {
            if (nngLiveDiagnosis != null)
            {
                var res = LanguageHelper.LanguageResource;

                // The scan runs over a copy, so it does not read the bound collection while
                // removals happen on the dispatcher.
                List<SystemWarningInfo> tempItemInfoList = new List<SystemWarningInfo>(ItemInfoList);
                List<SystemWarningInfo> clearItemInfoList = new List<SystemWarningInfo>();
                for (int i = 0; i < tempItemInfoList.Count; i++)
                {
                    if (nngLiveDiagnosis.DiagnosisList
                          .Where(item => Equals(item.ExceptionCode, tempItemInfoList[i].ExceptionCode))
                          .Count() == 0)
                    {
                        clearItemInfoList.Add(tempItemInfoList[i]);
                    }
                }
                // Dispatcher.Invoke blocks until the UI thread has run the removals, so the add
                // loop below sees the trimmed list.
                Application.Current.Dispatcher.Invoke(() =>
               {
                   for (int i = 0; i < clearItemInfoList.Count; i++)
                   {
                       ItemInfoList.Remove(clearItemInfoList[i]);
                   }
               });


                for (int i = 0; i < nngLiveDiagnosis.DiagnosisList.Count; i++)
                {
                    // Each add runs synchronously on the dispatcher before the next index is
                    // checked. So a code repeated in the incoming list is added only once, and the
                    // captured loop variable i is still valid inside the lambda.
                    var systemWarningInfo = ItemInfoList.FirstOrDefault(item => Equals(item.ExceptionCode, nngLiveDiagnosis.DiagnosisList[i].ExceptionCode));
                    if (systemWarningInfo == null)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var info = NngMutualInfoHelper.GetSystemWarningInfo(nngLiveDiagnosis.DiagnosisList[i]);
                            ItemInfoList.Add(info);
                        });
                    }
                }

            }
        }
        #endregion



        #region 刷新当前日期和时间

        /// <summary>
        /// Formats the time with the en-US culture and the date with the current culture, using the
        /// formats that SystemAPI.GetDateTime() reports. Errors are logged and do not stop the
        /// loop.
        /// </summary>
        private void RefreshTime(object state)
        {
            try
            {
                string dateFormat = Configuration.UserConfig.Instance.DateFormat;
                string timeFormat = Configuration.UserConfig.Instance.TimeFormat;

                DateTime currentDateTime = SystemAPI.GetDateTime().DateTimeNow;
                CurrentTime = currentDateTime.ToString(SystemAPI.GetDateTime().TimeFormat, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                CurrentDate = currentDateTime.ToString(SystemAPI.GetDateTime().DateFormat);
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }
            finally
            {
                // Re-arming in finally keeps the clock running after a failed tick. Once
                // cancellation is requested the timer is not re-armed, so it stops.
                if (_cancellationTokenSource != null && !_cancellationTokenSource.Token.IsCancellationRequested)
                {
                    _SystemTimeTimer.Change(_OneSecondInterval, -1);
                }
            }
        }
        #endregion

        #region 刷新当前的Ip地址和网络状态

        /// <summary>
        /// Reads only the first adapter; a null or empty adapter list changes nothing.
        /// </summary>
        private void RefreshEthernetStatus(NngEthernets nngEthernets)
        {
            try
            {
                if (nngEthernets != null && nngEthernets.Enthernets.Count > 0)
                {
                    #region 取得IP地址和网络连接情况
                    try
                    {
                        NngEthernet Ethernets = nngEthernets.Enthernets[0];
                        var ip = Ethernets.DhcpEnabled ? Ethernets.DhcpIpAddress : Ethernets.IpAddress;
                        if (!string.Equals(ip, "0.0.0.0"))
                            IpAddress = ip;

                        CurrentInternetStatus = Ethernets.IPEnabled ? 0 : 1;
                    }
                    catch (Exception)
                    {
                        CurrentInternetStatus = 2;
                    }
                    #endregion
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
                CurrentInternetStatus = 2;
            }
        }
        #endregion

        #region 打开日期设置窗口
        private void OpenDate()
        {
            SystemTimeSettingWindow window = new SystemTimeSettingWindow();
            window.ShowDialog();
        }
        #endregion

        #region 打开网络设置窗口
        /// <summary>
        /// Opens the settings dialog for the first adapter, and returns without a window when the
        /// adapter list is missing or empty.
        /// </summary>
        private void OpenInternet()
        {
            NngEthernets nng = CommunicationAPI.NngEthernets;
            if (nng?.Enthernets == null || nng.Enthernets.Count == 0)
                return;
            // 1: Open the window of Ethernet setting
            EthernetWindow ethSettingView = new EthernetWindow(nng.Enthernets[0].AdapterName);
            ethSettingView.ShowDialog();
        }
        /// <summary>
        /// Opens the second adapter when there are two or more, the first when there is exactly
        /// one, and nothing when the list is empty.
        /// </summary>
        private void OpenInternet2()
        {
            NngEthernets nng = CommunicationAPI.NngEthernets;
            if (nng.Enthernets.Count == 1)
            {
                // 1: Open the window of Ethernet setting
                EthernetWindow ethSettingView = new EthernetWindow(nng.Enthernets[0].AdapterName);
                ethSettingView.ShowDialog();
            }
            else if (nng.Enthernets.Count > 1)
            {
                // 1: Open the window of Ethernet setting
                EthernetWindow ethSettingView = new EthernetWindow(nng.Enthernets[1].AdapterName);
                ethSettingView.ShowDialog();
            }
        }
        #endregion




        #region 音量调节、亮度调节



        /// <summary>
        /// Raises the volume by _volumeSpan, capped at 100; for example 95 becomes 100. VolumeSize
        /// is then read back from the device so the shown value matches what it accepted, and that
        /// value is saved to UserConfig.
        /// </summary>
        private void UpVolume()
        {
            int num = VolumeSize + _volumeSpan;
            if (num > 100)
            {
                SetVoice(100);
            }
            else
            {
                SetVoice(num);
            }
            VolumeSize = GetVoice();
            // 保存到配置
            UserConfig.Instance.SystemVolume = VolumeSize;
            UserConfig.Instance.Save();
        }

        /// <summary>
        /// Same as UpVolume but lowers the volume with a floor of 0; for example 5 becomes 0.
        /// </summary>
        private void DownVolume()
        {
            int num = VolumeSize - _volumeSpan;
            if (num < 0)
            {
                SetVoice(0);
            }
            else
            {
                SetVoice(num);
            }
            VolumeSize = GetVoice();
            // 保存到配置
            UserConfig.Instance.SystemVolume = VolumeSize;
            UserConfig.Instance.Save();
        }

        /// <summary>
        /// Steps brightness by _lightSpan, capped at 100. After a successful device write,
        /// assigning CurrentBrightness runs its setter, which writes the value to the device again
        /// when it changed.
        /// </summary>
        private void UpLight()
        {
            int num = CurrentBrightness + _lightSpan;
            if (num > 100)
                num = 100;
            if (SetBackLightBrightness(num))
                CurrentBrightness = num;
        }

        /// <summary>
        /// Same as UpLight but lowers brightness with a floor of 0.
        /// </summary>
        private void DownLight()
        {
            int num = CurrentBrightness - _lightSpan;
            if (num < 0)
                num = 0;
            if (SetBackLightBrightness(num))
                CurrentBrightness = num;
        }

        /// <summary>
        /// Sends param to the device without clamping, reads back what the device applied, and
        /// saves that to UserConfig.
        /// </summary>
        private void ControlVoice(int param)
        {
            SetVoice(param);
            VolumeSize = GetVoice();
            // 保存到配置
            UserConfig.Instance.SystemVolume = VolumeSize;
            UserConfig.Instance.Save();
        }

        /// <summary>
        /// The shown brightness changes only when the device accepts param.
        /// </summary>
        private void ControlLight(int param)
        {
            if (SetBackLightBrightness(param))
                CurrentBrightness = param;
        }


        /// <summary>
        /// 设置音量
        /// </summary>
        /// <param name="value"></param>
        private bool SetVoice(int value)
        {
            return PersonalizationAPI.SetVolumeValue(value);
        }

        /// <summary>
        /// 获取音量
        /// </summary>
        /// <returns></returns>
        private int GetVoice()
        {
            // Returns 0 and logs a warning when the device reports no volume info.
            int volume = 0;
            var nngVolumeInfo = PersonalizationAPI.GetVolumeInfo();
            if (nngVolumeInfo == null)
            {
                LogHelper.Warn("PersonalizationAPI.GetVolumeInfo Error");
            }
            else
            {
                volume = nngVolumeInfo.Volume;
            }
            return volume;
        }


        /// <summary>
        /// 设置背光亮度（0-100）
        /// </summary>
        /// <param name="value"></param>
        private bool SetBackLightBrightness(int value)
        {
            // 转化为10-100
            int f32 = 10 + 90 * value / 100;

            // The mapping above sends 0 to 10, 50 to 55 and 100 to 100; the device call's result
            // is returned as is.
            return PersonalizationAPI.SetBrightness(f32);
        }


        /// <summary>
        /// 获取当前背光亮度（0-100）
        /// </summary>
        private int GetBackLightBrightness()
        {
           // Inverse of the mapping in SetBackLightBrightness, clamped to 0..100. A device value
           // of 55 gives 50, and a missing reading gives 0.
           int Brightness = 0;

            var nngBrightness = PersonalizationAPI.GetBrightness();

            if (nngBrightness != null)
                Brightness = (nngBrightness.BrightValue-10) * 100 / 90;

            if (Brightness < 0) Brightness = 0;
            if (Brightness > 100) Brightness = 100;
            return Brightness;
        }

        #endregion




        #region 修改亮色模式和暗色模式

        private void EditTheme(string strTheme)
        {
            // Enum.Parse throws for a name that is not a ThemeType member. The dark flag below is
            // true only for the exact string "Dark".
            ThemeType themeType1 = (ThemeType)Enum.Parse(typeof(ThemeType), strTheme);
            CurrentTheme = themeType1;
            RefreshThemeSource();
            ApplyLightDarkTheme(string.Equals(strTheme, "Dark"));
        }

        private void RefreshThemeSource()
        {
            // Any other ThemeType value leaves both image keys unchanged.
            if (CurrentTheme == ThemeType.Light)
            {
                LightThemeSource = "lightTheme_Open_DrawingImage";
                DarkThemeSource = "darkTheme_Close_DrawingImage";
            }
            else if (CurrentTheme == ThemeType.Dark)
            {
                LightThemeSource = "lightTheme_Close_DrawingImage";
                DarkThemeSource = "darkTheme_Open_DrawingImage";
            }
        }


        private void ApplyLightDarkTheme(bool isDark)
        {
            // The config write runs on a thread-pool task, so the palette switch below does not
            // wait for the save.
            Task.Run(() =>
            {
                if (isDark)
                {
                    Configuration.UserConfig.Instance.Theme = ThemeType.Dark;
                }
                else
                {
                    Configuration.UserConfig.Instance.Theme = ThemeType.Light;
                }
                Configuration.UserConfig.Instance.Save();
            });

            // The MaterialDesign palette and the SVG icon colours are switched separately, so both
            // calls are needed for the whole theme to change.
            MaterialDesignThemes.Wpf.PaletteHelper paletteHelper = new MaterialDesignThemes.Wpf.PaletteHelper();
            paletteHelper.SetLightDark(isDark);
            // 设置SVG图标库颜色
            IconPacks.SvgIconHelper svgIconHelper = new IconPacks.SvgIconHelper();
            svgIconHelper.SetLightDark(isDark);
        }

        #endregion




        private void TestWindow()
        {
        }



        /// <summary>
        /// Cancelling stops the clock from re-arming. Unsubscribing detaches this instance from the
        /// static API events, which would otherwise keep calling its handlers after the window
        /// closes.
        /// </summary>
        public override void GoBack()
        {
            if (_cancellationTokenSource != null && !_cancellationTokenSource.Token.IsCancellationRequested)
            {
                _cancellationTokenSource.Cancel();
            }

            UnsubscribeEvents();
            RaiseCloseRequest(true);
        }

        /// <summary>
        /// Must undo every event subscription made in the constructor, because the static events
        /// hold references to this instance.
        /// </summary>
        private void UnsubscribeEvents()
        {
            CommunicationAPI.NngEthernetsReceived -= RefreshEthernetStatus;
            SystemAPI.LiveDiagnosisCollectionsChange -= SystemAPI_LiveDiagnosisCollectionsChange;
            CommunicationAPI.WifiReceivedChanged -= CommunicationAPI_WifiReceivedChanged;
        }

        /// <summary>
        /// Asks for confirmation with a localized dialog. Only a true result stops the clock loop
        /// and requests a reboot.
        /// </summary>
        private void WindowQuit()
        {
            var res = LanguageHelper.LanguageResource;
            QuestionDialog dialog = new QuestionDialog(res["Tip"], res["DoYouWantToRestart"], "", "");
            bool? QuestionDialogResult = dialog.ShowDialog();
            if (QuestionDialogResult.Value)
            {
                if (_cancellationTokenSource != null && !_cancellationTokenSource.Token.IsCancellationRequested)
                {
                    _cancellationTokenSource.Cancel();
                }

                ExitWindows.Reboot(false);
            }
        }

        /// <summary>
        /// Matches processes by a case-insensitive substring of their name, so every process whose
        /// name contains the text is killed and waited for. A failure is logged and shown in a
        /// message box, and the loop moves on.
        /// </summary>
        private void KillProcess(string strProcessesByName)
        {
            //在当前进程的进程数组中选中可能是此实例的进程  
            foreach (Process thisProc in Process.GetProcesses())
            {
                if (thisProc.ProcessName.ToUpper().Contains(strProcessesByName.ToUpper()))
                {
                    try
                    {
                        thisProc.Kill();
                        thisProc.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                        MessageBox.Show(ex.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// The window's title is set through its view model before the window is shown modally.
        /// </summary>
        private void ViewHistoricalNotifications()
        {
            HistoricalNotificationsWindow window = new HistoricalNotificationsWindow();
            (window._ViewModel as HistoricalNotificationsViewModel).Title = LanguageHelper.LanguageResource["HistoricalWarnings"];
            window.ShowDialog();
        }

        /// <summary>
        /// Treats an empty WlanInterfaceGuid as no wireless adapter. When the adapter is on and
        /// connected, signal strength picks the icon: 0, 1 to 25, 26 to 50, 51 to 75 and above 75
        /// map to strengths 0 to 4, so 60 gives strength 3. The IP is the DHCP address when DHCP is
        /// on. Otherwise the name resets to "WLAN", the icon to closed, and WifiIp keeps its last
        /// value.
        /// </summary>
        private void CommunicationAPI_WifiReceivedChanged()
        {
            NngWifi wifi = CommunicationAPI.Wifi;
            if (!string.IsNullOrEmpty(wifi.WlanInterfaceGuid))
            {
                if (wifi.WlanIsTurnOn && wifi.WiFiIsConnected)
                {
                    WiFiIsConnected = true;
                    WifiName = wifi.WifiName;

                    uint initialValue = wifi.SignalStrength;

                    if (initialValue == 0)
                        WiFiSignalStrength = "wifi_Open_Strength0_DrawingImage";
                    else if (initialValue > 0 && initialValue <= 25)
                        WiFiSignalStrength = "wifi_Open_Strength1_DrawingImage";
                    else if (initialValue > 25 && initialValue <= 50)
                        WiFiSignalStrength = "wifi_Open_Strength2_DrawingImage";
                    else if (initialValue > 50 && initialValue <= 75)
                        WiFiSignalStrength = "wifi_Open_Strength3_DrawingImage";
                    else
                        WiFiSignalStrength = "wifi_Open_Strength4_DrawingImage";

                    if (wifi.Ethernet.DhcpEnabled)
                        WifiIp = wifi.Ethernet.DhcpIpAddress;
                    else
                        WifiIp = wifi.Ethernet.IpAddress;
                }
                else
                {
                    WiFiIsConnected = false;
                    WifiName = "WLAN";
                    WiFiSignalStrength = "wifi_Close_DrawingImage";
                }
            }
            else
            {
                WiFiIsConnected = false;
                WifiName = "WLAN";
                WiFiSignalStrength = "wifi_Close_DrawingImage";
            }
        }

        private void OpenWifi()
        {
            WifiWindow window = new WifiWindow();
            window.ShowDialog();
        }


        /// <summary>
        /// 触发锁屏操作
        /// </summary>
        private void LockScreen()
        {
            // 打开锁屏界面
            LockScreenWindow window = new LockScreenWindow();
            // Shown non-modally, so this method goes on to set the lock state, detach from the API
            // events and close the panel.
            window.Show();

            // 锁屏
            SystemAPI.SetLockScreenState(true, false);

            UnsubscribeEvents();
            RaiseCloseRequest(true);
        }
    }
}
