/*
 * Flags for home screen, screen locked and UI update.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngScreenState
    {
        public bool IsHomeScreen { get; set; }
        public bool IsScreenLocked { get; set; }
        public bool IsUpdateUI { get; set; }
    }
}
