/*
 * Finish and success flags with an integer progress value.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngAuxiliaryLiquidSuctionResut
    {
        public bool IsFinish { get; set; }
        public bool IsSuccess { get; set; }
        public int Progress { get; set; }
    }
}
