// Stand-in for the host's network adapters: this machine's wired ones and the WLAN adapter (this machine's
// wireless one, else its first wired one), each starting from its own MAC and addresses; settings written here
// are kept and read back, nothing reaches this machine's network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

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

        internal static readonly Dictionary<string, Adapter> Adapters = FromThisMachine();

        // What the DHCP server hands out: the address the adapter had at start.
        private static readonly Dictionary<string, Adapter> Leases = Adapters.ToDictionary(kv => kv.Key, kv => new Adapter { Ip = kv.Value.Ip, Mask = kv.Value.Mask, Gateway = kv.Value.Gateway });

        public static event Action OnIPAddressChanged;

        private static Dictionary<string, Adapter> FromThisMachine()
        {
            var found = new List<Adapter>();
            foreach (var n in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (n.OperationalStatus != OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                var ip = n.GetIPProperties();
                var v4 = ip.UnicastAddresses.FirstOrDefault(u => u.Address.AddressFamily == AddressFamily.InterNetwork);
                if (v4 == null) continue;
                found.Add(new Adapter
                {
                    Name = n.Name, Mac = string.Join("-", n.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2"))),
                    Ip = v4.Address.ToString(), Mask = v4.IPv4Mask.ToString(),
                    Gateway = ip.GatewayAddresses.FirstOrDefault(g => g.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString(),
                    IsWireless = n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211,
                });
            }
            var adapters = found.Where(a => !a.IsWireless).ToDictionary(a => a.Name);
            var wlan = found.FirstOrDefault(a => a.IsWireless) ?? found.FirstOrDefault();
            var guid = WIFI.Wifi.InterfaceGuid.ToString();
            if (wlan != null)
                adapters[guid] = new Adapter { Name = guid, Mac = wlan.Mac, Ip = wlan.Ip, Mask = wlan.Mask, Gateway = wlan.Gateway, IsWireless = true };
            return adapters;
        }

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
