/*
 * Describes one module: index, PressureType, online, multirange and stability flags, the SN and
 * Version strings, the current pressure as number and text (spelled PressurValue), range text with
 * URV and LRV, and a list of ranges. MeasureSetupInfo and Ranges are created on construction, so a
 * fresh instance already holds an empty setup and an empty range list.
 */
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngModuleInfo
    {
        public int ModuleIndex { get; set; }
        public PressureType PressureType { get; set; }
        public bool IsOnline { get; set; }
        public string SN { get; set; }
        public string Version { get; set; }
        public bool IsMultirange { get; set; }
        public bool IsStabled { get; set; }
        public double PressurValue { get; set; }
        public string PressurValueText { get; set; }
        public NngMeasureSetupInfo MeasureSetupInfo { get; set; } = new NngMeasureSetupInfo();
        public string RangeText { get; set; }
        public double URV { get; set; }
        public double LRV { get; set; }
        public List<NngModuleRange> Ranges { get; set; } = new List<NngModuleRange>();
    }
}
