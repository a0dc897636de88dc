/*
 * Holds the eight supply-voltage readings from the voltage section of a live-data frame.
 * LiquidBoardLiveData keeps one shared instance, refills it through Parse when a voltage frame
 * arrives, and prints all eight values in LiquidLiveDataToString.
 */
using Xmas12.DotNetEx;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    public class VoltageLiveData
    {
        /// <summary>
        /// Seven of the voltages start as NaN, so until the first voltage frame they print as NaN
        /// rather than 0. Grating5V has no initializer and starts at 0.
        /// </summary>
        private float _powerVoltage = float.NaN;
        private float _p24V = float.NaN;
        private float _p12V = float.NaN;
        private float _p7V = float.NaN;
        private float _p5VForCtrlingModule = float.NaN;
        private float _p7VForExtModule = float.NaN;
        private float _p5V = float.NaN;
        private float _grating5V;

        public float PowerVoltage
        {
            get { return _powerVoltage; }
            private set { _powerVoltage = value; }
        }

        public float P24V
        {
            get { return _p24V; }
            private set { _p24V = value; }
        }

        public float P12V
        {
            get { return _p12V; }
            private set { _p12V = value; }
        }

        public float P7V
        {
            get { return _p7V; }
            private set { _p7V = value; }
        }

        public float P5VForCtrlingModule
        {
            get { return _p5VForCtrlingModule; }
            private set { _p5VForCtrlingModule = value; }
        }

        public float P7VForExtModule
        {
            get { return _p7VForExtModule; }
            private set { _p7VForExtModule = value; }
        }

        public float P5V
        {
            get { return _p5V; }
            private set { _p5V = value; }
        }

        public float Grating5V
        {
            get { return _grating5V; }
            private set { _grating5V = value; }
        }

        /// <summary>
        /// Reads eight consecutive floats at offsets 0 to 28, 32 bytes in all, which matches the 32
        /// that TryParse skips. Values are assigned in order, so a read that fails partway leaves a
        /// mix of new and earlier readings. A null liveData is ignored.
        /// </summary>
        public static void Parse(VoltageLiveData liveData, byte[] block, int startIndex)
        {
            if (liveData != null)
            {
                liveData.PowerVoltage = XBitConverter.ToSingle(block, startIndex + 0, false);
                liveData.P24V = XBitConverter.ToSingle(block, startIndex + 4, false);
                liveData.P12V = XBitConverter.ToSingle(block, startIndex + 8, false);
                liveData.P7V = XBitConverter.ToSingle(block, startIndex + 12, false);
                liveData.P5VForCtrlingModule = XBitConverter.ToSingle(block, startIndex + 16, false);
                liveData.P7VForExtModule = XBitConverter.ToSingle(block, startIndex + 20, false);
                liveData.P5V = XBitConverter.ToSingle(block, startIndex + 24, false);
                liveData.Grating5V = XBitConverter.ToSingle(block, startIndex + 28, false);
            }
        }
    }
}
