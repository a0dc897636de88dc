/*
 * Requesting socket: ReqDial connects, ReqSend sends one request envelope, and RepRecv then waits
 * for the reply and decodes it.
 */
using Xmas12.Message.NNG.CommMsg;
using Xmas12.Message.NNG.Common;
using Xmas12.Message.NNG.Serialization;

namespace Xmas12.Message.NNG.Protocols
{
    public class Req : NngSocketBase
    {
        public Req() : base(NngNative.nng_req0_open) { }

        public int ReqDial(string uri) => Dial(uri);

        public int ReqSend<T>(string methodName, T model, SerializeType serializeType)
        {
            return Send(NngCommMsg.Create(methodName, model, serializeType).ToBytes());
        }

        public int RepRecv(out NngCommMsg msg)
        {
            msg = null;
            int result = Receive(out var frame);
            // The frame is decoded only on success; on any other result, msg stays null.
            if (result == 0) msg = NngCommMsg.FromBytes(frame);
            return result;
        }
    }
}
