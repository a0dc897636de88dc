/*
 * Flags whether the volume type is fixed and gives the volume as an int.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngVolumeOption
    {
        public bool VolumeTypeIsFixed { get; set; }
        public int VolumeML { get; set; }
    }
}
