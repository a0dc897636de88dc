using Configuration;
using MaterialDesignThemesBase;

namespace Framework
{
    /// <summary>
    /// The keyboard for the control set point.
    /// </summary>
    public class SetpointKeyboard : DigitalKeyboard
    {
        public SetpointKeyboard(string title, ValueRangeType valueRange, string currentValue)
            : base(title, valueRange, currentValue)
        {
        }
    }

    /// <summary>
    /// The density keyboard of the head-height correction, with the two preset media of the
    /// controller as quick picks: air and nitrogen for a gas medium, water and oil for a liquid.
    /// </summary>
    public class GasDensityDigitalKeyboard : DigitalKeyboard
    {
        public GasDensityDigitalKeyboard(string title, ValueRangeType valueRange, string currentValue, double gasDensityKeepRatio,
            double liquidDensityCompensationFactor, double dutpDensityKeepRatio, double dutpDensityCompensationFactor, bool isLiquidControl)
            : base(title, valueRange, currentValue)
        {
            LanguageResource res = LanguageHelper.LanguageResource;
            if (isLiquidControl)
            {
                AddPreset(res["Air"], gasDensityKeepRatio);
                AddPreset(res["Nitrogen"], liquidDensityCompensationFactor);
            }
            else
            {
                AddPreset(res["DeionizedWater"], dutpDensityKeepRatio);
                AddPreset(res["DiethylhexylSebacateOil"], dutpDensityCompensationFactor);
            }
        }
    }

    /// <summary>
    /// The range keyboard of a pressure range: lower and upper value in the given unit.
    /// isPositiveOnly refuses values below zero.
    /// </summary>
    public class SwitchRangeKeyboard : DigitalKeyboard
    {
        public SwitchRangeKeyboard(string title, KeyboardUnitRange range, int unitId, string unitText, bool isPositiveOnly = false, int decimalDigits = -1)
            : base(title, range, isPositiveOnly ? new ValueRangeType(0, double.MaxValue, " " + unitText) : new ValueRangeType(" " + unitText, true, true), decimalDigits, !isPositiveOnly)
        {
            UnitId = unitId;
            UnitText = unitText;
        }

        public int UnitId { get; }
        public string UnitText { get; }
    }
}
