/*
 * Gives the calibration point count for one module index and role.
 */
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngCalPointCount
    {
        public int ModuleIndex { get; set; }
        public CalibrationRole Role { get; set; }
        public int CalPointCount { get; set; }
    }
}
