/*
 * Publishes device status to subscribers through one NNG publisher bound to in-process, IPC and
 * TCP addresses, with each message tagged by a Topic name. Initialize first sets up Wi-Fi state,
 * the GPIB device list and the USB and network event handlers. It then starts two endless
 * background loops: one sends system info every second, and the other sends live diagnosis, GPIB,
 * Ethernet, Wi-Fi and RS232 state every second. Event handlers and the internal static methods
 * publish one-off messages on demand through the same publisher. Most methods log failures instead
 * of rethrowing them.
 */
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Calculator;
using IXVOTRA.BLL.Diagnosis;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xmas12.Core;
using Xmas12.Log;
using Xmas12.Message.NNG;
using Xmas12.Message.NNG.Protocols;
using Xmas12.Message.NNG.Serialization;
using Xmas12.OS.Network;
using Xmas12.OS.USB;
using Xmas12.OS.WIFI;
using Xmas12.OS.WLAN;
using static Xmas12.OS.USB.UsbDeviceWatcher;

namespace IXVOTRA.BLL.NngService
{
    /// <summary>
    /// 推送服务，实时主动推送硬件监控信息
    /// </summary>
    internal class SystemPubService : ServiceBase
    {
        /// <summary>
        /// Lazy creates the single instance on first access to Entity, and the private constructor
        /// prevents any other instance.
        /// </summary>
        private static readonly Lazy<SystemPubService> _Entity = new Lazy<SystemPubService>(() => new SystemPubService());

        internal static SystemPubService Entity { get { return _Entity.Value; } }

        /// <summary>
        /// This publisher is shared by every static send method. It is assigned only in the
        /// constructor, so the static methods depend on Entity having been accessed first.
        /// </summary>
        private static Pub _Instance;
        private SystemPubService()
        {
            _Instance = new Pub();
        }
        /// <summary>
        /// Binds the same publisher to three addresses, so in-process, IPC and TCP subscribers all
        /// receive every message.
        /// </summary>
        protected override void Listen()
        {
            _Instance.PubListen(IXVOTRA.Common.ConfigDefine.SystemPubInprocURI);
            _Instance.PubListen(IXVOTRA.Common.ConfigDefine.SystemPubIpcURI);
            _Instance.PubListen(IXVOTRA.Common.ConfigDefine.SystemPubTcpURI);
        }

        protected override void Initialize()
        {
            InitializeMsg();
        }

        /// <summary>
        /// The enum name of the topic becomes the topic string that subscribers filter on, and
        /// serialization defaults to text. Callers in this class ignore the returned value.
        /// </summary>
        private static int Send<T>(IXVOTRA.Common.Enum.Topic topic, T model, SerializeType serializeType = SerializeType.Text)
        {
            return _Instance.PubSend<T>(topic.ToString(), model, serializeType);
        }
        private static void InitializeMsg()
        {
            // Hardware setup runs before the loops start, so the GPIB list and Wi-Fi state are
            // prepared before the first periodic publish.
            InitHwMonitor();
            StartAutoSendLiveData();
        }

        private static void StartAutoSendLiveData()
        {
            SendSystemInfoLiveData();
            SendEthernetLiveData();
        }

        private static void SendSystemInfoLiveData()
        {
            // Runs forever on a pool thread: it publishes, then waits 1 s. If an exception
            // escapes, it is logged and the loop waits 2 s before retrying, so a persistent
            // failure is logged every 2 s instead of ending the loop.
            Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        SystemPubSystemInfo();
                        Thread.Sleep(1000);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                        Thread.Sleep(2000);
                    }
                }
            }
                );
        }

        private static void SendEthernetLiveData()
        {
            // Each pass publishes five topics in a fixed order, then waits 1 s. Most of these
            // methods catch their own errors, so one failing topic does not stop the others.
            // SystemPubGPIB has no handler, so its exception skips the rest of that pass and
            // triggers the 2 s back-off.
            Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        SystemPubLiveDiagnosis();
                        SystemPubGPIB();
                        SystemPubEthernet(Common.Enum.Topic.Ethernet);
                        SystemPubWifi(Common.Enum.Topic.Wifi);
                        SystemPubRS232();
                        Thread.Sleep(1000);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                        Thread.Sleep(2000);
                    }
                }
            }
                );
        }
        internal static void SystemPubGPIB()
        {
            //加锁，服务线程可能会在UsbDeviceWatcher线程删除GPIB设备之前访问数据
            lock (ServiceManager.Lockobj)
            {
                // An empty info object is published when no GPIB device is known, so subscribers
                // still get a GPIB message each cycle.
                NngGPIBInfo info = new NngGPIBInfo();
                if (ServiceManager.GPIBDeviceList != null && ServiceManager.GPIBDeviceList.Count > 0)
                {//获取GPIBConfig对象，连用GPIBDevice和Address参数
                    // Only the first device in the list is reported, and the address comes from
                    // the user's GPIB config rather than from the device.
                    var gpibcfg = UserConfigManager.GetGPIBConfig();
                    info.PortName = ServiceManager.GPIBDeviceList[0].PortName;
                    info.DeviceID = ServiceManager.GPIBDeviceList[0].DeviceID;
                    info.Product = ServiceManager.GPIBDeviceList[0].Product;
                    info.Address = gpibcfg.Address;
                }
                Send(Common.Enum.Topic.GPIB, info);

            }
        }

        internal static void SystemPubRS232()
        {
            try
            {
                var rs = RepMgr.GetRS232();
                Send(Common.Enum.Topic.RS232, rs);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private static void SystemPubLiveDiagnosis()
        {
            try
            {
                var resp = new NngDiagnosisCollections();
                // Only entries whose log level is LiveCaptureOnly are published. The trigger type
                // is always None, and a null parameter array becomes an empty list. With no
                // matching entries, an empty collection is still sent.
                var liveExceptionList = LiveDiagnosis.ExceptionMgr.ExceptionDictionary
                    .Where(o => o.Value.Loglevel == Xmas12.Diagnosis.ExceptionLogLevel.LiveCaptureOnly);
                foreach (var kv in liveExceptionList)
                {
                    resp.DiagnosisList.Add(new NngDiagnosis()
                    {
                        ExceptionCode = kv.Value.ErrorCode,
                        ExceptionTriggerType = IXVOTRA.Common.Enum.TriggerType.None,
                        Level = kv.Value.ExceptionLevel,
                        ExceptionParams = kv.Value.Params?.ToList() ?? new List<string>(),
                        ExceptionDateTime = kv.Value.ExceptionDateTime
                    });
                }
                Send(Common.Enum.Topic.LiveDiagnosis, resp);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// The topic is a parameter so the same snapshot serves both the periodic Ethernet topic
        /// and the IP-address-changed event.
        /// </summary>
        private static void SystemPubEthernet(IXVOTRA.Common.Enum.Topic topic)
        {
            try
            {
                NngEthernets enthernets = new NngEthernets();
                // Each adapter is wrapped in EthernetClass and copied into the wire model, and the
                // whole list is sent as one message.
                var eths = NetWorkUtil.GetEthernetAdapterList();
                foreach (var eth in eths)
                {
                    EthernetClass ethernetClass = new EthernetClass(eth);
                    enthernets.Enthernets.Add(ConvertNngEthernet(ethernetClass));
                }
                Send(topic, enthernets);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private static void SystemPubSystemInfo()
        {
            try
            {
                NngSystemInfo info = new NngSystemInfo();
                var personalConfig = UserConfigManager.GetPersonalizationConfig();
                // Local time of the device at publish time, sent together with the user's chosen
                // date and time formats and the time zone id.
                var dateTimeNow = DateTime.Now;
                var dateFormat = personalConfig.DateFormat;
                var timeFormat = personalConfig.TimeFormat;

                info.DateTimeInfo = new NngDateTimeInfo()
                {
                    DateTimeNow = dateTimeNow,
                    DateFormat = personalConfig.DateFormat,
                    TimeFormat = personalConfig.TimeFormat,
                    TimeZoneName = Xmas12.OS.Linux.DateTimeUtil.TimeZoneId,
                };

                // Volume and tone switches are copied straight from the personalization config,
                // with the alarm tone setting reported as the overrange tone.
                NngVolumeInfo volumeInfo = new NngVolumeInfo();

                var pc = UserConfigManager.GetPersonalizationConfig();
                volumeInfo.Volume = pc.VolumeValue;
                volumeInfo.TouchToneEnable = pc.EnableTouchTone;
                volumeInfo.PromptToneEnable = pc.EnablePromptTone;
                volumeInfo.OverrangeToneEnable = pc.EnableAlarmTone;
                volumeInfo.PressureSwitchToneEnable = pc.EnablePressureSwitchTone;

                info.VolumeInfo = volumeInfo;

                Send(Common.Enum.Topic.SystemInfo, info);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private static void SystemPubWifi(IXVOTRA.Common.Enum.Topic topic)
        {
            try
            {
                NngWifi wifiInfo = new NngWifi();
                // A new Wifi object is created on every call, so the interface's presence is
                // rechecked on each pass.
                Wifi wifi = new Wifi();
                // Without a WLAN interface id, only WlanIsTurnOn=false is set; the message is
                // still sent with the other fields at their defaults.
                if (wifi != null && !string.IsNullOrEmpty(wifi.WlanInterfaceGuid))
                {
                    wifiInfo.WlanInterfaceGuid = wifi.WlanInterfaceGuid;
                    wifiInfo.WlanIsTurnOn = WlanManager.Instance.WlanIsTurnOn(new Guid(wifi.WlanInterfaceGuid));
                    EthernetClass ethernet = new EthernetClass(wifi.WlanInterfaceGuid);
                    wifiInfo.Ethernet = ConvertNngEthernet(ethernet);
                    var aps = wifi.GetAccessPoints();
                    // WiFiIsConnected, the name and the signal strength are filled only when an
                    // access point reports IsConnected. A null access-point list is treated like
                    // no connection.
                    var connectedAp = aps?.FirstOrDefault(m => m.IsConnected == true);
                    if (connectedAp != null)
                    {
                        wifiInfo.WiFiIsConnected = true;
                        wifiInfo.WifiName = connectedAp.Name;
                        wifiInfo.SignalStrength = connectedAp.SignalStrength;
                    }
                }
                else
                {
                    wifiInfo.WlanIsTurnOn = false;
                }
                Send(topic, wifiInfo);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Field-by-field copy of the adapter state into the wire model, shared by the Ethernet and
        /// Wi-Fi publishers.
        /// </summary>
        private static NngEthernet ConvertNngEthernet(EthernetClass ethernet)
        {
            NngEthernet nEhernet = new NngEthernet();
            nEhernet.AdapterName = ethernet.AdapterName;
            nEhernet.PhysicalAddress = ethernet.PhysicalAddress;
            nEhernet.IPEnabled = ethernet.IPEnabled;
            nEhernet.DhcpEnabled = ethernet.DhcpEnabled;
            nEhernet.DhcpIpAddress = ethernet.DhcpIpAddress;
            nEhernet.DhcpSubnetMask = ethernet.DhcpSubnetMask;
            nEhernet.DhcpGateway = ethernet.DhcpGateway;
            nEhernet.IpAddress = ethernet.IpAddress;
            nEhernet.SubnetMask = ethernet.SubnetMask;
            nEhernet.Gateway = ethernet.Gateway;
            nEhernet.AdapterEnabled = ethernet.AdapterEnabled;
            return nEhernet;
        }

        /// <summary>
        /// 进程诊断信息查看界面打开
        /// </summary>
        /// <param name="processDiagnosticType">进程类型:0表示仅查看当前进程信息，1表示查看所有进程信息</param>
        internal static void ProcessDiagnosticUIOpen(byte processDiagnosticType)
        {
            try
            {
                // The byte is passed through unchanged in NngByteModel; this method does not check
                // that it is 0 or 1.
                NngByteModel resp = new NngByteModel(processDiagnosticType);
                Send(Common.Enum.Topic.ProcessDiagnosticUIOpen, resp);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        /// <summary>
        /// 进程诊断信息查看界面关闭
        /// </summary>
        internal static void ProcessDiagnosticUIClose()
        {
            try
            {
                // Close and start/stop carry a default NngByteModel, so the topic alone tells
                // subscribers which action happened.
                NngByteModel resp = new NngByteModel();
                Send(Common.Enum.Topic.ProcessDiagnosticUIClose, resp);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 进程诊断信息启动或暂停
        /// </summary>
        internal static void ProcessDiagnosticUIStartOrStop()
        {
            try
            {
                NngByteModel resp = new NngByteModel();
                Send(Common.Enum.Topic.ProcessDiagnosticUIStartOrStop, resp);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 动作诊断信息启动
        /// </summary>
        /// <param name="item"></param>
        internal static void SCPIProcessUIStart(NngSCPIProcessItem item)
        {
            try
            {
                // Relays the item as-is under the start topic; failures are logged and not
                // reported to the caller.
                Send(Common.Enum.Topic.SCPIProcessUIStart, item);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 动作诊断信息关闭
        /// </summary>
        /// <param name="item"></param>
        internal static void SCPIProcessUIStop(NngSCPIProcessItem item)
        {
            try
            {
                Send(Common.Enum.Topic.SCPIProcessUIStop, item);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Like the other relay methods below, this forwards its argument unchanged under its own
        /// topic and swallows send errors after logging them, so callers cannot tell whether
        /// subscribers were notified.
        /// </summary>
        internal static void UpdateProtocol(NngCommunicationProtocolInfo para)
        {
            try
            {
                Send(Common.Enum.Topic.UpdateProtocol, para);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        internal static void UpdateLockScreen(NngBooleanModel state)
        {
            try
            {
                Send(Common.Enum.Topic.UpdateLockScreen, state);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        internal static void UpdateHomeScreen(NngBooleanModel state)
        {
            try
            {
                Send(Common.Enum.Topic.UpdateHomeScreen, state);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private static void InitHwMonitor()
        {
            // Applies the saved WLAN setting at startup. When enabled, the adapter is turned on if
            // it is off and, once on, a reconnect to the last network by name is attempted. When
            // disabled, it is turned off. With no WLAN interface this block is skipped, but the
            // event handlers below are still attached.
            Wifi wifi = new Wifi();
            if (wifi != null && !string.IsNullOrEmpty(wifi.WlanInterfaceGuid))
            {
                var wifion = WlanManager.Instance.WlanIsTurnOn(new Guid(wifi.WlanInterfaceGuid));
                var config = UserConfigManager.GetWALNConfig();
                if (config.Enable)
                {
                    if (!wifion)
                        wifion = WlanManager.Instance.WlanTurnOn(new Guid(wifi.WlanInterfaceGuid));
                    // Both operands are evaluated because & is used, but the result is the same as
                    // with &&. No connect is tried when the name is empty or the radio could not
                    // be turned on.
                    if (!string.IsNullOrEmpty(config.LastConnectWifiName) & wifion)
                    {
                        {
                            var ap = wifi.GetAccessPoints()?.Where(m => m.Name == config.LastConnectWifiName).FirstOrDefault();
                            if (ap != null)
                            {
                                AuthRequest request = new AuthRequest(ap);
                                // The connect is started and not awaited, so startup continues
                                // whether or not it succeeds.
                                ap.ConnectAsync(request, false, null);//尝试连接WIFI
                            }
                        }
                    }
                }
                else
                {
                    WlanManager.Instance.WlanTurnOff(new Guid(wifi.WlanInterfaceGuid));
                }
            }
            // From here on, Wi-Fi power changes and IP changes are published as they happen
            // instead of waiting for the next loop pass.
            WlanManager.Instance.WifiPowerStateChange += WifiPowerStateChange;
            EthernetClass.OnIPAddressChanged += Ethernet_OnIPAddressChanged;

            //初始化USBGPIB
            var gpibDevice = UsbGPIBDevice.GetAttachedGPIBDevice("GPIB");
            // Detects a GPIB device already present at startup; later plug and unplug changes
            // reach the list through the USB device handlers attached below.
            if (gpibDevice != null)
            {
                ServiceManager.GPIBDeviceList.Add(gpibDevice);
            }

            UsbDeviceWatcher.Instance.OnUsbStorageInserted += UsbStorageInsertedHandler;
            UsbDeviceWatcher.Instance.OnUsbStorageRemoved += UsbStorageRemovedHandler;
            UsbDeviceWatcher.Instance.OnUsbDeviceInserted += Instance_OnUsbDeviceInserted;
            UsbDeviceWatcher.Instance.OnUsbDeviceRemoved += Instance_OnUsbDeviceRemoved;
        }

        private static void Instance_OnUsbDeviceRemoved(object sender, UsbDeviceStatusChangedEventArgs e)
        {
            // Matches by DeviceID with ordinal string equality and removes only the first match.
            // Removing a non-GPIB device finds nothing and leaves the list unchanged.
            var gpibIndex = ServiceManager.GPIBDeviceList.FindIndex(device => string.Equals(device.DeviceID, e.DeviceID));
            if (gpibIndex != -1)
            {
                {
                    ServiceManager.GPIBDeviceList.RemoveAt(gpibIndex);
                }
            }
        }

        private static void Instance_OnUsbDeviceInserted(object sender, UsbDeviceStatusChangedEventArgs e)
        {
            // Looks up a GPIB device by the inserted device's id; other USB devices return null
            // and are ignored.
            var gpibDevice = UsbGPIBDevice.GetAttachedGPIBDevice(e.DeviceID, "GPIB");
            if (gpibDevice != null)
            {
                ServiceManager.GPIBDeviceList.Add(gpibDevice);
            }
        }

        private static void WifiPowerStateChange(object send, bool state)
        {
            try
            {
                NngWlan resp = new NngWlan();
                // Publishes the new radio state at once, so subscribers need not wait for the next
                // Wi-Fi poll.
                resp.WifiPowerStae = state;
                Send(Common.Enum.Topic.WifiPowerStateChange, resp);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        private static void Ethernet_OnIPAddressChanged()
        {
            // Publishes the full adapter list, not just the changed adapter, under a topic
            // separate from the periodic snapshot.
            SystemPubEthernet(Common.Enum.Topic.EthernetIPAddressChanged);
        }

        private static void UsbStorageInsertedHandler(object sender, UsbStorageCreatEventArgs e)
        {
            try
            {
                // Forwards the root, drive type and PNP id of the new storage device; the removal
                // handler below sends only the PNP id.
                NngUDisksInserted resp = new NngUDisksInserted();
                resp.DiskRoot = e.DiskRoot;
                resp.DriveType = e.DriveType;
                resp.PNPDeviceID = e.PNPDeviceID;
                Send(Common.Enum.Topic.UsbStorageInserted, resp);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

        }

        private static void UsbStorageRemovedHandler(object sender, UsbStorageDeleteEventArgs e)
        {
            try
            {
                NngUDisksDelete resp = new NngUDisksDelete();
                resp.PNPDeviceID = e.PNPDeviceID;
                Send(Common.Enum.Topic.UsbStorageRemoved, resp);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

        }

        /// <summary>
        /// Publishes the language change to subscribers; like the other relays, a send error is
        /// logged and not rethrown.
        /// </summary>
        internal static void SetLanguage(NngLanguage language)
        {
            try
            {
                Send(Common.Enum.Topic.UpdateLanguage, language);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
    }
}
