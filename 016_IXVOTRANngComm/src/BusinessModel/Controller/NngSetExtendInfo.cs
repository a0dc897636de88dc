/*
 * Carries a list of string ids, created empty so that callers can append to it directly.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngSetExtendInfo
    {
        public List<string> ExtendInfoIds { get; set; } = new List<string>();
    }
}
