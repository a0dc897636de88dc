/*
 * A current language string with a flag to update the UI.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngLanguage
    {
        public string CurrentLanguage { get; set; }
        public bool IsUpdateUI { get; set; }
    }
}
