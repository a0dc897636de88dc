/*
 * Three ordered automatic zero states: none, in progress and done.
 */
namespace IXVOTRA.BLL.Controller.Enums
{
    public enum AutoZeroStatus
    {
        None = 0,

        Doing = 1,

        Done = 2,
    }
}
