/*
 * Holds a two-point calibration record (two pairs of calibration point and measured value, a date
 * and a calibration role) and converts it to and from a byte block. Telegram packs the four floats
 * into four-byte slots, followed by year, month, day and role. TryParse reads the floats and the
 * date back from the same offsets, but the role comes from the caller.
 */
using Xmas12.Core;
using Xmas12.DotNetEx;

namespace IXVOTRA.BLL.Controller {
    public class BMPCalData {
        /// <summary>
        /// These defaults describe an uncalibrated record: zero points and values, the creation
        /// time as the date, and the Refrence role.
        /// </summary>
        float _calPoint1 = 0;
        float _measureValue1 = 0;
        float _calPoint2 = 0;
        float _measureValue2 = 0;
        DateTime _date = DateTime.Now;
        CalibrationRole _role = CalibrationRole.Refrence;

        /// <summary>
        /// Calibrated stays false here. TryParse hands this default instance back when parsing
        /// fails.
        /// </summary>
        public BMPCalData() {
            this.Calibrated = false;
        }

        /// <summary>
        /// Any record built from explicit values is marked calibrated. None of the values is
        /// checked.
        /// </summary>
        public BMPCalData(float calpoint1, float meaValue1, float calpoint2, float meaValue2, DateTime date, CalibrationRole role) {
            this.Calibrated = true;
            _calPoint1 = calpoint1;
            _measureValue1 = meaValue1;
            _calPoint2 = calpoint2;
            _measureValue2 = meaValue2;
            _date = date;
            _role = role;
        }

        public bool Calibrated { get; set; }
        public float CalPoint1 => _calPoint1;
        public float MeasureValue1 => _measureValue1;
        public float CalPoint2 => _calPoint2;
        public float MeasureValue2 => _measureValue2;
        public DateTime Date => _date;
        public CalibrationRole Role => _role;

        /// <summary>
        /// Each read builds a new 21-byte array. Bytes 0–15 hold CalPoint1, MeasureValue1,
        /// CalPoint2 and MeasureValue2 in that order. Bytes 16–17 hold the year, high byte first,
        /// then come month at 18, day at 19 and the role as a single byte at 20. Each float is
        /// converted four times, once for each byte taken.
        /// </summary>
        public byte[] Telegram => new byte[] {
                 XBitConverter.GetBytes(CalPoint1)[0],
                XBitConverter.GetBytes(CalPoint1)[1],
                XBitConverter.GetBytes(CalPoint1)[2],
                XBitConverter.GetBytes(CalPoint1)[3],
                XBitConverter.GetBytes(MeasureValue1)[0],
                XBitConverter.GetBytes(MeasureValue1)[1],
                XBitConverter.GetBytes(MeasureValue1)[2],
                XBitConverter.GetBytes(MeasureValue1)[3],
                XBitConverter.GetBytes(CalPoint2)[0],
                XBitConverter.GetBytes(CalPoint2)[1],
                XBitConverter.GetBytes(CalPoint2)[2],
                XBitConverter.GetBytes(CalPoint2)[3],
                XBitConverter.GetBytes(MeasureValue2)[0],
                XBitConverter.GetBytes(MeasureValue2)[1],
                XBitConverter.GetBytes(MeasureValue2)[2],
                XBitConverter.GetBytes(MeasureValue2)[3],
                (byte)(Date.Year >> 8),
                (byte)(Date.Year),
                (byte)(Date.Month),
                (byte)(Date.Day),
                (byte)Role
            };

        /// <summary>
        /// The block needs at least 20 bytes: floats at offsets 0, 4, 8 and 12, and the date at
        /// 16–19. Byte 20 is not read, because the role is passed in. A short block or an
        /// impossible date such as month 0 throws inside the try. The method then returns false,
        /// and bcData is the uncalibrated default rather than null.
        /// </summary>
        public static bool TryParse(CalibrationRole role, byte[] block, out BMPCalData? bcData) {
            bcData = new BMPCalData();
            try {
                float calpoint = XBitConverter.ToSingle(block, 0, false);
                float meaValue = XBitConverter.ToSingle(block, 4, false);
                float calpoint2 = XBitConverter.ToSingle(block, 8, false);
                float meaValue2 = XBitConverter.ToSingle(block, 12, false);
                // The year is rebuilt high byte first, so bytes 0x01 and 0x00 give 256.
                DateTime date = new(year: (block[16] << 8) | block[17], month: block[18], day: block[19]);
                bcData = new BMPCalData(calpoint, meaValue, calpoint2, meaValue2, date, role);
                bcData.Calibrated = true; //有且只有可成功解析时才会设为 true
                return true;
            }
            catch {
                return false;
            }
        }



    }
}
