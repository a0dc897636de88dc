/*
 * Receives datagrams on a UDP port on one background thread. Each datagram goes to OnReceived with
 * a Session that sends replies to the datagram's source endpoint. Start binds the port once. Stop
 * closes the socket, which makes the pending Receive throw and so ends the loop.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Xmas12.Comm.Server
{
    /// <summary>UDP socket on a port; answers go to the datagram's sender.</summary>
    public class XUdpServer : XServer
    {
        private readonly int _Port;
        private UdpClient _Udp;

        public XUdpServer(IProtocol protocol, int port) : base(protocol)
        {
            _Port = port;
        }

        public override bool Start()
        {
            // If the port is already bound, Start does nothing and reports success.
            if (_Udp != null) return true;
            try
            {
                _Udp = new UdpClient(_Port);
            }
            catch (Exception ex)
            {
                Xmas12.Log.LogHelper.Error(ex.ToString());
                // _Udp stays null, so a later Start can try again.
                return false;
            }
            // The read thread keeps this socket even after Stop sets the field to null.
            var udp = _Udp;
            new Thread(() => ReadLoop(udp)) { IsBackground = true, Name = "XUdpServer" }.Start();
            return true;
        }

        public override void Stop()
        {
            _Udp?.Close();
            _Udp = null;
        }

        private void ReadLoop(UdpClient udp)
        {
            while (true)
            {
                // Receive overwrites this endpoint with the sender's address and port.
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try { data = udp.Receive(ref from); }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.ConnectionReset) { continue; }
                catch { return; }
                // A new Session is built for each datagram. Its endpoint-based equality still
                // makes datagrams from the same sender count as one peer.
                OnReceived(new Session(udp, from), data, data.Length);
            }
        }

        private class Session : IRemoteClient
        {
            private readonly UdpClient _Udp;
            private readonly IPEndPoint _To;
            public Session(UdpClient udp, IPEndPoint to) { _Udp = udp; _To = to; }

            // The datagram source is the peer's identity, so AsciiProtocol buffers per endpoint.
            public override bool Equals(object obj) => obj is Session s && s._To.Equals(_To);
            public override int GetHashCode() => _To.GetHashCode();

            public void Send(string text)
            {
                var b = Encoding.ASCII.GetBytes(text);
                try { _Udp.Send(b, b.Length, _To); } catch { }
            }
        }
    }
}
