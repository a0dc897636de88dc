/*
 * A background thread wakes every 100 ms, runs each registered check whose due time has passed,
 * and passes its result to ExceptionManager.Update, keyed by the check object. ExceptionManager
 * keeps the present faults by error code and remembers which codes each source last reported.
 * After its lock is released, it raises OnExceptionChanged with the new and the vanished faults.
 * If a check throws, the error is logged and that check's earlier faults stay in place.
 */
using System.Diagnostics;

namespace Xmas12.Diagnosis
{
    public enum ExceptionLevel
    {
        Level_1_Info = 1,
        Level_2_Warning = 2,
        Level_3_Error = 3,
        Level_4_Fault = 4,
        Fault = Level_4_Fault,
    }

    /// <summary>Where an exception goes: the raisers raise Error only, so every name reaches every reader (alarm, live list, user log).</summary>
    public enum ExceptionLogLevel
    {
        Error = 0,
        Alarm = Error,
        Major = Error,
        LiveCaptureOnly = Error,
    }

    /// <summary>One diagnosed fault: its code, message and parameters.</summary>
    public class XException : Exception
    {
        public XException(int errorCode, string message, ExceptionLogLevel logLevel, ExceptionLevel exceptionLevel) : base(message)
        {
            ErrorCode = errorCode;
            Loglevel = logLevel;
            ExceptionLevel = exceptionLevel;
            // Update replaces this with the first-seen time while the fault stays present, so a
            // persisting fault keeps its original time.
            ExceptionDateTime = DateTime.Now;
        }

        public int ErrorCode { get; }

        public ExceptionLogLevel Loglevel { get; }

        public ExceptionLevel ExceptionLevel { get; }

        public DateTime ExceptionDateTime { get; internal set; }

        public List<string> Params { get; } = new List<string>();

        public void AddParam(string param) => Params.Add(param);
    }

    /// <summary>A check that DiagnosisManager runs every IntervalMilliseconds; it returns the faults present now.</summary>
    public interface IDiagnosisable
    {
        int IntervalMilliseconds { get; }

        List<XException> Execute();
    }

    /// <summary>
    /// The faults present now, by code. Each source reports its full list; what is new and what
    /// has gone is raised through OnExceptionChanged.
    /// </summary>
    public class ExceptionManager
    {
        private readonly Dictionary<int, XException> _Exceptions = new Dictionary<int, XException>();
        /// <summary>
        /// Each source can clear only the codes it last reported itself.
        /// </summary>
        private readonly Dictionary<object, HashSet<int>> _CodesBySource = new Dictionary<object, HashSet<int>>();

        public event Action<IReadOnlyList<XException>, IReadOnlyList<XException>> OnExceptionChanged;

        /// <summary>A snapshot of the present faults.</summary>
        public Dictionary<int, XException> ExceptionDictionary
        {
            get
            {
                lock (_Exceptions)
                    return new Dictionary<int, XException>(_Exceptions);
            }
        }

        public void Update(object source, IEnumerable<XException> present)
        {
            var increased = new List<XException>();
            var disappeared = new List<XException>();
            lock (_Exceptions)
            {
                // A source seen for the first time starts with no codes.
                if (!_CodesBySource.TryGetValue(source, out var codes))
                    _CodesBySource[source] = codes = new HashSet<int>();
                // Null counts as no faults, which clears all of this source's codes. If one report
                // has duplicate codes, the last fault with each code wins.
                var now = (present ?? Enumerable.Empty<XException>()).GroupBy(o => o.ErrorCode).ToDictionary(g => g.Key, g => g.Last());
                // The ToList snapshot lets codes be removed from the set inside the loop.
                foreach (var code in codes.Where(c => !now.ContainsKey(c)).ToList())
                {
                    codes.Remove(code);
                    if (_Exceptions.TryGetValue(code, out var gone))
                    {
                        _Exceptions.Remove(code);
                        disappeared.Add(gone);
                    }
                }
                foreach (var kv in now)
                {
                    // A fault already present keeps its first-seen time and is not reported as
                    // new.
                    if (_Exceptions.TryGetValue(kv.Key, out var old))
                        kv.Value.ExceptionDateTime = old.ExceptionDateTime;
                    else
                        increased.Add(kv.Value);
                    _Exceptions[kv.Key] = kv.Value;
                    codes.Add(kv.Key);
                }
            }
            // The event is raised after the lock is released, and only when something was added or
            // removed.
            if (increased.Count > 0 || disappeared.Count > 0)
                OnExceptionChanged?.Invoke(increased, disappeared);
        }
    }

    /// <summary>Runs the registered checks on their intervals and passes their faults to the ExceptionManager.</summary>
    public class DiagnosisManager
    {
        private const int TickMilliseconds = 100;
        private readonly List<KeyValuePair<IDiagnosisable, long>> _Items = new List<KeyValuePair<IDiagnosisable, long>>();
        private Thread _Thread;

        public DiagnosisManager(ExceptionManager exceptionManager)
        {
            ExceptionManager = exceptionManager;
        }

        public ExceptionManager ExceptionManager { get; }

        public void Register(IDiagnosisable item)
        {
            lock (_Items)
                _Items.Add(new KeyValuePair<IDiagnosisable, long>(item, long.MinValue));
        }

        public void Start()
        {
            // Start only ever creates one thread; later calls do nothing.
            if (_Thread != null)
                return;
            _Thread = new Thread(Run) { IsBackground = true, Name = "DiagnosisManager" };
            _Thread.Start();
        }

        private void Run()
        {
            while (true)
            {
                List<IDiagnosisable> due = new List<IDiagnosisable>();
                var now = Stopwatch.GetTimestamp();
                lock (_Items)
                {
                    for (int i = 0; i < _Items.Count; i++)
                    {
                        if (_Items[i].Value <= now)
                        {
                            due.Add(_Items[i].Key);
                            // The next due time is measured from now, with milliseconds turned
                            // into ticks. With an interval of 500 and a Frequency of 10,000,000,
                            // that is 5,000,000 ticks later. A check never runs more than once per
                            // tick.
                            _Items[i] = new KeyValuePair<IDiagnosisable, long>(_Items[i].Key, now + _Items[i].Key.IntervalMilliseconds * Stopwatch.Frequency / 1000);
                        }
                    }
                }
                foreach (var item in due)
                {
                    try
                    {
                        // Checks run outside the _Items lock, so a slow check does not block
                        // Register.
                        ExceptionManager.Update(item, item.Execute());
                    }
                    catch (Exception ex)
                    {
                        // No Update happens for this check, so the faults it reported last time
                        // remain present.
                        Log.LogHelper.Error(ex);
                    }
                }
                Thread.Sleep(TickMilliseconds);
            }
        }
    }
}
