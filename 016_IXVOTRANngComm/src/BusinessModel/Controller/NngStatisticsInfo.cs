/*
 * Holds five summary statistics as doubles; none is computed here, so PeakToPeak is not tied to
 * MaxValue minus MinValue.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngStatisticsInfo
    {
        public double MaxValue { get; set; }
        public double MinValue { get; set; }
        public double AverageValue { get; set; }
        public double ChangeRate { get; set; }
        public double PeakToPeak { get; set; }
    }
}
