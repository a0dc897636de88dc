/*
 * Edits the IP settings of the Wi-Fi adapter as reported by CommunicationAPI.Wifi.Ethernet. The
 * constructor copies either the DHCP-reported or the static address, mask and gateway into
 * bindable strings. It also subscribes to OnIPAddressChanged so DHCP-assigned addresses refresh
 * while the page is open, and GoBack removes that subscription. The three Set* commands edit one
 * field each through an on-screen numeric keyboard. Save sends everything with SetWLANEthernet on
 * a worker thread while IsWait is raised.
 */
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using Xmas12.Business;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using MaterialDesignThemes.Wpf;
using Xmas12.Log;

namespace IXVOTRA.UI.ViewModels
{
    public class WifiAdvancedViewModel : WindowViewModelBase
    {
        public WifiAdvancedViewModel()
        {
            SelectedDHCPCommand = new RelayCommand(SelectedDHCP);
            SetIPAddressCommand = new RelayCommand(SetIPAddress);
            SetSubnetMaskCommand = new RelayCommand(SetSubnetMask);
            SetGateWayCommand = new RelayCommand(SetGateWay);

            // Without adapter data, IsWait is set and never cleared here, no values are loaded and
            // no event handler is attached. The commands still exist.
            if (CommunicationAPI.Wifi == null || CommunicationAPI.Wifi.Ethernet == null)
            {
                IsWait = true;
                LogHelper.Warn("CommunicationAPI.Wifi Error");
                return;
            }

            LoadEthernet();
            CommunicationAPI.OnIPAddressChanged += CommunicationAPI_OnIPAddressChanged;
        }

        #region 控件属性绑定

        private bool _IsSelectedDHCP = false;
        public bool IsSelectedDHCP
        {
            get => _IsSelectedDHCP;
            set => SetProperty(ref _IsSelectedDHCP, value);
        }

        private string _IPAddress = "0.0.0.0";
        public string IPAddress
        {
            get => _IPAddress;
            set => SetProperty(ref _IPAddress, value);
        }

        private string _SubnetMask = "0.0.0.0";
        public string SubnetMask
        {
            get => _SubnetMask;
            set => SetProperty(ref _SubnetMask, value);
        }

        private string _GateWay = "0.0.0.0";
        public string GateWay
        {
            get => _GateWay;
            set => SetProperty(ref _GateWay, value);
        }

        /// <summary>
        /// Plain setter with no change notification. It holds the adapter identifier that
        /// SelectedDHCP compares against and Save sends back.
        /// </summary>
        private string _AdapterName;
        public string AdapterName
        {
            get => _AdapterName;
            set => _AdapterName = value;
        }

        private bool _IsWait = false;
        public bool IsWait
        {
            get => _IsWait;
            set => SetProperty(ref _IsWait, value);
        }

        public IRelayCommand SelectedDHCPCommand { get; private set; }
        public IRelayCommand SetIPAddressCommand { get; private set; }
        public IRelayCommand SetSubnetMaskCommand { get; private set; }
        public IRelayCommand SetGateWayCommand { get; private set; }

        #endregion 控件属性绑定

        private void LoadEthernet()
        {
            NngWifi nngWlan = CommunicationAPI.Wifi;
            if (nngWlan.Ethernet != null)
            {
                // Taken from WlanInterfaceGuid, while SelectedDHCP compares it to
                // Ethernet.AdapterName. The two must hold the same identifier for the DHCP toggle
                // to refresh the fields.
                AdapterName = nngWlan.WlanInterfaceGuid;

                // IsSelectedDHCP receives the same flag in both branches. Only the source of the
                // three addresses differs: the Dhcp* fields when DHCP is on, the static ones
                // otherwise.
                if (nngWlan.Ethernet.DhcpEnabled)
                {
                    IsSelectedDHCP = nngWlan.Ethernet.DhcpEnabled;
                    IPAddress = nngWlan.Ethernet.DhcpIpAddress;
                    SubnetMask = nngWlan.Ethernet.DhcpSubnetMask;
                    GateWay = nngWlan.Ethernet.DhcpGateway;
                }
                else
                {
                    IsSelectedDHCP = nngWlan.Ethernet.DhcpEnabled;
                    IPAddress = nngWlan.Ethernet.IpAddress;
                    SubnetMask = nngWlan.Ethernet.SubnetMask;
                    GateWay = nngWlan.Ethernet.Gateway;
                }
            }
        }

        /// <summary>
        /// Runs only while the page shows DHCP and the adapter still reports DHCP. Unlike
        /// LoadEthernet, it takes IpAddress and SubnetMask rather than the Dhcp* fields.
        /// </summary>
        private void CommunicationAPI_OnIPAddressChanged()
        {
            if (IsSelectedDHCP)
            {
                NngWifi nngWlan = CommunicationAPI.Wifi;
                if (nngWlan.Ethernet != null)
                {
                    if (nngWlan.Ethernet.DhcpEnabled)
                    {
                        IsSelectedDHCP = nngWlan.Ethernet.DhcpEnabled;
                        IPAddress = nngWlan.Ethernet.IpAddress;
                        SubnetMask = nngWlan.Ethernet.SubnetMask;
                        //GateWay不改变
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the three displayed addresses to match the current IsSelectedDHCP, reading fresh
        /// values from the adapter, so addresses typed in earlier are replaced. It does nothing
        /// when the adapter data is missing or its AdapterName differs.
        /// </summary>
        public void SelectedDHCP()
        {
            NngEthernet nngEthernet = CommunicationAPI.Wifi.Ethernet;
            if (nngEthernet == null || nngEthernet.AdapterName != AdapterName)
            {
                return;
            }
            if (IsSelectedDHCP)
            {
                IPAddress = nngEthernet.DhcpIpAddress;
                SubnetMask = nngEthernet.DhcpSubnetMask;
                GateWay = nngEthernet.DhcpGateway;
            }
            else
            {
                IPAddress = nngEthernet.IpAddress;
                SubnetMask = nngEthernet.SubnetMask;
                GateWay = nngEthernet.Gateway;
            }
        }

        #region 按钮事件

        private void SetIPAddress()
        {
            LanguageResource rd = LanguageHelper.LanguageResource;
            // Opens the numeric keyboard with a localized title and the current value. The result
            // is taken only on an explicit true and is not checked for address format here.
            DigitalKeyboard dialog = new DigitalKeyboard(rd["IPAddress"].ToString(), IPAddress);
            var ret = dialog.ShowDialog();
            if (ret.HasValue && ret == true)
            {
                IPAddress = dialog.ReturnValue;
            }
        }

        private void SetSubnetMask()
        {
            LanguageResource rd = LanguageHelper.LanguageResource;
            DigitalKeyboard dialog = new DigitalKeyboard(rd["Netmask"].ToString(), SubnetMask);
            var ret = dialog.ShowDialog();
            if (ret.HasValue && ret == true)
            {
                SubnetMask = dialog.ReturnValue;
            }
        }

        private void SetGateWay()
        {
            LanguageResource rd = LanguageHelper.LanguageResource;
            DigitalKeyboard dialog = new DigitalKeyboard(rd["Gateway"].ToString(), GateWay);
            var ret = dialog.ShowDialog();
            if (ret.HasValue && ret == true)
            {
                GateWay = dialog.ReturnValue;
            }
        }

        #endregion 按钮事件

        /// <summary>
        /// Being async void keeps the UI thread responsive while SetWLANEthernet runs on the thread
        /// pool. IsWait covers that period and is cleared before either result dialog.
        /// </summary>
        public override async void Save()
        {
            NngSetEthernet paras = new NngSetEthernet();
            paras.AdapterName = AdapterName;
            paras.IsSelectedDHCP = IsSelectedDHCP;
            paras.IPAddress = IPAddress;
            paras.SubnetMask = SubnetMask;
            paras.Gateway = GateWay;
            IsWait = true;
            var isSucceed = await Task.Run(() =>
            {
                return CommunicationAPI.SetWLANEthernet(paras);
            });
            IsWait = false;

            // Both outcomes show a notice and leave the page open; the last InformationDialog
            // argument is true only for success.
            if (isSucceed)
            {
                LanguageResource rd = LanguageHelper.LanguageResource;
                var dialog = new InformationDialog(rd["Tip"],
                CombineMultiLanguage(new List<string>() { rd["Save"], rd["Successful"]}), true);
                dialog.ShowDialog();
            }
            else
            {
                IsWait = false;
                LanguageResource rd = LanguageHelper.LanguageResource;
                var dialog = new InformationDialog(rd["Tip"],
                CombineMultiLanguage(new List<string>() { rd["Save"], rd["Failed"]}), false);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Detaching the handler stops a closed page from reacting to later address changes.
        /// Removing a handler that was never attached, as after the constructor's early return, has
        /// no effect.
        /// </summary>
        public override void GoBack()
        {
            CommunicationAPI.OnIPAddressChanged -= CommunicationAPI_OnIPAddressChanged;
            RaiseCloseRequest(true);
        }
    }
}
