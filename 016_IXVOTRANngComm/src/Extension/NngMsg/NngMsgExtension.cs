using Xmas12.Message.NNG.CommMsg;

namespace IXVOTRA.NngComm.Extension.NngMsg
{
    public static class NngMsgExtension
    {
        /// <summary>
        /// Wraps an exception as an error reply, so GetNngModel on it returns the model's default.
        /// </summary>
        public static NngCommMsg ToErrorMessage(this Exception ex)
        {
            return NngCommMsg.CreateError(string.Empty, ex.Message);
        }
    }
}
