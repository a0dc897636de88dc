using System.IO.Ports;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.Remote;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Xmas12.Message.NNG.Protocols;
using Xmas12.Message.NNG.Serialization;

namespace IXVOTRA.Tests
{
    /// <summary>
    /// The NngClient code path (ClientManager, RemoteAPI, the RS232 topic) against a test Rep and Pub
    /// listening on ConfigDefine's loopback URIs, as the back end does.
    /// </summary>
    [Collection("NngPorts")]
    public class NngClientTests
    {
        [Fact]
        public void RequestAndPublishedModelRoundTrip()
        {
            var rep = new Rep();
            Assert.Equal(0, rep.RepListen(ConfigDefine.RepTcpURI));
            rep.RegisterMessageHandler(MethodName.RemoteForward.ToString(), m =>
            {
                var req = m.GetNngModel<NngRemoteForwardRequest>();
                return new NngRemoteForwardResponse { IsSuccess = true, Data = $"{req.Address}:{req.Cmd}", ResponseData = "<ok>" };
            });
            rep.StartReceive();
            var pub = new Pub();
            Assert.Equal(0, pub.PubListen(ConfigDefine.SystemPubTcpURI));

            NngRS232 received = null;
            using var got = new ManualResetEventSlim();
            CommunicationAPI.UpdateRS232Event += (baud, bits, stop, parity, _) =>
            {
                received = new NngRS232 { BaudRate = baud, DataBits = bits, COMStopBits = stop, COMParity = parity };
                got.Set();
            };
            ClientManager.Initialize();

            string data = null, response = null;
            var deadline = DateTime.Now.AddSeconds(10);
            while (!RemoteAPI.Forward(7, "IDN?", out data, out response) && DateTime.Now < deadline) Thread.Sleep(200);
            Assert.Equal("7:IDN?", data);
            Assert.Equal("<ok>", response);

            var sent = new NngRS232 { BaudRate = 19200, DataBits = 7, COMStopBits = StopBits.Two, COMParity = Parity.Even };
            // A SUB socket only gets what is published after it has dialled and subscribed.
            while (!got.IsSet && DateTime.Now < deadline)
            {
                pub.PubSend(Topic.RS232.ToString(), sent, SerializeType.MsgPackCSharp);
                got.Wait(200);
            }
            Assert.NotNull(received);
            Assert.Equal(19200, received.BaudRate);
            Assert.Equal(7, received.DataBits);
            Assert.Equal(StopBits.Two, received.COMStopBits);
            Assert.Equal(Parity.Even, received.COMParity);
            rep.Close();
            pub.Close();
        }
    }
}
