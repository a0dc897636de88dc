/*
 * Joins host info, controller info and module list; all three start as new empty objects, so none
 * is null by default.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngProductInfo
    {
        public NngProductHostInfo Host { get; set; } = new NngProductHostInfo();
        public NngProductControllerInfo Controller { get; set; } = new NngProductControllerInfo();
        public List<NngProductPM> Modules { get; set; } = new List<NngProductPM>();
    }
}
