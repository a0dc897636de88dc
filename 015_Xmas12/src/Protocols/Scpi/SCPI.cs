using System.Collections.Concurrent;

namespace Xmas12.Protocols.Scpi
{
    /// <summary>
    /// Hook run before the registered commands. Returns true when it took the command; handled
    /// false then leaves the answer to the registered command.
    /// </summary>
    public delegate bool ProcessCommandHandle(string message, IRequest request, out bool handled);

    /// <summary>
    /// SCPI engine: requests are queued and run one by one on a worker thread, first through the
    /// process-command hook, then through the commands registered by header (case-insensitive,
    /// e.g. "*IDN?"). An unknown header is answered with the SCPI error -113.
    /// </summary>
    public class SCPI
    {
        public const string Terminator = "\n";
        public const string UndefinedHeaderError = "-113,\"Undefined header\"";

        private readonly BlockingCollection<IRequest> _Queue = new BlockingCollection<IRequest>();
        private readonly Dictionary<string, Func<string, IRequest, string>> _Commands = new Dictionary<string, Func<string, IRequest, string>>(StringComparer.OrdinalIgnoreCase);
        private ProcessCommandHandle _ProcessCommandHandle;
        private CancellationTokenSource _Cts;

        /// <summary>IEEE 488.2 Standard Event Status Register; an undefined header sets its command error bit.</summary>
        public int EventStatus { get; set; }
        public const int CommandErrorBit = 0x20;

        /// <summary>handler gets the parameters after the header and returns the answer (null: none).</summary>
        public void AddCommand(string header, Func<string, IRequest, string> handler)
        {
            _Commands[header] = handler;
        }

        public void SetProcessCommandHandle(ProcessCommandHandle handle)
        {
            _ProcessCommandHandle = handle;
        }

        public void Initialize()
        {
            if (_Cts != null) return;
            _Cts = new CancellationTokenSource();
            var token = _Cts.Token;
            new Thread(() => Run(token)) { IsBackground = true, Name = "SCPI" }.Start();
        }

        public void Unitialize()
        {
            _Cts?.Cancel();
            _Cts = null;
        }

        public void WriteToRequestQueue(IEnumerable<IRequest> requests)
        {
            foreach (var r in requests) _Queue.Add(r);
        }

        private void Run(CancellationToken token)
        {
            try
            {
                foreach (var request in _Queue.GetConsumingEnumerable(token))
                {
                    try { Process(request); }
                    catch (Exception ex) { Xmas12.Log.LogHelper.Error(ex.ToString()); }
                }
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>Runs one request and returns what was sent back (null when the hook answered).</summary>
        private string Process(IRequest request)
        {
            var message = request.Message.Trim();
            if (_ProcessCommandHandle != null && _ProcessCommandHandle(message, request, out bool handled) && handled)
                return null;

            int sp = message.IndexOf(' ');
            var header = sp < 0 ? message : message.Substring(0, sp);
            var args = sp < 0 ? string.Empty : message.Substring(sp + 1).Trim();
            string answer;
            if (_Commands.TryGetValue(header, out var cmd))
                answer = cmd(args, request);
            else
            {
                EventStatus |= CommandErrorBit;
                answer = UndefinedHeaderError;
            }
            if (!string.IsNullOrEmpty(answer))
                request.Client?.Send(answer + Terminator);
            return answer;
        }
    }
}
