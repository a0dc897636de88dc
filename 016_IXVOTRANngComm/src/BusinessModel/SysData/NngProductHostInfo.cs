/*
 * Describes the host: name, model, SN, tag, factory name, board and product IDs, control pressure
 * range and firmware version as strings, with the medium as a PressureMedium enum value.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngProductHostInfo
    {
        public string Name { get; set; }
        public string Model { get; set; }
        public string SN { get; set; }
        public string Tag { get; set; }
        public string FactoryName { get; set; }
        public string BoardID { get; set; }
        public string ProductID { get; set; }
        public PressureMedium Medium { get; set; }
        public string ControlPressureRange { get; set; }
        public string FirmwareVersion { get; set; }
    }
}
