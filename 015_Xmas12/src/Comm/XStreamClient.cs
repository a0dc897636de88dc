using Xmas12.Comm.Client;

namespace Xmas12.Comm
{
    /// <summary>
    /// ICommClient over a readable and a writable stream (a socket, a pipe, a serial port's stream).
    /// </summary>
    public class XStreamClient : ICommClient
    {
        private Stream _In;
        private Stream _Out;
        private readonly object _ReadLock = new object();
        private Task<int> _Pending;
        private byte[] _PendingBuffer = new byte[4096];
        private int _Start, _Left;

        public XStreamClient(Stream input, Stream output)
        {
            _In = input;
            _Out = output;
        }

        protected XStreamClient()
        {
        }

        protected void SetStreams(Stream input, Stream output)
        {
            _In = input;
            _Out = output;
            _Pending = null;
            _Left = 0;
        }

        public virtual bool IsOpen => _In != null && _Out != null;

        public virtual bool Connect() => IsOpen;

        public virtual void Disconnect()
        {
            _In?.Dispose();
            if (!ReferenceEquals(_In, _Out)) _Out?.Dispose();
            _In = _Out = null;
            _Pending = null;
            _Left = 0;
        }

        public virtual void Write(byte[] buffer, int offset, int count)
        {
            if (!IsOpen) throw new InvalidOperationException("Not connected");
            _Out.Write(buffer, offset, count);
            _Out.Flush();
        }

        public virtual int Read(byte[] buffer, int offset, int count, int timeoutMs)
        {
            if (!IsOpen) throw new InvalidOperationException("Not connected");
            lock (_ReadLock)
            {
                if (_Left == 0)
                {
                    // A read that timed out stays pending and its bytes are handed out by the next call.
                    if (_Pending == null)
                        _Pending = _In.ReadAsync(_PendingBuffer, 0, _PendingBuffer.Length);
                    if (!_Pending.Wait(timeoutMs < 0 ? 0 : timeoutMs))
                        return 0;
                    int n = _Pending.Result;
                    _Pending = null;
                    if (n <= 0) throw new IOException("Stream closed");
                    _Start = 0;
                    _Left = n;
                }
                int c = Math.Min(count, _Left);
                Array.Copy(_PendingBuffer, _Start, buffer, offset, c);
                _Start += c;
                _Left -= c;
                return c;
            }
        }

        public virtual void DiscardInBuffer()
        {
            var tmp = new byte[256];
            while (Read(tmp, 0, tmp.Length, 0) > 0) { }
        }
    }
}
