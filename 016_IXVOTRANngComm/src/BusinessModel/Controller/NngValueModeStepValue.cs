/*
 * Pairs a step size with the id of the pressure unit it is expressed in.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngValueModeStepValue
    {
        public double StepValue { get; set; }
        public int PressureUnitId { get; set; }
    }
}
