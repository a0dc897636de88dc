/*
 * Identifies a module for calibration by its index, calibration role and multi-range flag.
 */
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngCalModule
    {
        public int ModuleIndex { get; set; }
        public CalibrationRole Role { get; set; }
        public bool IsMultiRange { get; set; }
    }
}
