/*
 * Gives client code one static entry point for system, device and diagnostic functions on a remote
 * server, plus events that report changes coming back. Most public methods follow one path: wrap
 * the arguments in an Nng model, pass it with a MethodName to ReqClient.SendAndReceive, then
 * decode the returned NngCommMsg. A reply is decoded either with ReqClient.AnalyzeBooleanMsg, or
 * with GetNngModel plus a read of one field. A few getters skip the request and read values cached
 * in NngSystemData. Internal handler methods let other code in the assembly raise the public
 * events, and the nearby refresh handlers read the same NngSystemData cache.
 */
using Xmas12.Message.NNG.CommMsg;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.ExtensionInterface;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.NngClient.NngData;

namespace IXVOTRA.NngClient.API
{
    /// <summary>
    /// 系统和USB事件
    /// </summary>
    public static class SystemAPI
    {
        /// <summary>
        /// U盘插入
        /// </summary>
        public static event Action<NngUDisksInserted> UDiskInserted;
        /// <summary>
        /// U盘拔出
        /// </summary>
        public static event Action<NngUDisksDelete> UDiskDeleted;
        /// <summary>
        /// 系统时间改变
        /// </summary>
        public static event Action<NngDateTimeInfo> SystemDateTimeChange;
        /// <summary>
        /// 机台状态改变
        /// </summary>
        public static event Action<NngDiagnosisCollections> LiveDiagnosisCollectionsChange;

        /// <summary>
        /// 进入SCPI的OpenFile界面
        /// </summary>
        public static event Action<byte> ProcessDiagnosticUIOpenEvent;
        /// <summary>
        /// 退出SCPI的OpenFile界面
        /// </summary>
        public static event Action ProcessDiagnosticUICloseEvent;
        /// <summary>
        /// 在Diagoistic界面开启/暂停检测过程 
        /// </summary>
        public static event Action ProcessDiagnosticUIStartOrStopEvent;

        /// <summary>
        /// 语言修改
        /// </summary>
        public static event Action<string, bool> LanguageChangedHandle;

        /// <summary>
        /// 锁屏状态改变
        /// </summary>
        public static event Action<bool> LockScreenChangedHandle;
        /// <summary>
        /// 主页状态改变
        /// </summary>
        public static event Action<bool> HomeScreenChangedHandle;

        /// <summary>
        /// 进入相应的检测界面
        /// </summary>
        public static event Action<ProcessItem, NngCalibrationRole> SCPIProcessUIStartEvent;
        /// <summary>
        /// 退出相应的检测界面
        /// </summary>
        public static event Action<ProcessItem, NngCalibrationRole> SCPIProcessUIStopEvent;

        /// <summary>
        /// Internal so only this assembly can fire SCPIProcessUIStartEvent; outside code can only
        /// subscribe. The null-conditional invoke turns the call into a no-op when nothing has
        /// subscribed.
        /// </summary>
        internal static void SCPIProcessUIStartHandler(ProcessItem item, NngCalibrationRole role)
        {
            SCPIProcessUIStartEvent?.Invoke(item, role);
        }
        /// <summary>
        /// Pairs with SCPIProcessUIStartHandler and passes the same item and role pair, so
        /// subscribers can match each stop to the start it ends.
        /// </summary>
        internal static void SCPIProcessUIStopHandler(ProcessItem item, NngCalibrationRole role)
        {
            SCPIProcessUIStopEvent?.Invoke(item, role);
        }

        /// <summary>
        /// Forwards the byte unchanged. ProcessDiagnosticUIOpen sends this same byte type to the
        /// server, so subscribers see the value in the same form the request used.
        /// </summary>
        internal static void ProcessDiagnosticUIOpenHandler(byte processDiagnosticType)
        {
            ProcessDiagnosticUIOpenEvent?.Invoke(processDiagnosticType);
        }

        /// <summary>
        /// The close event carries no arguments, so a listener that needs to know which diagnostic
        /// type was open has to keep the byte from the open event itself.
        /// </summary>
        internal static void ProcessDiagnosticUICloseHandler()
        {
            ProcessDiagnosticUICloseEvent?.Invoke();
        }
        /// <summary>
        /// A single argument-less event stands for both start and stop, so nothing in the call
        /// tells subscribers which of the two happened.
        /// </summary>
        internal static void ProcessDiagnosticUIStartOrStopHandler()
        {
            ProcessDiagnosticUIStartOrStopEvent?.Invoke();
        }

        /// <summary>
        /// The language must not be null, because its CurrentLanguage is read directly. The second
        /// event argument is always false on this path, whatever the model's IsUpdateUI holds.
        /// </summary>
        public static void UpdateLanguage(NngLanguage language)
        {
            LanguageChangedHandle?.Invoke(language.CurrentLanguage, false);
        }

        /// <summary>
        /// Unwraps BooleanValue and notifies local subscribers only; unlike SetHomeScreenState, no
        /// request goes to the server.
        /// </summary>
        public static void UpdateHomeScreen(NngBooleanModel isHome)
        { HomeScreenChangedHandle?.Invoke(isHome.BooleanValue); }

        /// <summary>
        /// Lock-screen counterpart of UpdateHomeScreen: it only raises LockScreenChangedHandle with
        /// the unwrapped value and sends nothing.
        /// </summary>
        public static void UpdateLockScreen(NngBooleanModel isLock)
        {
            LockScreenChangedHandle?.Invoke(isLock.BooleanValue);
        }

        /// <summary>
        /// 设置语言
        /// </summary>
        /// <returns></returns>
        public static bool SetLanguage(string language, bool isUpdateUI = false)
        {
            // The language string and the isUpdateUI flag travel together in one NngLanguage, the
            // same model type GetCurrentLanguage decodes.
            NngLanguage instance = new();
            instance.CurrentLanguage = language;
            instance.IsUpdateUI = isUpdateUI;
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetLanguage, instance);
            // Reads BooleanValue straight from the decoded reply model, whereas most setters in
            // this class go through AnalyzeBooleanMsg.
            return response.GetNngModel<NngBooleanModel>().BooleanValue;
        }

        /// <summary>
        /// 获取主页状态
        /// </summary>
        /// <returns></returns>
        public static bool GetHomeScreenState()
        {
            // The request has no payload; the home-screen state comes back as a boolean reply
            // decoded by AnalyzeBooleanMsg.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetHomeScreenState);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 获取锁屏状态
        /// </summary>
        /// <returns></returns>
        public static bool GetLockScreenState()
        {
            // Same shape as GetHomeScreenState, differing only in the MethodName sent.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetLockScreenState);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        public static bool SetHomeScreenState(bool isHome, bool isUpdateUI = false)
        {
            // Only IsHomeScreen and IsUpdateUI are set; IsScreenLocked keeps whatever default
            // NngScreenState gives it. The home and lock setters share this model type and differ
            // by MethodName.
            NngScreenState instance = new NngScreenState() { IsUpdateUI = isUpdateUI, IsHomeScreen = isHome };
            var response = ReqClient.SendAndReceive(MethodName.SetHomeScreenState, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        public static bool SetLockScreenState(bool isLock, bool isUpdateUI = false)
        {
            // Mirror of SetHomeScreenState: IsScreenLocked and IsUpdateUI are set, and
            // IsHomeScreen is left at the model's default.
            NngScreenState instance = new NngScreenState() { IsScreenLocked = isLock, IsUpdateUI = isUpdateUI };
            var response = ReqClient.SendAndReceive(MethodName.SetLockScreenState, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 获取机台状态
        /// </summary>
        /// <returns></returns>
        public static NngDiagnosisCollections? GetLiveDiagnosisCollections()
        {
            // No request is made; the value comes from the NngSystemData cache, and the nullable
            // return type allows null.
            return NngSystemData.LiveDiagnosisCollections;
        }

        /// <summary>
        /// 刷新LiveDiagnosisCollectionsChange
        /// </summary>
        internal static void LiveDiagnosisCollectionsRefresh()
        {
            // Passes whatever NngSystemData.LiveDiagnosisCollections holds at the moment of the
            // call, so that cache must already hold the new data for subscribers to see it.
            LiveDiagnosisCollectionsChange?.Invoke(NngSystemData.LiveDiagnosisCollections);
        }

        /// <summary>
        /// 获取语言
        /// </summary>
        public static string GetCurrentLanguage()
        {
            // Unlike the cached getters, the language is fetched from the server on every call,
            // costing one request and reply each time.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetLanguage);
            return response.GetNngModel<NngLanguage>().CurrentLanguage;
        }
        /// <summary>
        /// 获取产品信息
        /// </summary>
        public static NngProductInfo GetProductInfo()
        {
            // Returns the decoded model as it comes; the setters below each change one product
            // field under its own MethodName.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetProductInfo);
            return response.GetNngModel<NngProductInfo>();
        }

        /// <summary>
        /// 设置产品名字
        /// </summary>
        /// <param name="productName"></param>
        /// <returns></returns>
        public static bool SetProductName(string productName)
        {
            // Each product setter below wraps a single string in NngStringModel and differs only
            // in the MethodName sent. The returned bool is the server's answer decoded by
            // AnalyzeBooleanMsg, not a local check of the value.
            NngStringModel instance = new NngStringModel(productName);
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetProductName, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 设置产品ID
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static bool SetBoardID(string ID)
        {
            // Sends the string under MethodName.SetBoardID.
            NngStringModel instance = new NngStringModel(ID);
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetBoardID, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 设置产品型号
        /// </summary>
        /// <param name="productModel"></param>
        /// <returns></returns>
        public static bool SetProductMode(string productModel)
        {
            // The method is named SetProductMode, but the request goes out under
            // MethodName.SetProductModel.
            NngStringModel instance = new NngStringModel(productModel);
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetProductModel, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 设置产品所属处的名字
        /// </summary>
        /// <param name="productTag"></param>
        /// <returns></returns>
        public static bool SetProductTag(string productTag)
        {
            // Same single-string pattern, sent under MethodName.SetProductTag.
            NngStringModel instance = new NngStringModel(productTag);
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetProductTag, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 设置厂商
        /// </summary>
        /// <param name="Factory"></param>
        /// <returns></returns>
        public static bool SetProductFactory(string Factory)
        {
            // Sent under MethodName.SetProductFactoryName.
            NngStringModel instance = new NngStringModel(Factory);
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetProductFactoryName, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 设置产品SN
        /// </summary>
        /// <param name="producSN"></param>
        /// <returns></returns>
        public static bool SetProductSN(string producSN)
        {
            // Same pattern again; only MethodName.SetProductSN differs.
            NngStringModel instance = new NngStringModel(producSN);
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetProductSN, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }


        /// <summary>
        /// 获取U盘信息
        /// </summary>
        /// <returns></returns>
        public static List<string> GetUDisks()
        {
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetUDisks);
            // Each call makes a fresh request for the current list. The UDiskInserted and
            // UDiskDeleted events report individual changes instead.
            return response.GetNngModel<NngUDisks>().UDisks;
        }

        /// <summary>
        /// 时间获取
        /// </summary>
        public static NngDateTimeInfo GetDateTime()
        {
            // Reads the cached NngSystemData.NngDateTimeInfo with no request. SystemTimeRefresh
            // pushes the same field to subscribers.
            return NngSystemData.NngDateTimeInfo;
        }
        internal static void SystemTimeRefresh()
        {
            // Hands subscribers the cached date and time as it stands at call time.
            SystemDateTimeChange?.Invoke(NngSystemData.NngDateTimeInfo);
        }

        internal static void UDiskInsertedHandle(NngUDisksInserted para)
        {
            // Relays the insertion payload unchanged to UDiskInserted subscribers.
            UDiskInserted?.Invoke(para);
        }
        internal static void UDiskDeletedHandle(NngUDisksDelete para)
        {
            // Relays the removal payload unchanged to UDiskDeleted subscribers.
            UDiskDeleted?.Invoke(para);
        }

        /// <summary>
        /// 获取风机模式
        /// </summary>
        /// <returns></returns>
        public static NngFanInfo GetFanInfo()
        {
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetFanInfo);
            // Returns the fan model as decoded. Its FanRunningMode and FanRatio are the same
            // fields SetFanInfo fills, so a read value can be passed back.
            return response.GetNngModel<NngFanInfo>();
        }

        /// <summary>
        /// 设置风机工作模式
        /// </summary>
        /// <param name="ratio"></param>
        /// <returns></returns>
        public static bool SetFanInfo(NngFanRunningMode fanRunningMode, float ratio)
        {
            // Mode and ratio are sent together in one NngFanInfo, so one call updates both. The
            // ratio is not range-checked here.
            NngFanInfo instance = new NngFanInfo();
            instance.FanRatio = ratio;
            instance.FanRunningMode = fanRunningMode;
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetFanInfo, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 获取PM数据
        /// </summary>
        /// <returns></returns>
        public static NngPMCollection GetPMCabinInfo()
        {
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetPMCabinInfo);
            return response.GetNngModel<NngPMCollection>();
        }

        /// <summary>
        /// 设置是否检测前门
        /// </summary>
        public static bool SetIsCheckFrontDoor(bool checkFrontDoor)
        {
            // The flag goes out wrapped in NngBooleanModel. The returned bool is the server's
            // reply decoded by AnalyzeBooleanMsg, not the flag that was sent.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetIsCheckFrontDoor, new NngBooleanModel(checkFrontDoor));
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 获取是否检测前门
        /// </summary>
        public static bool GetIsCheckFrontDoor()
        {
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetIsCheckFrontDoor);
            // The boolean reply is the current front-door check setting as reported by the server.
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 报出前门开启的异常
        /// </summary>
        public static bool BreakOpenedWaiting()
        {
            // Payload-free request; the result is only the server's boolean reply.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.BreakOpenedWaiting);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 开始检测蓄电池
        /// </summary>
        public static bool CheckAccumulato()
        {
            // Returns only the server's acknowledgement. The outcome of the battery check is
            // fetched by a separate request in GetCheckAccumulatoResult.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.CheckAccumulato);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 获取检测结果
        /// </summary>
        public static NngCheckAccumulatoResult GetCheckAccumulatoResult()
        {
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetCheckAccumulatoResult);
            // Result of the check started by CheckAccumulato, returned as the decoded model
            // without further handling.
            return response.GetNngModel<NngCheckAccumulatoResult>();
        }

        /// <summary>
        /// 获取蓄电池状态信息
        /// </summary>
        public static NngAccumulatoInfo GetAccumulatoInfo()
        {
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetAccumulatoInfo);
            // Battery status model, decoded and returned as is.
            return response.GetNngModel<NngAccumulatoInfo>();
        }

        /// <summary>
        /// 恢复出厂设置
        /// </summary>
        /// <returns></returns>
        public static bool SetFactoryDataReset()
        {
            // Sends the factory-reset request with no payload and no confirmation step on this
            // side; any user confirmation has to happen before this call.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetFactoryDataReset);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 获取诊断信息（用户）
        /// </summary>
        /// <returns></returns>
        public static NngDiagnosisCollections GetUsersDiagnosis()
        {
            // The user and factory diagnosis getters return the same model type; on this side they
            // differ only in the MethodName sent.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetUsersDiagnosis);
            return response.GetNngModel<NngDiagnosisCollections>();
        }
        /// <summary>
        /// 获取诊断信息（工厂）
        /// </summary>
        /// <returns></returns>
        public static NngDiagnosisCollections GetFactorysDiagnosis()
        {
            // Factory counterpart of GetUsersDiagnosis.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetFactorysDiagnosis);
            return response.GetNngModel<NngDiagnosisCollections>();
        }

        /// <summary>
        /// 设置诊断测试
        /// </summary>
        /// <param name="test"></param>
        /// <returns></returns>
        public static bool SetDiagnosisTest(NngDiagnosisTest test)
        {
            // The caller-built NngDiagnosisTest is sent as the payload exactly as given.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetDiagnosisTest, test);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 获取诊断文件USB导出路径（用户）
        /// </summary>
        /// <returns></returns>
        public static string GetUsersDiagnosisPath()
        {
            // Returns the StringValue of the reply, with no substitution when it is null.
            // GetBaseBoardVersion is the only getter here that replaces null.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetUsersDiagnosticPath);
            return response.GetNngModel<NngStringModel>().StringValue;
        }

        /// <summary>
        /// 获取诊断文件USB导出路径（工厂）
        /// </summary>
        /// <returns></returns>
        public static string GetFactoryDiagnosisPath()
        {
            // Factory path request; the reply is read the same way as GetUsersDiagnosisPath.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetFactoryDiagnosticPath);
            return response.GetNngModel<NngStringModel>().StringValue;
        }

        /// <summary>
        /// 重置压力单位
        /// </summary>
        /// <returns></returns>
        public static bool ResetPressureUnitsConfig()
        {
            // Payload-free reset of the pressure-unit configuration; the bool is the server's
            // reply.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.ResetPressureUnitsConfig);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 获取所有压力单位
        /// </summary>
        /// <returns></returns>
        public static NngUnits? GetAllPressureUnits()
        {
            // The nullable return type allows the decoded NngUnits to be null.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetAllPressureUnits);
            return response.GetNngModel<NngUnits>();
        }

        /// <summary>
        /// 获取可用压力单位设置
        /// </summary>
        /// <returns></returns>
        public static NngUnits? GetPressureUnitsConfig()
        {
            // Same model type as GetAllPressureUnits and the same decoding; only the MethodName
            // differs.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetPressureUnitsConfig);
            return response.GetNngModel<NngUnits>();
        }

        /// <summary>
        /// 设置可用压力单位设置
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool SetPressureUnitsConfig(List<string> list)
        {
            // The setter takes a list of strings wrapped as NngListStringModel, while the matching
            // getter returns an NngUnits model.
            NngListStringModel instance = new NngListStringModel(list);
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetPressureUnitsConfig, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 设置压力介质
        /// </summary>
        /// <param name="medium"></param>
        /// <returns></returns>
        public static bool SetPressureMedium(int medium)
        {
            // The medium is sent as a bare int in NngIntgerModel; no range check is made on this
            // side.
            NngIntgerModel instance = new NngIntgerModel(medium);
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetPressureMedium, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 获取压力介质
        /// </summary>
        /// <returns></returns>
        public static int GetPressureMedium()
        {
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetPressureMedium);
            // Returns IntgerValue from the reply, the same model type that SetPressureMedium
            // sends.
            return response.GetNngModel<NngIntgerModel>().IntgerValue;
        }

        /// <summary>
        /// 进入process Diagnostic的Scpi界面
        /// </summary>
        /// <returns></returns>
        public static bool ProcessDiagnosticUIOpen(byte processDiagnosticType)
        {
            // Sends the same byte type that ProcessDiagnosticUIOpenEvent later delivers to
            // subscribers.
            NngByteModel instance = new NngByteModel(processDiagnosticType);
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.ProcessDiagnosticUIOpen, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 退出process Diagnostic的Scpi界面
        /// </summary>
        /// <returns></returns>
        public static bool ProcessDiagnosticUIClose()
        {
            // Payload-free request; it pairs with ProcessDiagnosticUIOpen.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.ProcessDiagnosticUIClose);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 进入Process Diagnostic界面开始和结束检测Scpi过程
        /// </summary>
        /// <returns></returns>
        public static bool ProcessDiagnosticUIStartOrStop()
        {
            // One request serves both start and stop, matching the single
            // ProcessDiagnosticUIStartOrStopEvent.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.ProcessDiagnosticUIStartOrStop);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 启动校准流程
        /// </summary>
        /// <returns></returns>
        public static bool SCPICALibrationAutoStart(NngCalibrationRole role)
        {
            // The role is sent as its underlying integer by a cast, so renumbering
            // NngCalibrationRole members changes what the server receives.
            NngIntgerModel instance = new NngIntgerModel((int)role);
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SCPICALibrationAutoStart, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 结束校准流程
        /// </summary>
        /// <returns></returns>
        public static bool SCPICALibrationAutoStop(NngCalibrationRole role)
        {
            // Sends the role as an integer in the same way as SCPICALibrationAutoStart;
            // CloseProcessItem uses this for ProcessItem.CalibrationAuto.
            NngIntgerModel instance = new NngIntgerModel((int)role);
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SCPICALibrationAutoStop, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 启动传感器
        /// </summary>
        /// <returns></returns>
        public static bool SCPICalibrationSensorStart(NngCalibrationRole role)
        {
            // Same integer encoding of the role, sent under MethodName.SCPICalibrationSensorStart.
            NngIntgerModel instance = new NngIntgerModel((int)role);
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SCPICalibrationSensorStart, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 结束传感器
        /// </summary>
        /// <returns></returns>
        public static bool SCPICalibrationSensorStop(NngCalibrationRole role)
        {
            // Used by CloseProcessItem for ProcessItem.CalibrationSourceModule.
            NngIntgerModel instance = new NngIntgerModel((int)role);
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SCPICalibrationSensorStop, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 启动抽风
        /// </summary>
        /// <returns></returns>
        public static bool SCPIExhaustStart()
        {
            // The exhaust start and stop requests carry no role, unlike the calibration pair.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SCPIExhaustStart);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 结束抽风
        /// </summary>
        /// <returns></returns>
        public static bool SCPIExhaustStop()
        {
            // Used by CloseProcessItem for ProcessItem.Exhaust.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SCPIExhaustStop);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 结束检测
        /// </summary>
        /// <returns></returns>
        public static bool CloseProcessItem(ProcessItem item, NngCalibrationRole role)
        {
            // Chooses the stop request by item. For example, CalibrationAuto with a role sends
            // SCPICALibrationAutoStop(role), while Exhaust calls SCPIExhaustStop and ignores the
            // role.
            switch (item)
            {
                case ProcessItem.CalibrationAuto:
                    return SCPICALibrationAutoStop(role);
                case ProcessItem.CalibrationSourceModule:
                    return SCPICalibrationSensorStop(role);
                case ProcessItem.Exhaust:
                    return SCPIExhaustStop();
            }
            // Any other item sends nothing and returns false, so a false result can mean either an
            // unhandled item or a refusal from the server.
            return false;
        }
        /// <summary>
        /// 获取SCPI检测内容
        /// </summary>
        /// <returns></returns>
        public static NngDiagnosisCollections GetFactoryDiagnosticLiveData()
        {
            // Returns the live data as a diagnosis collection decoded fresh from the server, not
            // from the NngSystemData cache.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetFactoryDiagnosticLiveData);
            return response.GetNngModel<NngDiagnosisCollections>();
        }

        /// <summary>
        /// 获取上电自检进程
        /// </summary>
        /// <returns></returns>
        public static int GetPowerOnSeflTestProgress()
        {
            // Progress comes back as a plain int; no range is checked or clamped here.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetPowerOnSeflTestProgress);
            return response.GetNngModel<NngIntgerModel>().IntgerValue;
        }

        /// <summary>
        /// 获取产品授权状态信息
        /// </summary>
        /// <returns></returns>
        public static NngProductAuthorizationInfo GetProductAuthorizationInfo()
        {
            // Authorization status model, returned as decoded.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetProductAuthorizationInfo);
            return response.GetNngModel<NngProductAuthorizationInfo>();
        }

        /// <summary>
        /// 输入授权认证码
        /// </summary>
        /// <returns></returns>
        public static string GetAuthorizationIDCode(bool isExpire, string sn, string mainModel)
        {
            // The isExpire argument is placed in IsAuthorized, together with the serial number and
            // model.
            NngAuthorizationID instance = new()
            {
                IsAuthorized = isExpire,
                SN = sn,
                Model = mainModel
            };
            // Returns whatever string the reply carries. The isExpire argument travels in the IsAuthorized field.
            NngStringModel response = ReqClient.SendAndReceive(MethodName.GetAuthorizationIDCode, instance).GetNngModel<NngStringModel>();
            return response.StringValue;
        }

        /// <summary>
        /// 获取授权码
        /// </summary>
        /// <param name="id">ID认证码</param>
        /// <returns></returns>
        public static string GetAuthorizationCode(string id)
        {
            // Hands back the string from the reply. The id is wrapped as a plain string model.
            NngStringModel response = ReqClient.SendAndReceive(MethodName.GetAuthorizationID, new NngStringModel(id)).GetNngModel<NngStringModel>();
            return response.StringValue;
        }

        /// <summary>
        /// 是否需要授权密码
        /// </summary>
        /// <returns></returns>
        public static bool IsNeedAuthorizationPassword()
        {
            // Reads BooleanValue directly from the decoded reply instead of going through
            // AnalyzeBooleanMsg.
            NngBooleanModel response = ReqClient.SendAndReceive(MethodName.IsNeedAuthorizationPassword).GetNngModel<NngBooleanModel>();
            return response.BooleanValue;
        }

        /// <summary>
        /// 是否需要弹窗提示
        /// </summary>
        /// <returns></returns>
        public static bool IsNeedAuthorizationPrompt()
        {
            // Same direct BooleanValue read, sent under MethodName.IsNeedAuthorizationPrompt.
            NngBooleanModel response = ReqClient.SendAndReceive(MethodName.IsNeedAuthorizationPrompt).GetNngModel<NngBooleanModel>();
            return response.BooleanValue;
        }

        /// <summary>
        /// 重置授权时间
        /// </summary>
        /// <param name="id">结果码的编号</param>
        /// <returns></returns>
        public static bool ResetAuthorizationDate(int id)
        {
            // The id is carried in IntgerValue through an object initializer, not the constructor
            // the other integer requests use.
            NngIntgerModel instance = new()
            {
                IntgerValue = id
            };
            // The result is the reply's BooleanValue, read without AnalyzeBooleanMsg.
            NngBooleanModel response = ReqClient.SendAndReceive(MethodName.ResetAuthorizationDate, instance).GetNngModel<NngBooleanModel>();
            return response.BooleanValue;
        }

        /// <summary>
        /// 访问授权管理器中的信息
        /// </summary>
        public static NngAuthorizationInfo ReadAuthorizationInfo()
        {
            // Returns the decoded authorization info with no checks on this side.
            NngAuthorizationInfo response = ReqClient.SendAndReceive(MethodName.ReadAuthorizationInfo).GetNngModel<NngAuthorizationInfo>();
            return response;
        }
        /// <summary>
        /// 设置授权管理器中的信息
        /// </summary>
        /// <param name="info">授权信息</param>
        public static bool SetAuthorizationInfo(NngAuthorizationInfo info)
        {
            // The whole info object is sent, so every field in it travels to the server, not only
            // the changed ones.
            NngBooleanModel response = ReqClient.SendAndReceive(MethodName.SetAuthorizationInfo, info).GetNngModel<NngBooleanModel>();
            return response.BooleanValue;
        }
        /// <summary>
        /// 是否需要弹窗提示
        /// </summary>
        /// <returns></returns>
        public static bool AuthorizeRemindDate()
        {
            // The reply is read as a plain boolean from NngBooleanModel.
            NngBooleanModel response = ReqClient.SendAndReceive(MethodName.AuthorizeRemindDate).GetNngModel<NngBooleanModel>();
            return response.BooleanValue;
        }
        #region 忽略检测项
        /// <summary>
        /// 忽略检测项
        /// </summary>
        public static bool SetIgnoreDiagnosisCode(List<int> codes)
        {
            // The whole code list is sent in one request, so an empty list is sent as such.
            NngListIntgerModel instance = new NngListIntgerModel(codes);
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetIgnoreDiagnosisCode, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        #endregion

        /// <summary>
        /// 设置时区
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool SetTimeZone(string name)
        {
            // The time-zone name is sent as a plain string, and the bool is the server's reply.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetTimeZone, new NngStringModel(name));
            return ReqClient.AnalyzeBooleanMsg(response);
        }
        /// <summary>
        /// 获取母板的版本
        /// </summary>
        /// <returns></returns>
        public static string GetBaseBoardVersion()
        {
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetBaseBoardVersion);
            // A null StringValue becomes string.Empty, so callers of this method do not receive a
            // null version string.
            return response.GetNngModel<NngStringModel>().StringValue ?? string.Empty;
        }
        /// <summary>
        /// 设置部件电源状态
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static bool SetComponentPowerStatus(List<bool> status)
        {
            // The booleans are wrapped in NngListBooleanModel and sent in the order given.
            NngListBooleanModel instance = new NngListBooleanModel(status);
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetComponentPowerStatus, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 获取固件构建信息
        /// </summary>
        /// <returns></returns>
        public static NngFirmwareBuildInfo GetFirmwareBuildInfo()
        {
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetFirmwareBuildInfo);
            // Build info model, returned as decoded.
            return response.GetNngModel<NngFirmwareBuildInfo>();
        }

        ///<summary>
        ///获取辅助吸液检测结果
        ///</summary>
        ///<returns></returns>
        public static NngAuxiliaryLiquidSuctionResut GetAuxiliaryLiquidSuctionResut()
        {
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetAuxiliaryLiquidSuctionResut);
            // Result model for the suction routine that AuxiliaryLiquidSuction starts.
            return response.GetNngModel<NngAuxiliaryLiquidSuctionResut>();
        }

        ///<summary>
        ///执行辅助吸液程序
        ///</summary>
        public static bool AuxiliaryLiquidSuction()
        {
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.AuxiliaryLiquidSuction);
            // Returns only the server's acknowledgement; the outcome is fetched with
            // GetAuxiliaryLiquidSuctionResut.
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        ///<summary>
        ///设置板卡风机控制方式及风速
        ///</summary>
        public static bool SetBoardFan(bool isHost, float ratio)
        {
            // The control mode and the ratio go together in one NngBoardFan, so each call sets
            // both.
            NngBoardFan fan = new NngBoardFan() { IsControlerByHost = isHost, Ratio = ratio };
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetBoardFan, fan);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        ///<summary>
        ///设置企业LOGO
        ///</summary>
        public static bool SetBgLogo(string fileName)
        {
            // Only the file name is sent, wrapped in NngStringModel; no file content is passed by
            // this call.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetBgLogo, new NngStringModel(fileName));
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        #region 扩展IO板子的接口方法

        /// <summary>
        /// 获取扩展IO板子CPS相关的配置
        /// </summary>
        /// <returns></returns>
        public static NngExtendInterfaceCPSOption GetExtendInterfaceCPSOption()
        {
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetExtendInterfaceCPSOption);
            // Returns the decoded CPS option, which is the same model type
            // SetExtendInterfaceCPSOption sends back.
            return response.GetNngModel<NngExtendInterfaceCPSOption>();
        }

        /// <summary>
        /// 设置扩展IO板子CPS相关的配置
        /// </summary>
        /// <returns></returns>
        public static bool SetExtendInterfaceCPSOption(NngExtendInterfaceCPSOption option)
        {
            // The caller's option object is sent whole as the payload.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetExtendInterfaceCPSOption, option);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 获取扩展IO指定远近距盘子的配置
        /// </summary>
        /// <returns></returns>
        public static NngExtendInterfaceDRVOption GetExtendInterfaceDRVOption(ExtendInterfaceType type)
        {
            // The board type is wrapped in NngExtendInterfaceType; only Type is set for this
            // query.
            NngExtendInterfaceType instance = new NngExtendInterfaceType() { Type = type };
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetExtendInterfaceDRVOption, instance);
            return response.GetNngModel<NngExtendInterfaceDRVOption>();
        }

        /// <summary>
        /// 设置扩展IO指定远近距盘子的配置
        /// </summary>
        /// <returns></returns>
        public static bool SetExtendInterfaceDRVOption(NngExtendInterfaceDRVOption option)
        {
            // The option object is sent as given; the board it applies to is whatever the object
            // itself holds.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetExtendInterfaceDRVOption, option);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 获取扩展IO指定DO板子的配置
        /// </summary>
        /// <returns></returns>
        public static NngExtendInterfaceDOOption GetExtendInterfaceDOOption(ExtendInterfaceType type)
        {
            // Same wrapping as GetExtendInterfaceDRVOption, but the reply is decoded as a DO
            // option.
            NngExtendInterfaceType instance = new NngExtendInterfaceType() { Type = type };
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.GetExtendInterfaceDOOption, instance);
            return response.GetNngModel<NngExtendInterfaceDOOption>();
        }

        /// <summary>
        /// 设置扩展IO指定DO板子的配置
        /// </summary>
        /// <returns></returns>
        public static bool SetExtendInterfaceDOOption(NngExtendInterfaceDOOption option)
        {
            // Sends the DO option object unchanged.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetExtendInterfaceDOOption, option);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 扩展IO开始测试
        /// </summary>
        /// <returns></returns>
        public static bool ExtendInterfaceTestStart()
        {
            // Starts the test mode; ExtendInterfaceTestEnd is the matching payload-free stop
            // request.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.ExtendInterfaceTestStart);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 扩展IO结束测试
        /// </summary>
        /// <returns></returns>
        public static bool ExtendInterfaceTestEnd()
        {
            // Ends the test mode begun by ExtendInterfaceTestStart.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.ExtendInterfaceTestEnd);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 设置扩展IO指定DO板子的开关
        /// </summary>
        /// <returns></returns>
        public static bool SetExtendInterfaceDOIsOn(ExtendInterfaceType type, bool isOn)
        {
            // IsRemoteMode is set to false explicitly, which is what separates this call from
            // SetExtendInterfaceRemoteModeDOIsOn.
            NngExtendInterfaceType instance = new NngExtendInterfaceType() { Type = type, IsOn = isOn, IsRemoteMode = false };
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetExtendInterfaceDOIsOn, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 设置扩展IO指定DO远程开关状态
        /// </summary>
        /// <returns></returns>
        public static bool SetExtendInterfaceRemoteModeDOIsOn(ExtendInterfaceType type, bool isOn)
        {
            // Uses the same MethodName as SetExtendInterfaceDOIsOn; only IsRemoteMode being true
            // tells the two requests apart.
            NngExtendInterfaceType instance = new NngExtendInterfaceType() { Type = type, IsOn = isOn, IsRemoteMode = true };
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetExtendInterfaceDOIsOn, instance);
            return ReqClient.AnalyzeBooleanMsg(response);
        }

        /// <summary>
        /// 重置扩展IO板子
        /// </summary>
        /// <returns></returns>
        public static bool SetExtendInterfaceOptionReset()
        {
            // This sends SetExtendInterfaceOptionReset with no payload. No ExtendInterfaceType is given,
            // so it cannot target a single board.
            NngCommMsg response = ReqClient.SendAndReceive(MethodName.SetExtendInterfaceOptionReset);
            return ReqClient.AnalyzeBooleanMsg(response);
        }
        #endregion
    }
}
