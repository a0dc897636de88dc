using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;
using System;
using Xmas12.Core.Switch;

namespace IXVOTRA.NngClient.API
{
    /// <summary>
    /// Auto-tune, switch mode and altitude calls. Each sends one request and reads one reply.
    /// </summary>
    public static class ServiceAPI
    {       
        /// <summary>
        /// Start auto tune
        /// </summary>
        /// <param name="role"></param>
        /// <returns>true:start auto tune success false:start auto tune fail</returns>
        public static bool StartAutoTune(NngCalibrationRole role)
        {
            // The role picks which calibration the controller starts. Stop must be sent with the
            // same role to address the same tune.
            var model = new NngAutoTune { Role = role };
            var msg = ReqClient.SendAndReceive(MethodName.StartAutoTune, model);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// stop autotune 
        /// </summary>
        /// <param name="role"></param>
        /// <returns>true:stop auto tune success false:stop auto tune fail</returns>
        public static bool StopAutoTune(NngCalibrationRole role)
        {
            var model = new NngAutoTune { Role = role };
            var msg = ReqClient.SendAndReceive(MethodName.StopAutoTune, model);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// set autotuning time
        /// </summary>
        /// <param name="dt">dt</param>
        public static bool SetAutoTuningTime(NngCalibrationRole role,DateTime dt)
        {
            // Role and time go in one model, so each role keeps its own schedule on the
            // controller.
            var model = new NngAutoTune {Role=role, Date=dt };
            var msg = ReqClient.SendAndReceive(MethodName.SetAutoTuningTime, model);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// Get date time of autotune
        /// </summary>
        /// <returns>Date time</returns>
        public static DateTime? GetAutoTuningTime(NngCalibrationRole role)
        {
            var model = new NngAutoTune { Role = role };
            // The role is sent in the request, and the date is read back from the model in the
            // reply, so the answer is per role and may be null.
            var msg = ReqClient.SendAndReceive(MethodName.GetAutoTuningTime, model);
            return msg.GetNngModel<NngAutoTune>().Date;
        }

        /// <summary>
        /// Restore autotune
        /// </summary>
        /// <returns>true:restore autotune success false: restore autotune fail</returns>
        public static bool RestoreAutoTune()
        {
            var msg = ReqClient.SendAndReceive(MethodName.RestoreAutoTune);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// Get auto tune supply range
        /// </summary>
        public static string GetAutoTuneSupplyRange()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetAutoTuneSupplyRange);
            // The range comes back as a raw string and is not parsed here.
            return msg.GetNngModel<NngStringModel>().StringValue;
        }

        /// <summary>
        /// Set  switch regulator mode
        /// </summary>
        /// <param name="category">switch category</param>
        public static bool SetPressureSwitchCategory(SwitchCategory category)
        {
            // The enum goes out as its numeric value, so renumbering SwitchCategory members
            // changes what the controller receives.
            var msg = ReqClient.SendAndReceive(MethodName.SetPressureSwitchCategory, new NngIntgerModel((int)category));
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// set switch default to original value
        /// </summary>
        /// <returns>true:set success false:set fail"</returns>
        public static bool SetSwitchValueRest()
        {
            // No payload is sent. The controller restores its own default switch values.
            var msg = ReqClient.SendAndReceive(MethodName.SetSwitchValueRest);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetPressureAltitude(float altitude)
        {
            // The altitude is sent as a float exactly as given. No unit conversion or bounds check
            // happens here.
            var msg = ReqClient.SendAndReceive(MethodName.SetModuleAltitudeCorrection, new NngFloatModel(altitude));
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static float GetPressureAltitude()
        {
            var model= ReqClient.SendAndReceive(MethodName.GetModuleAltitudeCorrection).GetNngModel<NngFloatModel>();
            return model.FloatModel;
        }
    }
}
