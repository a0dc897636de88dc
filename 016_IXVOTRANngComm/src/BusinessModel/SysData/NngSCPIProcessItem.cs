/*
 * Pairs a process item with a calibration role.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngSCPIProcessItem
    {
        public ProcessItem Item { get; set; }
        public NngCalibrationRole Role { get; set; }
    }
}
