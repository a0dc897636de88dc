/*
 * Keeps the maximum, minimum, running average and change rate of the values it is given. As a
 * ProcessFunction it counts each value in and passes it on unchanged. The change rate is the slope
 * between the oldest and newest of the samples kept over about one second. Setting a different
 * tare value clears everything, so the statistics start again.
 */
using System.Diagnostics;
using Xmas12.Business.ProcessFunctions;

namespace Xmas12.Core
{
    /// <summary>
    /// Running maximum, minimum, average and change rate (unit per second) of the process value.
    /// A new tare starts the statistics over, since values before and after it differ by the tare.
    /// </summary>
    public class Statistics : ProcessFunction
    {
        /// <summary>
        /// Samples older than this many seconds are dropped from the rate calculation, as long as
        /// at least two samples remain.
        /// </summary>
        private const double RateWindowSeconds = 1;
        private readonly object _Lock = new object();
        private readonly Queue<KeyValuePair<long, double>> _Recent = new Queue<KeyValuePair<long, double>>();
        private double _Sum;
        private long _Count;
        private double _TareValue_kPa;

        public Statistics(PressureUnit unit) : base(null)
        {
        }

        public double MaxValue { get; private set; } = double.NaN;

        public double MinValue { get; private set; } = double.NaN;

        public double Average => _Count == 0 ? double.NaN : _Sum / _Count;

        public double ChangeRate { get; private set; }

        public void Execute(double value, Tare tare = null)
        {
            if (tare != null)
                SetTare(tare);
            // The tare is applied first, but a NaN value itself is ignored and leaves the
            // statistics unchanged.
            if (double.IsNaN(value))
                return;
            var now = Stopwatch.GetTimestamp();
            lock (_Lock)
            {
                // The first value after a reset sets both the maximum and the minimum.
                MaxValue = _Count == 0 ? value : Math.Max(MaxValue, value);
                MinValue = _Count == 0 ? value : Math.Min(MinValue, value);
                _Sum += value;
                _Count++;
                _Recent.Enqueue(new KeyValuePair<long, double>(now, value));
                // Samples arriving at 0, 0.5 and 1.2 s: at 1.2 s the 0 s sample is 1.2 s old and
                // is dropped; the 0.5 s sample is 0.7 s old and stays.
                while (_Recent.Count > 2 && (now - _Recent.Peek().Key) / (double)Stopwatch.Frequency > RateWindowSeconds)
                    _Recent.Dequeue();
                var first = _Recent.Peek();
                double dt = (now - first.Key) / (double)Stopwatch.Frequency;
                // Continuing that example, the rate is (value at 1.2 − value at 0.5) / 0.7. A lone
                // first sample gives dt 0, so the rate is 0.
                ChangeRate = dt > 0 ? (value - first.Value) / dt : 0;
            }
        }

        public void SetTare(Tare tare)
        {
            // A null tare counts as 0.
            double t = tare?.TareValue_kPa ?? 0;
            // Setting the same tare value again does not reset.
            if (t != _TareValue_kPa)
            {
                _TareValue_kPa = t;
                Reset();
            }
        }

        /// <summary>Counts the value in and passes it on unchanged.</summary>
        public override double Process(double value_kPa)
        {
            Execute(value_kPa);
            return value_kPa;
        }

        public override void Reset()
        {
            lock (_Lock)
            {
                _Sum = 0;
                _Count = 0;
                MaxValue = MinValue = double.NaN;
                // The statistics also start again when the pipeline calls Reset.
                ChangeRate = 0;
                _Recent.Clear();
            }
        }
    }
}
