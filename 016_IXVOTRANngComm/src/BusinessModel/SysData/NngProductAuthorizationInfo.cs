/*
 * Password and prompt flags, plus the integer MinUnauthorizedToPrompt.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngProductAuthorizationInfo
    {
        public bool IsNeedPassword { get; set; }
        public bool IsNeedPrompt { get; set; }
        public int MinUnauthorizedToPrompt { get; set; }
    }
}
