/*
 * Front door state: open flag, waiting seconds, execution stage and a progress number.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngFrontDoorInfo
    {
        public bool IsOpen { get; set; }
        public int OpenWaitingSeconds { get; set; }
        public FrontDoorExecuteStage ExecuteStage { get; set; }
        public int Progress { get; set; }
    }
}
