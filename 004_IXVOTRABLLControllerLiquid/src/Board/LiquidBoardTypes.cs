/*
 * Holds the liquid board's exception bytes with the module online flags, maps board unit codes to
 * system unit ids, logs changes of the exception bytes, and builds the control-parameter telegram
 * from a ControlOption. LiquidBoardLiveDiagnosis compares each exception's text with the last one
 * it saw, so it logs only when the bytes change.
 */
using IXVOTRA.BLL.Controller.Calculator;
using IXVOTRA.Common.Enum;
using System;
using System.Collections.Generic;
using Xmas12.Core;
using Xmas12.DotNetEx;
using Xmas12.Log;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    public partial struct LiquidBoardLiveData
    {
        private LiquidBoardLiveDataType _liveDataType;
        private ControllerRunningStatus _ctrlStatus;
        private byte _ctrlExecutingProgress;
        private bool _isCtrlModuleAuto;
        private byte _currentCtrlModuleIndex;
        private byte _modulesStatus;
        private float _currentCtrlModulePressureRaw;
        private PressureType _pType;
        private float _pressure;
        private float _target;
        private float _pumpSourcePressure;
        private float _superchargeFrontPressure;
        private float _pistonPosition;
        private float _IPMH_kPa_OrgPType;
        private float _extAPressure;
        private float _extBPressure;
        private float _atmosphere;
        private byte _atmosphereRef;
        private byte _switchByte;
        private float _SwitchActionValue;
        private float _ExtVentValveOpenedRatio;
        private LiquidBoardLivedataException _exception;
    }

    /// <summary>The board's pressure unit codes: 0 kPa, 1 Pa, 2 MPa, 3 bar, 4 mbar, 5 psi (others read as kPa).</summary>
    internal static class PressureUnitMap
    {
        private static readonly PressureUnit[] _Units = { PressureUnit.kPa, PressureUnit.Pa, PressureUnit.MPa, PressureUnit.bar, PressureUnit.mbar, PressureUnit.psi };

        /// <summary>
        /// Codes past the table, such as 6 or 255, fall back to kPa. For example, code 3 gives the
        /// Id of bar, cast to short.
        /// </summary>
        public static short GetSystemUnitId(byte boardUnitCode) => (short)(boardUnitCode < _Units.Length ? _Units[boardUnitCode] : PressureUnit.kPa).Id;
    }

    public enum ZeroPointState
    {
        Unknown,
        Stabled,
    }

    /// <summary>
    /// The six exception bytes of the liquid board's live data; any set bit is a fault.
    /// Byte 0 bit 0 is the front door opened signal.
    /// </summary>
    public class LiquidBoardLivedataException
    {
        public byte[] _exceptionBytes;

        public LiquidBoardLivedataException(byte[] bytes, bool ipmhOnline, bool ipmlOnline, bool epmaOnline, bool epmbOnline)
        {
            // A null array becomes six zero bytes, so IsExceptionExist is false and ToString gives
            // six zero pairs.
            _exceptionBytes = bytes ?? new byte[6];
            IPMHOnline = ipmhOnline;
            IPMLOnline = ipmlOnline;
            EPMAOnline = epmaOnline;
            EPMBOnline = epmbOnline;
        }

        public bool IPMHOnline { get; }
        public bool IPMLOnline { get; }
        public bool EPMAOnline { get; }
        public bool EPMBOnline { get; }

        /// <summary>
        /// True when at least one byte is nonzero; an empty array gives false.
        /// </summary>
        public bool IsExceptionExist => Array.Exists(_exceptionBytes, b => b != 0);

        /// <summary>
        /// The length check keeps an empty array from throwing when byte 0 is read.
        /// </summary>
        public bool IsFrontDoorOpened => _exceptionBytes.Length > 0 && (_exceptionBytes[0] & 0x01) != 0;

        public override string ToString() => BitConverter.ToString(_exceptionBytes);
    }

    /// <summary>Logs each change of the board's reported exception bytes.</summary>
    internal class LiquidBoardLiveDiagnosis
    {
        private string _LastException = string.Empty;

        public void Execute(LiquidControlBoard board)
        {
            var exception = board.Livedata.Exception;
            if (exception == null) return;
            // The hyphenated hex text of the bytes is the change key: when it repeats the last
            // text the call returns, so a lasting fault is logged once.
            string text = exception.ToString();
            if (text == _LastException) return;
            if (exception.IsExceptionExist)
                LogHelper.Warn($"Liquid board exception: {text}");
            // The text is stored even when every byte is zero, so a fault that clears and then
            // comes back is logged again.
            _LastException = text;
        }
    }

    /// <summary>
    /// What SetControlParameters sends to the liquid board (13 bytes, floats big-endian): pressure
    /// type byte, control slew rate (kPa/s, 0 = fastest), auto vent pressure (kPa), vessel volume (mL).
    /// </summary>
    public class LiquidControlSettingParameters
    {
        /// <summary>
        /// Empty keeps the defaults: Gauge type, with zero slew rate, vent pressure and volume.
        /// </summary>
        public static readonly LiquidControlSettingParameters Empty = new LiquidControlSettingParameters();

        private LiquidControlSettingParameters()
        {
        }

        public LiquidControlSettingParameters(ControlOption ctrlOption)
        {
            // GaugeInKPa is sent to the board as plain Gauge; every other pressure type passes
            // through unchanged.
            PressureType = ctrlOption.PressureType == PressureType.GaugeInKPa ? PressureType.Gauge : ctrlOption.PressureType;
            SlewRate_kPa_sec = ctrlOption.ControlSlewRateOption.SlewRate_kPa_sec_ForControlCommand;
            AutoVentPressure_kPa = (float)ctrlOption.AutoVentPressurekPa;
            Volume_mL = (float)VesselVolumeConverter.GetVolumeValue(ctrlOption.VolumeType, ctrlOption.VolumeML_Fixed);
        }

        public PressureType PressureType { get; } = PressureType.Gauge;
        public float SlewRate_kPa_sec { get; }
        public float AutoVentPressure_kPa { get; }
        public float Volume_mL { get; }

        public byte[] Telegram
        {
            get
            {
                // The layout is one type byte followed by three 4-byte floats, each converted with
                // false as the second argument, so 1 + 3×4 = 13 bytes.
                var list = new List<byte> { (byte)PressureType };
                list.AddRange(XBitConverter.GetBytes(SlewRate_kPa_sec, false));
                list.AddRange(XBitConverter.GetBytes(AutoVentPressure_kPa, false));
                list.AddRange(XBitConverter.GetBytes(Volume_mL, false));
                return list.ToArray();
            }
        }
    }
}
