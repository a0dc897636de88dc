/*
 * Range text and accuracy, both kept as strings.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngProductPMRange
    {
        public string RangeText { get; set; }
        public string Accuracy { get; set; }
    }
}
