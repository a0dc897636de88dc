using System.Text;
using Xmas12.Comm.Server;

namespace Xmas12.Protocols.Scpi
{
    /// <summary>A command line received from a client, answered through Client.</summary>
    public interface IRequest
    {
        string Message { get; }
        IRemoteClient Client { get; }
    }

    internal class Request : IRequest
    {
        public Request(string message, IRemoteClient client)
        {
            Message = message;
            Client = client;
        }

        public string Message { get; }
        public IRemoteClient Client { get; }
    }

    /// <summary>
    /// Line protocol: bytes from each client are cut at '\n' (a trailing '\r' is dropped); the
    /// non-empty lines of one receive are handed on together.
    /// </summary>
    public class AsciiProtocol : IProtocol
    {
        private readonly Action<List<IRequest>> _OnRequests;
        private readonly Dictionary<IRemoteClient, StringBuilder> _ValueBuffers = new Dictionary<IRemoteClient, StringBuilder>();

        public AsciiProtocol(Action<List<IRequest>> onRequests)
        {
            _OnRequests = onRequests;
        }

        public void Receive(IRemoteClient client, byte[] data, int count)
        {
            var requests = new List<IRequest>();
            lock (_ValueBuffers)
            {
                // UDP sessions are new objects per datagram but equal per endpoint.
                if (!_ValueBuffers.TryGetValue(client, out var sb))
                    _ValueBuffers[client] = sb = new StringBuilder();
                sb.Append(Encoding.ASCII.GetString(data, 0, count));
                var text = sb.ToString();
                int nl;
                while ((nl = text.IndexOf('\n')) >= 0)
                {
                    var line = text.Substring(0, nl).TrimEnd('\r');
                    text = text.Substring(nl + 1);
                    if (line.Trim().Length > 0)
                        requests.Add(new Request(line, client));
                }
                sb.Clear().Append(text);
                if (text.Length == 0) _ValueBuffers.Remove(client);
            }
            if (requests.Count > 0)
                _OnRequests?.Invoke(requests);
        }
    }
}
