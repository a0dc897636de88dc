/*
 * A list of disk strings, null until set.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngUDisks
    {
        public List<string> UDisks { get; set; }
    }
}
