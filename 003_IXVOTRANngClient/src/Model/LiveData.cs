/*
 * Holds the live state the client displays. LiveData gathers the controller board's readings,
 * modes and flags and the pressure module values, along with nested objects for auto-step
 * progress, extension interface outputs, gas control and board data. None of the types contains
 * logic, since every member is an auto-property. A numeric value and its display text, such as
 * Value and ValueText, are separate fields that nothing here keeps in step. Members take the
 * language defaults except where an initializer is shown, so most nested objects and lists start
 * as null until filled.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Xmas12.Core;
using Xmas12.Core.Switch;

namespace IXVOTRA.NngClient.Model
{
    /// <summary>
    /// Progress of an auto-step run: point and cycle indices with their counts, plus the
    /// neighbouring points as text. NextPoint and PreviousPoint start as empty strings, so they are
    /// not null unless a caller assigns null.
    /// </summary>
    public class AutoStepInfo
    {

        public AutoStepRunningState RunningState { get; set; }
        public int PointIndex { get; set; }
        public int PointCount { get; set; }
        public int CyclesIndex { get; set; }

        public int CyclesCount { get; set; }
        public string NextPoint { get; set; } = string.Empty;

        public string PreviousPoint { get; set; } = string.Empty;

        public bool IsUpProcess { get; set; }
    }
    /// <summary>
    /// One entry of the LiveData lists StatisticsInfo and RealTimeInfo. Value and ValueText, and
    /// each switch text with its decimals count, are stored separately, and the string members
    /// start as null.
    /// </summary>
    public class ExtendInfo
    {
        public ExtendInfoType Type { get; set; }
        public double Value { get; set; }
        public string ValueText { get; set; }

        /// <summary>
        /// 单指针开关量开的显示值
        /// </summary>
        public string SwitchOpenValueText { get; set; }

        /// <summary>
        /// 单指针开关量开的显示值的小数点位数
        /// </summary>
        public int SwitchOpenValueDecimals { get; set; }

        /// <summary>
        /// 单指针开关量闭的显示值
        /// </summary>
        public string SwitchCloseValueText { get; set; }

        /// <summary>
        /// 单指针开关量闭的显示值的小数点位数
        /// </summary>
        public int SwitchCloseValueDecimals { get; set; }

        /// <summary>
        /// 开关量类型
        /// </summary>
        public SwitchingValueType SwitchingValueType { get; set; }

        /// <summary>
        /// 开关量有无动作
        /// </summary>
        public SwitchStatus SwitchStatus { get; set; }

        /// <summary>
        /// 开关量有动作时的压力值
        /// </summary>
        public double SwitchActionValue { get; set; }

        public string UnitText { get; set; }
        public bool VisibleIcon { get; set; }
        public bool IsOn { get; set; }
        public bool IsChecked { get; set; }
        public bool IsAlarm { get; set; }
    }

    /// <summary>
    /// On/off state of each extension interface output together with its output mode. Vent, DRV1,
    /// DRV2 and DO1 to DO3 each have a mode, while DC24V and Switch have none. All states default
    /// to false and all modes to RemoteControl, so a fresh instance reports every output off under
    /// remote control.
    /// </summary>
    public class ExtendInterfaceStatus
    {
        public bool Vent { get; set; }

        public bool DRV1 { get; set; }

        public bool DRV2 { get; set; }

        public bool DO1 { get; set; }

        public bool DO2 { get; set; }

        public bool DO3 { get; set; }
        public bool DC24V { get; set; }
        public bool Switch { get; set; }


        public ExtendInterfaceOutputMode VentMode { get; set; } = ExtendInterfaceOutputMode.RemoteControl;
        public ExtendInterfaceOutputMode DRV1Mode { get; set; } = ExtendInterfaceOutputMode.RemoteControl;
        public ExtendInterfaceOutputMode DRV2Mode { get; set; } = ExtendInterfaceOutputMode.RemoteControl;
        public ExtendInterfaceOutputMode DO1Mode { get; set; } = ExtendInterfaceOutputMode.RemoteControl;
        public ExtendInterfaceOutputMode DO2Mode { get; set; } = ExtendInterfaceOutputMode.RemoteControl;
        public ExtendInterfaceOutputMode DO3Mode { get; set; } = ExtendInterfaceOutputMode.RemoteControl;

    }

    /// <summary>
    /// Gas control display data whose text members start as null and whose valve flags start as
    /// false. IsPumpAssemblySupport also exists on LiveData, and nothing here ties the two copies
    /// together.
    /// </summary>
    public class GasControlInfo
    {
        public bool IsPumpAssemblySupport { get; set; }
        public string PMLText { get; set; }
        public string PMHText { get; set; }
        public string S1Text { get; set; }
        public string S2Text { get; set; }
        public string VInText { get; set; }
        public string VOutText { get; set; }

        public string PumpText { get; set; }

        public bool VVent { get; set; }
        public bool V1 { get; set; }
        public bool V2 { get; set; }
        public bool V3 { get; set; }
        public bool V4 { get; set; }
        public bool V5 { get; set; }
        public bool V6 { get; set; }
        public bool IV { get; set; }

        public string VExtVentText { get; set; }
    }
    /// <summary>
    /// A key and value string pair used by BoardLiveData; the parameterless constructor leaves both
    /// null, the other sets both.
    /// </summary>
    public class KeyValue
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public KeyValue() { }

        public KeyValue(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }
    }

    /// <summary>
    /// Groups board readings into six KeyValue lists, none of them initialized, so each is null
    /// until assigned and must be checked before enumerating. The same type backs both
    /// LiveData.BoardLiveData and LiveData.GasBoardLiveData.
    /// </summary>
    public class BoardLiveData
    {
        public List<KeyValue> BaseData { get; set; }
        public List<KeyValue> CalibrationData { get; set; }
        public List<KeyValue> VoltageData { get; set; }
        public List<KeyValue> TemperatureData { get; set; }
        public List<KeyValue> CurrentData { get; set; }
        public List<KeyValue> CtrlInformationData { get; set; }
    }
    /// <summary>
    /// The two diagnosis collections are the only members created with the object. Nested objects
    /// and lists such as ExtendInterfaceStatus, AutoStepInfo, GasControlInfo, BoardLiveData,
    /// StatisticsInfo and RealTimeInfo start as null.
    /// </summary>
    public class LiveData
    {
        public NngDiagnosisCollections ImportanceUsersDiagnosis { get; set; } = new NngDiagnosisCollections();
        public NngDiagnosisCollections CommonUserDiagnosis { get; set; } = new NngDiagnosisCollections();

        /// <summary>
        /// 程控板最小显示范围
        /// </summary>
        public double LRV { get; set; }

        /// <summary>
        /// 程控板最大显示范围
        /// </summary>
        public double URV { get; set; }
        /// <summary>
        /// 程控板范围选择状态
        /// </summary>

        public string RangeText { get; set; }
        /// <summary>
        /// RangeId is a string and RangeLogicalId an int; they are separate members and nothing
        /// here derives one from the other.
        /// </summary>
        public string RangeId { get; set; }

        /// <summary>
        /// 压力范围逻辑ID
        /// </summary>
        public int RangeLogicalId { get; set; }


        public ControllerBoardType BoardType { get; set; }
        public PressureMedium Medium { get; set; }
        public PressureType PType { get; set; }
        public bool IsPumpAssemblySupport { get; set; }
        public bool AccumulatoInflationEnable { get; set; }

        public RangeSelectionMode RangeSelectionMode { get; set; }
        public BoardPMType ControllerPMType { get; set; }

        /// <summary>
        /// 程控板当前工作模式
        /// </summary>
        public ControlWorkingPattern ControllerMode { get; set; }

        /// <summary>
        /// 程控板：设定限值按钮可用性
        /// </summary>
        public bool SetPointLimitsEnable { get; set; }
        public bool ZeroEnable { get; set; }
        public bool AutoZeroEnable { get; set; }
        public bool HeightCorrectionEnable { get; set; }
        public bool TareEnable { get; set; }
        public bool FilterEnable { get; set; }
        /// <summary>
        /// TargetValue, Value and HeightCorrectionValue each have a text counterpart that is set on
        /// its own, so changing the number leaves its text as it was.
        /// </summary>
        public double TargetValue { get; set; }
        public string TargetValueText { get; set; }
        /// <summary>
        /// UnitID and UnitText are stored independently, and IsCustomUnit is a separate flag not
        /// derived from either.
        /// </summary>
        public int UnitID { get; set; }
        public string UnitText { get; set; }
        public bool IsCustomUnit { get; set; }
        public double Value { get; set; }
        public string ValueText { get; set; }
        public double HeightCorrectionValue { get; set; }
        public string HeightCorrectionUnitText { get; set; }
        public bool IsStabled { get; set; }
        public bool IsOverRange { get; set; }
        public ControllerRunningStatus ControlStatus { get; set; }
        public int ControlExecutinngProgress { get; set; }
        public int AutoZeroExecutedCount { get; set; }

        /// <summary>
        /// 手控步进模式类型
        /// </summary>
        public StepMode ManualStepMode { get; set; }

        /// <summary>
        /// 手控步进模式步进的数值
        /// </summary>
        public string ManualStepValueText { get; set; }
        public bool FrontDoorIsOpened { get; set; }
        public FrontDoorExecuteStage FrontDoorExecuteStage { get; set; }
        public int FrontDoorOpenWaitingSeconds { get; set; }
        public int FrontDoorProgress { get; set; }

        /// <summary>
        /// 所有的诊断是否报警
        /// </summary>
        public bool LiveDiagnosisAlarm { get; set; }

        /// <summary>
        /// 高量程侧压力模块是否在线
        /// </summary>
        public bool IPMHIsOnline { get; set; }

        /// <summary>
        /// 高量程侧压力模块读取的值
        /// </summary>
        public double IPMH_PValue { get; set; }

        /// <summary>
        /// 高量程侧压力模块读取的值
        /// </summary>
        public string IPMH_PValueText { get; set; }

        /// <summary>
        /// 高量程侧压力模块读取的值的单位
        /// </summary>
        public string IPMH_UnitText { get; set; }


        /// <summary>
        /// 低量程侧压力模块是否在线
        /// </summary>
        public bool IPMLIsOnline { get; set; }

        /// <summary>
        /// 低量程侧压力模块读取的值
        /// </summary>
        public double IPML_PValue { get; set; }

        /// <summary>
        /// 低量程侧压力模块读取的值
        /// </summary>
        public string IPML_PValueText { get; set; }

        /// <summary>
        /// 低量程侧压力模块读取的值的单位
        /// </summary>
        public string IPML_UnitText { get; set; }

        /// <summary>
        /// 外置的TDM是否在线
        /// </summary>
        public bool IsExternalModuleOnline { get; set; }

        /// <summary>
        /// 外置的TDM读取的值
        /// </summary>
        public double ExtPM_PValue { get; set; }

        /// <summary>
        ///  外置的TDM读取的值
        /// </summary>
        public string ExtPM_PValueText { get; set; }

        /// <summary>
        /// 外置模块读取的值的单位
        /// </summary>
        public string ExtPM_UnitText { get; set; }

        /// <summary>
        /// 大气压力模块是否在线
        /// </summary>
        public bool ATMIsOnline { get; set; }


        /// <summary>
        /// 大气压力模块的类型
        /// </summary>
        public BoardPMType ATMType { get; set; }

        /// <summary>
        /// 大气压力模块读取的值
        /// </summary>
        public double ATMPM_PValue { get; set; }

        /// <summary>
        /// 大气压力模块读取的值
        /// </summary>
        public string ATMPM_PValueText { get; set; }

        /// <summary>
        /// 大气压力模块读取的值的单位
        /// </summary>
        public string ATMPM_UnitText { get; set; }

        /// <summary>
        /// 扩展接口状态
        /// </summary>
        public ExtendInterfaceStatus ExtendInterfaceStatus { get; set; }

        /// <summary>
        /// 液体回路状态
        /// </summary>
        public LiquidCircuitInfo LiquidCircuitInfo { get; set; }

        public BoardLiveData BoardLiveData { get; set; }

        public GasControlInfo GasControlInfo { get; set; }

        public BoardLiveData GasBoardLiveData { get; set; }


        /// <summary>
        /// 扩展接口统计
        /// </summary>
        public List<ExtendInfo> StatisticsInfo { get; set; }

        /// <summary>
        /// 扩展接口实时信号
        /// </summary>
        public List<ExtendInfo> RealTimeInfo { get; set; }


        /// <summary>
        /// 蓄能器是否超过允许开阀值
        /// </summary>
        public bool AccumulatorOverRange { get; set; }


        /// <summary>
        /// 自动检定相关信息
        /// </summary>
        public AutoStepInfo AutoStepInfo { get; set; }

        /// <summary>
        /// 开关量类别
        /// </summary>
        public SwitchCategory PressureSwitchCategory { get; set; }

        //压力检定相关

        /// <summary>
        /// 检定点压力值
        /// </summary>
        public double CalibrationPMValue { get; set; }

        /// <summary>
        /// 检定点压力值显示文本
        /// </summary>
        public string CalibrationPMValueText { get; set; }

        /// <summary>
        /// Digits and Decimals are plain ints with no range check and no link here to any of the
        /// text members.
        /// </summary>
        public int Digits { get; set; }

        public int Decimals { get; set; }




    }
}
