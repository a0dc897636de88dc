/*
 * Wraps auto-step calibration, pressure-switch testing and pressure-unit conversion as
 * request/reply calls to a remote side. Each method hands a MethodName, plus a payload where one
 * is built, to ReqClient.SendAndReceive and then handles the reply in one of two ways. It either
 * reduces the reply to a bool with ReqClient.AnalyzeBooleanMsg or deserializes it into a model
 * with GetNngModel. The class keeps no state and enforces no call order locally; the only local
 * check is the point count in SetCustomAutoStepPoints.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.APP;
using Xmas12.Core;
using Xmas12.Message.NNG.Serialization;

namespace IXVOTRA.NngClient.API
{
    public static class APPAPI
    {
        /// <summary>
        /// 进入自动校准
        /// </summary>
        /// <returns></returns>
        public static bool EnterAutoStep()
        {
            // No payload is sent here; the method name alone selects the operation.
            var res = ReqClient.SendAndReceive(MethodName.EnterAutoStep);
            return ReqClient.AnalyzeBooleanMsg(res);
        }

        /// <summary>
        /// 退出自动校准
        /// </summary>
        /// <returns></returns>
        public static bool ExitAutoStep()
        {
            var res = ReqClient.SendAndReceive(MethodName.ExitAutoStep);
            return ReqClient.AnalyzeBooleanMsg(res);
        }



        /// <summary>
        ///  获取自动校准配置
        /// </summary>
        /// <returns></returns>
        public static NngAutoStepSettting GetAutoStepOption()
        {
            var res = ReqClient.SendAndReceive(MethodName.GetAutoStepSettting);
            // The request names GetAutoStepSettting and the reply is read as NngAutoStepSettting,
            // a different type from the NngAutoStepOption that SetAutoStepOption sends.
            return res.GetNngModel<NngAutoStepSettting>();
        }

        /// <summary>
        ///  设置自动校准配置
        /// </summary>
        /// <returns></returns>
        public static bool SetAutoStepOption(NngAutoStepOption option)
        {
            var res = ReqClient.SendAndReceive(MethodName.SetAutoStepOption, option);
            return ReqClient.AnalyzeBooleanMsg(res);
        }

        /// <summary>
        ///  开始自动校准
        /// </summary>
        /// <returns></returns>
        public static NngResultModel AutoStepStart()
        {
            var res = ReqClient.SendAndReceive(MethodName.AutoStepStart);
            // The reply is deserialized into NngResultModel instead of being reduced to a bool, so
            // the caller receives the whole result model; AutoStepContinue does the same.
            return res.GetNngModel<NngResultModel>();
        }

        /// <summary>
        ///  暂停自动校准
        /// </summary>
        /// <returns></returns>
        public static bool AutoStepPause()
        {
            var res = ReqClient.SendAndReceive(MethodName.AutoStepPause);
            return ReqClient.AnalyzeBooleanMsg(res);
        }

        /// <summary>
        ///  继续自动校准
        /// </summary>
        /// <returns></returns>
        public static NngResultModel AutoStepContinue()
        {
            var res = ReqClient.SendAndReceive(MethodName.AutoStepContinue);
            return res.GetNngModel<NngResultModel>();
        }

        /// <summary>
        ///  停止自动校准
        /// </summary>
        /// <returns></returns>
        public static bool AutoStepStop()
        {
            var res = ReqClient.SendAndReceive(MethodName.AutoStepStop);
            return ReqClient.AnalyzeBooleanMsg(res);
        }

        /// <summary>
        /// 获取计算得出的自动校准点
        /// </summary>
        /// <returns></returns>
        public static NngCalculateAutoStepPointsResult GetCalculateAutoStepPoints(RangeSelectionMode rangeSelectionMode, int logicalId, StepMode stepMode, double stepValue, double rangeLower, double rangeUpper, int pUnitId)
        {
            // The arguments are copied one to one into the request model, with logicalId going to
            // SelectedRangeLogicalId. No check such as rangeLower below rangeUpper is made here,
            // so the reply reflects whatever the remote side does with the values.
            NngCalculateAutoStepPointsParameter para = new NngCalculateAutoStepPointsParameter();
            para.RangeSelectionMode = rangeSelectionMode;
            para.SelectedRangeLogicalId = logicalId;
            para.StepMode = stepMode;
            para.StepValue = stepValue;
            para.RangeLower = rangeLower;
            para.RangeUpper = rangeUpper;
            para.PUnitId = pUnitId;

            var res = ReqClient.SendAndReceive(MethodName.GetCalculateAutoStepPoints, para);
            return res.GetNngModel<NngCalculateAutoStepPointsResult>();
        }

        /// <summary>
        /// 保存自定义自动校准点
        /// </summary>
        /// <param name="pType"></param>
        /// <param name="pressureUnitId"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public static bool SetCustomAutoStepPoints(PressureType pType, int pressureUnitId, List<string> points)
        {
            NngSaveCustomAutoStepPoints para = new NngSaveCustomAutoStepPoints();
            para.PType = pType;
            para.UnitId = pressureUnitId;
            // Each string is parsed with double.TryParse, which uses the current culture, and
            // entries that fail to parse are dropped silently rather than rejecting the list. For
            // example ["1.0", "abc", "2.5"] yields [1.0, 2.5].
            foreach (var p in points)
            {
                if (double.TryParse(p, out var v))
                {
                    para.AutoStepPoints.Add(v);
                }
            }

            // Fewer than two parsed points returns false without sending anything, so ["5"] or a
            // list of only unparsable strings never reaches the remote side. A false from here
            // looks the same to the caller as a false read from a reply.
            if (para.AutoStepPoints.Count < 2)
            {
                return false;
            }

            var res = ReqClient.SendAndReceive(MethodName.SetCustomAutoStepPoints, para);
            return ReqClient.AnalyzeBooleanMsg(res);
        }

        /// <summary>
        /// 下一个校准点
        /// </summary>
        /// <returns></returns>
        public static bool AutoStepNext()
        {
            var res = ReqClient.SendAndReceive(MethodName.AutoStepNext);
            return ReqClient.AnalyzeBooleanMsg(res);
        }

        /// <summary>
        /// 上一个校准点
        /// </summary>
        /// <returns></returns>
        public static bool AutoStepPrevious()
        {
            var res = ReqClient.SendAndReceive(MethodName.AutoStepPrevious);
            return ReqClient.AnalyzeBooleanMsg(res);
        }


        /// <summary>
        /// 开始开关量测试
        /// </summary>
        /// <returns></returns>
        public static bool PressureSwitchTestStart(double lower_kPa, double upper_kPa)
        {
            // Start and stop send the same method and model and differ only in state. Both fix
            // mode at 0x01 and pass the two bounds through unchanged, with no unit conversion or
            // order check here.
            NngPressureSwitchTestInfo info = new NngPressureSwitchTestInfo();
            info.state = 0x01; // 扩展接口-开关量检测状态：1、开始，其他：暂停
            info.mode = 0x01; // 扩展接口-开关量检测模式： 1、压力上（1号开关量），2、压力下（2号开关量）
            info.pressureLower = lower_kPa;
            info.PressureUpper = upper_kPa;
            var res = ReqClient.SendAndReceive(MethodName.SetPressureSwichTestParameters, info);
            return ReqClient.AnalyzeBooleanMsg(res);
        }
        /// <summary>
        /// 停止开关量测试
        /// </summary>
        /// <returns></returns>
        public static bool PressureSwitchTestStop(double lower_kPa, double upper_kPa)
        {
            NngPressureSwitchTestInfo info = new NngPressureSwitchTestInfo();
            // A state of 0x00 is the only field that distinguishes this request from the one
            // PressureSwitchTestStart sends.
            info.state = 0x00;
            info.mode = 0x01; // 扩展接口-开关量检测模式： 1、压力上（1号开关量），2、压力下（2号开关量）
            info.pressureLower = lower_kPa;
            info.PressureUpper = upper_kPa;
            var res = ReqClient.SendAndReceive(MethodName.SetPressureSwichTestParameters, info);
            return ReqClient.AnalyzeBooleanMsg(res);
        }


        public static NngPressureUnitConvert GetNngPressureUnitConvert(NngPressureUnitConvert para)
        {
           // The caller's model is sent as the request and a separate model of the same type is
           // read from the reply, which is what the caller gets back.
           var res= ReqClient.SendAndReceive(MethodName.GetPressureUnitsConvert, para);
            return res.GetNngModel<NngPressureUnitConvert>();
        }
    }
}
