/*
 * Declares the command set a board driver implements: version queries that return a bool and hand
 * results back through out parameters, and mode commands for vent, measure, control and exhaust,
 * plus zero and external vent valve settings.
 */
using Xmas12.Business;
using Xmas12.Core;

namespace IXVOTRA.BLL.Controller.Board
{
    public interface IControlCommands
    {
        CppiCommands Commands { get; }
        bool GetFirmwareVersion(out XVersion swVersion);
        bool GetHardwareVersion(out XVersion hwVersion);
        bool GetLoaderFirmwareVersion(out XVersion loaderSWVersion);
        bool GetFirmwareVersionEx(out XVersion swVersion, out string crcCheck, out string datetime);

        /// <summary>
        /// The default body narrows the vent pressure and the option's control-command slew rate
        /// from double to float and forwards them to the float overload, so implementers supply
        /// only that overload.
        /// </summary>
        bool SetToVent(VentSettings ventSettingParam)
        {
            return SetToVent((float)ventSettingParam.InternalVentPressure_kPa, (float)ventSettingParam.VentSlewRateOption.SlewRate_kPa_sec_ForControlCommand);
        }

        bool SetToVent(float ventPressure_kPa, float slewRate_kPa_s);

        bool SetToMeasure();


        bool SetToControl(float targetPressure_kPa, float slewRate_kPa_s);

        bool SetToExhaust();
        bool SetZeroEnableForAbs(bool enableDelta);

        /// <summary>
        /// 设置外部排气阀开闭比率
        /// </summary>
        /// <param name="isControlledByHost"></param>
        /// <param name="openedRatio"></param>
        /// <returns></returns>
        bool SetExternalVentValveOpenedRatio(bool isControlledByHost, float openedRatio);

    }
}
