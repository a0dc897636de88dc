/*
 * Aggregates what one live-data snapshot reports for a controller: board and range identity,
 * control setting flags, target and current value each as a number plus display text, status
 * counters, diagnosis collections and board-specific liquid and gas sections. Five members, the
 * auxiliary info list, the extend interface output mode list, and the statistics, real-time and
 * front-door objects, are created on construction so callers can fill them without null checks.
 * Every other nested object and every string stays null until assigned.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Xmas12.Core;
using Xmas12.Core.Switch;

namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngLiveData
    {
        public ControllerBoardType BoardType { get; set; }
        public PressureMedium Medium { get; set; }
        public bool IsPumpAssemblySupport { get; set; }
        /// <summary>
        /// LRV and URV are stored apart from RangeText; the text is not built from these numbers
        /// here, so both must be updated together.
        /// </summary>
        public double LRV { get; set; }
        public double URV { get; set; }
        public string RangeText { get; set; }
        public string RangeId { get; set; }
        public BoardPMType ControllerPMType { get; set; }
        public int RangeLogicalId { get; set; }
        public RangeSelectionMode RangeSelectionMode { get; set; }
        public bool SetPointLimitsEnable { get; set; }
        public ControlWorkingPattern ControllerMode { get; set; }
        public bool AutoZeroEnable { get; set; }
        public bool HeightCorrectionEnable { get; set; }
        public bool TareEnable { get; set; }
        public bool FilterEnable { get; set; }
        /// <summary>
        /// TargetValue and TargetValueText are independent fields, and this class does not format
        /// the text from the number.
        /// </summary>
        public double TargetValue { get; set; }
        public string TargetValueText { get; set; }
        public PressureType PType { get; set; }
        public int UnitID { get; set; }
        public string UnitText { get; set; }
        public string UnitName { get; set; }
        public string RateUnitText { get; set; }
        /// <summary>
        /// Value and ValueText follow the same pattern: the number and its display string are set
        /// separately and can drift apart if only one is updated.
        /// </summary>
        public double Value { get; set; }
        public string ValueText { get; set; }
        public double HeightCorrectionValue { get; set; }
        /// <summary>
        /// Digits and Decimals are plain ints with no range check here, so a negative value is
        /// accepted as given.
        /// </summary>
        public int Digits { get; set; }
        public int Decimals { get; set; }
        public bool IsStabled { get; set; }
        public bool IsOverRange { get; set; }
        public ControllerRunningStatus ControlStatus { get; set; }
        /// <summary>
        /// Held as int, wider than the byte progress field in NngLiquidBoardLiveData, so copying a
        /// value back into that field needs a narrowing cast.
        /// </summary>
        public int ControlExecutinngProgress { get; set; }
        public int AutoZeroExecutedCount { get; set; }
        public BoardPMType ATMType { get; set; }
        public bool LiveDiagnosisAlarm { get; set; }
        public StepMode ManualStepMode { get; set; }
        public string ManualStepValueText { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can Add without a null check; assigning null
        /// replaces it and removes that guarantee.
        /// </summary>
        public List<string> AuxiliaryInfo { get; set; } = new List<string>();
        public byte PMStatus { get; set; }
        public byte ExtendInterfaceStatus { get; set; }
        public List<ExtendInterfaceOutputMode> ExtendInterfaceDOMode { get; set; } = new List<ExtendInterfaceOutputMode>();
        /// <summary>
        /// Unlike the three info objects below it, this one is not created on construction and is
        /// null until set.
        /// </summary>
        public NngAutoStepRunningInfo AutoStepInfo { get; set; }
        public NngStatisticsInfo StatisticsInfo { get; set; } = new NngStatisticsInfo();
        public NngRealTimeInfo RealTimeInfo { get; set; } = new NngRealTimeInfo();
        public NngFrontDoorInfo FrontDoorInfo { get; set; } = new NngFrontDoorInfo();
        public SwitchCategory PressureSwitchCategory { get; set; }
        /// <summary>
        /// Both diagnosis collections start null, so each has to be checked before it is
        /// enumerated.
        /// </summary>
        public NngDiagnosisCollections ImportanceUsersDiagnosis { get; set; }
        public NngDiagnosisCollections CommonUserDiagnosis { get; set; }
        public double CalibrationPMValue { get; set; }
        /// <summary>
        /// These four board-specific sections all start null; a consumer should test each one
        /// before reading from it.
        /// </summary>
        public NngLiquidCircuitInfo NngLiquidCircuitInfo { get; set; }
        public NngGasControlInfo NngGasCtrlInfo { get; set; }
        public NngLiquidBoardLiveData LiquidBoardLiveData { get; set; }
        public NngGasBoardLiveData GasBoardLiveData { get; set; }
    }
}
