/*
 * Static holders for the latest system state pushed by SystemSubClient. Most start as non-null
 * defaults so the handlers can compare against them from the first message on; NngEthernets and
 * GPIBInfo start null.
 */
using System;

using IXVOTRA.Common;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.NngClient.Model;

namespace IXVOTRA.NngClient.NngData
{
    static class NngSystemData
    {
        internal static NngEthernets? NngEthernets { get; set; }
        /// <summary>
        /// WifiReceived reads WiFiIsConnected from this before replacing it, which is why it starts
        /// non-null.
        /// </summary>
        internal static NngWifi? NngWifi { get; set; } = new NngWifi();
        internal static NngDateTimeInfo? NngDateTimeInfo { get; set; } = new NngDateTimeInfo() { DateTimeNow = DateTime.Now, DateFormat = "yyyy/MM/dd", TimeFormat = "HH:mm:ff" };
        internal static NngVolumeInfo? NngVolumeInfo { get; set; } = new NngVolumeInfo();
        internal static NngDiagnosisCollections? LiveDiagnosisCollections { get; set; } = new NngDiagnosisCollections();
        internal static NngRS232? RS232 { get; set; } = new NngRS232();
        internal static NngGPIBInfo? GPIBInfo { get; set; }
    }
}
