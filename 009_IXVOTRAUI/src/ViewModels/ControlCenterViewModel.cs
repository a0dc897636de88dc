/*
 * Drives a control-center panel that mirrors clock, Ethernet, Wi-Fi, RS232, GPIB, diagnosis
 * warnings and extension-output states into bindable properties, and turns button commands into
 * calls on the personalization, system and communication APIs or into modal setting windows. State
 * arrives two ways: the constructor pulls current values once, then API events push updates that
 * handlers copy into properties. A self-rearming thread-pool timer refreshes the time and RS232
 * text every 300 ms. Volume and brightness go to the device first, and the property follows the
 * result. GoBack and LockScreen must cancel the token, which stops the timer from rearming, and
 * detach the same four handlers the constructor attached. CCItemInfo is a separate observable item
 * holding title, content, time, corner-radius and split-line fields.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IconPacks;
using MaterialDesignThemes.Wpf;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Globalization;
using System.IO.Ports;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// The timer callback runs on a thread-pool thread, so CurrentTime, CurrentDate and
    /// RS232Content are set from there. Only changes to the warning collection are marshalled
    /// through Dispatcher.Invoke.
    /// </summary>
    public class ControlCenterViewModel : WindowViewModelBase
    {
        #region 私有变量

        /// <summary>
        /// 取消 Token
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// One-shot timer: it is created disabled and started once in the constructor. Each
        /// RefreshTime run rearms it with a single due time and no period, so ticks never overlap.
        /// </summary>
        private System.Threading.Timer _SystemTimeTimer;

        /// <summary>
        /// Delay between timer ticks in milliseconds: 0.3 * 1000 gives 300.
        /// </summary>
        private int _SystemTimeInterval = (int)(0.3 * 1000);

        /// <summary>
        /// 音量调节的间距
        /// </summary>
        private readonly int _volumeSpan = 10;

        /// <summary>
        /// 亮度调节的间距
        /// </summary>
        private readonly int _lightSpan = 10;

        #endregion 私有变量

        #region Bindding属性

        /// <summary>
        /// Plain field store without change notification; RefreshThemeSource reads it to pick the
        /// two icon keys.
        /// </summary>
        private Configuration.ThemeType _CurrentTheme = Configuration.ThemeType.LightTheme;

        public Configuration.ThemeType CurrentTheme
        {
            get
            {
                return _CurrentTheme;
            }
            set
            {
                _CurrentTheme = value;
            }
        }

        /// <summary>
        /// Resource key of the light-theme icon. RefreshThemeSource switches the _Open/_Close pair
        /// so only one theme icon shows as open.
        /// </summary>
        private string _LightThemeSource = "lightTheme_Open_DrawingImage";

        public string LightThemeSource
        {
            get { return _LightThemeSource; }
            set { SetProperty(ref _LightThemeSource, value, nameof(LightThemeSource)); }
        }

        private string _DarkThemeSource = "darkTheme_Close_DrawingImage";

        public string DarkThemeSource
        {
            get { return _DarkThemeSource; }
            set { SetProperty(ref _DarkThemeSource, value, nameof(DarkThemeSource)); }
        }

        /// <summary>
        /// Active warnings keyed by ExceptionCode. SystemAPI_LiveDiagnosisCollectionsChange keeps
        /// the list in step with each diagnosis push, and WarningCount and IsHaveSystemWarning are
        /// derived from its Count.
        /// </summary>
        private ObservableCollection<Framework.SystemWarningInfo> _ItemInfoList = new ObservableCollection<Framework.SystemWarningInfo>();

        public ObservableCollection<Framework.SystemWarningInfo> ItemInfoList
        {
            get { return _ItemInfoList; }
            set { SetProperty(ref _ItemInfoList, value, nameof(ItemInfoList)); }
        }

        private string _CurrentTime;

        public string CurrentTime
        {
            get => _CurrentTime;
            set => SetProperty(ref _CurrentTime, value);
        }

        private string _CurrentDate;

        public string CurrentDate
        {
            get => _CurrentDate;
            set => SetProperty(ref _CurrentDate, value);
        }

        private string _IpAddress;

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
        /// Set by RefreshEthernetStatus: 0 when the first adapter has IPEnabled, 1 when it does
        /// not, and 2 when reading the adapter throws.
        /// </summary>
        private int _CurrentInternetStatus = 0;

        public int CurrentInternetStatus
        {
            get => _CurrentInternetStatus;
            set => SetProperty(ref _CurrentInternetStatus, value);
        }

        private int _VolumeSize = 0;

        public int VolumeSize
        {
            get => _VolumeSize;
            // A changed value is pushed to the device through SetVoice, whose result is not
            // checked. Assigning an equal value sends nothing.
            set
            {
                if (SetProperty(ref _VolumeSize, value))
                {
                    SetVoice(value);
                }
            }
        }

        private int _currentBrightness = 0;

        public int CurrentBrightness
        {
            get => _currentBrightness;
            // The device is written first, and the field changes only when SetBackLightBrightness
            // reports success, so a failed write keeps the old value. A value equal to the current
            // one skips the device call entirely.
            set
            {
                if (_currentBrightness != value)
                {
                    var result = SetBackLightBrightness(value);
                    if (result)
                        SetProperty(ref _currentBrightness, value);
                }
            }
        }

        private bool _WiFiIsShow = false;

        public bool WiFiIsShow
        {
            get => _WiFiIsShow;
            set => SetProperty(ref _WiFiIsShow, value);
        }

        private bool _WiFiIsConnected = false;

        public bool WiFiIsConnected
        {
            get => _WiFiIsConnected;
            set => SetProperty(ref _WiFiIsConnected, value);
        }

        private string _WifiName = string.Empty;

        public string WifiName
        {
            get { return _WifiName; }
            set { SetProperty(ref _WifiName, value, nameof(WifiName)); }
        }

        /// <summary>
        /// Resource key for the Wi-Fi icon; CommunicationAPI_WifiReceivedChanged picks either the
        /// closed key or one of the Strength0–4 keys.
        /// </summary>
        private string _WiFiSignalStrength = "wifi_Close_DrawingImage";

        public string WiFiSignalStrength
        {
            get => _WiFiSignalStrength;
            set => SetProperty(ref _WiFiSignalStrength, value);
        }

        private string _WifiIp = string.Empty;

        public string WifiIp
        {
            get { return _WifiIp; }
            set { SetProperty(ref _WifiIp, value, nameof(WifiIp)); }
        }

        /// <summary>
        /// Text such as "9600, 8, 1, N", built by GetRS232Content from baud rate, data bits, stop
        /// bits and parity.
        /// </summary>
        private string _RS232Content = string.Empty;

        public string RS232Content
        {
            get { return _RS232Content; }
            set { SetProperty(ref _RS232Content, value, nameof(RS232Content)); }
        }

        private bool _IsHaveSystemWarning = false;

        public bool IsHaveSystemWarning
        {
            get => _IsHaveSystemWarning;
            set => SetProperty(ref _IsHaveSystemWarning, value);
        }

        private int _WarningCount = 0;

        public int WarningCount
        {
            get { return _WarningCount; }
            set { SetProperty(ref _WarningCount, value, nameof(WarningCount)); }
        }

        private bool _DRV1IsOn;

        public bool DRV1IsOn
        {
            get => _DRV1IsOn;
            set => SetProperty(ref _DRV1IsOn, value);
        }

        private bool _DRV2IsOn;

        public bool DRV2IsOn
        {
            get => _DRV2IsOn;
            set => SetProperty(ref _DRV2IsOn, value);
        }

        private bool _CPSIsOn;

        public bool CPSIsOn
        {
            get => _CPSIsOn;
            set => SetProperty(ref _CPSIsOn, value);
        }

        /// <summary>
        /// ReceiveLiveData sets each of the three Enable flags to true only while the matching
        /// output is in Manual mode. ClickInterface uses the DRV flags to choose between toggling
        /// the output and opening its settings window.
        /// </summary>
        private bool _CPSIsEnable = true;

        public bool CPSIsEnable
        {
            get { return _CPSIsEnable; }
            set { SetProperty(ref _CPSIsEnable, value, nameof(CPSIsEnable)); }
        }

        private bool _DRV1IsEnable = true;

        public bool DRV1IsEnable
        {
            get { return _DRV1IsEnable; }
            set { SetProperty(ref _DRV1IsEnable, value, nameof(DRV1IsEnable)); }
        }

        private bool _DRV2IsEnable = true;

        public bool DRV2IsEnable
        {
            get { return _DRV2IsEnable; }
            set { SetProperty(ref _DRV2IsEnable, value, nameof(DRV2IsEnable)); }
        }

        private string _GPIBAddress = string.Empty;

        public string GPIBAddress
        {
            get { return _GPIBAddress; }
            set { SetProperty(ref _GPIBAddress, value, nameof(GPIBAddress)); }
        }

        /// <summary>
        /// Shown only when CommunicationAPI.GetGPIBInfo returned a value on the latest live-data
        /// push.
        /// </summary>
        private bool _IsShowGPIB = false;

        public bool IsShowGPIB
        {
            get => _IsShowGPIB;
            set => SetProperty(ref _IsShowGPIB, value);
        }

        #endregion Bindding属性

        #region Command

        public ICommand WindowQuitCommand { get; private set; }

        public ICommand EditThemeCommand { get; private set; }

        public ICommand TestWindowCommand { get; private set; }

        public ICommand OpenDateCommand { get; private set; }

        public ICommand OpenInternetCommand { get; private set; }

        public ICommand OpenInternet2Command { get; private set; }

        /// <summary>
        /// Takes the slider value as an int parameter, while the up/down commands step volume and
        /// light by 10.
        /// </summary>
        public IRelayCommand<int> ControlVoiceCommand { get; set; }

        public IRelayCommand<int> ControlLightCommand { get; set; }

        public ICommand DownVolumeCommand { get; private set; }

        public ICommand UpVolumeCommand { get; private set; }

        public ICommand DownLightCommand { get; private set; }

        public ICommand UpLightCommand { get; private set; }

        public ICommand ViewHistoricalNotificationsCommand { get; private set; }

        public ICommand LockScreenCommand { get; private set; }

        public ICommand OpenWifiCommand { get; private set; }

        public ICommand OpenRS232Command { get; private set; }

        /// <summary>
        /// The parameter must be an ExtendInterfaceType member name, because ClickInterface parses
        /// it with Enum.Parse.
        /// </summary>
        public IRelayCommand<string> ClickInterfaceCommand { get; private set; }

        public ICommand OpenGPIBCommand { get; private set; }

        #endregion Command

        public ControlCenterViewModel()
        {
            _cancellationTokenSource = new CancellationTokenSource();

            // Created with infinite due time and period, so nothing fires until the next line
            // schedules the first tick immediately.
            this._SystemTimeTimer = new System.Threading.Timer(RefreshTime, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            this._SystemTimeTimer.Change(TimeSpan.Zero, System.Threading.Timeout.InfiniteTimeSpan);

            #region 连接API

            // Pulls the current Ethernet state before subscribing, so an address shows before the
            // first push arrives.
            RefreshEthernetStatus(CommunicationAPI.NngEthernets);

            CommunicationAPI.NngEthernetsReceived += RefreshEthernetStatus;

            #endregion 连接API

            // 测量获取 Volume and BackLight Brightness
            VolumeSize = GetVoice();

            // Both initial reads go through the property setters. A volume read other than the
            // field's 0 is written straight back to the device through SetVoice. A brightness read
            // other than 0 is also written back, and if that write fails CurrentBrightness stays
            // 0.
            CurrentBrightness = GetBackLightBrightness();

            // Command
            WindowQuitCommand = new RelayCommand(WindowQuit);
            // Typed to string because EditTheme parses the parameter into a ThemeType.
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

            OpenRS232Command = new RelayCommand(OpenRS232);

            ClickInterfaceCommand = new RelayCommand<string>(ClickInterface);

            OpenGPIBCommand = new RelayCommand(OpenGPIB);

            // The theme comes from the saved UserConfig, and the icon keys are then aligned with
            // it.
            CurrentTheme = Configuration.UserConfig.Instance.Theme;

            RefreshThemeSource();
            // Handlers attached from here on are on members reached through the API type names.
            // DetachApiEvents removes the same four and must run before the view goes away, or
            // those events keep calling this instance.
            SystemAPI.LiveDiagnosisCollectionsChange += SystemAPI_LiveDiagnosisCollectionsChange;

            // Wi-Fi is read once directly; the event then keeps it current.
            CommunicationAPI_WifiReceivedChanged();
            CommunicationAPI.WifiReceivedChanged += CommunicationAPI_WifiReceivedChanged;

            ControllerAPI.LiveDataReceived += ReceiveLiveData;
            // Fills RS232Content at once; the timer refreshes it again on each tick.
            GetRS232Content();
        }

        /// <summary>
        /// 主动请求数据后就会推送此通知数据.
        /// </summary>
        /// <param name="liveData"></param>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            // On/off states are copied straight from the pushed extension-interface status, with
            // CPS taken from the Vent fields.
            CPSIsOn = liveData.ExtendInterfaceStatus.Vent;
            DRV1IsOn = liveData.ExtendInterfaceStatus.DRV1;
            DRV2IsOn = liveData.ExtendInterfaceStatus.DRV2;

            // Any mode other than Manual clears the flag.
            CPSIsEnable = liveData.ExtendInterfaceStatus.VentMode == ExtendInterfaceOutputMode.Manual ? true : false;
            DRV1IsEnable = liveData.ExtendInterfaceStatus.DRV1Mode == ExtendInterfaceOutputMode.Manual ? true : false;
            DRV2IsEnable = liveData.ExtendInterfaceStatus.DRV2Mode == ExtendInterfaceOutputMode.Manual ? true : false;

            // GPIB info is queried again on every live-data push. A null result hides the GPIB
            // entry but leaves the last address text in place.
            var gpib = CommunicationAPI.GetGPIBInfo();
            if (gpib != null)
            {
                GPIBAddress = gpib.Address.ToString();
                IsShowGPIB = true;
            }
            else
            {
                IsShowGPIB = false;
            }
        }

        /// <summary>
        /// 点击某个 硬件的 打开状态
        /// </summary>
        /// <param name="strInterfaceType"></param>
        private void ClickInterface(string strInterfaceType)
        {
            // Enum.Parse throws for a name that is not an ExtendInterfaceType member, and nothing
            // here catches it.
            var interfaceType = (IXVOTRA.Common.Enum.ExtendInterfaceType)Enum.Parse(typeof(IXVOTRA.Common.Enum.ExtendInterfaceType), strInterfaceType);
            bool isSetSucceed = false;
            bool beforeSetStatus = false;

            switch (interfaceType)
            {
                // CPS is toggled without checking CPSIsEnable.
                case ExtendInterfaceType.CPS:
                    beforeSetStatus = CPSIsOn;
                    break;

                case ExtendInterfaceType.DRV1:
                    // A DRV output that is not in Manual mode is never toggled. Its settings
                    // window opens modally instead, and the method returns.
                    if (DRV1IsEnable == false)
                    {
                        SimpleInterfaceSettingWindow window = new(ExtendInterfaceType.DRV1);

                        window.ShowDialog();
                        return;
                    }
                    beforeSetStatus = DRV1IsOn;
                    break;

                case ExtendInterfaceType.DRV2:
                    if (DRV2IsEnable == false)
                    {
                        SimpleInterfaceSettingWindow window = new(ExtendInterfaceType.DRV2);

                        window.ShowDialog();
                        return;
                    }
                    beforeSetStatus = DRV2IsOn;
                    break;

                // Any other interface type leaves beforeSetStatus false, so the request below asks
                // to turn it on.
                default:
                    break;
            }

            // Requests the inverse of the last pushed state. The On properties are not changed
            // here; they only update on the next ReceiveLiveData.
            isSetSucceed = SystemAPI.SetExtendInterfaceDOIsOn(interfaceType, !beforeSetStatus);

            if (isSetSucceed == false)
            {
                var messageSource = LanguageHelper.LanguageResource;

                // A failure opens a modal dialog titled with the localized Setting text, with the
                // Setting and Failed texts combined as its message.
                InformationDialog dlg = new(messageSource["Setting"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { messageSource["Setting"], messageSource["Failed"] }));
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// 收到系统警告 消息
        /// </summary>
        /// <param name="nngLiveDiagnosis"></param>
        private void SystemAPI_LiveDiagnosisCollectionsChange(NngDiagnosisCollections nngLiveDiagnosis)
        {
            // A null push skips both passes, but the counts at the end are still recomputed from
            // the current list.
            if (nngLiveDiagnosis != null)
            {
                var messageSource = LanguageHelper.LanguageResource;

                // The removal scan runs over a copy, so the bound collection itself is changed
                // only inside the dispatcher call.
                var tempItemInfoList = new List<Framework.SystemWarningInfo>(ItemInfoList);

                var clearItemInfoList = new List<Framework.SystemWarningInfo>();

                /// 先清除对应到的
                for (var i = 0; i < tempItemInfoList.Count; i++)
                {
                    // Marks each shown warning whose ExceptionCode no longer appears in the pushed
                    // list. Codes are compared with object.Equals, so boxed values compare by
                    // value.
                    if (nngLiveDiagnosis.DiagnosisList.Where(item => { return object.Equals(item.ExceptionCode, tempItemInfoList[i].ExceptionCode); }).Count() == 0)
                    {
                        clearItemInfoList.Add(tempItemInfoList[i]);
                    }
                }

                // Removals run on the UI thread because ItemInfoList is bound to the view.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    for (var i = 0; i < clearItemInfoList.Count; i++)
                    {
                        ItemInfoList.Remove(clearItemInfoList[i]);
                    }
                });

                /// 再新增
                for (var i = 0; i < nngLiveDiagnosis.DiagnosisList.Count; i++)
                {
                    // Adds only codes not already shown, so a warning present in consecutive
                    // pushes keeps its existing item. For example, shown A, B with pushed B, C: A
                    // is removed above, C is added here, and the list becomes B, C.
                    var itemFind = ItemInfoList.FirstOrDefault(item => { return object.Equals(item.ExceptionCode, nngLiveDiagnosis.DiagnosisList[i].ExceptionCode); });
                    if (itemFind == null)
                    {
                        // Invoke is synchronous, so the lambda reads the current i before the loop
                        // advances.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var newItem = Framework.NngMutualInfoHelper.GetSystemWarningInfo(nngLiveDiagnosis.DiagnosisList[i]);

                            ItemInfoList.Add(newItem);
                        });
                    }
                }
            }

            // Taken from the list after both passes, so both values match what the view shows.
            IsHaveSystemWarning = ItemInfoList.Count > 0;
            WarningCount = ItemInfoList.Count;
        }

        private void RefreshTime(object? state)
        {
            try
            {
                var dateFormat = Configuration.UserConfig.Instance.DateFormat;
                var timeFormat = Configuration.UserConfig.Instance.TimeFormat;

                // The time uses the device's time format under en-US culture. The date below uses
                // the device's date format under the thread's current culture.
                var date = SystemAPI.GetDateTime().DateTimeNow;
                CurrentTime = date.ToString(SystemAPI.GetDateTime().TimeFormat, CultureInfo.GetCultureInfo("en-US"));

                CurrentDate = date.ToString(SystemAPI.GetDateTime().DateFormat);

                GetRS232Content();
            }
            catch (Exception ex)
            {
                // Any failure, including one in GetRS232Content, is logged, and the timer is still
                // rearmed below.
                Xmas12.Log.LogHelper.Error(ex);
            }

            // Rearms for one more tick only while not cancelled. After GoBack, LockScreen or
            // WindowQuit, the chain ends after the tick in progress.
            if (_cancellationTokenSource != null && !_cancellationTokenSource.Token.IsCancellationRequested)
            {
                _SystemTimeTimer.Change(_SystemTimeInterval, -1);
            }
        }

        private void GetRS232Content()
        {
            // A null RS232 snapshot leaves RS232Content unchanged.
            var nngRs232 = CommunicationAPI.NngRS232;

            if (nngRs232 != null)
            {
                string strStrop = "0";
                // Stop bits become short text; an unlisted value keeps "0".
                switch (nngRs232.COMStopBits)
                {
                    case StopBits.None:
                        strStrop = "0";
                        break;

                    case StopBits.One:
                        strStrop = "1";
                        break;

                    case StopBits.Two:
                        strStrop = "2";
                        break;

                    case StopBits.OnePointFive:
                        strStrop = "1.5";
                        break;
                }

                // Parity becomes its initial letter; an unlisted value keeps "N".
                string strParity = "N";
                switch (nngRs232.COMParity)
                {
                    case Parity.None:
                        strParity = "N";
                        break;

                    case Parity.Odd:
                        strParity = "O";
                        break;

                    case Parity.Even:
                        strParity = "E";
                        break;

                    case Parity.Mark:
                        strParity = "M";
                        break;

                    case Parity.Space:
                        strParity = "S";
                        break;
                }
                // For example, 9600 baud, 8 data bits, StopBits.One and Parity.Even give "9600, 8,
                // 1, E".
                RS232Content = nngRs232.BaudRate.ToString() + ", " + nngRs232.DataBits.ToString() + ", " + strStrop + ", " + strParity;
            }
        }

        /// <summary>
        /// 获取网络的Ip地址
        /// </summary>
        /// <param name="nngEthernets"></param>
        private void RefreshEthernetStatus(NngEthernets nngEthernets)
        {
            try
            {
                // A null snapshot or an empty adapter list changes nothing.
                if (nngEthernets != null && nngEthernets.Enthernets.Count > 0)
                {
                    try
                    {
                        // Only the first adapter feeds IpAddress and CurrentInternetStatus. The
                        // DHCP address is used when DHCP is on, the static address otherwise.
                        var ethernet = nngEthernets.Enthernets[0];
                        string ipAddress = ethernet.DhcpEnabled ? ethernet.DhcpIpAddress : ethernet.IpAddress;

                        if (!string.Equals(ipAddress, "0.0.0.0"))
                            IpAddress = ipAddress;

                        CurrentInternetStatus = ethernet.IPEnabled ? 0 : 1;
                    }

                    catch (Exception)
                    {
                        // An exception while reading the adapter reports status 2.
                        CurrentInternetStatus = 2;
                    }
                }
            }
            catch (Exception ex)
            {
                Xmas12.Log.LogHelper.Error(ex);

                CurrentInternetStatus = 2;
            }
        }

        private void OpenDate()
        {
            SystemTimeSettingWindow window = new();
            window.ShowDialog();
        }

        private void OpenInternet()
        {
            var netData = CommunicationAPI.NngEthernets;

            // With no adapters this command does nothing; otherwise the first adapter's settings
            // open.
            if (netData?.Enthernets == null || netData.Enthernets.Count == 0)
                return;

            EthernetWindow window = new EthernetWindow(netData.Enthernets[0].AdapterName);
            window.ShowDialog();
        }

        private void OpenInternet2()
        {
            var netData = CommunicationAPI.NngEthernets;

            // One adapter opens the first adapter, two or more open the second, and a null
            // snapshot opens nothing.
            if (netData?.Enthernets.Count == 1)
            {
                EthernetWindow window = new EthernetWindow(netData.Enthernets[0].AdapterName);
                window.ShowDialog();
            }
            else if (netData?.Enthernets.Count > 1)
            {
                EthernetWindow window = new EthernetWindow(netData.Enthernets[1].AdapterName);
                window.ShowDialog();
            }
        }

        private void UpVolume()
        {
            // Steps up by 10 and clamps at 100: 95 gives 105, so 100 is sent.
            int tempVolumeSize = VolumeSize + _volumeSpan;

            if (tempVolumeSize > 100)
            {
                SetVoice(100);
            }
            else
            {
                SetVoice(tempVolumeSize);
            }

            // The property takes the value read back from the device, not the requested one, and
            // that value is saved as the user's SystemVolume. If it differs from the field, the
            // setter also sends it to the device again.
            VolumeSize = GetVoice();
            Configuration.UserConfig.Instance.SystemVolume = VolumeSize;
            Configuration.UserConfig.Instance.Save();
        }

        private void DownVolume()
        {
            // Steps down by 10 and clamps at 0: 5 gives -5, so 0 is sent.
            int tempVolumeSize = VolumeSize - _volumeSpan;
            if (tempVolumeSize < 0)
            {
                SetVoice(0);
            }
            else
            {
                SetVoice(tempVolumeSize);
            }
            VolumeSize = GetVoice();
            Configuration.UserConfig.Instance.SystemVolume = VolumeSize;
            Configuration.UserConfig.Instance.Save();
        }

        private void UpLight()
        {
            // Steps up 10 on the 0–100 scale and clamps at 100. On success the property is
            // assigned, and its setter writes the same value to the device again when it differs
            // from the field.
            int tempBrightnessVal = CurrentBrightness + _lightSpan;
            if (tempBrightnessVal > 100)
                tempBrightnessVal = 100;

            if (SetBackLightBrightness(tempBrightnessVal))
                CurrentBrightness = tempBrightnessVal;

            return;
        }

        private void DownLight()
        {
            // Steps down 10, clamps at 0, and uses the same write-then-assign pattern as UpLight.
            int tempBrightnessVal = CurrentBrightness - _lightSpan;
            if (tempBrightnessVal < 0)
                tempBrightnessVal = 0;

            if (SetBackLightBrightness(tempBrightnessVal))
                CurrentBrightness = tempBrightnessVal;

            return;
        }

        private void ControlVoice(int param)
        {
            // Unlike ControlLight, this reads the value back from the device and saves it to
            // UserConfig.
            SetVoice(param);

            VolumeSize = GetVoice();
            Configuration.UserConfig.Instance.SystemVolume = VolumeSize;
            Configuration.UserConfig.Instance.Save();
        }

        private void ControlLight(int param)
        {
            // Brightness is not saved to UserConfig; only the property changes on success.
            if (SetBackLightBrightness(param))
                CurrentBrightness = param;
        }

        /// <summary>
        /// 设置音量
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool SetVoice(int value)
        {
            // Returns the API's success flag. The volume paths in this class do not check it.
            return PersonalizationAPI.SetVolumeValue(value);
        }

        /// <summary>
        /// 获取音量
        /// </summary>
        /// <returns></returns>
        private int GetVoice()
        {
            // Returns 0 and logs a warning when the volume info cannot be read, so a failed read
            // looks the same as volume 0.
            int valueReturn = 0;

            var volumeInfo = PersonalizationAPI.GetVolumeInfo();
            if (volumeInfo == null)
            {
                Xmas12.Log.LogHelper.Warn("PersonalizationAPI.GetVolumeInfo Error");
            }
            else
            {
                valueReturn = volumeInfo.Volume;
            }

            return valueReturn;
        }

        /// <summary>
        /// 设置亮度
        /// </summary>
        private bool SetBackLightBrightness(int value)
        {
            // Maps the 0–100 UI scale onto a device range of 10–100 with integer math: 0 gives 10,
            // 50 gives 10 + 4500 / 100 = 55, and 100 gives 100.
            int tempBrightnessValue = 10 + 90 * value / 100;

            return PersonalizationAPI.SetBrightness(tempBrightnessValue);
        }

        /// <summary>
        /// 获取调光
        /// </summary>
        /// <returns></returns>
        private int GetBackLightBrightness()
        {
            int brightness = 0;

            var brightnessInfo = PersonalizationAPI.GetBrightness();
            // Inverse of the mapping in SetBackLightBrightness: 55 gives (55 - 10) * 100 / 90 =
            // 50. Integer division can land one lower after a round trip: 33 is sent as 39, and 39
            // reads back as 2900 / 90 = 32.
            if (brightnessInfo != null)
                brightness = (brightnessInfo.BrightValue - 10) * 100 / 90;

            // Clamps to 0–100, so device values below 10 read as 0, as does a null info.
            if (brightness < 0)
                brightness = 0;

            if (brightness > 100)
                brightness = 100;

            return brightness;
        }

        private void EditTheme(string strTheme)
        {
            // The parameter must name a ThemeType member, or Enum.Parse throws.
            Configuration.ThemeType temp = (Configuration.ThemeType)Enum.Parse(typeof(Configuration.ThemeType), strTheme);
            CurrentTheme = temp;
            RefreshThemeSource();
            // Icon keys are updated first, then the palette is switched and the setting saved.
            ApplyLightDarkTheme(temp == Configuration.ThemeType.DarkTheme);
        }

        private void RefreshThemeSource()
        {
            // A theme other than Light or Dark leaves both keys as they were.
            if (this.CurrentTheme == Configuration.ThemeType.LightTheme)
            {
                LightThemeSource = "lightTheme_Open_DrawingImage";
                DarkThemeSource = "darkTheme_Close_DrawingImage";
            }
            else if (this.CurrentTheme == Configuration.ThemeType.DarkTheme)
            {
                LightThemeSource = "lightTheme_Close_DrawingImage";
                DarkThemeSource = "darkTheme_Open_DrawingImage";
            }
        }

        /// <summary>
        /// 改变颜色
        /// </summary>
        /// <param name="isDark"></param>
        private void ApplyLightDarkTheme(bool isDark)
        {
            // Writing and saving the config runs on a background task, so the palette switch below
            // does not wait for the save.
            Task.Run(() =>
            {
                if (isDark)
                {
                    Configuration.UserConfig.Instance.Theme = Configuration.ThemeType.DarkTheme;
                }
                else
                {
                    Configuration.UserConfig.Instance.Theme = Configuration.ThemeType.LightTheme;
                }
                Configuration.UserConfig.Instance.Save();
            });

            // Palette and SVG icon colors switch on the calling thread right away.
            var paletteHelper = new PaletteHelper();
            paletteHelper.SetLightDark(isDark);
            var iconHelper = new SvgIconHelper();
            iconHelper.SetLightDark(isDark);

        }

        private void TestWindow()
        {
        }

        /// <summary>
        /// Cancels first so the timer stops rearming, then detaches the API handlers before asking
        /// the host to close.
        /// </summary>
        public override void GoBack()
        {
            if (_cancellationTokenSource != null && !_cancellationTokenSource.Token.IsCancellationRequested)
            {
                _cancellationTokenSource.Cancel();
            }
            DetachApiEvents();
            RaiseCloseRequest(true);
        }

        private void DetachApiEvents()
        {
            // Mirrors the four subscriptions made in the constructor.
            CommunicationAPI.NngEthernetsReceived -= RefreshEthernetStatus;
            SystemAPI.LiveDiagnosisCollectionsChange -= SystemAPI_LiveDiagnosisCollectionsChange;
            CommunicationAPI.WifiReceivedChanged -= CommunicationAPI_WifiReceivedChanged;
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
        }

        private void WindowQuit()
        {
            var messageSource = LanguageHelper.LanguageResource;

            Framework.QuestionDialog dlg = new Framework.QuestionDialog(messageSource["Tip"], messageSource["DoYouWantToRestart"]);

            // Any result other than true aborts, including a dialog closed without an answer.
            if (dlg.ShowDialog() != true)
                return;

            if (_cancellationTokenSource != null && !_cancellationTokenSource.Token.IsCancellationRequested)
            {
                _cancellationTokenSource.Cancel();
            }
            // The timer chain is cancelled first, then the native helper is asked to reboot.
            Xmas12.OS.Native.ExitWindows.Reboot(false);
        }

        private void KillProcess(string strProcessesByName)
        {
            // Matches a case-insensitive substring of the process name, so every process whose
            // name contains the text is killed and awaited. Each failure is logged and shown in a
            // message box.
            Process[] myproc = Process.GetProcesses();
            foreach (Process item in myproc)
            {
                if (item.ProcessName.ToUpper().Contains(strProcessesByName.ToUpper()))
                {
                    try
                    {
                        item.Kill();
                        item.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        Xmas12.Log.LogHelper.Error(ex);
                        System.Windows.MessageBox.Show(ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 告警通知的查看
        /// </summary>
        private void ViewHistoricalNotifications()
        {
            RealTimeWarningWindow window = new RealTimeWarningWindow();
            window.ShowDialog();
        }

        private void CommunicationAPI_WifiReceivedChanged()
        {
            var wifiData = CommunicationAPI.Wifi;
            // An empty WlanInterfaceGuid goes to the final else, which hides and resets the Wi-Fi
            // entry.
            if (!string.IsNullOrEmpty(wifiData.WlanInterfaceGuid))
            {
                WiFiIsShow = true;

                #region 未知性的 设定改成 If Else就可以了

                if (wifiData.WlanIsTurnOn && wifiData.WiFiIsConnected)
                {
                    WiFiIsConnected = true;
                    WifiName = wifiData.WifiName;

                    var signalStrength = wifiData.SignalStrength;
                    // Signal buckets are 0, 1–25, 26–50 and 51–75; anything else, including values
                    // above 75, gives Strength4. For example, 60 gives Strength3.
                    if (signalStrength == 0)
                        WiFiSignalStrength = "wifi_Open_Strength0_DrawingImage";
                    else if (signalStrength > 0 && signalStrength <= 25)
                        WiFiSignalStrength = "wifi_Open_Strength1_DrawingImage";
                    else if (signalStrength > 25 && signalStrength <= 50)
                        WiFiSignalStrength = "wifi_Open_Strength2_DrawingImage";
                    else if (signalStrength > 50 && signalStrength <= 75)
                        WiFiSignalStrength = "wifi_Open_Strength3_DrawingImage";
                    else
                        WiFiSignalStrength = "wifi_Open_Strength4_DrawingImage";

                    // The shown IP follows the Wi-Fi adapter's DHCP flag, as it does for Ethernet.
                    if (wifiData.Ethernet.DhcpEnabled)
                        WifiIp = wifiData.Ethernet.DhcpIpAddress;
                    else
                        WifiIp = wifiData.Ethernet.IpAddress;
                }
                else if (wifiData.WlanIsTurnOn && !wifiData.WiFiIsConnected)
                {
                    // With the radio on but not connected, WiFiIsConnected is still set true, with
                    // the Strength0 icon and the localized disconnected text in place of an IP.
                    WiFiIsConnected = true;
                    WifiName = "WLAN";
                    WiFiSignalStrength = "wifi_Open_Strength0_DrawingImage";
                    WifiIp = LanguageHelper.LanguageResource["WifiDisconnected"];
                }
                else
                {
                    // With the radio off, WifiIp keeps its previous value.
                    WiFiIsConnected = false;
                    WifiName = "WLAN";
                    WiFiSignalStrength = "wifi_Close_DrawingImage";
                }
                #endregion 未知性的 设定改成 If Else就可以了
            }
            else
            {
                WiFiIsShow = false;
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

        private void LockScreen()
        {
            // The lock window is shown non-modally, then the lock state is sent and this panel
            // closes the same way as in GoBack.
            Framework.LockScreenWindow lockScreen = new Framework.LockScreenWindow();

            lockScreen.Show();

            SystemAPI.SetLockScreenState(true, false);

            if (_cancellationTokenSource != null && !_cancellationTokenSource.Token.IsCancellationRequested)
            {
                _cancellationTokenSource.Cancel();
            }
            DetachApiEvents();
            RaiseCloseRequest(true);
        }

        /// <summary>
        /// 打开RS232指示灯
        /// </summary>
        private void OpenRS232()
        {
            RS232Window window = new RS232Window();

            window.ShowDialog();
        }

        /// <summary>
        /// 打开GPIB指示灯
        /// </summary>
        private void OpenGPIB()
        {
            IEEE488Window window = new IEEE488Window();

            window.ShowDialog();
        }
    }

    /// <summary>
    /// Observable item that raises change notification for each string and bool field. Index starts
    /// at -1 and raises none.
    /// </summary>
    public class CCItemInfo : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        private string _Title;

        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value, nameof(Title)); }
        }

        private string _Content;

        public string Content
        {
            get { return _Content; }
            set { SetProperty(ref _Content, value, nameof(Content)); }
        }

        private string _Time;

        public string Time
        {
            get { return _Time; }
            set { SetProperty(ref _Time, value, nameof(Time)); }
        }

        private string _StrCornerRadius;

        public string StrCornerRadius
        {
            get { return _StrCornerRadius; }
            set { SetProperty(ref _StrCornerRadius, value, nameof(StrCornerRadius)); }
        }

        private bool _IsShowSplitOffline = true;

        public bool IsShowSplitOffline
        {
            get { return _IsShowSplitOffline; }
            set { SetProperty(ref _IsShowSplitOffline, value, nameof(IsShowSplitOffline)); }
        }

        public int Index { get; set; } = -1;
    }
}
