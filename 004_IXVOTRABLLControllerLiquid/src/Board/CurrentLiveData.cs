/*
 * Holds the eight current readings from the current section of a live-data frame: pump, isolation
 * valve, the four inlet and outlet valves, and two excitation currents. LiquidBoardLiveData keeps
 * one shared static instance, refills it through Parse for each frame of this type, and prints its
 * values in LiquidLiveDataToString.
 */
using Xmas12.DotNetEx;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    public class CurrentLiveData
    {

        /// <summary>
        /// The fields start at zero, so every reading is 0 until the first current frame has been
        /// parsed.
        /// </summary>
        private float _pumpCurrent;
        private float _isolationValveCurrent;
        private float _linValveCurrent;
        private float _loutValveCurrent;
        private float _hinValveCurrent;
        private float _houtValveCurrent;
        private float _pinExcitationCurrent;
        private float _pctlExcitationCurrent;

        public float PumpCurrent
        {
            get { return _pumpCurrent; }
            private set { _pumpCurrent = value; }
        }

        public float IsolationValveCurrent
        {
            get { return _isolationValveCurrent; }
            private set { _isolationValveCurrent = value; }
        }

        public float LinValveCurrent
        {
            get { return _linValveCurrent; }
            private set { _linValveCurrent = value; }
        }

        public float LoutValveCurrent
        {
            get { return _loutValveCurrent; }
            private set { _loutValveCurrent = value; }
        }

        public float HinValveCurrent
        {
            get { return _hinValveCurrent; }
            private set { _hinValveCurrent = value; }
        }

        public float HoutValveCurrent
        {
            get { return _houtValveCurrent; }
            private set { _houtValveCurrent = value; }
        }

        public float PinExcitationCurrent
        {
            get { return _pinExcitationCurrent; }
            private set { _pinExcitationCurrent = value; }
        }

        public float PctlExcitationCurrent
        {
            get { return _pctlExcitationCurrent; }
            private set { _pctlExcitationCurrent = value; }
        }

        /// <summary>
        /// Reads eight consecutive floats at offsets 0 to 28 from startIndex, 32 bytes in all,
        /// which matches the 32 that TryParse skips for this section. Values are assigned in order,
        /// so a read that fails partway leaves the earlier readings from the new frame and the
        /// later ones from the previous frame. A null liveData is ignored.
        /// </summary>
        public static void Parse(CurrentLiveData liveData, byte[] block, int startIndex)
        {
            if (liveData != null)
            {
                liveData.PumpCurrent = XBitConverter.ToSingle(block, startIndex + 0, false);
                liveData.IsolationValveCurrent = XBitConverter.ToSingle(block, startIndex + 4, false);
                liveData.LinValveCurrent = XBitConverter.ToSingle(block, startIndex + 8, false);
                liveData.LoutValveCurrent = XBitConverter.ToSingle(block, startIndex + 12, false);
                liveData.HinValveCurrent = XBitConverter.ToSingle(block, startIndex + 16, false);
                liveData.HoutValveCurrent = XBitConverter.ToSingle(block, startIndex + 20, false);
                liveData.PinExcitationCurrent = XBitConverter.ToSingle(block, startIndex + 24, false);
                liveData.PctlExcitationCurrent = XBitConverter.ToSingle(block, startIndex + 28, false);
            }
        }
    }
}
