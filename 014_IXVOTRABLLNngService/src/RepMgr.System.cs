using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel;


using System;
using IXVOTRA.BLL.Controller;
using Xmas12.Core;
using Xmas12.Message.NNG.CommMsg;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.NngComm.BusinessModel.Controller;


#if WIN64||WINCE ||ANDROID
using IXVOTRA.NngComm.BusinessModel.CommSection;
using IXVOTRA.BLL.Controller.CasMV.Board;
#else
using Xmas12.Platform.Aaeon;
using IXVOTRA.NngComm.BusinessModel.SysData;
#endif

namespace IXVOTRA.BLL.NngService
{
	internal partial class RepMgr
	{
		private static void InitHandler_System()
		{
			//获取MPC.Platform上 U盘
			RepService.RegisterMessageHandler(MethodName.GetUDisks, GetUDisks);
			//获取产品信息
			RepService.RegisterMessageHandler(MethodName.GetProductInfo, GetProductInfo);
			//设置产品型号
			RepService.RegisterMessageHandler(MethodName.SetProductModel, SetProductModel);
			//设置产品序列号
			RepService.RegisterMessageHandler(MethodName.SetProductSN, SetProductSN);
			//设置产品标记
			RepService.RegisterMessageHandler(MethodName.SetProductTag, SetProductTag);
			//设置产品名称
			RepService.RegisterMessageHandler(MethodName.SetProductName, SetProductName);
			//设置板卡ID
			RepService.RegisterMessageHandler(MethodName.SetBoardID, SetBoardID);
			//设置产品厂家名称
			RepService.RegisterMessageHandler(MethodName.SetProductFactoryName, SetProductFactoryName);
			//获取气柜生产日期
			RepService.RegisterMessageHandler(MethodName.GetPMCabinInfo, GetPMCabinInfo);
            //获取是否进行前仓门打开检测
            RepService.RegisterMessageHandler(MethodName.GetIsCheckFrontDoor, GetIsCheckFrontDoor);
            //设置是否进行前仓门打开检测
            RepService.RegisterMessageHandler(MethodName.SetIsCheckFrontDoor, SetIsCheckFrontDoor);
            // 前开门已打开 进行的 仅涉及后台的 操作
            RepService.RegisterMessageHandler(MethodName.BreakOpenedWaiting, BreakOpenedWaiting);
            //检查储液瞳启动
            RepService.RegisterMessageHandler(MethodName.CheckAccumulato, CheckAccumulato);
            //获取储液瞳检测结果
            RepService.RegisterMessageHandler(MethodName.GetCheckAccumulatoResult, GetCheckAccumulatoResult);
            //储液瞳信息
            RepService.RegisterMessageHandler(MethodName.GetAccumulatoInfo, GetAccumulatoInfo);
            //辅助补液执行结果
            RepService.RegisterMessageHandler(MethodName.GetAuxiliaryLiquidSuctionResut, GetAuxiliaryLiquidSuctionResut);
            //辅助补液
            RepService.RegisterMessageHandler(MethodName.AuxiliaryLiquidSuction, AuxiliaryLiquidSuction);
            //恢复出厂设置
            RepService.RegisterMessageHandler(MethodName.SetFactoryDataReset, SetFactoryDataReset);
            //获取用户自检数据
            RepService.RegisterMessageHandler(MethodName.GetUsersDiagnosis, GetUsersDiagnosis);
            //获取工程自检数据
            RepService.RegisterMessageHandler(MethodName.GetFactorysDiagnosis, GetFactorysDiagnosis);
            //设置自检数据
            RepService.RegisterMessageHandler(MethodName.SetDiagnosisTest, SetDiagnosisTest);
            //获取用户自定义自检信息（蓝牙传输需要的数据）
            RepService.RegisterMessageHandler(MethodName.GetUsersDiagnosticPath, GetUsersDiagnosticPath);
            //获取工程模式自检信息
            RepService.RegisterMessageHandler(MethodName.GetFactoryDiagnosticPath, GetFactoryDiagnosticPath);
            //获取工程传感器信息
            RepService.RegisterMessageHandler(MethodName.GetFactoryDiagnosticLiveData, GetFactoryDiagnosticLiveData);
            //设置压力调节介质
            RepService.RegisterMessageHandler(MethodName.SetPressureMedium, SetPressureMedium);
            //获取压力调节介质
            RepService.RegisterMessageHandler(MethodName.GetPressureMedium, GetPressureMedium);
            // 进入压力调节（专业模式）
            RepService.RegisterMessageHandler(MethodName.ProcessDiagnosticUIOpen, ProcessDiagnosticUIOpen);
            // 退出压力调节（专业模式）
            RepService.RegisterMessageHandler(MethodName.ProcessDiagnosticUIClose, ProcessDiagnosticUIClose);
            RepService.RegisterMessageHandler(MethodName.ProcessDiagnosticUIStartOrStop, ProcessDiagnosticUIStartOrStop);
            //设置氧气开关阀
            RepService.RegisterMessageHandler(MethodName.SetPressureSwitchCategory, SetPressureSwitchCategory);
            //复位氧气开关阀
            RepService.RegisterMessageHandler(MethodName.SetSwitchValueRest, SetSwitchValueRest);

            #region 自检
            //获取自检进度
            RepService.RegisterMessageHandler(MethodName.GetPowerOnSeflTestProgress, GetPowerOnSeflTestProgress);
            #endregion

            #region 授权管理
            //获取授权唯一码
            RepService.RegisterMessageHandler(MethodName.GetAuthorizationIDCode, GetAuthorizationIDCode);
            //获取授权唯一ID
            RepService.RegisterMessageHandler(MethodName.GetAuthorizationID, GetAuthorizationID);
            //是否需要授权密码
            RepService.RegisterMessageHandler(MethodName.IsNeedAuthorizationPassword, IsNeedAuthorizationPassword);

            //是否需要授权提示
            RepService.RegisterMessageHandler(MethodName.IsNeedAuthorizationPrompt, IsNeedAuthorizationPrompt);
            //重置授权日期
            RepService.RegisterMessageHandler(MethodName.ResetAuthorizationDate, ResetAuthorizationDate);
            //读取授权信息
            RepService.RegisterMessageHandler(MethodName.ReadAuthorizationInfo, ReadAuthorizationInfo);
            //设置授权信息
            RepService.RegisterMessageHandler(MethodName.SetAuthorizationInfo, SetAuthorizationInfo);
            //设置授剩余天数
            RepService.RegisterMessageHandler(MethodName.AuthorizeRemindDate, AuthorizeRemindDate);
            RepService.RegisterMessageHandler(MethodName.GetProductAuthorizationInfo, GetProductAuthorizationInfo);
            #endregion

            #region 锁屏管理
            RepService.RegisterMessageHandler(MethodName.SetLockScreenState, SetLockScreenState);
            RepService.RegisterMessageHandler(MethodName.GetLockScreenState, GetLockScreenState);
            //设置首页锁定状态
            RepService.RegisterMessageHandler(MethodName.SetHomeScreenState, SetHomeScreenState);
            //获取首页锁定状态
            RepService.RegisterMessageHandler(MethodName.GetHomeScreenState, GetHomeScreenState);
            #endregion
            RepService.RegisterMessageHandler(MethodName.SetIgnoreDiagnosisCode, SetIgnoreDiagnosisCode);


            RepService.RegisterMessageHandler(MethodName.GetBaseBoardVersion, GetBaseBoardVersion);
            RepService.RegisterMessageHandler(MethodName.SetComponentPowerStatus, SetComponentPowerStatus);

            RepService.RegisterMessageHandler(MethodName.GetFirmwareBuildInfo, GetFirmwareBuildInfo);
            RepService.RegisterMessageHandler(MethodName.SetBoardFan, SetBoardFan);
            RepService.RegisterMessageHandler(MethodName.SetBgLogo, SetBgLogo);
        }

        /// <summary>
        /// 设置底板风扇（仅气控）
        /// </summary>
        private static NngBooleanModel SetBoardFan(NngCommMsg msg)
        {
            NngBoardFan command = msg.GetNngModel<NngBoardFan>();
            bool brtn = false;
            if (!ServiceManager.Controller.Board.IsLiquidControl)
            {
                brtn = GasControlBoard.Commands.SetFan(command.IsControlerByHost, command.Ratio);
            }
            return new NngBooleanModel(brtn);
        }

        private static NngFirmwareBuildInfo GetFirmwareBuildInfo(NngCommMsg msg)
        {
            NngFirmwareBuildInfo rtn = new NngFirmwareBuildInfo();
            rtn.FirmwareBuildTime = ServiceManager.Controller.Board.Feature.FirmwareBuildTime;
            rtn.FirmwareCrcCheckCode = ServiceManager.Controller.Board.Feature.FirmwareCrcCheckCode;

            return rtn;
        }

        /// <summary>
        /// 设置底板组件状态
        /// 参数为布尔值列表，
        /// 气控 电磁除湿阀,制氧电源,忽略内存检测 风机 UPS
        /// 液控 电磁除湿阀,制氧电源,忽略内存检测 气泵,压缩机
        /// </summary>
        private static NngBooleanModel SetComponentPowerStatus(NngCommMsg msg)
        {
            var command = msg.GetNngModel<NngListBooleanModel>();
            bool brtn = false;
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                if (command.ListValue.Count > 4)
                {
                    brtn = LiquidControlBoard.Commands.SetComponentPowerStatus(command.ListValue[0], command.ListValue[1], command.ListValue[2], command.ListValue[3], command.ListValue[4]);
                }
            }
            else
            {
                if (command.ListValue.Count > 3)
                {
                    brtn = GasControlBoard.Commands.SetComponentPowerStatus(command.ListValue[0], command.ListValue[1], command.ListValue[2], command.ListValue[3]);
                }

            }
            return new NngBooleanModel(brtn);
        }

        private static NngStringModel GetBaseBoardVersion(NngCommMsg msg)
        {
            string version = Xmas12.OS.SystemManagement.GetBaseBoardVersion();
            return new NngStringModel(version);
        }

        #region 流程

        /// <summary>
        /// 辅助补液
        /// </summary>
        private static NngBooleanModel AuxiliaryLiquidSuction(NngCommMsg msg)
        {
            bool bsuccess = false;
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                bsuccess = LiquidControlBoard.Instance.StartAuxiliaryliquidsuctionTask();
            }
            return new NngBooleanModel(bsuccess);
        }
        /// <summary>
        /// 获取辅助补液结果
        /// </summary>
        private static NngAuxiliaryLiquidSuctionResut GetAuxiliaryLiquidSuctionResut(NngCommMsg msg)
        {
            NngAuxiliaryLiquidSuctionResut result = new NngAuxiliaryLiquidSuctionResut();
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                int progress = ServiceManager.Controller.Board.ControlExecutingProgress;
                if (ServiceManager.Controller.Status == ControllerRunningStatus.Unkown)
                {
                    result.IsFinish = progress >= 100;
                    result.IsSuccess = progress == 100;
                }
                else
                {
                    result.IsFinish = true;
                    result.IsSuccess = progress == 100;
                }
                result.Progress = progress;
            }
            return result;
        }

        #endregion

        #region 储液瞳检测
        /// <summary>
        /// 检查储液瞳启动
        /// </summary>
        private static NngBooleanModel CheckAccumulato(NngCommMsg msg)
        {
            bool bsuccess = false;
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                bsuccess = LiquidControlBoard.Instance.StartCheckingAccumulatorTask();
            }
            return new NngBooleanModel(bsuccess);
        }
        /// <summary>
        /// 获取储液瞳检测结果
        /// </summary>
        private static NngCheckAccumulatoResult GetCheckAccumulatoResult(NngCommMsg msg)
        {
            NngCheckAccumulatoResult result = new NngCheckAccumulatoResult();
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                int progress = ServiceManager.Controller.Board.ControlExecutingProgress;
                if (ServiceManager.Controller.Status == ControllerRunningStatus.Unkown)
                {
                    result.IsFinish = progress >= 100;
                    result.IsSuccess = progress == 100;
                }
                else
                {
                    result.IsFinish = true;
                    result.IsSuccess = progress == 100;
                }
                result.FrontDoorIsOpen = FrontDoorManager.Instance.IsFrontDoorOpened;
                result.Progress = progress;
                result.OverInflationRange = !LiquidControlBoard.Instance.AccumulatorInInflationRange;
                if (result.OverInflationRange)
                {
                    result.IsSuccess = false;
                }
                result.OverWorkRange = !LiquidControlBoard.Instance.AccumulatorPressureInWorkRange;
                result.AccumulatoValue = Math.Round(PressureUnit.ConvertFromKPa(LiquidControlBoard.Instance.AccumulatorPressure_kPa, PressureUnit.MPa), 3);
                result.UnitText = PressureUnit.MPa.Name;
            }
            return result;
        }
        /// <summary>
        /// 储液瞳信息
        /// </summary>
        private static NngAccumulatoInfo GetAccumulatoInfo(NngCommMsg msg)
        {
            NngAccumulatoInfo result = new NngAccumulatoInfo();
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                result.AccumulatoValue = Math.Round(PressureUnit.ConvertFromKPa(LiquidControlBoard.Instance.AccumulatorPressure_kPa, PressureUnit.MPa), 3);
                result.PUnitId = PressureUnit.MPa.Id;
                result.PUnitText = PressureUnit.MPa.Name;


                DateTime dt = LiquidControlBoard.Instance.AccumulatorPressure_UpdateDatetime;
                var personalitfConfig = UserConfigManager.GetPersonalizationConfig();
                result.CheckDate = dt.ToString(personalitfConfig.DateFormat);
                result.CheckTime = dt.ToString(personalitfConfig.TimeFormat);

                result.OverInflationRange = !LiquidControlBoard.Instance.AccumulatorInInflationRange;
                result.OverWorkRange = !LiquidControlBoard.Instance.AccumulatorPressureInWorkRange;

                LiquidControlBoardFeature liquidBoardInfo = LiquidControlBoard.Instance.LiquidFeature;
                result.AccumulatoWorking_Lower = Math.Round(PressureUnit.ConvertFromKPa(liquidBoardInfo.Accumulator_Working_LowLimitkPa, PressureUnit.MPa), 3);
                result.AccumulatoWorking_Upper = Math.Round(PressureUnit.ConvertFromKPa(liquidBoardInfo.Accumulator_Working_HighLimitkPa, PressureUnit.MPa), 3);

                result.AccumulatoInflation_Lower = Math.Round(PressureUnit.ConvertFromKPa(liquidBoardInfo.Accumulator_Inflating_LowLimitkPa, PressureUnit.MPa), 3);
                result.AccumulatoInflation_Upper = Math.Round(PressureUnit.ConvertFromKPa(liquidBoardInfo.Accumulator_Inflating_HighLimitkPa, PressureUnit.MPa), 3);

            }
            return result;
        }

        #endregion

        #region 屏幕管理
        private static NngBooleanModel GetHomeScreenState(NngCommMsg arg)
        {
            return new NngBooleanModel(ServiceManager.IsHomeScreen);
        }

        private static NngBooleanModel SetHomeScreenState(NngCommMsg arg)
        {
            NngScreenState model = arg.GetNngModel<NngScreenState>();
            ServiceManager.IsHomeScreen = model.IsHomeScreen;
            if (model.IsUpdateUI)
            {
                SystemPubService.UpdateHomeScreen(new NngBooleanModel(ServiceManager.IsHomeScreen));
            }
            return new NngBooleanModel(true);
        }

        private static NngBooleanModel GetLockScreenState(NngCommMsg arg)
        {
            return new NngBooleanModel(ServiceManager.IsScreenLocked);
        }

        private static NngBooleanModel SetLockScreenState(NngCommMsg arg)
        {
            NngScreenState model = arg.GetNngModel<NngScreenState>();
            if (ServiceManager.IsScreenLocked == model.IsScreenLocked)
            {
                return new NngBooleanModel(true);
            }
            ServiceManager.IsScreenLocked = model.IsScreenLocked;
            if (model.IsUpdateUI)
            {
                SystemPubService.UpdateLockScreen(new NngBooleanModel(ServiceManager.IsScreenLocked));
            }
            return new NngBooleanModel(true);
        }

        #endregion

        #region 产品信息

        /// <summary>
        /// 设置产品厂家名称
        /// </summary>
        private static NngBooleanModel SetProductFactoryName(NngCommMsg msg)
        {
            NngStringModel nngValue = msg.GetNngModel<NngStringModel>();
            ProductInfoConfig config = MfrConfigManager.GetProductInfoConfig();
            config.FactoryName = nngValue.StringValue;
            MfrConfigManager.SetProductInfoConfig(config);
            return new NngBooleanModel(true);
        }
        /// <summary>
        /// 设置产品名称
        /// </summary>
        private static NngBooleanModel SetProductName(NngCommMsg msg)
        {
            NngStringModel nngValue = msg.GetNngModel<NngStringModel>();
            ProductInfoConfig config = MfrConfigManager.GetProductInfoConfig();
            config.Name = nngValue.StringValue;
            MfrConfigManager.SetProductInfoConfig(config);
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// 设置产品标记
        /// </summary>
        private static NngBooleanModel SetProductTag(NngCommMsg msg)
        {
            NngStringModel nngValue = msg.GetNngModel<NngStringModel>();
            ProductInfoConfig config = MfrConfigManager.GetProductInfoConfig();
            config.Tag = nngValue.StringValue;
            MfrConfigManager.SetProductInfoConfig(config);
            return new NngBooleanModel(true);
        }
        /// <summary>
        /// 设置产品序列号
        /// </summary>
        private static NngBooleanModel SetProductSN(NngCommMsg msg)
        {
            NngStringModel nngValue = msg.GetNngModel<NngStringModel>();
            ProductInfoConfig config = MfrConfigManager.GetProductInfoConfig();
            config.SN = nngValue.StringValue;
            MfrConfigManager.SetProductInfoConfig(config);
            return new NngBooleanModel(true);
        }
        /// <summary>
        /// 设置产品型号
        /// </summary>
        private static NngBooleanModel SetProductModel(NngCommMsg msg)
        {
            NngStringModel nngValue = msg.GetNngModel<NngStringModel>();
            ProductInfoConfig config = MfrConfigManager.GetProductInfoConfig();
            config.Model = nngValue.StringValue;
            MfrConfigManager.SetProductInfoConfig(config);
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// 设置板卡ID
        /// </summary>
        private static NngBooleanModel SetBoardID(NngCommMsg msg)
        {
            NngStringModel nngValue = msg.GetNngModel<NngStringModel>();
            ProductInfoConfig config = MfrConfigManager.GetProductInfoConfig();
            config.BoardID = nngValue.StringValue;
            MfrConfigManager.SetProductInfoConfig(config);
            return new NngBooleanModel(true);
        }
        #endregion
    }
}
