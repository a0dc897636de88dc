/*
 * Reads and writes stability and slew-rate threshold settings through ReqClient, with one request
 * and reply per call. Getters send only a method name and turn the reply into a settings model
 * with GetNngModel. Setters fill a model, send it, and reduce the reply to a bool with
 * ReqClient.AnalyzeBooleanMsg. The custom stability setter and the slew-rate setter first ask
 * ControllerAPI.GetNngLiveData for the current unit id and attach it to the model they send.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;

namespace IXVOTRA.NngClient.API
{
    public class SettingThresholdAPI
    { 
        public static NngStabilitySetting GetFastStabilitySetting()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetFastStabilitySetting);
            return msg.GetNngModel<NngStabilitySetting>();
        }

        public static NngStabilitySetting GetStandardStabilitySetting()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetStandardStabilitySetting);
            return msg.GetNngModel<NngStabilitySetting>();
        }

        /// <summary>
        /// The fast and standard setters differ only in the method name they send, and neither
        /// checks the range of its percent or seconds values before sending.
        /// </summary>
        public static bool SetFastStabilitySetting(double stabilityValueInPercent, int stabilitySecond)
        {
            var model = new NngStabilitySetting();
            model.StabilityValueInPercent = stabilityValueInPercent;
            model.StabilitySecond = stabilitySecond;
            var msg = ReqClient.SendAndReceive(MethodName.SetFastStabilitySetting, model);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetStandardStabilitySetting(double stabilityValueInPercent, int stabilitySecond)
        {
            var model = new NngStabilitySetting();
            model.StabilityValueInPercent = stabilityValueInPercent;
            model.StabilitySecond = stabilitySecond;
            var msg = ReqClient.SendAndReceive(MethodName.SetStandardStabilitySetting, model);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static NngCustomStabilityThreshold GetCustomStabilityThreshold()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetCustomStabilityThreshold);
            var model = msg.GetNngModel<NngCustomStabilityThreshold>();
            return model;
        }

        /// <summary>
        /// Percent bounds, absolute bounds and second bounds all travel in one model, so a single
        /// call replaces the whole custom threshold set.
        /// </summary>
        public static bool SetCustomStabilityThreshold(double stabilityValueInPercentLower,
            double stabilityValueInPercentUpper,
            double stabilityValueLower, 
            double stabilityValueUpper,
            int secondLower,
            int secondUpper)
        {
            var thresholdModel = new NngCustomStabilityThreshold();
            thresholdModel.StabilityValueInPercentLower = stabilityValueInPercentLower;
            thresholdModel.StabilityValueInPercentUpper = stabilityValueInPercentUpper;
            thresholdModel.StabilityValueLower = stabilityValueLower;
            thresholdModel.StabilityValueUpper = stabilityValueUpper;
            // The absolute bounds are labelled with the unit live at call time, and no conversion
            // happens here, so callers should pass values already in that unit.
            thresholdModel.StabilityValueUnitId = ControllerAPI.GetNngLiveData().UnitID;
            thresholdModel.StabilitySecondLower = secondLower;
            thresholdModel.StabilitySeccondUpper = secondUpper;
            var msg = ReqClient.SendAndReceive(MethodName.SetCustomStabilityThreshold, thresholdModel);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static NngSlewRateThreshold GetSlewRateLimitThreshold()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetSlewRateLimitThreshold);
            return msg.GetNngModel<NngSlewRateThreshold>();
        }

        public static bool SetSlewRateLimitThreshold(double lower, double upper)
        {
            var model = new NngSlewRateThreshold();
            model.SlewRateLower = lower;
            model.SlewRateUpper = upper;
            // The same rule applies here: lower and upper are sent as given, tagged with the unit
            // id read from live data just before sending.
            model.PressureUnitId = ControllerAPI.GetNngLiveData().UnitID;
            var msg = ReqClient.SendAndReceive(MethodName.SetSlewRateLimitThreshold, model);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }
    }
}
