// Stand-in for the host's USB bus: nothing is plugged in until a line "DeviceID|Product" or
// "DeviceID|Product|serial port" in the file usb-devices in the working directory plugs a device in,
// raising the same event a real watcher would; taking the line out removes it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xmas12.OS.USB
{
    public class UsbDeviceWatcher
    {
        public class UsbDeviceStatusChangedEventArgs : EventArgs
        {
            public string DeviceID { get; set; }
            public string Product { get; set; }
            public string PortName { get; set; }
        }

        public class UsbStorageCreatEventArgs : EventArgs
        {
            public List<string> DiskRoot { get; set; } = new List<string>();
            public string DriveType { get; set; }
            public string PNPDeviceID { get; set; }
        }

        public class UsbStorageDeleteEventArgs : EventArgs
        {
            public string PNPDeviceID { get; set; }
        }

        public static UsbDeviceWatcher Instance { get; } = new UsbDeviceWatcher();

        public readonly List<UsbDeviceStatusChangedEventArgs> Devices = new List<UsbDeviceStatusChangedEventArgs>();

        private readonly HashSet<string> _FromFile = new HashSet<string>();
        private readonly System.Threading.Timer _FileWatch;

        private UsbDeviceWatcher()
        {
            _FileWatch = new System.Threading.Timer(_ => { try { ReadDeviceFile(); } catch (Exception) { } }, null, 0, 500);
        }

        private void ReadDeviceFile()
        {
            var lines = System.IO.File.Exists("usb-devices") ? System.IO.File.ReadAllLines("usb-devices") : new string[0];
            var now = lines.Select(l => l.Split('|')).Where(p => p.Length == 2 || p.Length == 3).ToDictionary(p => p[0]);
            foreach (var id in _FromFile.Where(id => !now.ContainsKey(id)).ToList())
            {
                _FromFile.Remove(id);
                RemoveDevice(id);
            }
            foreach (var kv in now.Where(kv => _FromFile.Add(kv.Key)))
                InsertDevice(kv.Key, kv.Value[1], kv.Value.ElementAtOrDefault(2));
        }

        public event EventHandler<UsbStorageCreatEventArgs> OnUsbStorageInserted;
        public event EventHandler<UsbStorageDeleteEventArgs> OnUsbStorageRemoved;
        public event EventHandler<UsbDeviceStatusChangedEventArgs> OnUsbDeviceInserted;
        public event EventHandler<UsbDeviceStatusChangedEventArgs> OnUsbDeviceRemoved;

        public void InsertDevice(string deviceId, string product, string portName = null)
        {
            var e = new UsbDeviceStatusChangedEventArgs { DeviceID = deviceId, Product = product, PortName = portName };
            lock (Devices) Devices.Add(e);
            OnUsbDeviceInserted?.Invoke(this, e);
        }

        public void RemoveDevice(string deviceId)
        {
            UsbDeviceStatusChangedEventArgs e;
            lock (Devices)
            {
                e = Devices.FirstOrDefault(d => d.DeviceID == deviceId);
                if (e == null) return;
                Devices.Remove(e);
            }
            OnUsbDeviceRemoved?.Invoke(this, e);
        }
    }
}
