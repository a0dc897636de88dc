/*
 * Wraps a single integer brightness value.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngBrightness
    {
        public int BrightValue { get; set; }
    }
}
