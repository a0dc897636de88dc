/*
 * Connects this client to its NNG peers through one request socket for calls and three subscriber
 * sockets for pushed topics, each a lazily built singleton deriving from ClientBase.
 * ClientManager.Initialize touches each Entity, which builds the instance and its socket, then
 * starts a background loop that dials every 500 ms until the dial succeeds. Once connected, each
 * subscriber registers its topic handlers and only then starts receiving. Each handler decodes the
 * payload, stores it in NngControllerData or NngSystemData, and notifies through ControllerAPI,
 * SystemAPI, CommunicationAPI or ScreenCheckAPI. Requests go through ReqClient.SendAndReceive,
 * which lets only one caller at a time use the socket.
 */
using IXVOTRA.NngComm.Extension.NngMsg;

using Xmas12.Log;
using Xmas12.Message.NNG.CommMsg;
using Xmas12.Message.NNG.Protocols;
using Xmas12.Message.NNG.Serialization;

using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.NngClient.NngData;
using IXVOTRA.NngClient.API;

namespace IXVOTRA.NngClient
{
    public class ClientManager
    {
        /// <summary>
        /// Returns at once without waiting for any connection. Each Entity access here also creates
        /// the socket that the static members of that class use, so this must run before those
        /// members are called.
        /// </summary>
        public static void Initialize()
        {
            ControllerSubClient.Entity.InitializeClient();
            SystemSubClient.Entity.InitializeClient();
            ReqClient.Entity.InitializeClient();
            ScreenCheckSubClient.Entity.InitializeClient();
        }
    }

    abstract class ClientBase
    {
        /// <summary>
        /// Set only by the connect loop after a successful Connect and never cleared here, so a
        /// client that has connected does not dial again.
        /// </summary>
        protected bool IsConnected { get; private set; } = false;

        protected abstract bool Connect();
        protected abstract void Initialize();

        /// <summary>
        /// Starts a thread-pool task that calls Connect until it returns true, then marks the
        /// client connected and calls Initialize once before the loop exits. The early return only
        /// skips a client that is already connected.
        /// </summary>
        internal void InitializeClient()
        {
            if (this.IsConnected) return;
            Task.Run(() =>
            {
                while (true)
                {
                    if (!this.IsConnected)
                    {
                        if (Connect())
                        {
                            this.IsConnected = true;
                            this.Initialize();
                            break;
                        }
                    }
                    // The pause between failed dials, so a peer that comes up later is picked up
                    // within about half a second.
                    Thread.Sleep(500);
                }
            });
        }
    }
    class ControllerSubClient : ClientBase
    {
        #region Singleton

        internal static ControllerSubClient Entity => _Entity.Value;

        private static readonly Lazy<ControllerSubClient> _Entity = new Lazy<ControllerSubClient>(() => new ControllerSubClient());
        /// <summary>
        /// Lazy builds this instance on first Entity access, and this constructor fills the static
        /// _Instance that the static handlers below use.
        /// </summary>
        private ControllerSubClient()
        {
            _Instance = new Sub();
        }

        #endregion

        #region Protocols Method

        private static Sub _Instance;
        protected override bool Connect()
        {
            // A dial result of 0 counts as success; any other code makes the base loop try again.
            var result = _Instance.SubDial(ConfigDefine.ModuleSubTcpURI) == 0;
            return result;
        }

        #endregion

        #region Message Process

        /// <summary>
        /// Handlers are subscribed before StartReceive, so receiving begins only after every topic
        /// has its handler.
        /// </summary>
        protected override void Initialize()
        {
            RegisterMessageHandler();
            _Instance.StartReceive();
        }

        private static void RegisterMessageHandler(Topic topic, Action<NngPubSubCommMsg> handler)
        {
            // The Topic enum member's name string is the subscription key, so renaming a member
            // changes which topic is subscribed.
            _Instance.Subscribe(topic.ToString(), handler);
        }

        private static void RegisterMessageHandler()
        {
            RegisterMessageHandler(Topic.LiveData, LiveDataReceived);
        }

        /// <summary>
        /// Stores the decoded live data before notifying, so a listener that reads
        /// NngControllerData.NngLiveData sees the new value.
        /// </summary>
        private static void LiveDataReceived(NngPubSubCommMsg msg)
        {
            var nngld = msg.GetNngModel<NngLiveData>();
            NngControllerData.NngLiveData = nngld;
            ControllerAPI.SetLiveDataReceived();
        }

        #endregion
    }

    class ReqClient : ClientBase
    {
        #region Singleton

        internal static ReqClient Entity => _Entity.Value;

        private static readonly Lazy<ReqClient> _Entity = new Lazy<ReqClient>(() => new ReqClient());
        /// <summary>
        /// The static members of this class, SendAndReceive included, use the _Instance set here,
        /// so Entity must have been accessed first, as ClientManager.Initialize does.
        /// </summary>
        private ReqClient()
        {
            _Instance = new Req();
        }

        #endregion

        #region Protocols Method

        private static Req _Instance;
        protected override bool Connect()
        {
            // Socket options are set only after a successful dial. In nng a duration of -1 means
            // infinite, so requests are not resent, receives wait without limit, and a send gives
            // up after 1000 ms.
            var dialResult = _Instance.ReqDial(ConfigDefine.ReqTcpURI);

            if (dialResult == 0)
            {
                SetResendTime(-1);
                SetSendOutTime(1000);
                SetRecvOutTime(-1);
                return true;
            }
            return false;
        }

        internal static int SetSendOutTime(int ms)
        {
            var resultCode = _Instance.SocketSetMS("send-timeout", ms);
            return resultCode;
        }

        internal static int SetRecvOutTime(int ms)
        {
            var resultCode = _Instance.SocketSetMS("recv-timeout", ms);
            return resultCode;
        }

        /// <summary>
        /// Sets a fixed 3000 ms receive timeout, not the -1 that Connect sets.
        /// </summary>
        internal static int ResetRecvOutTime()
        {
            int resultCode = SetRecvOutTime(3000);
            return resultCode;
        }

        internal static int SetResendTime(int ms)
        {
            int resultCode = _Instance.SocketSetMS("req:resend-time", ms);
            return resultCode;
        }

        #endregion

        #region SendAndReceive

        /// <summary>
        /// Shared by all callers so that one request and its reply never interleave with another
        /// caller's on the single request socket.
        /// </summary>
        private static object _LockObj = new object();
        /// <summary>
        /// Sends a request that carries no data of its own; a fresh object stands in as the model
        /// so the generic overload has something to serialize.
        /// </summary>
        internal static NngCommMsg SendAndReceive(MethodName methodName, SerializeType serializeType = SerializeType.MsgPackCSharp)
        {
            var response = SendAndReceive(methodName, new object(), serializeType);
            return response;
        }

        /// <summary>
        /// Under the lock, sends the method name with the serialized model, then waits for the
        /// reply under whatever receive timeout is set. Any exception raised while sending,
        /// receiving or checking their result codes is logged and turned into an error NngCommMsg,
        /// so callers get a message back instead of an exception.
        /// </summary>
        internal static NngCommMsg SendAndReceive<T>(MethodName methodName, T model, SerializeType serializeType = SerializeType.MsgPackCSharp)
        {
            lock (_LockObj)
            {
                NngCommMsg? response = null;
                try
                {
                    NngFunction.Check(_Instance.ReqSend(methodName.ToString(), model, serializeType));
                    NngFunction.Check(_Instance.RepRecv(out response));
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);                      // 记录异常
                    response = ex.ToErrorMessage();         // 包装异常消息为MQ通用的返回模型NngCommMsg
                }
                return response;
            }
        }

        /// <summary>
        /// A reply that does not decode to a boolean model yields false rather than throwing.
        /// </summary>
        internal static bool AnalyzeBooleanMsg(NngCommMsg msg)
        {
            var booleanMsg = msg.GetNngModel<NngBooleanModel>();
            if (booleanMsg == null) return false;
            return booleanMsg.BooleanValue;
        }

        #endregion

        /// <summary>
        /// The request socket needs no subscriptions; connecting is all the base loop has to do.
        /// </summary>
        protected override void Initialize()
        {
        }
    }

    class ScreenCheckSubClient : ClientBase
    {
        #region Singleton

        internal static ScreenCheckSubClient Entity => _Entity.Value;

        private static readonly Lazy<ScreenCheckSubClient> _Entity = new Lazy<ScreenCheckSubClient>(() => new ScreenCheckSubClient());
        private ScreenCheckSubClient()
        {
            // As with the other singletons, this fills the static _Instance used by the handlers.
            _Instance = new Sub();
        }

        #endregion

        #region Protocols Method

        private static Sub _Instance;
        protected override bool Connect()
        {
            // Dials the screen-check publisher; a result of 0 is success and anything else is
            // retried.
            var result = _Instance.SubDial(ConfigDefine.ScSubTcpURI) == 0;
            return result;
        }

        #endregion

        #region Message Process

        /// <summary>
        /// Same order as the other subscribers: register the handlers, then start receiving.
        /// </summary>
        protected override void Initialize()
        {
            RegisterMessageHandler();
            _Instance.StartReceive();
        }

        private static void RegisterMessageHandler(Topic topic, Action<NngPubSubCommMsg> handler)
        {
            _Instance.Subscribe(topic.ToString(), handler);
        }

        /// <summary>
        /// Each of the five topics calls the ScreenCheckAPI method of the same name, which raises
        /// the matching event. None of these handlers reads its payload.
        /// </summary>
        private static void RegisterMessageHandler()
        {
            RegisterMessageHandler(Topic.MenuPage, MenuPage);
            RegisterMessageHandler(Topic.DeadPixelsTest, DeadPixelsTest);
            RegisterMessageHandler(Topic.AudioTest, AudioTest);
            RegisterMessageHandler(Topic.LightTest, LightTest);
            RegisterMessageHandler(Topic.TouchTest, TouchTest);
        }

        private static void MenuPage(NngPubSubCommMsg obj)
        {
            ScreenCheckAPI.MenuPage();
        }

        private static void DeadPixelsTest(NngPubSubCommMsg obj)
        {
            ScreenCheckAPI.DeadPixelsTest();
        }

        private static void AudioTest(NngPubSubCommMsg obj)
        {
            ScreenCheckAPI.AudioTest();
        }

        private static void LightTest(NngPubSubCommMsg obj)
        {
            ScreenCheckAPI.LightTest();
        }

        private static void TouchTest(NngPubSubCommMsg obj)
        {
            ScreenCheckAPI.TouchTest();
        }
        #endregion
    }

    class SystemSubClient: ClientBase
    {
        #region Singleton

        internal static SystemSubClient Entity => _Entity.Value;

        private static readonly Lazy<SystemSubClient> _Entity = new Lazy<SystemSubClient>(() => new SystemSubClient());
        private SystemSubClient() 
        {
            _Instance = new Sub();
        }

        #endregion

        #region Protocols Method

        private static Sub _Instance;
        protected override bool Connect()
        {
            // Dials the system publisher; a result of 0 is success and anything else is retried.
            var result = _Instance.SubDial(ConfigDefine.SystemSubTcpURI) == 0;
            return result;
        }
        #endregion

        #region Message Process

        protected override void Initialize()
        {
            RegisterMessageHandler();
            _Instance.StartReceive();
        }

        private static void RegisterMessageHandler(Topic topic, Action<NngPubSubCommMsg> handler)
        {
            _Instance.Subscribe(topic.ToString(), handler);
        }

        /// <summary>
        /// Handlers from UpdateHomeScreen through EthernetReceived and the USB handlers have no
        /// try/catch. The Wi-Fi, diagnostic UI, SCPI, protocol and GPIB handlers log their own
        /// exceptions and drop the message.
        /// </summary>
        private static void RegisterMessageHandler()
        {
            RegisterMessageHandler(Topic.Ethernet, EthernetReceived);
            RegisterMessageHandler(Topic.EthernetIPAddressChanged, EthernetIPAddressChangedReceived);
            RegisterMessageHandler(Topic.WifiPowerStateChange, WifiPowerStateChangeReceived);
            RegisterMessageHandler(Topic.Wifi, WifiReceived);
            RegisterMessageHandler(Topic.UsbStorageInserted, UsbStorageInsertedReceived);
            RegisterMessageHandler(Topic.UsbStorageRemoved, UsbStorageRemovedReceived);
            RegisterMessageHandler(Topic.RS232, UpdateRS232);
            RegisterMessageHandler(Topic.SystemInfo, SystemInfoReceived);
            RegisterMessageHandler(Topic.LiveDiagnosis, LiveDiagnosisReceived);
            RegisterMessageHandler(Topic.UpdateLanguage, UpdateLanguage);
            RegisterMessageHandler(Topic.ProcessDiagnosticUIOpen, ProcessDiagnosticUIOpen);
            RegisterMessageHandler(Topic.ProcessDiagnosticUIClose, ProcessDiagnosticUIClose);
            RegisterMessageHandler(Topic.ProcessDiagnosticUIStartOrStop, ProcessDiagnosticUIStartOrStop);
            RegisterMessageHandler(Topic.SCPIProcessUIStart, SCPIProcessUIStart);
            RegisterMessageHandler(Topic.SCPIProcessUIStop, SCPIProcessUIStop);
            RegisterMessageHandler(Topic.UpdateProtocol, UpdateProtocol);
            RegisterMessageHandler(Topic.UpdateHomeScreen, UpdateHomeScreen);
            RegisterMessageHandler(Topic.UpdateLockScreen, UpdateLockScreen);
            RegisterMessageHandler(Topic.GPIB, UpdateGPIB);
        }

        private static void UpdateHomeScreen(NngPubSubCommMsg obj)
        {
            // Passes a new model built from the received flag, not the decoded object itself.
            var result = obj.GetNngModel<NngBooleanModel>();
            SystemAPI.UpdateHomeScreen(new NngBooleanModel(result.BooleanValue));
        }

        private static void UpdateLockScreen(NngPubSubCommMsg obj)
        {
            var result = obj.GetNngModel<NngBooleanModel>();
            SystemAPI.UpdateLockScreen(new NngBooleanModel(result.BooleanValue));
        }

        private static void UpdateLanguage(NngPubSubCommMsg msg)
        {
            var result = msg.GetNngModel<NngLanguage>();
            var currentLang = result.CurrentLanguage;
            SystemAPI.UpdateLanguage(result);
        }

        private static void LiveDiagnosisReceived(NngPubSubCommMsg msg)
        {
            var result = msg.GetNngModel<NngDiagnosisCollections>();
            // A payload that decodes to null is stored as an empty collection, so this handler
            // never leaves LiveDiagnosisCollections null.
            NngSystemData.LiveDiagnosisCollections = result ?? new NngDiagnosisCollections();

            SystemAPI.LiveDiagnosisCollectionsRefresh();
        }

        private static void SystemInfoReceived(NngPubSubCommMsg msg)
        {
            NngSystemInfo nngSystemData = msg.GetNngModel<NngSystemInfo>();
            NngDateTimeInfo newNngDateTimeInfo = nngSystemData.DateTimeInfo;

            // The stored value starts as a non-null default in NngSystemData, so this comparison
            // works on the first message. The cache is cleared only when the zone name changes, so
            // that later TimeZoneInfo lookups read the new zone.
            if (newNngDateTimeInfo.TimeZoneName != NngSystemData.NngDateTimeInfo.TimeZoneName)
            {
                TimeZoneInfo.ClearCachedData(); //可能会由于夏令时影响时区而出现问题
            }
            NngSystemData.NngDateTimeInfo = newNngDateTimeInfo;
            // The time refresh fires before the volume info is stored, so its listeners still see
            // the previous volume.
            SystemAPI.SystemTimeRefresh();
            NngVolumeInfo newNngVolumeInfo = nngSystemData.VolumeInfo;
            NngSystemData.NngVolumeInfo = newNngVolumeInfo;
        }

        private static void UpdateRS232(NngPubSubCommMsg msg)
        {
            var result = msg.GetNngModel<NngRS232>();
            // Stores and notifies only when the payload is non-null and its baud rate, data bits,
            // stop bits or parity differ from the stored value. For example, stored 9600 baud with
            // an identical message does nothing, while 115200 replaces the settings and calls
            // UpdateRS232. Because the stored value starts as a default NngRS232, a first message
            // equal to those defaults raises no update.
            if (result != null && (result?.BaudRate != NngSystemData.RS232?.BaudRate ||
                result?.DataBits != NngSystemData.RS232?.DataBits ||
                result?.COMStopBits != NngSystemData.RS232?.COMStopBits ||
                result?.COMParity != NngSystemData.RS232?.COMParity))
            {
                NngSystemData.RS232 = result;
                CommunicationAPI.UpdateRS232(result);
            }
        }

        private static void EthernetReceived(NngPubSubCommMsg msg)
        {
            var nngEthernets = msg.GetNngModel<NngEthernets>();
            // Both Ethernet topics store the same model type; they differ only in the
            // notification, a general refresh here versus IP-change handling below.
            NngSystemData.NngEthernets = nngEthernets;
            CommunicationAPI.SetNngEthernetsReceived();
        }
        private static void EthernetIPAddressChangedReceived(NngPubSubCommMsg msg)
        {
            var nngEthernets = msg.GetNngModel<NngEthernets>();
            NngSystemData.NngEthernets = nngEthernets;
            CommunicationAPI.OnIPAddressChangedHandle();
        }
        private static void UsbStorageInsertedReceived(NngPubSubCommMsg msg)
        {
            var info = msg.GetNngModel<NngUDisksInserted>();
            SystemAPI.UDiskInsertedHandle(info);
        }

        private static void UsbStorageRemovedReceived(NngPubSubCommMsg msg)
        {
            var info = msg.GetNngModel<NngUDisksDelete>();
            SystemAPI.UDiskDeletedHandle(info);
        }
        private static void WifiPowerStateChangeReceived(NngPubSubCommMsg msg)
        {
            try
            {
                // Any exception, including one from a payload that does not decode, is logged and
                // the message is dropped.
                NngWlan nngCon = msg.GetNngModel<NngWlan>();
                CommunicationAPI.WifiPowerStateChangeHandle(nngCon.WifiPowerStae);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

        }
        private static void WifiReceived(NngPubSubCommMsg msg)
        {
            try
            {

                NngWifi nngCon = msg.GetNngModel<NngWifi>();
                // Read before the overwrite, so old is compared with new.
                // WifiConnectionStatusChangedHandle fires only on a connect or disconnect
                // transition, while WifiReceivedChangedHandle fires on every message.
                bool isConnected = NngSystemData.NngWifi.WiFiIsConnected;
                NngSystemData.NngWifi = nngCon;
                if (nngCon.WiFiIsConnected != isConnected)
                {
                    CommunicationAPI.WifiConnectionStatusChangedHandle();
                }
                CommunicationAPI.WifiReceivedChangedHandle();

                
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private static void ProcessDiagnosticUIOpen(NngPubSubCommMsg msg)
        {
            try
            {
                var result = msg.GetNngModel<NngByteModel>();
                // Only the byte value of the payload reaches the handler.
                SystemAPI.ProcessDiagnosticUIOpenHandler(result.ByteValue);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private static void ProcessDiagnosticUIClose(NngPubSubCommMsg msg)
        {
            try
            {
                // The payload is not read; the topic alone triggers the close.
                SystemAPI.ProcessDiagnosticUICloseHandler();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private static void ProcessDiagnosticUIStartOrStop(NngPubSubCommMsg msg)
        {
            try
            {
                SystemAPI.ProcessDiagnosticUIStartOrStopHandler();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private static void SCPIProcessUIStart(NngPubSubCommMsg msg)
        {
            try
            {
                // Start and stop share the NngSCPIProcessItem payload and pass on its Item and
                // Role.
                var modelForSCPIProcess = msg.GetNngModel<NngSCPIProcessItem>();
                SystemAPI.SCPIProcessUIStartHandler(modelForSCPIProcess.Item, modelForSCPIProcess.Role);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private static void SCPIProcessUIStop(NngPubSubCommMsg msg)
        {
            try
            {
                var modelForSCPIProcess = msg.GetNngModel<NngSCPIProcessItem>();
                SystemAPI.SCPIProcessUIStopHandler(modelForSCPIProcess.Item, modelForSCPIProcess.Role);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        private static void UpdateProtocol(NngPubSubCommMsg msg)
        {
            try
            {
                var result = msg.GetNngModel<NngCommunicationProtocolInfo>();
                // Forwards the protocol name and dllPath from the payload to the handler.
                CommunicationAPI.UpdateProtocolHandler(result.Name, result.dllPath);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        private static void UpdateGPIB(NngPubSubCommMsg msg)
        {
            try
            {
                var result = msg.GetNngModel<NngGPIBInfo>();
                // Passes the decoded GPIB info on as is; this handler does not store it in
                // NngSystemData.GPIBInfo.
                CommunicationAPI.ReceiveGPIB(result);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        #endregion
    }

}
