/*
 * Outcome byte of a reply envelope: CreateError sets Error, and IsOK checks for Success.
 */
namespace Xmas12.Message.NNG.CommMsg.Enums
{
    public enum MsgStatus : byte
    {
        Success = 0,
        Error = 1,
    }
}
