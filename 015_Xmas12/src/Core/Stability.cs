using System.Diagnostics;
using Xmas12.Business.ProcessFunctions;

namespace Xmas12.Core
{
    /// <summary>
    /// Judges whether a stream of values (Execute) has been stable for the dwell time: with
    /// StabilityType.Range every value of the dwell stays within ± StabilityValue of their mean,
    /// with Standard their standard deviation stays within StabilityValue.
    /// </summary>
    public class Stability
    {
        private readonly Queue<KeyValuePair<long, double>> _Samples = new Queue<KeyValuePair<long, double>>();
        private readonly object _Lock = new object();

        public Stability(PressureUnit unit)
        {
        }

        public bool Enable { get; set; }

        public StabilityType StabilityType { get; private set; } = StabilityType.Range;

        public double StabilityValue { get; private set; }

        public int StabilityTimeSeconds { get; private set; }

        public double Value { get; private set; } = double.NaN;

        public void SetConfig(StabilityType type, double stabilityValue, int stabilityTimeSeconds)
        {
            lock (_Lock)
            {
                StabilityType = type;
                StabilityValue = stabilityValue;
                StabilityTimeSeconds = stabilityTimeSeconds;
            }
        }

        public void Execute(double value) => Execute(value, Stopwatch.GetTimestamp());

        internal void Execute(double value, long time)
        {
            if (!Enable)
                return;
            lock (_Lock)
            {
                Value = value;
                _Samples.Enqueue(new KeyValuePair<long, double>(time, value));
                // Keep one sample older than the dwell so that the window is known to cover it.
                var start = time - StabilityTimeSeconds * Stopwatch.Frequency;
                while (_Samples.Count > 1 && _Samples.ElementAt(1).Key <= start)
                    _Samples.Dequeue();
            }
        }

        private List<double> GetDwellValues()
        {
            lock (_Lock)
            {
                if (_Samples.Count == 0 || double.IsNaN(Value))
                    return null;
                var last = _Samples.Last().Key;
                if (_Samples.Peek().Key > last - StabilityTimeSeconds * Stopwatch.Frequency)
                    return null;
                return _Samples.Select(o => o.Value).ToList();
            }
        }

        public bool IsStabled
        {
            get
            {
                var values = GetDwellValues();
                if (values == null)
                    return false;
                if (double.IsPositiveInfinity(StabilityValue))
                    return true;
                double mean = values.Average();
                if (StabilityType == StabilityType.Standard)
                    return Math.Sqrt(values.Sum(v => (v - mean) * (v - mean)) / values.Count) <= StabilityValue;
                return values.All(v => Math.Abs(v - mean) <= StabilityValue);
            }
        }

        /// <summary>True when every value of the dwell time is within tolerance of target.</summary>
        public bool IsTargetArrived(double target, double tolerance)
        {
            var values = GetDwellValues();
            return values != null && values.All(v => Math.Abs(v - target) <= tolerance);
        }

        /// <summary>Arrived within the stability band itself.</summary>
        public bool IsTargetArrived(double target) => IsTargetArrived(target, StabilityValue);
    }

    /// <summary>
    /// Several stability judgements, each with its own band and dwell, fed by one value stream.
    /// </summary>
    public class SharedStability
    {
        private readonly Dictionary<string, Stability> _Items = new Dictionary<string, Stability>();

        public Stability this[string key]
        {
            get
            {
                lock (_Items)
                    return _Items.TryGetValue(key, out var s) ? s : null;
            }
        }

        public void SetStability(string key, StabilityType type, double stabilityValue, int stabilityTimeSeconds)
        {
            lock (_Items)
            {
                if (!_Items.TryGetValue(key, out var s))
                    _Items[key] = s = new Stability(PressureUnit.kPa) { Enable = true };
                s.SetConfig(type, stabilityValue, stabilityTimeSeconds);
            }
        }

        public void SetValue(double value)
        {
            var now = Stopwatch.GetTimestamp();
            lock (_Items)
            {
                foreach (var s in _Items.Values)
                    s.Execute(value, now);
            }
        }
    }
}
