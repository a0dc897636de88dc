// Stand-in for the host's WLAN radio and the networks in reach: radio state, connection and saved profiles
// are kept. The networks in reach are the lines of the file wlan-networks in the working directory:
// "Name|signal strength" is an open network, "Name|signal strength|password" a secured one; taking a line
// out takes that network out of reach.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xmas12.OS.WLAN
{
    public class WlanManager
    {
        public static WlanManager Instance { get; } = new WlanManager();

        private readonly HashSet<Guid> _Off = new HashSet<Guid>();

        public event EventHandler<bool> WifiPowerStateChange;

        public bool WlanIsTurnOn(Guid interfaceGuid) => interfaceGuid == WIFI.Wifi.InterfaceGuid && !_Off.Contains(interfaceGuid);

        public bool WlanTurnOn(Guid interfaceGuid) => SetPower(interfaceGuid, true);

        public bool WlanTurnOff(Guid interfaceGuid) => SetPower(interfaceGuid, false);

        private bool SetPower(Guid interfaceGuid, bool on)
        {
            if (interfaceGuid != WIFI.Wifi.InterfaceGuid) return false;
            bool changed = on ? _Off.Remove(interfaceGuid) : _Off.Add(interfaceGuid);
            if (!on)
                foreach (var ap in WIFI.Wifi.AccessPointsInReach) ap.IsConnected = false;
            if (changed) WifiPowerStateChange?.Invoke(this, on);
            return true;
        }
    }
}

namespace Xmas12.OS.WIFI
{
    public class Wifi
    {
        public static readonly Guid InterfaceGuid = new Guid("5d1f3a52-7a0e-4c1b-9a43-000000000001");

        private static readonly Dictionary<string, AccessPoint> _Read = new Dictionary<string, AccessPoint>();

        internal static List<AccessPoint> AccessPointsInReach
        {
            get
            {
                var lines = System.IO.File.Exists("wlan-networks") ? System.IO.File.ReadAllLines("wlan-networks") : new string[0];
                var now = lines.Select(l => l.Split('|')).Where(p => p.Length == 2 || p.Length == 3).ToDictionary(p => string.Join("|", p));
                lock (_Read)
                {
                    foreach (var line in _Read.Keys.Except(now.Keys).ToList()) _Read.Remove(line);
                    foreach (var kv in now.Where(kv => !_Read.ContainsKey(kv.Key)))
                        _Read[kv.Key] = new AccessPoint(kv.Value[0], uint.Parse(kv.Value[1]), kv.Value.ElementAtOrDefault(2));
                    return now.Keys.Select(l => _Read[l]).ToList();
                }
            }
        }

        public string WlanInterfaceGuid => InterfaceGuid.ToString();

        /// <summary>None while the radio is off.</summary>
        public IEnumerable<AccessPoint> GetAccessPoints() =>
            WLAN.WlanManager.Instance.WlanIsTurnOn(InterfaceGuid) ? AccessPointsInReach : new List<AccessPoint>();
    }

    public class AccessPoint
    {
        private readonly string _Password;

        internal AccessPoint(string name, uint signalStrength, string password)
        {
            Name = name;
            SignalStrength = signalStrength;
            _Password = password;
        }

        public string Name { get; }
        public uint SignalStrength { get; }
        public bool IsSecure => _Password != null;
        public bool IsConnected { get; internal set; }
        public bool HasProfile { get; private set; }

        /// <summary>An open network, a saved profile or the right password connects; the others drop.</summary>
        public bool Connect(AuthRequest request, bool overwriteProfile = false, int timeoutMs = 10000)
        {
            if (!WLAN.WlanManager.Instance.WlanIsTurnOn(Wifi.InterfaceGuid)) return false;
            bool ok = !IsSecure || (HasProfile && !overwriteProfile && string.IsNullOrEmpty(request?.Password)) || request?.Password == _Password;
            if (!ok) return false;
            foreach (var ap in Wifi.AccessPointsInReach) ap.IsConnected = false;
            IsConnected = HasProfile = true;
            return true;
        }

        public void ConnectAsync(AuthRequest request, bool overwriteProfile = false, Action<bool> onConnectComplete = null, int timeoutMs = 10000)
        {
            System.Threading.Tasks.Task.Run(() => onConnectComplete?.Invoke(Connect(request, overwriteProfile, timeoutMs)));
        }

        public void DisConnect() => IsConnected = false;

        public bool DeleteProfile()
        {
            HasProfile = IsConnected = false;
            return true;
        }
    }

    public class AuthRequest
    {
        public AuthRequest(AccessPoint accessPoint)
        {
            IsPasswordRequired = accessPoint.IsSecure && !accessPoint.HasProfile;
        }

        public bool IsPasswordRequired { get; }
        public string Domain { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
