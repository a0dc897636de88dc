/*
 * Three explicitly numbered kinds, 0 to 2, of pressure supply ability calculation.
 */
using Xmas12.Core;

namespace IXVOTRA.BLL.Controller.Calculator
{
    public enum PressureSupplyAbilityCalcType
    {
        Standard = 0,
        Extend = 1,
        Norminal = 2,
    }
}
