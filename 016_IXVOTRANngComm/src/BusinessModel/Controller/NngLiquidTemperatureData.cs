/*
 * Wraps a single float board temperature so that it can be nested and null-checked.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngLiquidTemperatureData
    {
        public float CtrlBoardTemperature { get; set; }
    }
}
