/*
 * Sends the liquid control board's command telegrams through the shared Dispatcher and turns each
 * reply into a bool plus out values. Every method builds an iCppiTelegram for this.Address with a
 * numeric command code and a payload, then executes it. It reports success when
 * iCppiTelegram.IsStatusOk accepts the reply; the two BMP read methods also accept a C-error with
 * code 107. Floats pass through XBitConverter with the false flag in both directions, and dates
 * travel as the year's high byte, the year's low byte, then month and day. Out parameters get
 * fallback values before the call, so callers must check the return value.
 */
namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using IXVOTRA.BLL.Controller;
    using IXVOTRA.BLL.Controller.Board;
    using IXVOTRA.Common.Enum;
    using Xmas12.Comm.Dispatcher;
    using Xmas12.Core;
    using Xmas12.DotNetEx;
    using Xmas12.Protocols;
    using XS = Xmas12.Protocols.Cppi;

    public partial class LiquidControlCommands
    {
        /// <summary>
        /// 设置外部排气阀打开比例
        /// </summary>
        /// <param name="openRatio">打开比例，取值[0-1]</param>
        /// <returns></returns>
        public bool SetExternalVent(float openRatio)
        {
            // Clamps the ratio into [0,1] before encoding, so 1.5 is sent as 1 and -0.2 as 0. NaN
            // fails both comparisons and reaches the payload unchanged.
            if (openRatio < 0F)
                openRatio = 0;
            else if (openRatio > 1F)
                openRatio = 1F;

            // Becomes a four-byte payload for command 430, using the same false flag as every
            // other float conversion in this class.
            byte[] b = XBitConverter.GetBytes(openRatio, false);
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 430, b)) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        public bool SetControlStatus(ControllerRunningStatus value)
        {
            // Only Measure, Control, Vent and Exhaust are forwarded; any other status returns
            // false without sending a telegram.
            switch (value)
            {
                case ControllerRunningStatus.Measure:
                case ControllerRunningStatus.Control:
                case ControllerRunningStatus.Vent:
                case ControllerRunningStatus.Exhaust:
                    break;
                default:
                    return false;
            }

            // The enum is cast to a single byte, so the board receives its underlying number.
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 500, new byte[] { (byte)value })) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        public bool GetControlStatus(out ControllerRunningStatus status)
        {
            // Measure is only a fallback, so a failed read leaves a status that looks valid unless
            // the return value is checked.
            status = ControllerRunningStatus.Measure;

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 501)) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                // Only the first reply byte is read and cast back to the enum; a number outside
                // the defined members passes through as is.
                status = (ControllerRunningStatus)it.Block[0];
                return true;
            }

            return false;
        }

        public bool SetTargetPressure(float valuekPa)
        {
            // The target is encoded as given, in kPa, into four bytes for command 502.
            // SetToControl in the interface implementation calls this before switching to Control.
            byte[] b = XBitConverter.GetBytes(valuekPa, false);
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 502, b)) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        public bool GetTargetPressure(out float valuekPa)
        {
            // Zero, not NaN, is the fallback here, so a failed read looks like a real 0 kPa target
            // unless the return value is checked.
            valuekPa = 0;

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 503)) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                valuekPa = XBitConverter.ToSingle(it.Block, 0, false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 返回控制模块范围
        /// </summary>
        /// <param name="ctrlModuleType">控制模块量程类型</param>
        /// <param name="lrv">返回下限压力值</param>
        /// <param name="urv">返回上限压力值</param>
        /// <param name="unitId">返回单位ID</param>
        /// <param name="pType">返回压力类型</param>
        /// <returns>执行状态</returns>
        public bool GetControlModuleRange(byte ctrlModuleType, out float lrv, out float urv, out short unitId, out PressureType pType)
        {
            // NaN limits, unit id 0 and gauge type remain whenever the reply fails or is shorter
            // than ten bytes.
            lrv = urv = float.NaN;
            unitId = 0;
            pType = PressureType.g;

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 510, new byte[] { ctrlModuleType })) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                // Reply layout: bytes 0-3 hold the lower limit and 4-7 the upper limit. Byte 8 is
                // the board's unit code, which PressureUnitMap turns into the system unit id, and
                // byte 9 is the pressure type.
                if (it.Block.Length >= 10)
                {
                    lrv = XBitConverter.ToSingle(it.Block, 0, false);
                    urv = XBitConverter.ToSingle(it.Block, 4, false);

                    unitId = PressureUnitMap.GetSystemUnitId(it.Block[8]);
                    pType = (PressureType)it.Block[9];

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 自动切换
        /// </summary>
        /// <param name="isAutoRange">是否自动切换</param>
        /// <param name="ctrlModuleRange">当不是自动切换是，设置切为目标档位</param>
        /// <returns></returns>
        public bool SetControlModuleRange(bool isAutoRange, byte ctrlModuleRange)
        {
            /*	
            0 自动切换
            1 量程0
            2 量程1
            3 量程2
            4 量程3
            5 量程4
            6 量程5
            7 量程6
            8 量程7
            9 量程8
            10量程9
            */

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 516, new byte[] { isAutoRange ? (byte)0 : ctrlModuleRange })) as XS.iCppiTelegram;
            // The payload sent above was 0 when isAutoRange is true, and ctrlModuleRange was then
            // ignored. Otherwise ctrlModuleRange went out unchanged, so the caller passes the
            // table's code, for example 3 to select range 2.
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获得实时数据
        /// </summary>
        /// <param name="liveDataType"></param>
        /// <param name="live"></param>
        /// <returns></returns>
        public bool GetLiveData(LiquidBoardLiveDataType liveDataType, out LiquidBoardLiveData live)
        {
            // live stays at its default unless the reply is ok and LiquidBoardLiveData.TryParse
            // accepts the block. The requested data type travels as one byte.
            live = default(LiquidBoardLiveData);

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 517, new byte[] { (byte)liveDataType })) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                if (LiquidBoardLiveData.TryParse(it.Block, out live))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 设置控制参数 --- 
        /// </summary>
        /// <param name="controlParams"></param>
        /// <returns></returns>
        public bool SetControlParameters(LiquidControlSettingParameters controlParams)
        {
            // The payload is the parameters object's own Telegram bytes; this method adds no
            // framing or checks of its own.
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 518, controlParams.Telegram)) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 返回智能匹配有效范围
        /// </summary>
        /// <param name="lowerkPa"></param>
        /// <param name="upperkPa"></param>
        /// <param name="pType"></param>
        /// <returns></returns>
        public bool GetAutoTuneRange(out float lowerkPa, out float upperkPa, out PressureType pType)
        {
            // NaN limits and the Undefined type remain if the reply fails or carries fewer than
            // nine bytes.
            lowerkPa = upperkPa = float.NaN;
            pType = PressureType.Undefined;

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 519, null)) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                if (it.Block.Length >= 9)
                {
                    lowerkPa = XBitConverter.ToSingle(it.Block, 0, false);
                    upperkPa = XBitConverter.ToSingle(it.Block, 4, false);
                    // Byte 8 maps to absolute only when it equals the byte value of
                    // PressureType.a. Any other value becomes gauge, so a successful call never
                    // returns Undefined.
                    pType = it.Block[8] == (byte)PressureType.a ? PressureType.a : PressureType.g;
                    return true;
                }
            }

            return false;
        }

        public bool SelfCalibration(byte selfCalibrationType, bool isStart, CalibrationRole role)
        {
            // Three-byte payload: the calibration type, then 0 to start or 1 to stop, then the
            // role as a byte. The start flag is encoded as 0, not 1.
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 520,
                                                                new byte[] { selfCalibrationType, (byte)(isStart ? 0 : 1), (byte)role })) as XS.iCppiTelegram;

            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        public bool RestoreCalibration(byte selfCalibrationType)
        {
            // Sends only the calibration type; unlike SelfCalibration, it includes no role.
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 521, new byte[] { selfCalibrationType })) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        public bool SetSelfCalibrationDate(byte selfCalibrationType, CalibrationRole calRole, DateTime date)
        {
            // Six-byte payload: type, role, year high byte, year low byte, month, day. Casting the
            // year to byte keeps only its low eight bits, so the two year bytes together hold
            // values up to 65535.
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 522,
                                                    new byte[] { selfCalibrationType, (byte)calRole, (byte)(date.Year >> 8), (byte)(date.Year), (byte)(date.Month), (byte)(date.Day) })) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        public bool GetSelfCalibrationDate(byte selfCalibrationType, CalibrationRole calRole, out DateTime date)
        {
            // DateTime.Now is what the caller sees on any failure, so only the return value shows
            // whether date was read.
            date = DateTime.Now;

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 523, new byte[] { selfCalibrationType, (byte)calRole })) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                try
                {
                    // Rebuilds the year from the high byte in Block[0] and the low byte in
                    // Block[1], matching the layout SetSelfCalibrationDate writes.
                    int y = ((it.Block[0] << 8) | it.Block[1]);
                    int m = it.Block[2];
                    int d = it.Block[3];
                    // A zero or out-of-range month or day makes the DateTime constructor throw,
                    // and so does a block shorter than four bytes. The catch turns either case
                    // into false, with date left at the fallback.
                    date = new DateTime(y, m, d);
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        public bool ClearException()
        {
            // Sends a fixed one-byte payload valued 1; ClearAutoZeroingShift uses the same payload
            // with command 528.
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 524, new byte[] { 1 })) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 写执行标准数据
        /// </summary>
        /// <param name="dbsData"></param>
        /// <returns></returns>
        public bool WriteBMPCalData(BMPCalData dbsData)
        {
            // This write, RestoreBMPCalData, WriteBMPCalOffset and RestoreBMPCalOffset pass an
            // iCppiPolicy built with 1000 instead of using the single-argument Execute.
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 525, dbsData.Telegram),
                new XS.iCppiPolicy(1000)) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 恢复执行标准数据 --- 下位机恢复至出厂标定
        /// </summary>
        /// <param name="role">校准角色</param>
        /// <returns>执行状态</returns>
        public bool RestoreBMPCalData(CalibrationRole role)
        {
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 526, new byte[] { (byte)role }),
                new XS.iCppiPolicy(1000)) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 读取执行标准数据
        /// </summary>
        /// <param name="dbsData"></param>
        /// <returns></returns>
        public bool ReadBMPCalData(CalibrationRole role, out BMPCalData dbsData)
        {
            // A fresh BMPCalData is the fallback, and it is what the caller gets when the board
            // answers with C-error 107.
            dbsData = new BMPCalData();

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 527, new byte[] { (byte)role })) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                // On an ok reply, success depends on BMPCalData.TryParse, which receives the role
                // as well as the block.
                if (BMPCalData.TryParse(role, it.Block, out dbsData))
                    return true;
            }
            else if (XS.iCppiTelegram.IsStatusCError(it) && it.ErrorCode == 107)
            {
                // A C-error reply with code 107 is also reported as success, and dbsData stays the
                // new empty instance. ReadBMPCalOffset treats the same code the same way.
                return true;
            }

            return false;
        }

        /// <summary>
        /// 后续使用电子标准修正零点
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public bool WriteBMPCalOffset(float offset, DateTime calDate)
        {
            // The offset's four bytes come first, then the date as year high, year low, month,
            // day. ReadBMPCalOffset splits these eight bytes back at the same offsets.
            var bB = XBitConverter.GetBytes(offset, false);
            var bD = new byte[] { bB[0], bB[1], bB[2], bB[3], (byte)(calDate.Year >> 8), (byte)(calDate.Year), (byte)(calDate.Month), (byte)(calDate.Day) };

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 529, bD),
                                        new XS.iCppiPolicy(1000)) as XS.iCppiTelegram;

            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 使用电子标准自动校零
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public bool ReadBMPCalOffset(out float offset,out DateTime calDate,out bool calibrated)
        {
            // calibrated false, a NaN offset and DateTime.Now remain for a failed reply, for a
            // block under eight bytes and for the 107 error.
            calibrated = false;
            offset = float.NaN;
            calDate = DateTime.Now;

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 530, null)) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                if (it.Block.Length >= 8)
                {
                    offset = XBitConverter.ToSingle(it.Block, 0, false);
                    // A zero offset together with four zero date bytes marks the never-calibrated
                    // case. A nonzero offset or any nonzero date byte sends the reply to the date
                    // branch.
                    if (offset.IsEqual(0) && it.Block[4] == 0 && it.Block[5] == 0 && it.Block[6] == 0 && it.Block[7] == 0)
                    {
                        //从未校准过
                        calibrated = false;
                    }
                    else
                    {
                        // The year comes from Block[4] as the high byte and Block[5] as the low
                        // byte, as WriteBMPCalOffset writes it.
                        var y = ((it.Block[4] << 8) | it.Block[5]);
                        var m = it.Block[6];
                        var d = it.Block[7];

                        calDate = new DateTime(y,m,d);
                        calibrated = true;
                    }

                    return true;
                }
            }
            else if (XS.iCppiTelegram.IsStatusCError(it) && it.ErrorCode == 107)
            {
                //未校准过
                return true;
            }

            return false;
        }

        /// <summary>
        /// 恢复默认值 --- 取消标准表校零，并将下位机恢复至出厂标定，overalloffset至0
        /// </summary>
        /// <returns>执行状态</returns>
        public bool RestoreBMPCalOffset()
        {
            // The command carries no payload, and like the other calibration writes it runs under
            // the 1000 policy.
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 531, null),
                                        new XS.iCppiPolicy(1000)) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 清除电子标准自动校零结果 --- 取消标准表校零
        /// </summary>
        /// <returns>执行状态</returns>
        public bool ClearAutoZeroingShift()
        {
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 528, new byte[] { 1 })) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        public bool SetValvesStatus(byte switchingValves, float vInL, float vOutL, float vInH, float vOutH, float pumpValue, float pistonValue)
        {
            // Builds a 25-byte payload: the switchingValves byte, then six four-byte floats in the
            // parameter order vInL, vOutL, vInH, vOutH, pumpValue, pistonValue. Reordering the
            // AddRange calls changes what the board reads at each offset.
            var bL = new List<byte>();
            bL.Add(switchingValves);
            bL.AddRange(XBitConverter.GetBytes(vInL, false));
            bL.AddRange(XBitConverter.GetBytes(vOutL, false));
            bL.AddRange(XBitConverter.GetBytes(vInH, false));
            bL.AddRange(XBitConverter.GetBytes(vOutH, false));
            bL.AddRange(XBitConverter.GetBytes(pumpValue, false));
            bL.AddRange(XBitConverter.GetBytes(pistonValue, false));

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 535, bL.ToArray())) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        public bool SetZeroEnableForAbs(bool enableDelta)
        {
            // The flag travels as one byte, 1 for true and 0 for false.
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 539, new byte[] { (byte)(enableDelta ? 1 : 0) })) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        public bool SetZeroReturnState(byte state)
        {
            // state is passed through unchanged; this method checks no values.
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 541, new byte[] { state })) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        public bool SetSwichTestParameters(byte state, byte mode, float pressLower, float pressUpper, float maxSlewRate)
        {
            byte[] b = null;
            // Builds a 14-byte payload: state, mode, then pressLower, pressUpper and maxSlewRate
            // as four-byte floats. The shared b variable only holds each conversion before it is
            // appended.
            var bL = new List<byte>();
            bL.Add(state);
            bL.Add(mode);

            b = XBitConverter.GetBytes(pressLower, false);
            bL.AddRange(b);

            b = XBitConverter.GetBytes(pressUpper, false);
            bL.AddRange(b);

            b = XBitConverter.GetBytes(maxSlewRate, false);
            bL.AddRange(b);

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 566, bL.ToArray())) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        public bool SetSwtichPRefChannel(byte refCH)
        {
            // refCH goes out as the single payload byte of command 567.
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 567, new byte[] { refCH })) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        public bool SetComponentPowerStatus(bool v24_PowerOn, bool v12_PowerOn, bool v7_PowerOn, bool ipm_PowerOn, bool epm_bpm_PowerOn)
        {
            // Each true flag sets its own bit: v24_PowerOn 0x01, v12_PowerOn 0x02, v7_PowerOn
            // 0x04, ipm_PowerOn 0x08 and epm_bpm_PowerOn 0x10. For example, v24 and ipm on with
            // the rest off gives 0x09; bits above 0x10 stay clear.
            byte on = 0;

            if (v24_PowerOn) on |= 0x1;
            if (v12_PowerOn) on |= 0x2;
            if (v7_PowerOn) on |= 0x4;
            if (ipm_PowerOn) on |= 0x8;
            if (epm_bpm_PowerOn) on |= 0x10;

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 601, new byte[] { on })) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        public bool SetFanValue(float PWMValue)
        {
            var bL = new List<byte>();
            // Sends the PWM value as its four float bytes; this method applies no range limit.
            bL.AddRange(XBitConverter.GetBytes(PWMValue, false));

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 621, bL.ToArray())) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// speed is a ref parameter and keeps the caller's value when the reply fails.
        /// </summary>
        public bool GetFanValue(ref int speed)
        {
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 622)) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                // Reads a 32-bit integer from the first four reply bytes, using the same false
                // flag as the float conversions.
                speed = XBitConverter.ToInt32(it.Block, 0, false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 设置进程诊断项目
        /// </summary>
        /// <param name="processTestItem"></param>
        /// <returns></returns>
        public bool SetProcessDiagnosticItem(byte processTestItem)
        {
            // Selects the diagnostic item with a one-byte payload. SetProcessDiagnosticStepState
            // and GetProcessDiagnosticMessages take the same item byte.
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 536, new byte[] { processTestItem })) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 设置进程项目中的状态
        /// </summary>
        /// <param name="processTestItem"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public bool SetProcessDiagnosticStepState(byte processTestItem, byte state)
        {
            var bL = new List<byte>();
            bL.Add(processTestItem);
            bL.Add(state);

            // Two-byte payload for command 1010: the item first, then the state.
            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 1010, bL.ToArray())) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                return true;
            }

            return false;
        }


        public bool GetProcessDiagnosticMessages(byte processTestItem, out string errorMessage)
        {
            errorMessage = string.Empty;

            var it = this.Dispatcher.Execute(new XS.iCppiTelegram(this.Address, 1020, new byte[] { processTestItem })) as XS.iCppiTelegram;
            if (XS.iCppiTelegram.IsStatusOk(it))
            {
                // Decodes the whole reply block as ASCII, so an empty block yields an empty string
                // and bytes above 0x7F become '?'.
                errorMessage = Encoding.ASCII.GetString(it.Block, 0, it.Block.Length);

                return true;
            }

            return false;
        }
    }
}
