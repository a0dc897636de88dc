/*
 * Live data from the gas board: record type, controller status, progress and module index,
 * controlled pressure type, target and pressure, per-module pressures in kPa, valve and pump
 * outputs, digital outputs, switch status and exception bytes.
 */
using IXVOTRA.Common.Enum;
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngGasBoardLiveData
    {
        public GasBoardLiveDataType LiveDataType { get; set; }
        public ControllerRunningStatus CtrlStatus { get; set; }
        public byte CtrlExecutingProgress { get; set; }
        public byte CtrlModuleIndex { get; set; }
        public byte ModulesStatus { get; set; }
        public PressureType CtrllingPressureType { get; set; }
        public float Target { get; set; }
        public float Pressure { get; set; }
        public float HighPMPressure_kPa { get; set; }
        public float LowPMPressure_kPa { get; set; }
        public float PSupply_kPa { get; set; }
        public float VSupply_kPa { get; set; }
        public float ExtPMPressure_kPa { get; set; }
        /// <summary>
        /// Only this reading is marked absolute by its name; the other kPa fields carry no such
        /// mark.
        /// </summary>
        public float BPMPressure_kPa_Abs { get; set; }
        public float VIn { get; set; }
        public float VOut { get; set; }
        public float PumpPWM { get; set; }
        public byte DO1 { get; set; }
        public byte DO2 { get; set; }
        public byte SwitchStatusByte { get; set; }
        public float SwitchActionValue { get; set; }
        public float ExtVentValveOpenedRatio { get; set; }
        /// <summary>
        /// ExceptionBytes and the two nested live-data objects have no initializer, so they stay
        /// null until set.
        /// </summary>
        public byte[] ExceptionBytes { get; set; }
        public NngGasCalibrationLiveData CalibrationLiveData { get; set; }
        public NngGasTemperatureLiveData TemperatureLiveData { get; set; }
    }
}
