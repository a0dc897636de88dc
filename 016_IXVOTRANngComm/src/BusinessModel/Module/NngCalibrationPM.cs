/*
 * Describes one calibratable module: its BoardPMType, index and Id, range text (property spelled
 * InnerRangText), unit, Lrv and Urv bounds, inner PressureType, and multi-range and inner-module
 * flags. NngCalibrationPMs collects these entries in a list.
 */
using IXVOTRA.Common.Enum;
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngCalibrationPM
    {
        public BoardPMType PMType { get; set; }
        public int ModuleIndex { get; set; }
        public string Id { get; set; }
        public string InnerRangText { get; set; }
        public string UnitText { get; set; }
        public int UnitID { get; set; }
        public double Lrv { get; set; }
        public double Urv { get; set; }
        public PressureType InnerPType { get; set; }
        public bool IsMultiRange { get; set; }
        public bool IsInnerModule { get; set; }
    }
}
