namespace Xmas12.Comm.Server
{
    /// <summary>
    /// Turns the bytes a server receives from one client into requests; answers go back through
    /// the client.
    /// </summary>
    public interface IProtocol
    {
        void Receive(IRemoteClient client, byte[] data, int count);
    }

    /// <summary>The peer a server received data from.</summary>
    public interface IRemoteClient
    {
        void Send(string text);
    }

    /// <summary>Base of the servers: received data goes to Protocol (ignored while it is null).</summary>
    public abstract class XServer
    {
        protected XServer(IProtocol protocol)
        {
            Protocol = protocol;
        }

        public IProtocol Protocol { get; set; }

        public abstract bool Start();

        public abstract void Stop();

        protected void OnReceived(IRemoteClient client, byte[] data, int count)
        {
            try
            {
                Protocol?.Receive(client, data, count);
            }
            catch (Exception ex)
            {
                Xmas12.Log.LogHelper.Error(ex.ToString());
            }
        }
    }
}
