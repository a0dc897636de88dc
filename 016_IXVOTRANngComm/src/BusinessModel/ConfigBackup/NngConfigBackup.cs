/*
 * A config backup entry: a name and a password role.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel.ConfigBackup
{
    public class NngConfigBackup
    {
        public string Name { get; set; }
        public PasswordRole Role { get; set; }
    }
}
