/*
 * Turns the internal pump's absolute vacuum and high-pressure abilities, given in kPa, into a
 * lower and an upper pressure bound in a requested unit and pressure type.
 * GetPressureSupplyAbility picks the liquid or gas rule set by IsLiquidBoard. Both sets share the
 * same Standard case and differ in the fixed lower bounds of Extend and Norminal. Each returns
 * false with both bounds NaN for a null unit, an Err type or an unrecognized calculation type.
 * Otherwise it swaps the bounds if conversion left them in the wrong order.
 */
using Xmas12.Core;

namespace IXVOTRA.BLL.Controller.Calculator;

public class PressureSupplyAbilityCalculator
{
    public double InternalpumpVacuumabilityAbs_kPa { get; private set; }

    public double InternalpumpHighabilityAbs_kPa { get; private set; }

    /// <summary>
    /// Selects the liquid rules when true and the gas rules otherwise.
    /// </summary>
    public bool IsLiquidBoard { get; private set; }

    public PressureSupplyAbilityCalculator(bool isLiquidBoard, double internalpumpVacuumabilityAbs_kPa, double internalpumpHighabilityAbs_kPa)
    {
        IsLiquidBoard = isLiquidBoard;
        InternalpumpVacuumabilityAbs_kPa = internalpumpVacuumabilityAbs_kPa;
        InternalpumpHighabilityAbs_kPa = internalpumpHighabilityAbs_kPa;
    }

    //获取指定类型，指定单位的压力供给能力下限（最小值）与上限（最大值），不考虑目标单位与标准单位转换带来的精度损失
    public bool GetPressureSupplyAbility(PressureSupplyAbilityCalcType pumpAbilityCalcType, PressureUnit targetUnit, PressureType targetPType, double atmosphere_kPa_abs, out double pumpAbilityLower, out double pumpAbilityUpper)
    {
        if (IsLiquidBoard) return InternalGetPressureSupplyAbilityForLiquid(pumpAbilityCalcType, targetUnit, targetPType, atmosphere_kPa_abs, out pumpAbilityLower, out pumpAbilityUpper);
        else return InternalGetPressureSupplyAbilityForGas(pumpAbilityCalcType, targetUnit, targetPType, atmosphere_kPa_abs, out pumpAbilityLower, out pumpAbilityUpper);
    }

    private bool InternalGetPressureSupplyAbilityForGas(PressureSupplyAbilityCalcType pumpAbilityCalcType, PressureUnit targetUnit, PressureType targetPType, double atmosphere_kPa, out double pressureSupplyAbilityLower, out double pressureSupplyAbilityUpper)
    {
        // Both outputs start as NaN, so every false return leaves them NaN; NaN also fails the
        // swap comparison further down.
        pressureSupplyAbilityLower = pressureSupplyAbilityUpper = double.NaN;

        if (targetUnit is null || targetPType == PressureType.Err) return false;

        bool _rtn = true;
        switch (pumpAbilityCalcType)
        {
            case PressureSupplyAbilityCalcType.Standard:
                if (targetPType == PressureType.A)
                {
                    pressureSupplyAbilityLower = PressureUnit.ConvertFromKPa(InternalpumpVacuumabilityAbs_kPa, targetUnit);
                    pressureSupplyAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                }
                else
                {
                    // For a non-absolute type, the vacuum ability is scaled against the given
                    // atmosphere and the high ability is offset by a fixed 100 kPa. Vacuum 5, high
                    // 700 and atmosphere 101.3 give 101.3 * (5 - 100) / 100 = -96.235 and 700 -
                    // 100 = 600 kPa before conversion.
                    pressureSupplyAbilityLower = PressureUnit.ConvertFromKPa(atmosphere_kPa * (InternalpumpVacuumabilityAbs_kPa - 100) / 100, targetUnit);
                    pressureSupplyAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa - 100, targetUnit);
                }
                break;
            case PressureSupplyAbilityCalcType.Extend:
                if (targetPType == PressureType.A)
                {
                    // Extend opens the absolute lower bound to 0, which is assigned without unit
                    // conversion.
                    pressureSupplyAbilityLower = 0;
                    pressureSupplyAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                }
                else
                {
                    // Extend reaches down to the full given atmosphere below zero, while Norminal
                    // uses a fixed -100 kPa instead.
                    pressureSupplyAbilityLower = PressureUnit.ConvertFromKPa(-atmosphere_kPa, targetUnit);
                    pressureSupplyAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa - 100, targetUnit);
                }
                break;
            case PressureSupplyAbilityCalcType.Norminal:
                if (targetPType == PressureType.A)
                {
                    // Norminal matches Extend for the absolute type.
                    pressureSupplyAbilityLower = 0;
                    pressureSupplyAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                }
                else
                {
                    pressureSupplyAbilityLower = PressureUnit.ConvertFromKPa(-100, targetUnit);
                    pressureSupplyAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa - 100, targetUnit);
                }
                break;
            default:
                // Unrecognized calculation type: false, with both bounds still NaN.
                _rtn = false;
                break;
        }
        // Conversion to the target unit may reverse the order, so the smaller value is moved into
        // the lower bound.
        if (pressureSupplyAbilityLower > pressureSupplyAbilityUpper)
        {
            double temp = pressureSupplyAbilityLower;
            pressureSupplyAbilityLower = pressureSupplyAbilityUpper;
            pressureSupplyAbilityUpper = temp;
        }
        return _rtn;
    }

    private bool InternalGetPressureSupplyAbilityForLiquid(PressureSupplyAbilityCalcType pumpAbilityCalcType, PressureUnit targetUnit, PressureType targetPType, double atmosphere_kPa, out double pumpAbilityLower, out double pumpAbilityUpper)
    {
        pumpAbilityLower = pumpAbilityUpper = double.NaN;

        if (targetUnit is null || targetPType == PressureType.Err) return false;

        bool _rtn = true;
        switch (pumpAbilityCalcType)
        {
            case PressureSupplyAbilityCalcType.Standard:
                if (targetPType == PressureType.A)
                {
                    pumpAbilityLower = PressureUnit.ConvertFromKPa(InternalpumpVacuumabilityAbs_kPa, targetUnit);
                    pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                }
                else
                {
                    pumpAbilityLower = PressureUnit.ConvertFromKPa(atmosphere_kPa * (InternalpumpVacuumabilityAbs_kPa - 100) / 100, targetUnit);
                    pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa - 100, targetUnit);
                }
                break;
            // Liquid Extend and Norminal are identical: they set the lower bound to 100 kPa
            // absolute, or to 0 for the other type, so no vacuum range is offered.
            case PressureSupplyAbilityCalcType.Extend:
                if (targetPType == PressureType.A)
                {
                    pumpAbilityLower = PressureUnit.ConvertFromKPa(100, targetUnit);
                    pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                }
                else
                {
                    pumpAbilityLower = PressureUnit.ConvertFromKPa(0, targetUnit);
                    pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa - 100, targetUnit);
                }
                break;
            case PressureSupplyAbilityCalcType.Norminal:
                if (targetPType == PressureType.A)
                {
                    pumpAbilityLower = PressureUnit.ConvertFromKPa(100, targetUnit);
                    pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                }
                else
                {
                    pumpAbilityLower = PressureUnit.ConvertFromKPa(0, targetUnit);
                    pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa - 100, targetUnit);
                }
                break;
            default:
                _rtn = false;
                break;
        }
        // Same ordering guard as in the gas rules; NaN bounds are left untouched.
        if (pumpAbilityLower > pumpAbilityUpper)
        {
            double temp = pumpAbilityLower;
            pumpAbilityLower = pumpAbilityUpper;
            pumpAbilityUpper = temp;
        }

        return _rtn;
    }
}
