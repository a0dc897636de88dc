/*
 * Control working patterns; AlwaysOnWithExHaust is Custom + 1, which is 3.
 */
namespace IXVOTRA.Common.Enum
{
    public enum ControlWorkingPattern
    {
        Fast = 0,
        Standard = 1,
        Custom = 2,
        AlwaysOnWithExHaust = Custom + 1
    }
}
