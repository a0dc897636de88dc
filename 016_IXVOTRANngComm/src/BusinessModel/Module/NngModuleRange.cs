/*
 * Represents one range entry as range text with its accuracy, both strings.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngModuleRange
    {
        public string RangeText { get; set; }
        public string Accuracy { get; set; }
    }
}
