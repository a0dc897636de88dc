/*
 * Carries one snapshot of liquid board readings as settable properties: status and progress bytes,
 * single-precision pressures and positions, a raw exception byte array and five nested objects for
 * calibration, voltage, temperature, current and controller information. No property is
 * initialized, so the byte array and every nested object stay null until a producer assigns them,
 * and readers must check each before dereferencing it.
 */
using IXVOTRA.Common.Enum;
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngLiquidBoardLiveData
    {
        public LiquidBoardLiveDataType LiveDataType { get; set; }
        public ControllerRunningStatus CtrlStatus { get; set; }
        /// <summary>
        /// Held as a byte, so progress can only range from 0 to 255; no scaling is applied here.
        /// </summary>
        public byte CtrlExecutingProgress { get; set; }
        public byte CtrlModuleIndex { get; set; }
        public byte ModulesStatus { get; set; }
        public float CtrlModulePressureRaw { get; set; }
        public PressureType PressureType { get; set; }
        public float Pressure { get; set; }
        public float Target { get; set; }
        public float PumpSourcePressure { get; set; }
        public float SuperchargeFrontPressure { get; set; }
        public float PistonPosition { get; set; }
        public float IPMH_kPa_InnerPType { get; set; }
        public float ExtAPressure { get; set; }
        public float ExtBPressure { get; set; }
        public float Atmosphere { get; set; }
        public byte AtmReferenceValue { get; set; }
        public byte SwitchByte { get; set; }
        public float ExternalVentValveOpendRatio { get; set; }
        public byte[] ExceptionBytes { get; set; }
        public NngLiquidCalibrationLiveData CalibrationData { get; set; }
        public NngLiquidVoltageLiveData VoltageLiveData { get; set; }
        public NngLiquidTemperatureData TemperatureData { get; set; }
        public NngLiquidCurrentData CurrentData { get; set; }
        public NngLiquidCtrlInformationData CtrlInformationData { get; set; }
    }
}
