/*
 * Gas control state: a pump assembly support flag, the doubles S1 and S2, VIn, VOut and Pump as
 * floats, on/off flags VVent, V1 to V6 and IV, and VExtVent as a float.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngGasControlInfo
    {
        public bool IsPumpAssemblySupport { get; set; }
        public double S1 { get; set; }
        public double S2 { get; set; }
        public float VIn { get; set; }
        public float VOut { get; set; }
        public float Pump { get; set; }
        public bool VVent { get; set; }
        public bool V1 { get; set; }
        public bool V2 { get; set; }
        public bool V3 { get; set; }
        public bool V4 { get; set; }
        public bool V5 { get; set; }
        public bool V6 { get; set; }
        public bool IV { get; set; }
        public float VExtVent { get; set; }
    }
}
