/*
 * Represents one module choice within NngMeasureSetupInfo: its BoardPMType, RangeId, a selected
 * flag, unit text (property spelled UnitTex) and double module bounds.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngMeasureSetupInfoModule
    {
        public BoardPMType PMType { get; set; }
        public string RangeId { get; set; }
        public bool Selected { get; set; }
        public string UnitTex { get; set; }
        public double ModuleLRV { get; set; }
        public double ModuleURV { get; set; }
    }
}
