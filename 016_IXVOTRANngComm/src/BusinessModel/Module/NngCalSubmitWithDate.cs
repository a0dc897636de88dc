/*
 * Identifies a module by index, role and multi-range flag, as NngCalModule does, and adds a date
 * held as a string.
 */
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngCalSubmitWithDate
    {
        public int ModuleIndex { get; set; }
        public CalibrationRole Role { get; set; }
        public string Date { get; set; }
        public bool IsMultiRange { get; set; }
    }
}
