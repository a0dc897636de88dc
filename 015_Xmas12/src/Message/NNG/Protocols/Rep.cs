/*
 * Answers requests from Req sockets. After RepListen and StartReceive, the receive thread decodes
 * each frame as an NngCommMsg, finds the handler by its MethodName and sends back one reply frame.
 * Handlers can be registered at any time, because the table is a concurrent dictionary read from
 * that thread.
 */
using System;
using System.Collections.Concurrent;
using Xmas12.Log;
using Xmas12.Message.NNG.CommMsg;
using Xmas12.Message.NNG.Common;

namespace Xmas12.Message.NNG.Protocols
{
    /// <summary>
    /// Reply server: each request goes to the handler registered under its method name, and the
    /// handler's return value is the reply. Unknown methods and handler exceptions get an error reply.
    /// </summary>
    public class Rep : NngSocketBase
    {
        private readonly ConcurrentDictionary<string, Func<NngCommMsg, object>> _handlers = new ConcurrentDictionary<string, Func<NngCommMsg, object>>();

        public Rep() : base(NngNative.nng_rep0_open) { }

        public int RepListen(string uri) => Listen(uri);

        public void RegisterMessageHandler(string methodName, Func<NngCommMsg, object> handler)
        {
            // A later registration under the same name replaces the earlier handler.
            _handlers[methodName] = handler;
        }

        public void StartReceive() => StartReceiveLoop();

        protected override void ReceiveOne(byte[] frame)
        {
            // Every request gets exactly one reply, error envelopes included, because a rep socket
            // expects a send after each receive.
            int result = Send(Handle(frame).ToBytes());
            if (result != 0) LogHelper.Warn($"Rep reply failed: {NngNative.StrError(result)}");
        }

        private NngCommMsg Handle(byte[] frame)
        {
            NngCommMsg request = null;
            try
            {
                request = NngCommMsg.FromBytes(frame);
                // The null check comes first because ConcurrentDictionary throws on a null key.
                if (request.MethodName == null || !_handlers.TryGetValue(request.MethodName, out var handler))
                {
                    LogHelper.Warn($"Rep: no handler for method '{request.MethodName}'");
                    return NngCommMsg.CreateError(request.MethodName, $"Unknown method: {request.MethodName}");
                }
                var reply = handler(request);
                // A handler may return a ready NngCommMsg, such as one from CreateError, which is
                // sent as is; any other value is encoded with the request's own SerializeType.
                return reply as NngCommMsg ?? NngCommMsg.Create(request.MethodName, reply, request.SerializeType);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                // request is still null when the frame itself could not be decoded, so that error
                // reply has no method name.
                return NngCommMsg.CreateError(request?.MethodName, ex.Message);
            }
        }
    }
}
