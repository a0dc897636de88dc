/*
 * Holds the control-information section of a live-data frame: two control pressures, a valve state
 * byte, four valve values, and the pump and piston outputs and speeds. LiquidBoardLiveData keeps
 * one static instance and fills it through Parse when a frame of this type arrives. It also reads
 * OpenCloseValves and PumpSourceOutput from that instance for its isolation-valve and pump-running
 * flags.
 */
using Xmas12.DotNetEx;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    public class CtrlInformationLiveData
    {
        private float _controlPMLPressure;
        private float _controlPMHPressure;
        private byte _openCloseValves;
        private float _controlValveVinL;
        private float _controlValveVoutL;
        private float _controlValveVinH;
        private float _controlValveVoutH;
        private float _pumpSourceOutput;
        private float _pistonOutput;
        private float _pumpSpeed;
        private float _pistonSpeed;

        /// <summary>
        /// Unlike the other values here, the two control pressures have public setters, but the
        /// next Parse overwrites whatever a caller stores.
        /// </summary>
        public float ControlPMLPressure
        {
            get { return _controlPMLPressure; }
            set { _controlPMLPressure = value; }
        }

        public float ControlPMHPressure
        {
            get { return _controlPMHPressure; }
            set { _controlPMHPressure = value; }
        }

        /// <summary>
        /// 0代表关闭，1代表开启。
        /// </summary>
        public byte OpenCloseValves
        {
            get { return _openCloseValves; }
            private set { _openCloseValves = value; }
        }

        public float ControlValveVinL
        {
            get { return _controlValveVinL; }
            private set { _controlValveVinL = value; }
        }

        public float ControlValveVoutL
        {
            get { return _controlValveVoutL; }
            private set { _controlValveVoutL = value; }
        }

        public float ControlValveVinH
        {
            get { return _controlValveVinH; }
            private set { _controlValveVinH = value; }
        }

        public float ControlValveVoutH
        {
            get { return _controlValveVoutH; }
            private set { _controlValveVoutH = value; }
        }

        /// <summary>
        /// 气泵输出气压。
        /// </summary>
        public float PumpSourceOutput
        {
            get { return _pumpSourceOutput; }
            private set { _pumpSourceOutput = value; }
        }

        /// <summary>
        /// 气室输出气压。
        /// </summary>
        public float PistonOutput
        {
            get { return _pistonOutput; }
            private set { _pistonOutput = value; }
        }

        public float PumpSpeed
        {
            get { return _pumpSpeed; }
            private set { _pumpSpeed = value; }
        }

        public float PistonSpeed
        {
            get { return _pistonSpeed; }
            private set { _pistonSpeed = value; }
        }

        /// <summary>
        /// Layout from startIndex is two floats at 0 and 4, the valve byte at 8, then eight floats
        /// at 9, 13, 17 up to 37, which is why each later offset carries +1. The section therefore
        /// ends 41 bytes in, the same length TryParse skips. A null liveData leaves everything
        /// untouched.
        /// </summary>
        public static void Parse(CtrlInformationLiveData liveData, byte[] block, int startIndex)
        {
            if (liveData != null)
            {
                liveData.ControlPMLPressure = XBitConverter.ToSingle(block, startIndex + 0, false);
                liveData.ControlPMHPressure = XBitConverter.ToSingle(block, startIndex + 4, false);
                // Other code tests only bit 0 of this byte, through IsIsolationValveOn, so the
                // other bits do not affect that flag. Indexing block directly throws when the
                // offset is past the end, and TryParse catches that and reports failure.
                liveData.OpenCloseValves = block[startIndex + 8];
                liveData.ControlValveVinL = XBitConverter.ToSingle(block, startIndex + 8 + 1, false);
                liveData.ControlValveVoutL = XBitConverter.ToSingle(block, startIndex + 12 + 1, false);
                liveData.ControlValveVinH = XBitConverter.ToSingle(block, startIndex + 16 + 1, false);
                liveData.ControlValveVoutH = XBitConverter.ToSingle(block, startIndex + 20 + 1, false);
                liveData.PumpSourceOutput = XBitConverter.ToSingle(block, startIndex + 24 + 1, false);
                liveData.PistonOutput = XBitConverter.ToSingle(block, startIndex + 28 + 1, false);
                liveData.PumpSpeed = XBitConverter.ToSingle(block, startIndex + 32 + 1, false);
                liveData.PistonSpeed = XBitConverter.ToSingle(block, startIndex + 36 + 1, false);
            }
        }
    }
}
