using IXVOTRA.Common.Enum;
using Xmas12.Core;

namespace IXVOTRA.BLL.App.Steps.Auto
{
    public class AutoStepPoint
    {
        public AutoStepPoint(double value, bool isUpProcess)
        {
            Value = value;
            IsUpProcess = isUpProcess;
        }

        public double Value { get; }

        /// <summary>True on the way up, false on the way back of a round trip.</summary>
        public bool IsUpProcess { get; }
    }

    /// <summary>
    /// An automatic step program over RangeLower..RangeUpper (in RangeUnit). StepValue is the
    /// point count (Point), the step in % of the range (Percent) or the step itself (Value).
    /// </summary>
    public class AutoStepOption
    {
        private const int MaxPoints = 1000;

        public AutoStepOption(StepMode stepMode, TravelMode travelMode, int dwellTimeSeconds, int cycles, int cyclesIntervalTimeSeconds,
            double rangeLower, double rangeUpper, PressureUnit rangeUnit, PressureType pType, double stepValue)
        {
            StepMode = stepMode;
            TravelMode = travelMode;
            DwellTimeSeconds = dwellTimeSeconds;
            Cycles = cycles;
            CyclesIntervalTimeSeconds = cyclesIntervalTimeSeconds;
            RangeLower = rangeLower;
            RangeUpper = rangeUpper;
            RangeUnit = rangeUnit ?? PressureUnit.kPa;
            PressureType = pType;
            StepValue = stepValue;
        }

        public StepMode StepMode { get; }
        public TravelMode TravelMode { get; }
        public int DwellTimeSeconds { get; }
        /// <summary>0 runs without end.</summary>
        public int Cycles { get; }
        public int CyclesIntervalTimeSeconds { get; }
        public double RangeLower { get; }
        public double RangeUpper { get; }
        public PressureUnit RangeUnit { get; }
        public PressureType PressureType { get; }
        public double StepValue { get; }

        /// <summary>The points of one pass upward.</summary>
        public virtual List<double> GetPoints() => GetStepPoints(StepMode, RangeLower, RangeUpper, StepValue);

        /// <summary>One cycle: the points up and, for a round trip, back down without repeating the top.</summary>
        public List<AutoStepPoint> GetCyclePoints()
        {
            var up = GetPoints();
            var list = up.Select(o => new AutoStepPoint(o, true)).ToList();
            if (TravelMode == TravelMode.RoundTrip)
                list.AddRange(Enumerable.Reverse(up).Skip(1).Select(o => new AutoStepPoint(o, false)));
            return list;
        }

        /// <summary>
        /// Points from lower to upper: count points evenly spread (Point), or lower + k·step with
        /// upper as the last point (Percent of the span, Value). Empty for other modes.
        /// </summary>
        public static List<double> GetStepPoints(StepMode stepMode, double rangeLower, double rangeUpper, double stepValue)
        {
            var points = new List<double>();
            double span = rangeUpper - rangeLower;
            switch (stepMode)
            {
                case StepMode.Point:
                    int count = Math.Min(MaxPoints, Math.Max(2, (int)stepValue));
                    for (int i = 0; i < count; i++)
                        points.Add(rangeLower + span * i / (count - 1));
                    break;
                case StepMode.Percent:
                case StepMode.Value:
                    double step = stepMode == StepMode.Percent ? span * stepValue / 100 : stepValue;
                    if (!(step > 0) || span / step >= MaxPoints)
                        return new List<double> { rangeLower, rangeUpper };
                    double tolerance = step * 1e-6;
                    for (int k = 0; rangeLower + k * step < rangeUpper - tolerance; k++)
                        points.Add(rangeLower + k * step);
                    points.Add(rangeUpper);
                    break;
            }
            return points;
        }
    }

    /// <summary>A program over the user's own points, visited in ascending order.</summary>
    public class CustomAutoStepOption : AutoStepOption
    {
        private readonly List<double> _Points;

        public CustomAutoStepOption(TravelMode travelMode, int dwellTimeSeconds, int cycles, int cyclesIntervalTimeSeconds,
            double rangeLower, double rangeUpper, PressureUnit rangeUnit, PressureType pType, List<double> points)
            : base(StepMode.Custom, travelMode, dwellTimeSeconds, cycles, cyclesIntervalTimeSeconds, rangeLower, rangeUpper, rangeUnit, pType, 0)
        {
            _Points = (points ?? new List<double>()).Distinct().OrderBy(o => o).ToList();
        }

        public override List<double> GetPoints() => _Points.ToList();
    }
}
