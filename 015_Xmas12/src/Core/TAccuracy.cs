namespace Xmas12.Core
{
    /// <summary>
    /// An accuracy given as a fraction of a span (0.001 = 0.1 % of range).
    /// </summary>
    public readonly struct TAccuracy
    {
        public TAccuracy(double fractionOfSpan)
        {
            Value = fractionOfSpan;
        }

        public double Value { get; }

        /// <summary>The accuracy in the span's own unit.</summary>
        public double GetAccuracyAbsValue(double span) => System.Math.Abs(span) * Value;
    }
}
