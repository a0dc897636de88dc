/*
 * Lists six float currents, one for the pump and one for each named valve; an unset field reads as
 * 0 and cannot be told apart from a real zero reading.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngLiquidCurrentData
    {
        public float PumpCurrent { get; set; }
        public float IsolationValveCurrent { get; set; }
        public float LinValveCurrent { get; set; }
        public float LoutValveCurrent { get; set; }
        public float HinValveCurrent { get; set; }
        public float HoutValveCurrent { get; set; }
    }
}
