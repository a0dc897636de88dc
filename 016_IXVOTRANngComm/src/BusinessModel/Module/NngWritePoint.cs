/*
 * Carries one calibration point to write for a module: reference and calibrated values as strings,
 * role, multi-range flag, and its PointIndex out of PointsCount. The index is not checked against
 * the count in this class.
 */
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngWritePoint
    {
        public int ModuleIndex { get; set; }
        public string RefValue { get; set; }
        public string CalValue { get; set; }
        public bool IsMultiRange { get; set; }
        public CalibrationRole Role { get; set; }
        public int PointsCount { get; set; }
        public int PointIndex { get; set; }
    }
}
