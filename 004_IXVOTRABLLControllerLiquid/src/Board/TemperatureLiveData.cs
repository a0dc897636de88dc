/*
 * Holds the five temperature readings from the temperature section of a live-data frame: control
 * board, sensor valve terminal, pump, and two more named McuTem and AdTem. LiquidBoardLiveData
 * keeps one shared instance and refills it through Parse.
 */
using Xmas12.DotNetEx;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    public class TemperatureLiveData
    {

        /// <summary>
        /// The fields start at zero, so every reading is 0 until a temperature frame arrives.
        /// </summary>
        private float _ctrlBoardTemperature;
        private float _sensorValveTerminalTemperature;
        private float _pumpTemperature;
        private float _mcuTem;
        private float _adTem;

        public float CtrlBoardTemperature
        {
            get { return _ctrlBoardTemperature; }
            private set { _ctrlBoardTemperature = value; }
        }

        public float SensorValveTerminalTemperature
        {
            get { return _sensorValveTerminalTemperature; }
            private set { _sensorValveTerminalTemperature = value; }
        }

        public float PumpTemperature
        {
            get { return _pumpTemperature; }
            private set { _pumpTemperature = value; }
        }

        public float McuTem
        {
            get { return _mcuTem; }
            private set { _mcuTem = value; }
        }

        public float AdTem
        {
            get { return _adTem; }
            private set { _adTem = value; }
        }

        /// <summary>
        /// Reads five consecutive floats at offsets 0 to 16, 20 bytes in all, which matches what
        /// TryParse skips. A null liveData is ignored.
        /// </summary>
        public static void Parse(TemperatureLiveData liveData, byte[] block, int startIndex)
        {
            if (liveData != null)
            {
                liveData.CtrlBoardTemperature = XBitConverter.ToSingle(block, startIndex + 0, false);
                liveData.SensorValveTerminalTemperature = XBitConverter.ToSingle(block, startIndex + 4, false);
                liveData.PumpTemperature = XBitConverter.ToSingle(block, startIndex + 8, false);
                liveData.McuTem = XBitConverter.ToSingle(block, startIndex + 12, false);
                liveData.AdTem = XBitConverter.ToSingle(block, startIndex + 16, false);
            }
        }
    }
}
