namespace Xmas12.Comm.Client
{
    /// <summary>
    /// A byte link to a device (serial port, stream pair). Dispatchers lock on the client while
    /// they write a request and read its answer.
    /// </summary>
    public interface ICommClient
    {
        bool IsOpen { get; }
        bool Connect();
        void Disconnect();
        void Write(byte[] buffer, int offset, int count);
        /// <summary>Reads up to count bytes; returns 0 when nothing arrives within timeoutMs.</summary>
        int Read(byte[] buffer, int offset, int count, int timeoutMs);
        void DiscardInBuffer();
    }
}
