/*
 * Manages manual setpoint stepping. ManualStepManager pairs a step mode with an optional
 * IManualStep. ValueStep implements that interface by adding StepValue to Current or subtracting
 * it, then sending the target to the output. Call SetCurrent and SetStep first, or stepping starts
 * at 0 with a step of 0.
 */
using IXVOTRA.Common.Enum;
using Xmas12.Business.Output;
using Xmas12.Core;

namespace IXVOTRA.BLL.App.Steps.Manual
{
    /// <summary>A manual step program: moves the setpoint one step up or down.</summary>
    public interface IManualStep
    {
        bool MoveToTheNext();
        bool MoveToThePrevious();
    }

    public class ManualStepManager
    {
        public ManualStepManager(IManualStep step, StepMode stepMode)
        {
            ManualStep = step;
            ManualStepMode = stepMode;
        }

        /// <summary>Null for step modes without a step program.</summary>
        public IManualStep ManualStep { get; }

        public StepMode ManualStepMode { get; }
    }

    /// <summary>Steps the output's setpoint by a fixed value from the current setpoint.</summary>
    public class ValueStep : IManualStep
    {
        private readonly IOutputable _Output;

        public ValueStep(IOutputable output)
        {
            _Output = output;
        }

        public PressureUnit Unit { get; private set; } = PressureUnit.kPa;

        public double Current { get; private set; }

        public double StepValue { get; private set; }

        public ValueStep SetCurrent(PressureUnit unit, double current)
        {
            // A null unit falls back to kPa, the same as the property's initial value.
            Unit = unit ?? PressureUnit.kPa;
            Current = current;
            return this;
        }

        public ValueStep SetStep(double stepValue)
        {
            StepValue = stepValue;
            return this;
        }

        public bool MoveToTheNext() => MoveTo(Current + StepValue);

        public bool MoveToThePrevious() => MoveTo(Current - StepValue);

        private bool MoveTo(double target)
        {
            // Current changes only when there is an output and StartOuput accepts the target. For
            // example, with Current 100 and step 10, a rejected MoveToTheNext leaves 100 and an
            // accepted one gives 110.
            if (_Output == null || !_Output.StartOuput(Unit, target)) return false;
            Current = target;
            return true;
        }
    }
}
