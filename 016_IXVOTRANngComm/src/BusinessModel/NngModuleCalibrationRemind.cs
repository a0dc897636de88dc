/*
 * Groups the inner, exter and ATM module remind times, each starting as its own new NngRemindTime
 * rather than null.
 */
namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngModuleCalibrationRemind
    {
        public NngRemindTime InnerModuleRemindTime { get; set; } = new NngRemindTime();
        public NngRemindTime ExterModuleRemindTime { get; set; } = new NngRemindTime();
        public NngRemindTime ATMModuleRemindTime { get; set; } = new NngRemindTime();
    }
}
