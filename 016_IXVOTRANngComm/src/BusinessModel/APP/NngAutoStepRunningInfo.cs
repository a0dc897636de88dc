/*
 * Progress of a running auto-step sequence: state, point and cycle positions with their counts, a
 * direction flag, and next and previous point texts, which start empty.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel.APP
{
    public class NngAutoStepRunningInfo
    {
        public AutoStepRunningState RunningState { get; set; }
        public int PointIndex { get; set; }
        public int PointCount { get; set; }
        public int CyclesIndex { get; set; }
        public int CyclesCount { get; set; }
        public bool IsUpProcess { get; set; }
        public string NextPoint { get; set; } = string.Empty;
        public string PreviousPoint { get; set; } = string.Empty;
    }
}
