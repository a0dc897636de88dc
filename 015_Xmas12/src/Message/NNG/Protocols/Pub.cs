/*
 * Publishing socket: PubListen binds an address, and PubSend serializes a model into a topic frame
 * and sends it, returning NNG's result code.
 */
using Xmas12.Message.NNG.CommMsg;
using Xmas12.Message.NNG.Common;
using Xmas12.Message.NNG.Serialization;

namespace Xmas12.Message.NNG.Protocols
{
    public class Pub : NngSocketBase
    {
        public Pub() : base(NngNative.nng_pub0_open) { }

        public int PubListen(string uri) => Listen(uri);

        public int PubSend<T>(string topic, T model, SerializeType serializeType)
        {
            return Send(NngPubSubCommMsg.Create(topic, model, serializeType).ToBytes());
        }
    }
}
