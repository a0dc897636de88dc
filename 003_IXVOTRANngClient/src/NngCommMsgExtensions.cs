using Xmas12.Message.NNG.CommMsg;
using Xmas12.Message.NNG.CommMsg.Enums;

namespace IXVOTRA.NngClient
{
    static class NngCommMsgExtensions
    {
        extension(NngCommMsg msg)
        {
            /// <summary>
            /// The back end answered the request without an error.
            /// </summary>
            public bool IsOK => msg.Status == MsgStatus.Success;
        }
    }
}
