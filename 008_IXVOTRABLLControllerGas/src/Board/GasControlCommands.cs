/*
 * Wraps the CPPI command set of a gas control board. Each public method builds a payload and sends
 * it as an iCppiTelegram to this board's Address through the inherited Dispatcher, and it reports
 * success only when the reply passes iCppiTelegram.IsStatusOk. Multi-byte values are written and
 * read with XBitConverter using the same false flag throughout, so the byte order is the same in
 * both directions. Out parameters get fallback values before each call, so callers see defined
 * values on failure. The IControlCommands region exposes some of these methods under the
 * interface's names.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.Common.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xmas12.Business;
using Xmas12.Comm.Client;
using Xmas12.Comm.Dispatcher;
using Xmas12.Core;
using Xmas12.DotNetEx;
using Xmas12.Protocols.Cppi;

namespace IXVOTRA.BLL.Controller.Gas.Board
{
    public class GasControlCommands : CppiCommands, IControlCommands
    {
        /// <summary>
        /// Address is the board's bus address, handed to the base. Every telegram below is sent to
        /// it over commClient.
        /// </summary>
        public GasControlCommands(ICommClient commClient, byte address) : base(commClient, address)
        {

        }
        /// <summary>
        /// Hands the query to ControlBoard's shared routine with this instance's Dispatcher, so no
        /// gas-specific command id is used here.
        /// </summary>
        public bool GetFirmwareVersionEx(out XVersion fwVersion, out string crcCheck, out string buildTimeStr)
        {
            return ControlBoard.GetFirmwareVersionEx(Dispatcher, out fwVersion, out crcCheck, out buildTimeStr);
        }

        /// <summary>
        /// 로더 버전 요청
        /// </summary>
        /// <param name="fwLoaderVersion"></param>
        /// <returns></returns>
        public bool GetLoaderFirmwareVersion(out XVersion fwLoaderVersion)
        {
            fwLoaderVersion = XVersion.Default;
            // The whole reply block, up to its reported Length, is decoded as ASCII and becomes
            // the version text. On a bad status the method returns false and leaves the default
            // version.
            var iresp = this.Dispatcher.Execute(new iCppiTelegram(Address, 240)) as iCppiTelegram; //Get Loader FW version
            if (iCppiTelegram.IsStatusOk(iresp))
            {
                var fwVer = Encoding.ASCII.GetString(iresp.Block, 0, iresp.Length);
                fwLoaderVersion.Text = fwVer;
                return true;
            }
            return false;
        }

        public bool SetComponentPowerStatus(bool s1_PowerOn, bool s2_PowerOn, bool ipm_bpm_PowerOn, bool epm_PowerOn)
        {
            /* Decimal */

            byte msg = 0;

            // Only the low four bits are used; for example, s1 and epm on with the others off give
            // 0x01 | 0x08 = 0x09.
            if (s1_PowerOn) msg |= 0x01;             // bit 0: s1 power status (0:off, 1:on)
            if (s2_PowerOn) msg |= 0x02;             // bit 1: s2 power status (0:off, 1:on)
            if (ipm_bpm_PowerOn) msg |= 0x04;        // bit 2: ipm & bpm power status (0:off, 1:on)
            if (epm_PowerOn) msg |= 0x08;            // bit 3: epm power status (0:off, 1:on)

            var iresp = this.Dispatcher.Execute(new iCppiTelegram(Address, 300, new byte[] { msg })) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        public bool SetControlProductConfig(GasControlProductConfig pCfg)
        {
            // The payload comes from GetBytes: eight bytes for the two limits, or an empty payload
            // when pCfg is null.
            var iresp = this.Dispatcher.Execute(new iCppiTelegram(Address, 0x1FF, GasControlProductConfig.GetBytes(pCfg))) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        public bool GetControlProductConfig(out GasControlProductConfig pCfg)
        {
            pCfg = null;
            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x200)) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(iresp))
            {
                // Parse returns null for a block shorter than eight bytes, so pCfg can be null
                // even when this method returns true.
                pCfg = GasControlProductConfig.Parse(iresp.Block);
                return true;
            }
            return false;
        }

        public bool GetLiveData(GasBoardLiveDataType liveDataType, out GasBoardLiveData liveData)
        {
            liveData = default(GasBoardLiveData);
            // The requested live data type goes out as a single byte. The method returns false on
            // a bad status and also when the block does not parse, leaving liveData at its
            // default.
            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x1F4, new byte[] { (byte)liveDataType })) as iCppiTelegram; // Get Live Data
            if (iCppiTelegram.IsStatusOk(iresp))
            {
                if (GasBoardLiveData.TryParse(iresp.Block, out liveData))
                {
                    return true;
                }
            }
            return false;
        }

        public bool SetZeroEnableForAbs(bool enableDelta)
        {
            // Sends a one-byte payload: 1 when enableDelta is true, 0 otherwise.
            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x21B, new byte[] { (byte)(enableDelta ? 1 : 0) })) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        public bool GetZeroOffsetForAbs(out float abs_offset_kPa)
        {
            // NaN stands for an unread offset. On success the first four bytes of the reply are
            // read as a float.
            abs_offset_kPa = float.NaN;

            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x21C)) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(iresp))
            {
                abs_offset_kPa = XBitConverter.ToSingle(iresp.Block, 0, false);
                return true;
            }

            return false;
        }

        public bool SetToMeasureMode()
        {
            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x258)) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        public bool SetToVentMode(float intVentPressure_kPa_G, float ventSlewRate_kPa_sec)
        {
            var list = new List<byte>();
            // The payload is eight bytes, with vent pressure in bytes 0-3 and slew rate in bytes
            // 4-7.
            list.AddRange(XBitConverter.GetBytes(intVentPressure_kPa_G, false));
            list.AddRange(XBitConverter.GetBytes(ventSlewRate_kPa_sec, false));

            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x259, list.ToArray())) as iCppiTelegram;   //Input intVentPressure_kPa_G, ventSlewRate_kPa_sec
            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        public bool SetToControlMode(float targetPressure_kPa, float slewRate_kPa_sec)
        {
            var list = new List<byte>();
            // Same eight-byte layout as vent mode: target pressure in bytes 0-3, slew rate in
            // bytes 4-7.
            list.AddRange(XBitConverter.GetBytes(targetPressure_kPa, false));
            list.AddRange(XBitConverter.GetBytes(slewRate_kPa_sec, false));

            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x25A, list.ToArray())) as iCppiTelegram;  //Input targetPressure, slewRate_sec
            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        public bool SetToManualControlMode(float vIn, float vOut, float pwm, byte valves)
        {
            var list = new List<byte>();
            // The payload is thirteen bytes: vIn, vOut and pwm as four-byte floats in that order,
            // then the valves byte at index 12.
            list.AddRange(XBitConverter.GetBytes(vIn, false));
            list.AddRange(XBitConverter.GetBytes(vOut, false));
            list.AddRange(XBitConverter.GetBytes(pwm, false));
            list.Add(valves);

            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x25B, list.ToArray())) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        public bool SetOutputComponent(bool isExtReturnZeroValveOpen, bool isCoolingFanOpen)
        {
            /*
                Bit-7 : Reserved
                Bit-6 : 
                Bit-5 : 
                Bit-4 :
                Bit-3 :
                Bit-2 :
                Bit-1 : Cooling Fan
                Bit-0 : Ext Return Valve
             */

            byte msg = 0;

            // Only bits 0 and 1 are set, so both outputs on give 0x03 and bits 2 to 7 stay zero.
            if (isExtReturnZeroValveOpen) msg |= 0x01;    // Bit-0 : Ext Return Valve
            if (isCoolingFanOpen) msg |= 0x02;            // Bit-1 : 공예팬

            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x25B, new byte[] { msg })) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        public bool SetFan(bool isControlledByHost, float openRatio)
        {
            /*
               byte[0]             byte[1:4]
                ^                       ^
                | Control Mode(bInt)    | Fan Open Ratio
             */

            var list = new List<byte>();

            if (isControlledByHost) list.Add(1); else list.Add(0);

            // The ratio is clamped to 0..1 before it is encoded: 1.5 is sent as 1 and -0.2 as 0.
            // The payload is always five bytes.
            if (openRatio < 0) openRatio = 0;
            else if (openRatio > 1) openRatio = 1;

            list.AddRange(XBitConverter.GetBytes(openRatio, false));

            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x25D, list.ToArray())) as iCppiTelegram; // iCmdID 0x25D ControlOutputComponent
            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        public bool SetExternalVent(bool isControlledByHost, float openRatio)
        {
            /*
               byte[0]             byte[1:4]
                ^                       ^
                | Control Mode(bInt)    | Valve Open Ratio(0~1)
             */

            var list = new List<byte>();

            if (isControlledByHost) list.Add(1); else list.Add(0);

            // Same clamping and five-byte layout as SetFan, but sent with command id 0x25C.
            if (openRatio < 0) openRatio = 0;
            else if (openRatio > 1) openRatio = 1;

            list.AddRange(XBitConverter.GetBytes(openRatio, false));

            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x25C, list.ToArray())) as iCppiTelegram; // iCmdID 0x25C ControlExternalValve
            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        public bool SetToExhaustMode()
        {
            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x25F)) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        public bool SetControlPressureModule(bool isAuto, byte moduleIndex)
        {
            // Bit 7 holds the auto flag, and moduleIndex is OR'd into the same byte. For example,
            // auto with module 2 gives 0x82, and an index of 0x80 or more also sets bit 7.
            byte msg = (byte)(isAuto ? 0x80 : 0);

            msg |= moduleIndex;

            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x262, new byte[] { msg })) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        public bool SetControlSettingParams(GasControlSettingParameters settingParams)
        {
            // The payload is the settings' Telegram: one pressure-type byte, then the four-byte
            // volume.
            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x26A, settingParams.Telegram)) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        public bool GetAutoTuningPressureRange(out float lrv_kPa, out float urv_kPa, out PressureType pType)
        {
            // The fallbacks cover the whole float range with Gauge as the type. They are replaced
            // only when the reply has at least nine bytes: lower value at offset 0, upper value at
            // 4, pressure type at 8.
            lrv_kPa = float.MinValue;
            urv_kPa = float.MaxValue;
            pType = PressureType.Gauge;

            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x26B)) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(iresp) && iresp.Block.Length >= 8 + 1)
            {
                lrv_kPa = XBitConverter.ToSingle(iresp.Block, 0, false);
                urv_kPa = XBitConverter.ToSingle(iresp.Block, 4, false);
                pType = (PressureType)iresp.Block[8];
                return true;
            }
            return false;
        }
        public bool SetToAutoTune(CalibrationRole role)
        {
            // The role goes out as one byte: 1 for ZERO, 0 for any other role.
            var msg = new byte[] { (byte)((role == CalibrationRole.ZERO) ? 1 : 0) };

            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x26C, msg)) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(iresp) && iresp.Block.Length >= 0)
            {
                return true;
            }
            return false;
        }

        public bool SetAutoTuningTime(CalibrationRole role, DateTime dt)
        {
            var list = new List<byte>();

            list.Add((byte)((role == CalibrationRole.ZERO) ? 1 : 0));
            // The payload is eight bytes: role byte, two-byte year, then month, day, hour, minute
            // and second as one byte each.
            list.AddRange(XBitConverter.GetBytes((ushort)dt.Year, false)); //Year
            list.Add((byte)(dt.Month)); //Month
            list.Add((byte)(dt.Day)); //Dat
            list.Add((byte)(dt.Hour)); //Hour
            list.Add((byte)(dt.Minute)); //Minute
            list.Add((byte)(dt.Second)); //Second

            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x26E, list.ToArray())) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(iresp) && iresp.Block.Length >= 0) return true;

            return false;
        }
        public bool GetAutoTuningTime(CalibrationRole role, out DateTime dt)
        {
            var msg = new byte[] { (byte)((role == CalibrationRole.ZERO) ? 1 : 0) };
            dt = DateTime.MinValue;

            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x26F, msg)) as iCppiTelegram;

            // The reply uses the set layout without the role byte: year in bytes 0-1, then month
            // through second in bytes 2-6, so at least seven bytes are needed.
            if (iCppiTelegram.IsStatusOk(iresp) && iresp.Block.Length >= 7)
            {
                var blk = iresp.Block;
                int yr = XBitConverter.ToUInt16(blk, 0, false);
                int mon = blk[2];
                int day = blk[3];
                int hr = blk[4];
                int min = blk[5];
                int sec = blk[6];


                // The fields are joined into text and parsed. Values that do not form a valid date
                // and time make the method return false, with dt at DateTime.MinValue.
                if (DateTime.TryParse($"{yr}-{mon}-{day} {hr}:{min}:{sec}", out dt))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }
        public bool RestoreAutoTuneToFactory()
        {
            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x270)) as iCppiTelegram;

            // Success needs an OK status, a reply of exactly one byte, and that byte equal to 1.
            // Any other content returns false.
            if (iCppiTelegram.IsStatusOk(iresp) && (iresp?.Block?.Length) == 1)
            {
                if (iresp.Block[0] == 1)
                {
                    return true;
                }
                else return false;
            }
            return false;
        }
        public bool GetAutoTuneData(CalibrationRole role, byte valveType, out byte[] autoTunData)
        {
            var list = new List<byte>();
            // The request is two bytes: the role flag (1 for ZERO), then valveType.
            list.Add((byte)((role == CalibrationRole.ZERO) ? 1 : 0)); // is Zero
            list.Add(valveType); // Valve Type
            autoTunData = new byte[] { };

            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x271, list.ToArray())) as iCppiTelegram;

            if (iCppiTelegram.IsStatusOk(iresp))
            {
                // On success the raw reply block is handed back unparsed. On failure autoTunData
                // stays an empty array.
                autoTunData = iresp.Block;
                return true;
            }
            return false;
        }

        public bool SetToGasSupplyModuleCalibration()
        {
            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x276)) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        public bool GetSwitchTestVersion(out ushort majorVer, out ushort minorVer)
        {
            majorVer = 0;
            minorVer = 0;
            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x29D)) as iCppiTelegram;
            // Needs at least four bytes: the major version from bytes 0-1 and the minor version
            // from bytes 2-3. Both stay 0 on failure.
            if (iCppiTelegram.IsStatusOk(iresp) && iresp.Block.Length >= 4)
            {
                majorVer = XBitConverter.ToUInt16(iresp.Block, 0, false);
                minorVer = XBitConverter.ToUInt16(iresp.Block, 2, false);
                return true;
            }
            return false;
        }

        public bool SetSwichTestParameters(byte state, byte mode, float pressLower, float pressUpper, float maxSlewRate)
        {
            byte[] temp = null;

            var list = new List<byte>();

            // The payload is fourteen bytes: state, mode, then the lower pressure, upper pressure
            // and max slew rate as four-byte floats.
            list.Add(state);
            list.Add(mode);

            temp = XBitConverter.GetBytes(pressLower, false);
            list.AddRange(temp);

            temp = XBitConverter.GetBytes(pressUpper, false);
            list.AddRange(temp);

            temp = XBitConverter.GetBytes(maxSlewRate, false);
            list.AddRange(temp);

            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x29E, list.ToArray())) as iCppiTelegram;

            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        private bool SetSwitchTestCapturedPressure(byte pressureSource)
        {
            // The pressure source is sent as the only payload byte.
            var iresp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, 0x29F, new byte[1] { pressureSource })) as iCppiTelegram;

            if (iCppiTelegram.IsStatusOk(iresp)) return true;

            return false;
        }

        #region IControlCommands API
        /// <summary>
        /// Returns this same instance, so interface users reach the base CppiCommands API through
        /// it.
        /// </summary>
        CppiCommands IControlCommands.Commands => this;

        /// <summary>
        /// Each explicit member below forwards to the public method with the same purpose.
        /// SetToVent, SetToMeasure, SetToControl, SetToExhaust and SetExternalVentValveOpenedRatio
        /// map to the Mode and SetExternalVent methods, so they send the same telegrams.
        /// </summary>
        bool IControlCommands.GetFirmwareVersion(out XVersion swVersion)
        {
            return GetFirmwareVersion(out swVersion);
        }

        bool IControlCommands.GetHardwareVersion(out XVersion hwVersion)
        {
            return GetHardwareVersion(out hwVersion);
        }

        bool IControlCommands.GetLoaderFirmwareVersion(out XVersion loaderSWVersion)
        {
            return GetLoaderFirmwareVersion(out loaderSWVersion);
        }

        bool IControlCommands.GetFirmwareVersionEx(out XVersion swVersion, out string crcCheck, out string datetime)
        {
            return GetFirmwareVersionEx(out swVersion, out crcCheck, out datetime);
        }

        bool IControlCommands.SetToVent(float intVentPressure_kPa, float slewRate_kPa_s)
        {
            return SetToVentMode(intVentPressure_kPa, slewRate_kPa_s);
        }

        bool IControlCommands.SetToMeasure()
        {
            return SetToMeasureMode();
        }

        bool IControlCommands.SetToControl(float targetPressure_kPa, float slewRate_kPa_sec)
        {
            return SetToControlMode((float)targetPressure_kPa, slewRate_kPa_sec);
        }

        bool IControlCommands.SetToExhaust()
        {
            return SetToExhaustMode();
        }

        bool IControlCommands.SetZeroEnableForAbs(bool enableDelta)
        {
            return SetZeroEnableForAbs(enableDelta);
        }

        bool IControlCommands.SetExternalVentValveOpenedRatio(bool isControlledByHost, float openedRatio)
        {
            return SetExternalVent(isControlledByHost, openedRatio);
        }
        #endregion
    }
}
