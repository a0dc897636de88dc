/*
 * Finish, success and progress fields, plus flags for an open front door, over inflation range and
 * over work range, and the accumulato value with its unit text.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngCheckAccumulatoResult
    {
        public bool IsFinish { get; set; }
        public bool IsSuccess { get; set; }
        public int Progress { get; set; }
        public bool FrontDoorIsOpen { get; set; }
        public bool OverInflationRange { get; set; }
        public bool OverWorkRange { get; set; }
        public double AccumulatoValue { get; set; }
        public string UnitText { get; set; }
    }
}
