/*
 * Runs the NNG message layer over real sockets: request/reply for each serialization type, a dial
 * with no listener, and pub/sub topic dispatch over IPC. DialRep starts a replier with three
 * handlers and only then dials a requester with send and receive timeouts. One handler echoes a
 * changed model, one doubles an int and one throws. Call sends one request and waits for its
 * reply, and NngFunction.Check turns any nonzero NNG code into an exception. The test model gives
 * each serializer a string, an enum and a nested list to round-trip.
 */
using Xmas12.Message.NNG.CommMsg;
using Xmas12.Message.NNG.CommMsg.Enums;
using Xmas12.Message.NNG.Protocols;
using Xmas12.Message.NNG.Serialization;

namespace IXVOTRA.Tests
{
    /// <summary>
    /// Public settable properties let every serializer under test rebuild the model on the other
    /// side.
    /// </summary>
    public class NngTestModel
    {
        public string Name { get; set; }
        public NngTestKind Kind { get; set; }
        public List<NngTestItem> Items { get; set; }
    }

    public class NngTestItem
    {
        public double Value { get; set; }
    }

    /// <summary>
    /// The model is sent with a nonzero member, so a lost enum value would come back as None.
    /// </summary>
    public enum NngTestKind { None, Gauge, Absolute }

    public class NngMessageTests
    {
        /// <summary>
        /// The replier listens and starts receiving before the requester dials, so the first
        /// request finds a handler in place. The Rep is handed out but the tests discard it.
        /// </summary>
        private static Req DialRep(string listenUri, string dialUri, out Rep rep)
        {
            rep = new Rep();
            Assert.Equal(0, rep.RepListen(listenUri));
            // The echo handler appends an item whose value is the count before the add: one item
            // of 1.5 becomes [1.5, 1.0].
            rep.RegisterMessageHandler("Echo", m =>
            {
                var model = m.GetNngModel<NngTestModel>();
                model.Name += "!";
                model.Items.Add(new NngTestItem { Value = model.Items.Count });
                return model;
            });
            // The reply model here is a bare int, to check that primitives serialize as well as
            // classes.
            rep.RegisterMessageHandler("Twice", m => m.GetNngModel<int>() * 2);
            // A handler that throws must come back to the caller as an error reply, not a lost
            // request.
            rep.RegisterMessageHandler("Boom", m => throw new InvalidOperationException("boom"));
            rep.StartReceive();
            var req = new Req();
            Assert.Equal(0, req.ReqDial(dialUri));
            // Three seconds bounds each wait for a reply.
            Assert.Equal(0, req.SocketSetMS("recv-timeout", 3000));
            Assert.Equal(0, req.SocketSetMS("send-timeout", 1000));
            // -1 is NNG's infinite duration, so a pending request is not resent while its reply is
            // awaited.
            Assert.Equal(0, req.SocketSetMS("req:resend-time", -1));
            return req;
        }

        private static NngCommMsg Call<T>(Req req, string method, T model, SerializeType type)
        {
            // Check throws on a nonzero code, so a transport failure fails the test instead of
            // yielding a default reply.
            NngFunction.Check(req.ReqSend(method, model, type));
            NngFunction.Check(req.RepRecv(out var reply));
            return reply;
        }

        [Theory]
        [InlineData(SerializeType.MsgPackCSharp)]
        [InlineData(SerializeType.Binary)]
        [InlineData(SerializeType.Bin)]
        [InlineData(SerializeType.Text)]
        public void ReqRep_RoundTripsModelsPrimitivesAndErrors(SerializeType type)
        {
            // Each serialization type gets its own port (17401 plus the enum value), so the
            // theory's cases never share a listener.
            int port = 17401 + (int)type;
            var req = DialRep($"tcp://*:{port}", $"tcp://127.0.0.1:{port}", out _);

            var sent = new NngTestModel { Name = "pm", Kind = NngTestKind.Absolute, Items = new List<NngTestItem> { new NngTestItem { Value = 1.5 } } };
            var echoed = Call(req, "Echo", sent, type).GetNngModel<NngTestModel>();
            Assert.Equal("pm!", echoed.Name);
            Assert.Equal(NngTestKind.Absolute, echoed.Kind);
            Assert.Equal(new[] { 1.5, 1.0 }, echoed.Items.Select(i => i.Value));

            Assert.Equal(42, Call(req, "Twice", 21, type).GetNngModel<int>());

            // An unregistered method yields an error-status reply whose message names it, and that
            // reply carries no model.
            var unknown = Call(req, "NoSuchMethod", new object(), type);
            Assert.Equal(MsgStatus.Error, unknown.Status);
            Assert.Contains("NoSuchMethod", unknown.ErrorMessage);
            Assert.Null(unknown.GetNngModel<NngTestModel>());

            // The exception's message travels back to the caller in the error reply.
            var failed = Call(req, "Boom", new object(), type);
            Assert.Equal(MsgStatus.Error, failed.Status);
            Assert.Contains("boom", failed.ErrorMessage);
        }

        [Fact]
        public void ReqDial_WithoutServerFailsWithNngCode()
        {
            var req = new Req();
            // Nothing listens on 17499, so the dial returns a nonzero code, which Check turns into
            // NngException.
            Assert.NotEqual(0, req.ReqDial("tcp://127.0.0.1:17499"));
            Assert.Throws<Xmas12.Message.NNG.Common.NngException>(() => NngFunction.Check(req.ReqDial("tcp://127.0.0.1:17499")));
        }

        [Fact]
        public async Task PubSub_DeliversToTheExactTopicHandlerOverIpc()
        {
            // The IPC path is relative to the working directory of the test run.
            var uri = "ipc://./pipe/NngMessageTests";
            var pub = new Pub();
            Assert.Equal(0, pub.PubListen(uri));
            var sub = new Sub();
            Assert.Equal(0, sub.SubDial(uri));

            var received = new TaskCompletionSource<NngTestModel>();
            int wrongHandler = 0;
            // "Live" is a prefix of "LiveData"; its handler must never run, because dispatch goes
            // to the exact topic only.
            Assert.Equal(0, sub.Subscribe("Live", m => Interlocked.Increment(ref wrongHandler)));
            Assert.Equal(0, sub.Subscribe("LiveData", m => received.TrySetResult(m.GetNngModel<NngTestModel>())));
            sub.StartReceive();

            // Pub/sub drops messages sent before the subscriber is connected, so both messages are
            // sent again every 50 ms, up to 60 times (about three seconds).
            for (int i = 0; i < 60 && !received.Task.IsCompleted; i++)
            {
                // "Other" has no subscription and must reach neither handler.
                Assert.Equal(0, pub.PubSend("Other", 0, SerializeType.Binary));
                Assert.Equal(0, pub.PubSend("LiveData", new NngTestModel { Name = "live", Items = new List<NngTestItem>() }, SerializeType.Bin));
                Thread.Sleep(50);
            }
            Assert.True(received.Task.IsCompleted);
            Assert.Equal("live", (await received.Task).Name);
            Assert.Equal(0, wrongHandler);
        }
    }
}
