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
        // A reader thread of its own fills the chunks, so a read never waits on the thread pool.
        private System.Collections.Concurrent.BlockingCollection<byte[]> _Chunks;
        private byte[] _PendingBuffer = new byte[0];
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
            _Chunks = null;
            _Left = 0;
        }

        public virtual bool IsOpen => _In != null && _Out != null;

        public virtual bool Connect() => IsOpen;

        public virtual void Disconnect()
        {
            _In?.Dispose();
            if (!ReferenceEquals(_In, _Out)) _Out?.Dispose();
            _In = _Out = null;
            _Chunks = null;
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
                    if (_Chunks == null) StartReader();
                    if (!_Chunks.TryTake(out var chunk, timeoutMs < 0 ? 0 : timeoutMs))
                        return 0;
                    if (chunk.Length == 0) throw new IOException("Stream closed");
                    _PendingBuffer = chunk;
                    _Start = 0;
                    _Left = chunk.Length;
                }
                int c = Math.Min(count, _Left);
                Array.Copy(_PendingBuffer, _Start, buffer, offset, c);
                _Start += c;
                _Left -= c;
                return c;
            }
        }

        private void StartReader()
        {
            var chunks = _Chunks = new System.Collections.Concurrent.BlockingCollection<byte[]>();
            var input = _In;
            new Thread(() =>
            {
                var buf = new byte[4096];
                try
                {
                    int n;
                    while ((n = input.Read(buf, 0, buf.Length)) > 0)
                        chunks.Add(buf.Take(n).ToArray());
                }
                catch (Exception) { }
                chunks.Add(new byte[0]);
            }) { IsBackground = true, Name = "XStreamClient reader" }.Start();
        }

        public virtual void DiscardInBuffer()
        {
            var tmp = new byte[256];
            while (Read(tmp, 0, tmp.Length, 0) > 0) { }
        }
    }
}
