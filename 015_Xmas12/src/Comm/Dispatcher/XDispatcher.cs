using Xmas12.Comm.Client;
using Xmas12.Protocols;

namespace Xmas12.Comm.Dispatcher
{
    /// <summary>
    /// Request/answer exchange over an ICommClient. One exchange at a time per client: the lock is
    /// the client itself, shared by every dispatcher on the same link.
    /// </summary>
    public abstract class XDispatcher
    {
        public const int DefaultTimeoutMs = 500;

        protected XDispatcher(ICommClient client)
        {
            Client = client;
        }

        public ICommClient Client { get; }

        /// <summary>Sends request and returns the matching answer, or null on timeout/error.</summary>
        protected ITelegram Exchange(ITelegram request, int timeoutMs, Func<byte[], int, ITelegram> tryReadAnswer)
        {
            if (request == null || Client == null) return null;
            lock (Client)
            {
                try
                {
                    if (!Client.IsOpen && !Client.Connect()) return null;
                    Client.DiscardInBuffer();
                    var tx = request.Telegram;
                    Client.Write(tx, 0, tx.Length);

                    var buf = new byte[1024];
                    int count = 0;
                    var deadline = Environment.TickCount + timeoutMs;
                    while (true)
                    {
                        int left = deadline - Environment.TickCount;
                        if (left <= 0) return null;
                        if (count == buf.Length) Array.Resize(ref buf, buf.Length * 2);
                        int n = Client.Read(buf, count, buf.Length - count, left);
                        if (n <= 0) continue;
                        count += n;
                        var answer = tryReadAnswer(buf, count);
                        if (answer != null) return answer;
                    }
                }
                catch (Exception ex)
                {
                    Xmas12.Log.LogHelper.Error(ex.ToString());
                    return null;
                }
            }
        }
    }
}
