// Stand-in for the host's network adapters: a wired "Ethernet" adapter and the WLAN adapter; settings
// written here are kept and read back, nothing reaches this machine's network.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xmas12.OS.Network
{
    public static class NetWorkUtil
    {
        public static List<string> GetEthernetAdapterList() =>
            EthernetClass.Adapters.Values.Where(a => !a.IsWireless).Select(a => a.Name).ToList();
    }

    public class EthernetClass
    {
        internal class Adapter
        {
            public string Name, Mac, Ip, Mask, Gateway;
            public bool IsWireless, Dhcp = true;
        }

        internal static readonly Dictionary<string, Adapter> Adapters = new Dictionary<string, Adapter>
        {
            ["Ethernet"] = new Adapter { Name = "Ethernet", Mac = "02-00-00-00-00-01", Ip = "192.168.1.100", Mask = "255.255.255.0", Gateway = "192.168.1.1" },
            [WIFI.Wifi.InterfaceGuid.ToString()] = new Adapter { Name = WIFI.Wifi.InterfaceGuid.ToString(), Mac = "02-00-00-00-00-02", Ip = "192.168.1.101", Mask = "255.255.255.0", Gateway = "192.168.1.1", IsWireless = true },
        };

        // What the DHCP server hands out: the adapter's first address.
        private static readonly Dictionary<string, Adapter> Leases = Adapters.ToDictionary(kv => kv.Key, kv => new Adapter { Ip = kv.Value.Ip, Mask = kv.Value.Mask, Gateway = kv.Value.Gateway });

        public static event Action OnIPAddressChanged;

        private readonly Adapter _A;
        private readonly Adapter _Lease;

        /// <summary>An adapter this machine does not have reads as disabled, with no addresses.</summary>
        public EthernetClass(string adapterName)
        {
            AdapterName = adapterName;
            if (adapterName != null && Adapters.TryGetValue(adapterName, out _A))
                _Lease = Leases[adapterName];
        }

        public string AdapterName { get; }
        public bool AdapterEnabled => _A != null;
        public bool IPEnabled => _A != null;
        public string PhysicalAddress => _A?.Mac;
        public bool DhcpEnabled => _A?.Dhcp ?? false;
        public string DhcpIpAddress => _Lease?.Ip;
        public string DhcpSubnetMask => _Lease?.Mask;
        public string DhcpGateway => _Lease?.Gateway;
        public string IpAddress => DhcpEnabled ? DhcpIpAddress : _A?.Ip;
        public string SubnetMask => DhcpEnabled ? DhcpSubnetMask : _A?.Mask;
        public string Gateway => DhcpEnabled ? DhcpGateway : _A?.Gateway;

        public bool SetDHCPEnabled(bool enable) => Set(a => a.Dhcp = enable);
        public bool SetIpAddress(string ip) => Set(a => a.Ip = ip);
        public bool SetSubnetMask(string mask) => Set(a => a.Mask = mask);
        public bool SetDefaultGateway(string gateway) => Set(a => a.Gateway = gateway);

        /// <summary>Applies the kept settings; listeners hear that the addresses may have changed.</summary>
        public bool RestartAdapter()
        {
            if (_A == null) return false;
            OnIPAddressChanged?.Invoke();
            return true;
        }

        private bool Set(Action<Adapter> set)
        {
            if (_A == null) return false;
            lock (Adapters) set(_A);
            return true;
        }
    }
}
