/*
 * Connection states: Unkown is -1, discovery and initialization are 0 and 1, and running states
 * are numbered 10 to 13.
 */
namespace IXVOTRA.BLL.Controller.Enums
{
    public enum BoardConnectionStatus
    {
        Unkown = -1,

        Discovered = 0,
        Initialized = 1,

        RunningWithStarted = 10,
        RunningWithSuspend = 11,
        RunningWithStopped = 12,

        RunningWithoutDiscovered = 13
    }
}
