/*
 * Runs a serial-port server. Start opens the port and starts a background thread that polls it
 * with 100 ms reads and passes each non-empty chunk to the protocol. The same object is the
 * IRemoteClient the protocol replies through, writing ASCII text back on the port. _Running is the
 * stop signal shared by both threads: Stop clears it, waits up to 500 ms for the loop, then closes
 * the port.
 */
using System.IO.Ports;
using System.Text;
using Xmas12.Comm.Client;

namespace Xmas12.Comm.Server
{
    /// <summary>Serial port server: received bytes go to Protocol, answers are written back on the port.</summary>
    public class XSerialServer : XServer, IRemoteClient
    {
        private Thread _Thread;
        private volatile bool _Running;

        public XSerialServer(IProtocol protocol, string portName, int baudRate, int dataBits, StopBits stopBits, Parity parity)
            : base(protocol)
        {
            SerialClient = new XSerialClient(portName, baudRate, dataBits, stopBits, parity);
        }

        public XSerialClient SerialClient { get; }

        public override bool Start()
        {
            // A second Start on a running server does nothing and reports success.
            if (_Running) return true;
            if (!SerialClient.Connect()) return false;
            _Running = true;
            _Thread = new Thread(ReadLoop) { IsBackground = true, Name = "XSerialServer" };
            _Thread.Start();
            // Mono's exit waits for a thread that reads the port: the port closes first.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
            return true;
        }

        public override void Stop()
        {
            _Running = false;
            // The wait is bounded; the 100 ms read timeout lets the loop notice the cleared flag
            // within about one read.
            _Thread?.Join(500);
            _Thread = null;
            SerialClient.Disconnect();
        }

        private void ReadLoop()
        {
            var buf = new byte[1024];
            while (_Running)
            {
                int n;
                try { n = SerialClient.Read(buf, 0, buf.Length, 100); }
                catch { if (_Running) Thread.Sleep(100); continue; }
                // buf is reused by the next read, so the bytes passed on are valid only during the
                // call.
                if (n > 0) OnReceived(this, buf, n);
            }
        }

        void IRemoteClient.Send(string text)
        {
            var b = Encoding.ASCII.GetBytes(text);
            // Write failures are dropped, so a reply can be lost without notice.
            try { SerialClient.Write(b, 0, b.Length); } catch { }
        }
    }
}
