/*
 * Edits the addressing of one network adapter, chosen by the adapter name passed to the
 * constructor. On load it reads that adapter from CommunicationAPI.NngEthernets and shows either
 * its DHCP-assigned or its static address, mask and gateway. Toggling DHCP swaps between those two
 * sets without saving. The address fields are edited through a numeric keyboard dialog. Save sends
 * all values in one NngSetEthernet request on a worker thread while IsLoading is true. While the
 * screen is open it listens to OnIPAddressChanged to pick up new DHCP leases, and both exits
 * unsubscribe.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 以太网设置 viewModel
    /// </summary>
    public class EthernetViewModel : WindowViewModelBase
    {
        #region Field

        /// <summary>
        /// 地址
        /// </summary>
        private string _IPAddress = "";

        /// <summary>
        /// 子网掩码
        /// </summary>
        private string _SubnetMask = "";

        /// <summary>
        /// 网关
        /// </summary>
        private string _GateWay = "";

        /// <summary>
        /// 网口名称
        /// </summary>
        private string _AdapterName;

        /// <summary>
        /// MAC地址
        /// </summary>
        private string _MAC;

        /// <summary>
        /// 是否选中DHCP
        /// </summary>
        private bool _IsSelectedDHCP;

        /// <summary>
        /// 是否加载中
        /// </summary>
        private bool _IsLoading;
        #endregion Field

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="adapterName">网口名称</param>
        public EthernetViewModel(string adapterName)
        {
            // Stored first because LoadEthernet, SelectedDHCP, the event handler and Save all look
            // up the adapter by this name.
            _AdapterName = adapterName;
            SelectedDHCPCommand = new RelayCommand(SelectedDHCP);
            SetIPAddressCommand = new RelayCommand(SetIPAddress);
            SetSubnetMaskCommand = new RelayCommand(SetSubnetMask);
            SetGateWayCommand = new RelayCommand(SetGateWay);
            // Without the adapter list, the view model stays empty and never subscribes to
            // OnIPAddressChanged.
            if (CommunicationAPI.NngEthernets == null)
            {
                Xmas12.Log.LogHelper.Warn(string.Format("CommunicationAPI.NngEthernets Error"));
                return;
            }
            LoadEthernet();
            // Subscribed after the first load; GoBack and GoHomepage remove this handler again.
            CommunicationAPI.OnIPAddressChanged += CommunicationAPI_OnIPAddressChanged;
        }

        #region Property

        /// <summary>
        /// 地址
        /// </summary>
        public string IPAddress
        {
            get
            {
                return _IPAddress;
            }
            set
            {
                SetProperty(ref _IPAddress, value);
            }
        }

        /// <summary>
        /// 子网掩码
        /// </summary>
        public string SubnetMask
        {
            get
            {
                return _SubnetMask;
            }
            set
            {
                SetProperty(ref _SubnetMask, value);
            }
        }

        /// <summary>
        /// 网关
        /// </summary>
        public string GateWay
        {
            get
            {
                return _GateWay;
            }
            set
            {
                SetProperty(ref _GateWay, value);
            }
        }

        /// <summary>
        /// MAC地址
        /// </summary>
        public string MAC
        {
            get
            {
                return _MAC;
            }
            set
            {
                SetProperty(ref _MAC, value);
            }
        }

        /// <summary>
        /// 是否选中DHCP
        /// </summary>
        public bool IsSelectedDHCP
        {
            get
            {
                return _IsSelectedDHCP;
            }
            set
            {
                SetProperty(ref _IsSelectedDHCP, value);
            }
        }
        /// <summary>
        /// 是否加载中
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _IsLoading;
            }
            set
            {
                SetProperty(ref _IsLoading, value);
            }
        }

        /// <summary>
        /// DHCP选中命令
        /// </summary>
        public IRelayCommand SelectedDHCPCommand { get; private set; }
        /// <summary>
        /// 设置IP地址命令
        /// </summary>
        public IRelayCommand SetIPAddressCommand { get; private set; }
        /// <summary>
        /// 设置子网掩码命令
        /// </summary>
        public IRelayCommand SetSubnetMaskCommand { get; private set; }
        /// <summary>
        /// 设置网关命令
        /// </summary>
        public IRelayCommand SetGateWayCommand { get; private set; }

        #endregion Property

        #region Method

        private void LoadEthernet()
        {
            var ethernets = CommunicationAPI.NngEthernets;
            // Adapter names are compared with ==, an exact ordinal string match. When none
            // matches, every field keeps its initial value: empty strings for the addresses and
            // null for MAC.
            NngEthernet ethernet = ethernets.Enthernets.FirstOrDefault(o => o.AdapterName == _AdapterName);
            if (ethernet != null)
            {
                IsSelectedDHCP = ethernet.DhcpEnabled;
                // The MAC is taken as reported, whatever the DHCP mode.
                MAC = ethernet?.PhysicalAddress;
                // The adapter's own DHCP flag decides which set of values is shown: the
                // DHCP-assigned ones or the static configuration.
                if (ethernet.DhcpEnabled)
                {
                    IPAddress = ethernet.DhcpIpAddress;
                    SubnetMask = ethernet.DhcpSubnetMask;
                    GateWay = ethernet.DhcpGateway;
                }
                else
                {
                    IPAddress = ethernet.IpAddress;
                    SubnetMask = ethernet.SubnetMask;
                    GateWay = ethernet.Gateway;
                }
            }
        }

        /// <summary>
        /// 读取网络配置
        /// </summary>
        private void CommunicationAPI_OnIPAddressChanged()
        {
            // Reacts only while the screen shows DHCP mode and the adapter itself reports DHCP
            // enabled, so static values typed by the user are not overwritten.
            if (IsSelectedDHCP)
            {
                var ethernets = CommunicationAPI.NngEthernets;
                NngEthernet ethernet = ethernets.Enthernets.FirstOrDefault(o => o.AdapterName == _AdapterName);
                if (ethernet != null)
                {
                    if (ethernet.DhcpEnabled)
                    {
                        IPAddress = ethernet.DhcpIpAddress;
                        SubnetMask = ethernet.DhcpSubnetMask;
                        GateWay = ethernet.DhcpGateway;
                    }
                }
            }
        }


        /// <summary>
        /// 选择DHCP
        /// </summary>
        public void SelectedDHCP()
        {
            var ethernets = CommunicationAPI.NngEthernets;
            // The null-conditional on ethernets lets this run when no adapter list exists, leaving
            // the fields unchanged.
            NngEthernet ethernet = ethernets?.Enthernets.FirstOrDefault(o => o.AdapterName == _AdapterName);
            if (ethernet != null)
            {
                // Reads IsSelectedDHCP as it stands when the command runs and fills the fields
                // from the matching set, replacing any values the user typed. Nothing is sent to
                // the adapter until Save.
                if (IsSelectedDHCP)
                {
                    IPAddress = ethernet.DhcpIpAddress;
                    SubnetMask = ethernet.DhcpSubnetMask;
                    GateWay = ethernet.DhcpGateway;
                }
                else
                {
                    IPAddress = ethernet.IpAddress;
                    SubnetMask = ethernet.SubnetMask;
                    GateWay = ethernet.Gateway;
                }
            }
        }

        /// <summary>
        /// 设置IP地址
        /// </summary>
        private void SetIPAddress()
        {
            var languageResource = LanguageHelper.LanguageResource;
            // The keyboard opens with the current value and uses the translated field name as its
            // title.
            var digitalKeyboard = new DigitalKeyboard(languageResource["IPAddress"].ToString(), this.IPAddress);
            var result = digitalKeyboard.ShowDialog();
            // ShowDialog returns a nullable bool. Only an explicit true takes the typed value;
            // cancel or a null result keeps the old one.
            if (result.HasValue && result.Value)
            {
                IPAddress = digitalKeyboard.ReturnValue;
            }
        }

        /// <summary>
        /// 设置子网掩码
        /// </summary>
        private void SetSubnetMask()
        {
            var languageResource = LanguageHelper.LanguageResource;
            var digitalKeyboard = new DigitalKeyboard(languageResource["Netmask"].ToString(), this.SubnetMask);
            var result = digitalKeyboard.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // Follows the same accept-only-on-true rule as SetIPAddress.
                SubnetMask = digitalKeyboard.ReturnValue;
            }
        }
        /// <summary>
        /// 设置网关
        /// </summary>
        private void SetGateWay()
        {
            var languageResource = LanguageHelper.LanguageResource;
            var digitalKeyboard = new DigitalKeyboard(languageResource["Gateway"].ToString(), this.GateWay);
            var result = digitalKeyboard.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // Follows the same accept-only-on-true rule as SetIPAddress.
                GateWay = digitalKeyboard.ReturnValue;
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        private void SaveData()
        {
            // Builds the same request as Save, but runs on the calling thread and reports only
            // failure.
            var setConfig = new NngSetEthernet();
            setConfig.AdapterName = _AdapterName;
            setConfig.IsSelectedDHCP = IsSelectedDHCP;
            setConfig.IPAddress = IPAddress;
            setConfig.SubnetMask = SubnetMask;
            setConfig.Gateway = GateWay;
            var result = CommunicationAPI.SetEthernet(setConfig);
            if (!result)
            {
                var languageResource = LanguageHelper.LanguageResource;
                var dialog = new InformationDialog(languageResource["Tip"], CombineMultiLanguage(new System.Collections.Generic.List<string>()
                {
                    languageResource["Save"],
                    languageResource["Failed"]
                }), false);
                dialog.ShowDialog();
            }
        }
        #endregion Method

        #region 继承方法

        public override async void Save()
        {
            // Set before the request starts so the view can show a busy state. When Save is called
            // from the UI thread, the await resumes there and IsLoading is cleared on that thread.
            IsLoading = true;
            // SetEthernet runs on a thread-pool thread so the window stays responsive; the
            // property values are read on that thread when the request is built.
            await Task.Run(() =>
            {
                var setConfig = new NngSetEthernet();
                setConfig.AdapterName = _AdapterName;
                setConfig.IsSelectedDHCP = IsSelectedDHCP;
                setConfig.IPAddress = IPAddress;
                setConfig.SubnetMask = SubnetMask;
                setConfig.Gateway = GateWay;
                var result = CommunicationAPI.SetEthernet(setConfig);
                if (result)
                {
                    // Dialogs must be created on the UI thread, so both outcomes are marshalled
                    // through the dispatcher. Invoke blocks the worker until the dialog closes, so
                    // IsLoading stays true while the dialog is shown.
                    Application.Current.Dispatcher.Invoke(()=>
                    {
                        var languageResource = LanguageHelper.LanguageResource;
                        var dialog = new InformationDialog(languageResource["Tip"], CombineMultiLanguage(new System.Collections.Generic.List<string>()
                            {
                                languageResource["Save"],
                                languageResource["Successful"]
                            }), true);
                        dialog.ShowDialog();
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var languageResource = LanguageHelper.LanguageResource;
                        var dialog = new InformationDialog(languageResource["Tip"], CombineMultiLanguage(new System.Collections.Generic.List<string>()
                            {
                                languageResource["Save"],
                                languageResource["Failed"]
                            }), false);
                        dialog.ShowDialog();
                     });
                }  
             });
            // Reached only after the worker, including its result dialog, has finished.
            IsLoading = false;
        }

        public override void GoBack()
        {
            // Removing the handler first stops later IP change events from updating this view
            // model once its window is closed.
            CommunicationAPI.OnIPAddressChanged -= CommunicationAPI_OnIPAddressChanged;
            RaiseCloseRequest(true);
        }

        public override void GoHomepage()
        {
            // Does the same unsubscribe as GoBack before the base class navigates home.
            CommunicationAPI.OnIPAddressChanged -= CommunicationAPI_OnIPAddressChanged;
            base.GoHomepage();
        }

        #endregion 继承方法
    }
}
