/*
 * Looks up a plugged-in adapter in the device list of UsbDeviceWatcher.Instance. It copies the
 * first match's port name, device ID and product into a new object, so callers hold a snapshot
 * rather than the watcher's entry; null means nothing matched.
 */
using System;
using System.Linq;

namespace Xmas12.OS.USB
{
    /// <summary>A USB-GPIB adapter among the plugged-in devices, reached through a serial port.</summary>
    public class UsbGPIBDevice
    {
        public string PortName { get; set; }
        public string DeviceID { get; set; }
        public string Product { get; set; }

        public static UsbGPIBDevice GetAttachedGPIBDevice(string product) => Find(d => true, product);

        public static UsbGPIBDevice GetAttachedGPIBDevice(string deviceId, string product) => Find(d => d.DeviceID == deviceId, product);

        private static UsbGPIBDevice Find(Func<UsbDeviceWatcher.UsbDeviceStatusChangedEventArgs, bool> match, string product)
        {
            var devices = UsbDeviceWatcher.Instance.Devices;
            lock (devices)
            {
                // The product test is a case-sensitive substring match, and entries whose product
                // is null are skipped.
                var d = devices.FirstOrDefault(o => match(o) && o.Product != null && o.Product.Contains(product));
                return d == null ? null : new UsbGPIBDevice { PortName = d.PortName, DeviceID = d.DeviceID, Product = d.Product };
            }
        }
    }
}
