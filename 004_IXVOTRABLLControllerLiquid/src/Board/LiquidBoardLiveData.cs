/*
 * Decodes one live-data frame from the liquid controller board into a value-type snapshot and can
 * format it as a comma-separated line. TryParse reads a fixed 62-byte header with status,
 * pressures, module and switch flags and six exception bytes. It then reads a trailing section
 * whose layout depends on the first byte and hands it to one of five section classes. Those
 * section objects are static, so every LiquidBoardLiveData value shares them and sees whichever
 * section of each kind was parsed last. LiquidLiveDataToString and the explicit ILiveData members
 * expose the decoded values to the rest of the controller.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using System;
using Xmas12.Core;
using Xmas12.Core.Switch;
using Xmas12.DotNetEx;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    public partial struct LiquidBoardLiveData : ILiveData
    {
        public LiquidBoardLiveDataType LiveDataType
        {
            get { return this._liveDataType; }
            private set { this._liveDataType = value; }
        }

        public ControllerRunningStatus CtrlStatus
        {
            get { return this._ctrlStatus; }
            private set { this._ctrlStatus = value; }
        }

        /// <summary>
        /// Progress and the two module fields below have public setters, so callers can adjust a
        /// decoded snapshot. TryParse fills them from bytes 2 and 3 of the frame.
        /// </summary>
        public byte CtrlExecutingProgress
        {
            get { return this._ctrlExecutingProgress; }
            set { this._ctrlExecutingProgress = value; }
        }

        /// <summary>
        /// true代表自动，false代表手动。
        /// </summary>
        public bool IsCtrlModuleAuto
        {
            get { return this._isCtrlModuleAuto; }
            set { this._isCtrlModuleAuto = value; }
        }

        public byte CurrentCtrlModuleIndex
        {
            get { return this._currentCtrlModuleIndex; }
            set { this._currentCtrlModuleIndex = value; }
        }

        /// <summary>
        /// Bit mask of online modules taken from byte 4: bit 0 IPMH, 1 IPML, 2 EPMA, 3 EPMB, 4 high
        /// barometer, 5 low barometer, 6 HP booster. For example, 0x05 means IPMH and EPMA are
        /// online.
        /// </summary>
        public byte ModulesStatus
        {
            get { return this._modulesStatus; }
            private set { this._modulesStatus = value; }
        }

        /// <summary>
        /// 液体模块（单通道）时，采集的是精测头的压力。
        /// </summary>
        public float CurrentCtrlModulePressureRaw
        {
            get { return this._currentCtrlModulePressureRaw; }
            private set { this._currentCtrlModulePressureRaw = value; }
        }

        public PressureType CtrllingPressureType
        {
            get { return this._pType; }
            private set { this._pType = value; }
        }

        public float Pressure
        {
            get { return this._pressure; }
            private set { this._pressure = value; }
        }

        public float Target
        {
            get { return this._target; }
            private set { this._target = value; }
        }

        /// <summary>
        /// 气泵压力。
        /// </summary>
        public float PumpSourcePressure
        {
            get { return this._pumpSourcePressure; }
            private set { this._pumpSourcePressure = value; }
        }

        /// <summary>
        /// 气室压力。
        /// </summary>
        public float SuperchargeFrontPressure
        {
            get { return this._superchargeFrontPressure; }
            private set { this._superchargeFrontPressure = value; }
        }

        public float PistonPosition
        {
            get { return this._pistonPosition; }
            private set { this._pistonPosition = value; }
        }

        public float IPMH_kPa_InnerPType
        {
            get { return this._IPMH_kPa_OrgPType; }
            private set { this._IPMH_kPa_OrgPType = value; }
        }

        public float ExtAPressure
        {
            get { return this._extAPressure; }
            private set { this._extAPressure = value; }
        }

        public float ExtBPressure
        {
            get { return this._extBPressure; }
            private set { this._extBPressure = value; }
        }

        public float Atmosphere
        {
            get { return this._atmosphere; }
            private set { this._atmosphere = value; }
        }

        public byte AtmReferenceValue
        {
            get { return this._atmosphereRef; }
            private set { this._atmosphereRef = value; }
        }

        /// <summary>
        /// Casts the raw byte straight to the enum, so a value the enum does not define passes
        /// through as a bare number rather than being rejected.
        /// </summary>
        public ATMReferenceType ATMReferenceType
        {
            get { return (ATMReferenceType)this.AtmReferenceValue; }
        }

        public byte SwitchByte
        {
            get { return this._switchByte; }
            private set { this._switchByte = value; }
        }

        public float SwitchActionValue
        {
            get { return this._SwitchActionValue; }
            private set { this._SwitchActionValue = value; }
        }

        /// <summary>
        /// 外接排气阀开关信号，关闭时才可以正常测试。
        /// </summary>
        public float ExternalVentValveOpendRatio
        {
            // ZeroReturnerInterface reads exactly 0 as closed and any other value as its output
            // being on.
            get => this._ExtVentValveOpenedRatio;
            private set => this._ExtVentValveOpenedRatio = value;
        }

        public LiquidBoardLivedataException Exception
        {
            get { return this._exception; }
            private set { this._exception = value; }
        }

        /// <summary>
        /// Each section has a private static accessor, used by TryParse and LiquidLiveDataToString,
        /// and a public instance accessor. Both return the same shared object, not a copy tied to
        /// this snapshot.
        /// </summary>
        private static CalibrationLiveData CalibrationLiveData { get { return _CalibrationLiveData; } }
        public CalibrationLiveData CalibrationData => _CalibrationLiveData;

        private static VoltageLiveData VoltageLiveData { get { return _VoltageLiveData; } }
        public VoltageLiveData VoltageData => _VoltageLiveData;

        private static TemperatureLiveData TemperatureLiveData { get { return _TemperatureLiveData; } }
        public TemperatureLiveData TemperatureData => _TemperatureLiveData;

        private static CurrentLiveData CurrentLiveData { get { return _CurrentLiveData; } }
        public CurrentLiveData CurrentData => _CurrentLiveData;

        private static CtrlInformationLiveData CtrlInformation { get { return _CtrlInformation; } }
        public CtrlInformationLiveData CtrlInformationData => _CtrlInformation;


        public bool IPMHOnline { get { return (this.ModulesStatus & (byte)0x01) == 0x01; } }

        public bool IPMLOnline { get { return (this.ModulesStatus & (byte)0x02) == 0x02; } }

        public bool EPMAOnline { get { return (this.ModulesStatus & (byte)0x04) == 0x04; } }

        public bool EPMBOnline { get { return (this.ModulesStatus & (byte)0x08) == 0x08; } }

        public bool HighBarmometerOnline { get { return (this.ModulesStatus & (byte)0x10) == 0x10; } }

        public bool LowBarmometerOnline { get { return (this.ModulesStatus & (byte)0x20) == 0x20; } }

        public bool HPBoosterOnline { get { return (this.ModulesStatus & (byte)0x40) == 0x40; } }

        /// <summary>
        /// True only while the controller reports a module change and progress is at most 100.
        /// </summary>
        public bool IsCtrlModuleChanging
        {
            get
            {
                return this.CtrlStatus == ControllerRunningStatus.CtrlModuleChanging &&
                    this.CtrlExecutingProgress >= 0 &&
                    this.CtrlExecutingProgress <= 100;
            }
        }

        public bool IsFrontDoorOpened { get { return this.Exception.IsFrontDoorOpened; } }

        /// <summary>
        /// SwitchByte packs bit 0 as the test-signal level and bits 1 and 2 as the switching-value
        /// type, so 0x05 gives level 1 and type 2.
        /// </summary>
        public byte SwitchTestSignalLevel { get { return (byte)(this.SwitchByte & 0x01); } }

        public SwitchingValueType SwitchingValueType { get { return (SwitchingValueType)(this.SwitchByte >> 1 & 0x03); } }

        public bool IsAutoZeroConditionMatched
        {
            get { return this.ZeroState == ZeroPointState.Stabled && this.CtrlStatus == ControllerRunningStatus.ZeroCalibrating; }
        }

        /// <summary>
        /// Stabled only when zero calibrating with progress exactly 100; any other status or
        /// progress gives Unknown. IsAutoZeroConditionMatched therefore holds under that same
        /// single condition.
        /// </summary>
        public ZeroPointState ZeroState
        {
            get
            {
                ZeroPointState state = ZeroPointState.Unknown;
                if (this.CtrlStatus == ControllerRunningStatus.ZeroCalibrating && this.CtrlExecutingProgress == 100)
                    state = ZeroPointState.Stabled;
                return state;
            }
        }

        /// <summary>
        /// Reads the shared control-information section, so it reflects the latest
        /// ControlInformation frame parsed, not necessarily the frame held in this value. Before
        /// any such frame the output is 0 and the result is false.
        /// </summary>
        public bool IsPumpRunning { get { return CtrlInformation.PumpSourceOutput > 0; } }

        /// <summary>
        /// Static for the same reason: it tests only bit 0 of the shared valve byte, so 0x03 and
        /// 0x01 both count as on.
        /// </summary>
        public static bool IsIsolationValveOn
        {
            get { return (CtrlInformation.OpenCloseValves & 1) == 1; }
        }

        /// <summary>
        /// Each read allocates a new array, ordered IPMH then IPML.
        /// </summary>
        public bool[] IPMOnlineStatuses
        {
            get { return new bool[] { this.IPMHOnline, this.IPMLOnline }; }
        }

        /// <summary>
        /// Contains the EPMA flag only, in a new array on each read.
        /// </summary>
        public bool[] EPMOnlineStatuses
        {
            get { return new bool[] { this.EPMAOnline }; }
        }


        /// <summary>
        /// Created once per process and overwritten in place by each matching frame. Sections of
        /// other kinds keep their values from earlier frames.
        /// </summary>
        private static CalibrationLiveData _CalibrationLiveData = new CalibrationLiveData();
        private static VoltageLiveData _VoltageLiveData = new VoltageLiveData();
        private static TemperatureLiveData _TemperatureLiveData = new TemperatureLiveData();
        private static CurrentLiveData _CurrentLiveData = new CurrentLiveData();
        private static CtrlInformationLiveData _CtrlInformation = new CtrlInformationLiveData();

        /// <summary>
        /// Fills live field by field from offset 0, advancing start past each single byte or 4-byte
        /// float. Any exception is caught and gives false, for example an IndexOutOfRangeException
        /// from a block shorter than the frame or a NullReferenceException from a null block. In
        /// that case live keeps the fields decoded before the failure and defaults after it, and a
        /// section object may be partly updated.
        /// </summary>
        public static bool TryParse(byte[] block, out LiquidBoardLiveData live)
        {
            bool ret = true;
            live = new LiquidBoardLiveData();
            try
            {
                int start = 0;
                live.LiveDataType = (LiquidBoardLiveDataType)block[start++];
                live.CtrlStatus = (ControllerRunningStatus)block[start++];
                live.CtrlExecutingProgress = block[start++];
                byte tmp = block[start++];//此字节最高位代表是否为自动模式。
                // The low seven bits give the module index, so 0x83 decodes as index 3 in auto
                // mode and 0x03 as index 3 in manual mode.
                live.CurrentCtrlModuleIndex = (byte)(tmp & 0x7F);
                live.IsCtrlModuleAuto = (tmp & 0x80) == 0x80;
                live.ModulesStatus = block[start++];
                // This float occupies offsets 5 to 8. After the pressure-type byte at 9, the
                // floats run from offset 10 to 55, interrupted by the two single bytes at 46 and
                // 47.
                live.CurrentCtrlModulePressureRaw = XBitConverter.ToSingle(block, start, false);
                start += 4;
                live.CtrllingPressureType = (PressureType)block[start++];
                live.Pressure = XBitConverter.ToSingle(block, start, false);
                start += 4;
                live.Target = XBitConverter.ToSingle(block, start, false);
                start += 4;
                live.PumpSourcePressure = XBitConverter.ToSingle(block, start, false);
                start += 4;
                live.SuperchargeFrontPressure = XBitConverter.ToSingle(block, start, false);
                start += 4;
                live.PistonPosition = XBitConverter.ToSingle(block, start, false);
                start += 4;
                live.IPMH_kPa_InnerPType = XBitConverter.ToSingle(block, start, false);
                start += 4;
                live.ExtAPressure = XBitConverter.ToSingle(block, start, false);
                start += 4;
                live.ExtBPressure = XBitConverter.ToSingle(block, start, false);
                start += 4;
                live.Atmosphere = XBitConverter.ToSingle(block, start, false);
                start += 4;
                live.AtmReferenceValue = block[start++];
                live.SwitchByte = block[start++];
                live.SwitchActionValue = XBitConverter.ToSingle(block, start, false);
                start += 4;
                live.ExternalVentValveOpendRatio = XBitConverter.ToSingle(block, start, false);
                start += 4;
                // The six exception bytes sit at offsets 56 to 61. In diagnosis-test mode they
                // come from ConfigDefine instead, but start still advances by six, so the section
                // offset stays 62.
                byte[] exceptionBytes = new byte[6];
                if (ConfigDefine.DiagnosisTest)
                    Array.Copy(ConfigDefine.DiagnosisTestExceptionBytes, 0, exceptionBytes, 0, exceptionBytes.Length);
                else
                    Array.Copy(block, start, exceptionBytes, 0, exceptionBytes.Length);
                // Must come after ModulesStatus is set, because the four online flags passed here
                // are decoded from it.
                live.Exception = new LiquidBoardLivedataException(exceptionBytes, live.IPMHOnline, live.IPMLOnline, live.EPMAOnline, live.EPMBOnline);
                start += 6;
                // The section starts at offset 62 and its length depends on the type: 16 bytes for
                // calibration, 32 for voltage, 20 for temperature, 32 for current and 41 for
                // control information. A full frame is therefore 78, 94, 82, 94 or 103 bytes. An
                // unlisted type parses only the header and still returns true.
                switch (live.LiveDataType)
                {
                    case LiquidBoardLiveDataType.Calibration:
                        {
                            // The first name binds to the type's static Parse and the argument to
                            // the static property of the same name, as C# resolves a member whose
                            // name equals its type; the same holds in the other cases.
                            CalibrationLiveData.Parse(CalibrationLiveData, block, start);
                            start += 16;
                            break;
                        }
                    case LiquidBoardLiveDataType.Voltage:
                        {
                            VoltageLiveData.Parse(VoltageLiveData, block, start);
                            start += 32;
                            break;
                        }
                    case LiquidBoardLiveDataType.Temperature:
                        {
                            TemperatureLiveData.Parse(TemperatureLiveData, block, start);
                            start += 20;
                            break;
                        }
                    case LiquidBoardLiveDataType.Current:
                        {
                            CurrentLiveData.Parse(CurrentLiveData, block, start);
                            start += 32;
                            break;
                        }
                    case LiquidBoardLiveDataType.ControlInformation:
                        {
                            CtrlInformationLiveData.Parse(CtrlInformation, block, start);
                            start += 41;
                            break;
                        }
                }
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Produces 20 comma-separated header fields, with the exception's own ToString last. It
        /// then appends the fields of the section matching live's type, read from the shared
        /// section objects and so from the latest frame of that type. IPMH_kPa_InnerPType and
        /// ExternalVentValveOpendRatio are not written. Passing live by ref avoids copying the
        /// struct.
        /// </summary>
        public static string LiquidLiveDataToString(ref LiquidBoardLiveData live)
        {
            string str = null;
            try
            {
                str = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17},{18},{19}",
                    live.LiveDataType, live.CtrlStatus, live.CtrlExecutingProgress,
                    live.IsCtrlModuleAuto, live.CurrentCtrlModuleIndex, live.ModulesStatus,
                    live.CurrentCtrlModulePressureRaw, live.CtrllingPressureType,
                    live.Pressure, live.Target, live.PumpSourcePressure, live.SuperchargeFrontPressure, live.PistonPosition,
                    live.ExtAPressure, live.ExtBPressure,
                    live.Atmosphere, live.AtmReferenceValue, live.SwitchByte, live.SwitchActionValue,
                    live.Exception.ToString());
                string subStr = null;
                switch (live.LiveDataType)
                {
                    case LiquidBoardLiveDataType.Calibration:
                        {
                            subStr = string.Format(",{0},{1},{2},{3}", CalibrationLiveData.IPMHRaw_kPa,
                                CalibrationLiveData.IPMLRaw_kPa,
                                CalibrationLiveData.PumpSourcePinRaw,
                                CalibrationLiveData.SuperchargeFrontPctlRaw);
                            break;
                        }
                    case LiquidBoardLiveDataType.Voltage:
                        {
                            subStr = string.Format(",{0},{1},{2},{3},{4},{5},{6},{7}",
                                VoltageLiveData.PowerVoltage, VoltageLiveData.P24V, VoltageLiveData.P12V,
                                VoltageLiveData.P7V, VoltageLiveData.P5VForCtrlingModule, VoltageLiveData.P7VForExtModule,
                                VoltageLiveData.P5V, VoltageLiveData.Grating5V);
                            break;
                        }
                    case LiquidBoardLiveDataType.Temperature:
                        {
                            subStr = string.Format(",{0},{1},{2},{3},{4}",
                                TemperatureLiveData.CtrlBoardTemperature,
                                TemperatureLiveData.SensorValveTerminalTemperature, TemperatureLiveData.PumpTemperature,
                                TemperatureLiveData.McuTem, TemperatureLiveData.AdTem);
                            break;
                        }
                    case LiquidBoardLiveDataType.Current:
                        {
                            subStr = string.Format(",{0},{1},{2},{3},{4},{5},{6},{7}",
                                CurrentLiveData.PumpCurrent, CurrentLiveData.IsolationValveCurrent,
                                CurrentLiveData.LinValveCurrent, CurrentLiveData.LoutValveCurrent,
                                CurrentLiveData.HinValveCurrent, CurrentLiveData.HoutValveCurrent,
                                CurrentLiveData.PinExcitationCurrent, CurrentLiveData.PctlExcitationCurrent);
                            break;
                        }
                    case LiquidBoardLiveDataType.ControlInformation:
                        {
                            subStr = string.Format(",{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}",
                                CtrlInformation.ControlPMLPressure, CtrlInformation.ControlPMHPressure,
                                CtrlInformation.OpenCloseValves, CtrlInformation.ControlValveVinL,
                                CtrlInformation.ControlValveVoutL, CtrlInformation.ControlValveVinH,
                                CtrlInformation.ControlValveVoutH, CtrlInformation.PumpSourceOutput,
                                CtrlInformation.PistonOutput, CtrlInformation.PumpSpeed,
                                CtrlInformation.PistonSpeed);
                            break;
                        }
                }
                // subStr stays null for a type with no case, and appending null to a string leaves
                // it unchanged, so such frames yield the header alone.
                str += subStr;
            }
            catch (Exception)
            {
            }
            // Returns null if the header format throws. If a section format throws, the header
            // alone is returned because the append has not happened yet.
            return str;
        }

        /// <summary>
        /// The explicit ILiveData members map this board's names onto the interface: supply is the
        /// supercharge-front pressure, barometric pressure is Atmosphere, and progress widens from
        /// byte to int.
        /// </summary>
        ControllerRunningStatus ILiveData.ControlStatus => this.CtrlStatus;

        PressureType ILiveData.ControllingPressureType => this.CtrllingPressureType;

        int ILiveData.ControlExecutinngProgress => this.CtrlExecutingProgress;

        double ILiveData.Pressure_kPa => this.Pressure;

        double ILiveData.Target_kPa => this.Target;

        double ILiveData.Supply_kPa => this.SuperchargeFrontPressure;

        /// <summary>
        /// VSupply has no counterpart in this frame, so NaN is returned.
        /// </summary>
        double ILiveData.VSupply_kPa => double.NaN;

        double ILiveData.BPMPressure_kPa_Abs => this.Atmosphere;

        float ILiveData.ExternalVentValveOpendRatio => this.ExternalVentValveOpendRatio;
    }
}
