/*
 * Lists calibration points with a date and a unit, both strings, and an IsOK flag; PointList
 * starts empty.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngCalPointList
    {
        public string CalDate { get; set; }
        public string UnitText { get; set; }
        public List<NngCalPoint> PointList { get; set; } = new List<NngCalPoint>();
        public bool IsOK { get; set; }
    }
}
