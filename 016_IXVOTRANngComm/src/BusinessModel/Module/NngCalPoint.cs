/*
 * Represents one calibration point, with the reference and calibrated values both kept as strings.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngCalPoint
    {
        public string RefValue { get; set; }
        public string CalValue { get; set; }
    }
}
