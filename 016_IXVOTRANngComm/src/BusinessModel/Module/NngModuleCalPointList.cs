/*
 * Lists calibration points as plain strings, with a unit and low and high doubles; PointList
 * starts empty.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngModuleCalPointList
    {
        public string UnitText { get; set; }
        public double Low { get; set; }
        public double High { get; set; }
        public List<string> PointList { get; set; } = new List<string>();
        public bool IsOK { get; set; }
    }
}
