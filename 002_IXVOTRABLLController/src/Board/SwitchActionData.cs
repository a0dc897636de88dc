/*
 * Records the pressures at which a switch opened and closed, each as a SwitchActionValue holding a
 * kPa value, its original value, switching type, pressure type and decimals. ActionValue points at
 * whichever of the two was set last, so callers read it for the most recent event. Reset returns
 * all three to fresh empty values.
 */
using Xmas12.Core;
using Xmas12.Core.Switch;

namespace IXVOTRA.BLL.Controller.Board
{
    public class SwitchActionData
    {
        public SwitchActionValue OpenValue { get; private set; } = new SwitchActionValue();

        public SwitchActionValue ClosedValue { get; private set; } = new SwitchActionValue();

        public SwitchActionValue ActionValue { get; private set; } = new SwitchActionValue();

        public void SetOpenValue(PressureType pType, SwitchingValueType switchingValueType, double open_kPa, double open_kPa_org, int decimals)
        {
            this.OpenValue = new SwitchActionValue(open_kPa, open_kPa_org, switchingValueType, pType, decimals);

            // ActionValue refers to the same instance as OpenValue, not a separate copy.
            this.ActionValue = this.OpenValue;
        }

        public void SetClosedValue(PressureType pType, SwitchingValueType switchingValueType, double closed_kPa, double closed_kPa_org, int decimals)
        {
            this.ClosedValue = new SwitchActionValue(closed_kPa, closed_kPa_org,  switchingValueType, pType, decimals);

            this.ActionValue = this.ClosedValue;
        }

        public void Reset()
        {
            // After Reset all three hold NaN values and default enums, each in its own instance.
            this.OpenValue = new SwitchActionValue();

            this.ClosedValue = new SwitchActionValue();

            this.ActionValue = new SwitchActionValue();
        }
    }

    public class SwitchActionValue
    {
        /// <summary>
        /// NaN marks a value that has not been set; the parameterless constructor leaves every
        /// member at these defaults.
        /// </summary>
        public double Value_kPa { get; private set; } = double.NaN;

        public double Value_kPa_Org { get; private set; } = double.NaN;

        public SwitchingValueType SwitchingValueType { get; private set; } = default;

        public PressureType PType { get; private set; } = default;

        public int Decimals { get; private set; } = 0;


        public SwitchActionValue()
        {
        }

        public SwitchActionValue(double value_kPa, double value_kPa_Org, SwitchingValueType switchingValueType,
            PressureType pType, int decimals)
        {
            this.Value_kPa = value_kPa;

            this.Value_kPa_Org = value_kPa_Org;

            this.SwitchingValueType = switchingValueType;

            this.PType = pType;

            this.Decimals = decimals;
        }
    }
}
