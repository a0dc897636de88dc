/*
 * Holds the four raw calibration readings from the calibration section of a live-data frame.
 * LiquidBoardLiveData keeps one shared instance and refills it through Parse whenever a frame of
 * that type arrives.
 */
using Xmas12.DotNetEx;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    public class CalibrationLiveData
    {
        public float IPMHRaw_kPa
        {
            get { return this._IPMHRaw; }
            private set { this._IPMHRaw = value; }
        }

        public float IPMLRaw_kPa
        {
            get { return this._IPMLRaw; }
            private set { this._IPMLRaw = value; }
        }

        public float PumpSourcePinRaw
        {
            get { return this._pumpSourcePinRaw; }
            private set { this._pumpSourcePinRaw = value; }
        }

        public float SuperchargeFrontPctlRaw
        {
            get { return this._superchargeFrontPctlRaw; }
            private set { this._superchargeFrontPctlRaw = value; }
        }

        private float _IPMHRaw;
        private float _IPMLRaw;
        private float _pumpSourcePinRaw;
        private float _superchargeFrontPctlRaw;

        /// <summary>
        /// Reads four consecutive floats starting at startIndex, so 16 bytes must follow it, which
        /// matches the 16 that TryParse skips afterwards. A null target is ignored and nothing is
        /// read.
        /// </summary>
        public static void Parse(CalibrationLiveData calLiveData, byte[] block, int startIndex)
        {
            if (calLiveData != null)
            {
                calLiveData.IPMHRaw_kPa = XBitConverter.ToSingle(block, startIndex + 0, false);
                calLiveData.IPMLRaw_kPa = XBitConverter.ToSingle(block, startIndex + 4, false);
                calLiveData.PumpSourcePinRaw = XBitConverter.ToSingle(block, startIndex + 8, false);
                calLiveData.SuperchargeFrontPctlRaw = XBitConverter.ToSingle(block, startIndex + 12, false);
            }
        }
    }
}
