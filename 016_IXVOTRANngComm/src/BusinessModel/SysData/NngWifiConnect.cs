/*
 * A network name with its password.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngWifiConnect
    {
        public string Name { get; set; }
        public string Password { get; set; }
    }
}
