/*
 * Exposes the remote side's Ethernet, RS232, Wi-Fi, protocol and GPIB settings, and relays change
 * notifications to subscribers. Setters and queries go through ReqClient.SendAndReceive and are
 * read back with AnalyzeBooleanMsg or GetNngModel. The network and Wi-Fi calls pass a larger value
 * to SetRecvOutTime first and call ResetRecvOutTime after the reply. The properties and
 * GetGPIBInfo read state cached in NngSystemData instead of sending a request. The internal
 * methods raise the public events, and ReceiveGPIB compares each GPIB report with the cached one
 * to choose between removed, inserted and changed.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.NngData;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.SysData;
using System.IO.Ports;
using Xmas12.Message.NNG.Common;
using IXVOTRA.NngComm.BusinessModel.APP;
using Xmas12.Message.NNG.Serialization;

namespace IXVOTRA.NngClient.API
{



    public static class CommunicationAPI
    {
        public static event Action OnIPAddressChanged;

        public static event Action<NngEthernets> NngEthernetsReceived;

        /// <summary>
        /// Raises the event with NngSystemData.NngEthernets as it stands at the moment of the call,
        /// so subscribers get whatever was last stored there rather than a value captured earlier.
        /// </summary>
        internal static void SetNngEthernetsReceived() => NngEthernetsReceived?.Invoke(NngSystemData.NngEthernets);
        internal static void OnIPAddressChangedHandle() => OnIPAddressChanged?.Invoke();

        /// <summary>
        /// 以太网设置
        /// </summary>
        public static NngEthernets NngEthernets => NngSystemData.NngEthernets;



        /// <summary>
        /// RS232静态
        /// </summary>
        public static NngRS232 NngRS232 => NngSystemData.RS232;



        /// <summary>
        /// 设置以太网
        /// </summary>
        /// <returns></returns>
        public static bool SetEthernet(NngSetEthernet paras)
        {
            // SetRecvOutTime gets 10000 before the request and ResetRecvOutTime runs after the
            // reply. This keeps the larger value from staying in place for later requests made
            // through the same ReqClient.
            ReqClient.SetRecvOutTime(10000);
            var res = ReqClient.SendAndReceive<NngSetEthernet>(MethodName.SetEthernet, paras);
            ReqClient.ResetRecvOutTime();
            return ReqClient.AnalyzeBooleanMsg(res);
        }

        /// <summary>
        /// 更新协议
        /// </summary>
        public static event Func<string, string, bool> UpdateProtocolEvent;

        /// <summary>
        /// The bool returned by the handler is discarded, so whatever subscribers report has no
        /// effect on this call.
        /// </summary>
        internal static void UpdateProtocolHandler(string name, string dllPath) => UpdateProtocolEvent?.Invoke(name, dllPath);

        /// <summary>
        /// 获取当前控制协议列表
        /// </summary>
        /// <returns></returns>
        public static NngCommunicationProtocolList GetCommunicationProtocolList()
        {
            var res = ReqClient.SendAndReceive(MethodName.GetCommunicationProtocolList);
            // The reply is deserialized straight into NngCommunicationProtocolList and returned
            // without further checks.
            var info = res.GetNngModel<NngCommunicationProtocolList>();
            return info;
        }
        /// <summary>
        /// 设置当前协议
        /// </summary>
        /// <param name="protocolName">协议名称</param>
        /// <returns></returns>
        public static bool SetCommunicationProtocol(string protocolName)
        {
            // The protocol name travels wrapped in an NngStringModel, the same wrapper the Wi-Fi
            // disconnect and delete calls use for a network name.
            var para = new NngStringModel(protocolName);
            var res = ReqClient.SendAndReceive<NngStringModel>(MethodName.SetCommunicationProtocol, para);
            return ReqClient.AnalyzeBooleanMsg(res);
        }
        /// <summary>
        /// 获取当前协议信息
        /// </summary>
        /// <returns></returns>
        public static NngCommunicationProtocolInfo GetNngCommunicationProtocolSelectedInfo()
        {
            var res = ReqClient.SendAndReceive(MethodName.GetCommunicationProtocolInfo);
            var info = res.GetNngModel<NngCommunicationProtocolInfo>();
            return info;
        }

        public static event Action<int, int, StopBits, Parity, bool> UpdateRS232Event;

        /// <summary>
        /// The NngRS232 fields are unpacked into the event arguments in the order BaudRate,
        /// DataBits, COMStopBits, COMParity. The final bool is always true when raised from this
        /// method.
        /// </summary>
        internal static void UpdateRS232(NngRS232 paras) => UpdateRS232Event?.Invoke(paras.BaudRate, paras.DataBits, paras.COMStopBits, paras.COMParity, true);

        /// <summary>
        /// 获取RS232
        /// </summary>
        /// <returns></returns>
        public static NngRS232 GetRS232()
        {
            var res = ReqClient.SendAndReceive(MethodName.GetRS232);
            var info = res.GetNngModel<NngRS232>();
            return info;
        }


        /// <summary>
        /// 设置RS232
        /// </summary>
        /// <returns></returns>
        public static bool SetRS232(NngRS232 paras)
        {
            var res = ReqClient.SendAndReceive<NngRS232>(MethodName.SetRS232, paras);
            return ReqClient.AnalyzeBooleanMsg(res);
        }

        /// <summary>
        /// WIFI连接状态发生了改变
        /// </summary>
        public static event Action WifiConnectionStatusChanged;

        /// <summary>
        /// WIFI数据接收发生了改变
        /// </summary>
        public static event Action WifiReceivedChanged;


        /// <summary>
        /// Both Wi-Fi events carry no data; a subscriber that needs the new state reads the Wifi
        /// property, which returns NngSystemData.NngWifi at the time of reading.
        /// </summary>
        internal static void WifiReceivedChangedHandle() => WifiReceivedChanged?.Invoke();
        internal static void WifiConnectionStatusChangedHandle() => WifiConnectionStatusChanged?.Invoke();

        public static event Action<bool> WifiPowerStateChange;

        internal static void WifiPowerStateChangeHandle(bool state) => WifiPowerStateChange?.Invoke(state);

        /// <summary>
        /// WIFI数据
        /// </summary>
        public static NngWifi Wifi => NngSystemData.NngWifi;

        /// <summary>
        /// 设置无线网络
        /// </summary>
        /// <returns></returns>
        public static bool SetWLANEthernet(NngSetEthernet paras)
        {
            ReqClient.SetRecvOutTime(10000);

            var res = ReqClient.SendAndReceive<NngSetEthernet>(MethodName.SetWLANEthernet, paras);
            ReqClient.ResetRecvOutTime();
            return ReqClient.AnalyzeBooleanMsg(res);
        }

        /// <summary>
        /// WIFI连打开、关闭网卡
        /// </summary>
        /// <returns></returns>
        public static bool SetWLANTurnOnOff(string adapterGuid, bool enable)
        {
            ReqClient.SetRecvOutTime(10000);
            var para = new NngSetWLANTurnOnOff()
            {
                AdapterGuid = adapterGuid,
                Enable = enable
            };
            var res = ReqClient.SendAndReceive<NngSetWLANTurnOnOff>(MethodName.SetWLANTurnOnOff, para);
            ReqClient.ResetRecvOutTime();
            return ReqClient.AnalyzeBooleanMsg(res);
        }

        /// <summary>
        /// 获取WIFI热点列表
        /// </summary>
        /// <returns></returns>
        public static NngWlanPoints GetWlanPoints()
        {
            ReqClient.SetRecvOutTime(10000);
            var res = ReqClient.SendAndReceive(MethodName.GetWlanPoints);
            ReqClient.ResetRecvOutTime();
            return res.GetNngModel<NngWlanPoints>();
        }

        /// <summary>
        /// 断开已连接设备
        /// </summary>
        /// <returns></returns>
        public static bool DisConnectPoint(string wifiName)
        {
            // Disconnecting and deleting a saved profile both identify the network only by its
            // name, placed in StringValue.
            ReqClient.SetRecvOutTime(10000);
            var para = new NngStringModel()
            {
                StringValue = wifiName
            };
            var res = ReqClient.SendAndReceive<NngStringModel>(MethodName.DisConnectPoint, para);
            ReqClient.ResetRecvOutTime();
            return ReqClient.AnalyzeBooleanMsg(res);
        }

        /// <summary>
        /// 删除已保存的WIFI配置
        /// </summary>
        /// <returns></returns>
        public static bool DeleteProfilePoint(string wifiName)
        {
            ReqClient.SetRecvOutTime(10000);
            var para = new NngStringModel()
            {
                StringValue = wifiName
            };
            var res = ReqClient.SendAndReceive<NngStringModel>(MethodName.DeleteProfilePoint, para);
            ReqClient.ResetRecvOutTime();
            return ReqClient.AnalyzeBooleanMsg(res);
        }

        /// <summary>
        /// 连接WIFI
        /// </summary>
        /// <returns></returns>
        public static bool ConnectPoint(string wifiName, string password)
        {
            // Connecting passes 15000, the largest value given to SetRecvOutTime in this class;
            // the other network and Wi-Fi calls pass 10000.
            ReqClient.SetRecvOutTime(15000);

            var para = new NngWifiConnect()
            {
                Name = wifiName,
                Password = password
            };
            var res = ReqClient.SendAndReceive<NngWifiConnect>(MethodName.ConnectPoint, para);
            ReqClient.ResetRecvOutTime();
            return ReqClient.AnalyzeBooleanMsg(res);
        }

        /// <summary>
        /// GPIB插入事件
        /// </summary>
        public static event Action<NngGPIBInfo> GPIBInserted;

        /// <summary>
        /// GPIB拔出事件
        /// </summary>
        public static event Action GPIBRemoved;

        /// <summary>
        /// GPIB变动事件
        /// </summary>
        public static event Action<GPIBChangedType, NngGPIBInfo> GPIBChanged;

        /// <summary>
        /// 获取GPIB信息
        /// </summary>
        /// <returns></returns>
        public static NngGPIBInfo GetGPIBInfo()
        {
            // No request is sent here; this returns the GPIBInfo cached by ReceiveGPIB, which is
            // null once a removal has been processed.
            return NngSystemData.GPIBInfo;
        }

        /// <summary>
        /// 设置GPIB地址
        /// </summary>
        /// <returns></returns>
        public static bool SetGPIBInfo(int address)
        {
            // Only Address is set on the request model and the other NngGPIBInfo fields keep their
            // defaults. The cache is not touched here, so it changes only when ReceiveGPIB
            // processes a later report.
            var para = new NngGPIBInfo();
            para.Address = address;
            var res = ReqClient.SendAndReceive<NngGPIBInfo>(MethodName.SetGPIBInfo, para);
            return ReqClient.AnalyzeBooleanMsg(res);
        }


        internal static bool ReceiveGPIB(NngGPIBInfo para)
        {
            // A null report and a report with an empty DeviceID both count as removal. If the
            // cache is already null nothing is raised, so repeated removal reports raise
            // GPIBRemoved only once.
            if (string.IsNullOrEmpty(para?.DeviceID))//GPIB已被拔出
            {
                if (NngSystemData.GPIBInfo != null)
                {
                    NngSystemData.GPIBInfo = null;
                    GPIBRemoved?.Invoke();
                }
            }
            else//GPIB已被插入或者地址修改
            {
                // An empty cache means this report is an insertion. Otherwise the report is
                // compared field by field with the cache, and a report equal to it in DeviceID,
                // Product, PortName and Address raises nothing.
                if (NngSystemData.GPIBInfo == null)//GPIB被插入
                {
                    // The cache is written before each event is raised, so a handler that calls
                    // GetGPIBInfo already sees the new report.
                    NngSystemData.GPIBInfo = para;
                    GPIBInserted?.Invoke(para);
                }
                else//GPIB地址或端口变动
                {
                    // When only the address differs, this block raises Address. It also
                    // replaces the cache first, so the next check compares the report with itself
                    // and raises nothing more.
                    if (NngSystemData.GPIBInfo.DeviceID == para.DeviceID &&
                        NngSystemData.GPIBInfo.Product == para.Product &&
                        NngSystemData.GPIBInfo.PortName == para.PortName &&
                        NngSystemData.GPIBInfo.Address != para.Address)
                    {
                        NngSystemData.GPIBInfo = para;
                        GPIBChanged?.Invoke(GPIBChangedType.Address, para);
                    }

                    // If DeviceID, Product or PortName differ (the address may differ too), the
                    // cache is replaced and NewGPIB is raised with the new info.
                    if (NngSystemData.GPIBInfo.DeviceID != para.DeviceID ||
                        NngSystemData.GPIBInfo.Product != para.Product ||
                        NngSystemData.GPIBInfo.PortName != para.PortName ||
                        NngSystemData.GPIBInfo.Address != para.Address)
                    {
                        NngSystemData.GPIBInfo = para;
                        GPIBChanged?.Invoke(GPIBChangedType.NewGPIB, para);
                    }
                }
            }

            // Every path returns true, including the ones that raise no event.
            return true;
        }

        private static Thread _EthernetThread = null;
        private static readonly AutoResetEvent _EthernetAutoResetEvent = new AutoResetEvent(false);

    }
}
