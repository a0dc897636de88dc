/*
 * Describes a source driven to a target value. Output starts with a target unit and value,
 * optionally with a stability band and dwell time, and is then stopped or reset. The present
 * value, target and stability state read back as numbers and text.
 */
using Xmas12.Core;

namespace Xmas12.Business.Output
{
    public class OutputOption
    {
        public double Stability { get; set; }
        public int StabilityTimeSeconds { get; set; }
    }

    /// <summary>A source that can be driven to a target value (the controller).</summary>
    public interface IOutputable
    {
        bool IsAutoSource { get; }
        double Value { get; }
        string ValueText { get; }
        Unit Unit { get; }
        string UnitText { get; }
        double TargetValue { get; }
        string TargetValueText { get; }
        bool IsTargetStabled { get; }
        bool StartOuput(Unit targetUnit, double targetValue);
        bool StartOutput(Unit targetUnit, double targetValue, OutputOption option);
        bool StopOutput();
        bool ResetOutput();
    }
}
