/*
 * A range's text and accuracy, both kept as strings.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngPMRangeInfo
    {
        public string RangeText { get; set; }
        public string Accuracy { get; set; }
    }
}
