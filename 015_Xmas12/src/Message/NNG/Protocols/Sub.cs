/*
 * Subscribing socket: Subscribe records one handler per topic and registers that topic with NNG.
 * StartReceive then dispatches each arriving frame on the receive thread.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using Xmas12.Log;
using Xmas12.Message.NNG.CommMsg;
using Xmas12.Message.NNG.Common;

namespace Xmas12.Message.NNG.Protocols
{
    /// <summary>
    /// Subscriber: NNG filters on the topic prefix, and each message goes to the handler of its
    /// exact topic.
    /// </summary>
    public class Sub : NngSocketBase
    {
        private readonly ConcurrentDictionary<string, Action<NngPubSubCommMsg>> _handlers = new ConcurrentDictionary<string, Action<NngPubSubCommMsg>>();

        public Sub() : base(NngNative.nng_sub0_open) { }

        public int SubDial(string uri) => Dial(uri);

        public int Subscribe(string topic, Action<NngPubSubCommMsg> handler)
        {
            _handlers[topic] = handler;
            // NNG matches the subscription as a frame prefix, so subscribing "ab" also lets "abc"
            // frames through. ReceiveOne then drops those frames unless "abc" has its own handler.
            return SetOption("sub:subscribe", Encoding.UTF8.GetBytes(topic));
        }

        public void StartReceive() => StartReceiveLoop();

        protected override void ReceiveOne(byte[] frame)
        {
            try
            {
                var msg = NngPubSubCommMsg.FromBytes(frame);
                if (_handlers.TryGetValue(msg.Topic, out var handler)) handler(msg);
            }
            catch (Exception ex)
            {
                // Catching here stops one bad frame or failing handler from ending the receive
                // thread.
                LogHelper.Error(ex);
            }
        }
    }
}
