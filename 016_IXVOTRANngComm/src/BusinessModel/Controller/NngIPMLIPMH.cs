/*
 * Holds two parallel sets of values, each an online flag plus a maximum absolute value stored
 * twice, plain and in a _KPa field; nothing keeps the two in step.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngIPMLIPMH
    {
        public bool IPMH_IsOnline { get; set; }
        public double IPMH_MaxAbsValue { get; set; }
        public double IPMH_MaxAbsValue_KPa { get; set; }
        public bool IPML_IsOnline { get; set; }
        public double IPML_MaxAbsValue { get; set; }
        public double IPML_MaxAbsValue_KPa { get; set; }
    }
}
