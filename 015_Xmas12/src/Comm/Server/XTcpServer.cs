/*
 * Accepts TCP connections on the given port on every local interface and hands each chunk of bytes
 * a connection delivers to the base class's OnReceived, along with a per-connection Session that
 * writes replies back as ASCII. Start opens the listener and runs one background accept thread.
 * Each accepted client joins the shared _Clients list and gets its own background reading thread.
 * That thread removes and closes the client when the peer ends the stream or a read fails. Stop
 * closes the listener, which ends the accept loop, and then closes every client still listed.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Xmas12.Comm.Server
{
    /// <summary>TCP listener on a port; each connection reads in its own thread.</summary>
    public class XTcpServer : XServer
    {
        private readonly int _Port;
        private TcpListener _Listener;
        private readonly List<TcpClient> _Clients = new List<TcpClient>();

        public XTcpServer(IProtocol protocol, int port) : base(protocol)
        {
            _Port = port;
        }

        public override bool Start()
        {
            // If a listener is already running, Start does nothing and reports success.
            if (_Listener != null) return true;
            try
            {
                _Listener = new TcpListener(IPAddress.Any, _Port);
                _Listener.Start();
            }
            catch (Exception ex)
            {
                Xmas12.Log.LogHelper.Error(ex.ToString());
                // The field is left null so that a later Start can try again.
                _Listener = null;
                return false;
            }
            // The accept thread keeps the listener it was started with, even after Stop sets the
            // field to null.
            var listener = _Listener;
            new Thread(() => AcceptLoop(listener)) { IsBackground = true, Name = "XTcpServer" }.Start();
            return true;
        }

        public override void Stop()
        {
            _Listener?.Stop();
            _Listener = null;
            lock (_Clients)
            {
                foreach (var c in _Clients) c.Close();
                _Clients.Clear();
            }
        }

        private void AcceptLoop(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                // AcceptTcpClient throws once the listener is stopped; returning from the catch
                // ends this thread.
                try { client = listener.AcceptTcpClient(); }
                catch { return; }
                // _Clients is shared by the accept thread, every read thread and Stop, so each
                // change to it takes the lock.
                lock (_Clients) _Clients.Add(client);
                new Thread(() => ReadLoop(client)) { IsBackground = true }.Start();
            }
        }

        private void ReadLoop(TcpClient client)
        {
            // The Session is created once per connection, so OnReceived gets the same object for
            // every chunk from that peer.
            var session = new Session(client);
            var buf = new byte[4096];
            try
            {
                var stream = client.GetStream();
                int n;
                // Read returns 0 when the peer closes the connection, which ends the loop. Only
                // the first n bytes of the reused buffer are passed on.
                while ((n = stream.Read(buf, 0, buf.Length)) > 0)
                    OnReceived(session, buf, n);
            }
            catch { }
            finally
            {
                lock (_Clients) _Clients.Remove(client);
                client.Close();
            }
        }

        private class Session : IRemoteClient
        {
            private readonly TcpClient _Client;
            public Session(TcpClient client) { _Client = client; }

            public void Send(string text)
            {
                var b = Encoding.ASCII.GetBytes(text);
                try { _Client.GetStream().Write(b, 0, b.Length); } catch { }
            }
        }
    }
}
