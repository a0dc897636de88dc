/*
 * Describes an accumulator reading with its unit as an id and as text, check date and time as
 * strings, and two bound pairs, working and inflation, each with a matching over-range flag. The
 * flags are stored values and are not computed from the bounds here.
 */
namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngAccumulatoInfo
    {
        public double AccumulatoValue { get; set; }
        public int PUnitId { get; set; }
        public string PUnitText { get; set; }
        public string CheckDate { get; set; }
        public string CheckTime { get; set; }
        public bool OverInflationRange { get; set; }
        public bool OverWorkRange { get; set; }
        public double AccumulatoWorking_Lower { get; set; }
        public double AccumulatoWorking_Upper { get; set; }
        public double AccumulatoInflation_Lower { get; set; }
        public double AccumulatoInflation_Upper { get; set; }
    }
}
