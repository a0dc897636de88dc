/*
 * An authorized flag with SN and Model strings.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngAuthorizationID
    {
        public bool IsAuthorized { get; set; }
        public string SN { get; set; }
        public string Model { get; set; }
    }
}
