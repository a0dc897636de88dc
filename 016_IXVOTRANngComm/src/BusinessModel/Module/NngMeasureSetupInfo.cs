/*
 * Gathers measurement setup: the modules offered, unit, resolution, range text and decimals, plus
 * filter and stability settings. The module list and the filter and stability objects are created
 * on construction, so each is non-null until reassigned.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngMeasureSetupInfo
    {
        public List<NngMeasureSetupInfoModule> Modules { get; set; } = new List<NngMeasureSetupInfoModule>();
        public int UnitId { get; set; }
        public string UnitText { get; set; }
        public int Resolution { get; set; }
        public string RangeText { get; set; }
        public int Decimals { get; set; }
        public NngFilter Filter { get; set; } = new NngFilter();
        public NngMeasureStability Stability { get; set; } = new NngMeasureStability();
    }
}
