namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngProductAuthorizationInfo
    {
    }
}
