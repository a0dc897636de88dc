/*
 * Shows wireless LAN state taken from CommunicationAPI.Wifi and lets the user switch the radio,
 * pick a network or open advanced settings. The constructor subscribes to three CommunicationAPI
 * events and loads the initial state; each handler recomputes on/off, connected state, network
 * name, IP and the WLANSSID summary line. When the adapter's interface GUID is empty, loading and
 * most handlers return without changing anything. The on/off command calls the API and updates no
 * properties itself, so the display changes only through those handlers or a later reload. GoBack
 * removes the three subscriptions before closing.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Windows;

namespace IXVOTRA.UI.ViewModels;

/// <summary>
/// 无线网络
/// </summary>
public class WifiViewModel : WindowViewModelBase
{
    #region 属性成员
    /// <summary>
    /// The setter raises no change notification; the value is mainly consumed when composing
    /// WLANSSID.
    /// </summary>
    private string _IPAddress;
    /// <summary>
    /// IP地址（静态）
    /// </summary>
    public string IPAddress
    {
        get => _IPAddress;
        set
        {
            _IPAddress = value;
        }
    }

    /// <summary>
    /// Like IPAddress, set without notification and used to build WLANSSID.
    /// </summary>
    private string _WifiName;
    /// <summary>
    /// WIFI名（静态）
    /// </summary>
    public string WifiName
    {
        get { return _WifiName; }
        set
        {
            _WifiName = value;
        }
    }

    private bool _IsSelectedDHCP;
    /// <summary>
    /// DHCP自动选择
    /// </summary>
    public bool IsSelectedDHCP
    {
        get { return _IsSelectedDHCP; }
        set { SetProperty(ref _IsSelectedDHCP, value); }
    }

    private bool _WiFiIsTurnOn;
    /// <summary>
    /// WIFI是否设置打开
    /// </summary>
    public bool WifiIsTurnOn
    {
        get { return _WiFiIsTurnOn; }
        set { SetProperty(ref _WiFiIsTurnOn, value); }
    }

    /// <summary>
    /// Backs WifiIsConnected despite the different name.
    /// </summary>
    private bool _WLANIsConnected = false;

    public bool WifiIsConnected
    {
        get { return _WLANIsConnected; }
        set { SetProperty(ref _WLANIsConnected, value); }
    }

    /// <summary>
    /// Shows "DHCP" or the localized "Static" text; set only in LoadWLAN, so it changes after a
    /// reload, not on events.
    /// </summary>
    public string Advanced
    {
        get { return _Advanced; }
        set { SetProperty(ref _Advanced, value); }
    }
    private string _Advanced;

    public string WLANSSID
    {
        get { return _WLANSSID; }
        set { SetProperty(ref _WLANSSID, value); }
    }
    private string _WLANSSID;

    private string _MAC;
    /// <summary>
    /// MAC地址
    /// </summary>
    public string MAC
    {
        get { return _MAC; }
        set { SetProperty(ref _MAC, value); }
    }
    #endregion

    #region 命令
    /// <summary>
    /// 设置WLAN开关机
    /// </summary>
    public IRelayCommand SetWLANTurnOnOffCommand { get; private set; }

    /// <summary>
    /// 设置WLAN的SSID
    /// </summary>
    public IRelayCommand SetWLANSSIDCommand { get; private set; }

    /// <summary>
    /// 设置更多
    /// </summary>
    public IRelayCommand SetAdvancedCommand { get; private set; }
    #endregion

    #region 构造函数
    public WifiViewModel()
    {
        #region 命令初始化
        // None of the commands takes a parameter or has a can-execute check.
        SetWLANTurnOnOffCommand = new RelayCommand(SetWLANTurnOnOff);
        SetWLANSSIDCommand = new RelayCommand(SetWLANSSID);
        SetAdvancedCommand = new RelayCommand(SetAdvanced);
        #endregion

        // These handlers stay attached until GoBack removes them.
        CommunicationAPI.OnIPAddressChanged += CommunicationAPI_OnIPAddressChanged;
        CommunicationAPI.WifiPowerStateChange += CommunicationAPI_WifiPowerStateChange;
        CommunicationAPI.WifiConnectionStatusChanged += CommunicationAPI_WifiConnectionStatusChanged;
        // Runs after subscribing, so the initial values come from the current adapter state.
        LoadWLAN();
    }

    /// <summary>
    /// 加载WLAN信息
    /// </summary>
    private void LoadWLAN()
    {
        // An empty interface GUID means there is no adapter to read; the properties keep their
        // defaults.
        if (string.IsNullOrEmpty(CommunicationAPI.Wifi.WlanInterfaceGuid))
        {
            return;
        }

        LanguageResource l = LanguageHelper.LanguageResource;
        // The DHCP flag, Advanced text and MAC are loaded only here, not in the event handlers.
        IsSelectedDHCP = CommunicationAPI.Wifi.Ethernet.DhcpEnabled;
        Advanced = IsSelectedDHCP ? "DHCP" : l["Static"].ToString();
        MAC = CommunicationAPI.Wifi.Ethernet.PhysicalAddress;

        if (CommunicationAPI.Wifi.WlanIsTurnOn)
        {
            WifiIsTurnOn = true;
            if (CommunicationAPI.Wifi.WiFiIsConnected)
            {
                WifiIsConnected = true;
                WifiName = CommunicationAPI.Wifi.WifiName;
                // The DHCP-assigned address is shown when DHCP is on, otherwise the configured
                // static address.
                IPAddress = CommunicationAPI.Wifi.Ethernet.DhcpEnabled ? CommunicationAPI.Wifi.Ethernet.DhcpIpAddress : CommunicationAPI.Wifi.Ethernet.IpAddress;
                WLANSSID = WifiName + "  " + IPAddress;
            }
            else
            {
                // Turned on but not connected: the summary reads as "WLAN" plus "NotConnected",
                // and the name and IP are left as they were.
                WLANSSID = CombineMultiLanguage(new List<string>() { l["WLAN"].ToString(), l["NotConnected"].ToString() });
            }
        }
        else
        {
            WifiIsTurnOn = false;
            // Turned off: the summary reads as "WLAN" plus "Close", and the connected flag is
            // cleared.
            WLANSSID = CombineMultiLanguage(new List<string>() { l["WLAN"].ToString(), l["Close"].ToString() });
            WifiIsConnected = false;
        }
    }

    /// <summary>
    /// 更新WLAN信息
    /// </summary>
    private void UpdateWLAN()
    {
        // Unlike LoadWLAN, this also guards against a null Wifi object and refreshes only the
        // power, connection, name and IP state.
        NngWifi neWIFI = CommunicationAPI.Wifi;
        if (neWIFI == null || string.IsNullOrEmpty(neWIFI.WlanInterfaceGuid))
        {
            return;
        }

        LanguageResource l = LanguageHelper.LanguageResource;
        // Takes the adapter's power state directly; the connection state is read only when the
        // radio is on.
        WifiIsTurnOn = neWIFI.WlanIsTurnOn;
        if (WifiIsTurnOn)
        {
            WifiIsConnected = neWIFI.WiFiIsConnected;
            if (WifiIsConnected)
            {
                WifiName = CommunicationAPI.Wifi.WifiName;
                IPAddress = CommunicationAPI.Wifi.Ethernet.DhcpEnabled ? CommunicationAPI.Wifi.Ethernet.DhcpIpAddress : CommunicationAPI.Wifi.Ethernet.IpAddress;
                WLANSSID = WifiName + "  " + IPAddress;
            }
            else
            {
                WLANSSID = CombineMultiLanguage(new List<string>() { l["WLAN"].ToString(), l["NotConnected"].ToString() });
            }
        }
        else
        {
            WifiIsTurnOn = false;
            WLANSSID = CombineMultiLanguage(new List<string>() { l["WLAN"].ToString(), l["Close"].ToString() });
            WifiIsConnected = false;
        }
    }

    private void CommunicationAPI_WifiConnectionStatusChanged()
    {
        UpdateWLAN();
    }

    /// <summary>
    /// Uses the on/off value passed with the event instead of re-reading it, and skips the GUID
    /// check that the other paths make.
    /// </summary>
    private void CommunicationAPI_WifiPowerStateChange(bool isTrunOn)
    {
        WifiIsTurnOn = isTrunOn;
        LanguageResource l = LanguageHelper.LanguageResource;
        if (WifiIsTurnOn)
        {
            WifiIsConnected = CommunicationAPI.Wifi.WiFiIsConnected;
            if (WifiIsConnected)
            {
                WifiName = CommunicationAPI.Wifi.WifiName;
                IPAddress = CommunicationAPI.Wifi.Ethernet.DhcpEnabled ? CommunicationAPI.Wifi.Ethernet.DhcpIpAddress : CommunicationAPI.Wifi.Ethernet.IpAddress;
                WLANSSID = WifiName + "  " + IPAddress;
            }
            else
            {
                WLANSSID = CombineMultiLanguage(new List<string>() { l["WLAN"].ToString(), l["NotConnected"].ToString() });
            }
        }
        else
        {
            WifiIsTurnOn = false;
            WLANSSID = CombineMultiLanguage(new List<string>() { l["WLAN"].ToString(), l["Close"].ToString() });
            WifiIsConnected = false;
        }
    }

    /// <summary>
    /// Refreshes the name, IP and summary only when connected; while disconnected the existing text
    /// is left unchanged.
    /// </summary>
    private void CommunicationAPI_OnIPAddressChanged()
    {
        if (string.IsNullOrEmpty(CommunicationAPI.Wifi.WlanInterfaceGuid))
        {
            return;
        }

        if (CommunicationAPI.Wifi.WiFiIsConnected)
        {
            WifiName = CommunicationAPI.Wifi.WifiName;
            IPAddress = CommunicationAPI.Wifi.Ethernet.DhcpEnabled ? CommunicationAPI.Wifi.Ethernet.DhcpIpAddress : CommunicationAPI.Wifi.Ethernet.IpAddress;
            WLANSSID = WifiName + "  " + IPAddress;
        }
    }
    #endregion

    #region 私有函数
    /// <summary>
    /// 设置WLAN的开关机
    /// </summary>
    private void SetWLANTurnOnOff()
    {
        // The toggle direction comes from the adapter's reported state, not from the bound
        // WifiIsTurnOn.
        NngWifi neWIFI = CommunicationAPI.Wifi;
        if (string.IsNullOrEmpty(neWIFI.WlanInterfaceGuid))
        {
            return;
        }

        if (neWIFI.WlanIsTurnOn)
        {
            CloseWifi();
        }
        else
        {
            OpenWifi();

        }
    }
    /// <summary>
    /// 关闭Wifi
    /// </summary>
    public void CloseWifi()
    {
        // On success nothing is updated here; the displayed state changes only through the
        // subscribed handlers.
        if (!CommunicationAPI.SetWLANTurnOnOff(CommunicationAPI.Wifi.WlanInterfaceGuid, false))
        {
            LanguageResource l = LanguageHelper.LanguageResource;
            InformationDialog dlg = new InformationDialog(l["Tip"], CombineMultiLanguage(new List<string>
                {
                    l["Close"],
                    l["Failed"]
                }), false);
            dlg.ShowDialog();

        }
    }

    /// <summary>
    /// 打开Wifi
    /// </summary>
    public void OpenWifi()
    {
        // Mirrors CloseWifi: only a failure is reported, using the localized "Open Failed" text.
        if (!CommunicationAPI.SetWLANTurnOnOff(CommunicationAPI.Wifi.WlanInterfaceGuid, true))
        {
            LanguageResource l = LanguageHelper.LanguageResource;
            InformationDialog dlg = new InformationDialog(l["Tip"], CombineMultiLanguage(new List<string>
                {
                    l["Open"],
                    l["Failed"]
                }), false);
            dlg.ShowDialog();

        }
    }

    /// <summary>
    /// 选择WLAN热点
    /// </summary>
    private void SetWLANSSID()
    {
        // Nothing is reloaded after this window closes; name and IP updates arrive through the
        // subscribed handlers.
        WifiListWindow w = new WifiListWindow();
        w.ShowDialog();
    }

    /// <summary>
    /// 设置高级
    /// </summary>
    private void SetAdvanced()
    {
        WifiAdvancedWindow w = new WifiAdvancedWindow();
        w.ShowDialog();
        // Reloads after the advanced window closes, whatever its result, so the DHCP/static
        // choice, MAC and IP are read again.
        LoadWLAN();
    }
    #endregion

    public override void GoBack()
    {
        // The three handlers are removed before closing so this view model stops receiving updates
        // after the page is gone.
        CommunicationAPI.OnIPAddressChanged -= CommunicationAPI_OnIPAddressChanged;
        CommunicationAPI.WifiPowerStateChange -= CommunicationAPI_WifiPowerStateChange;
        CommunicationAPI.WifiConnectionStatusChanged -= CommunicationAPI_WifiConnectionStatusChanged;
        // Closes the window with a true result.
        RaiseCloseRequest(true);
    }

}
