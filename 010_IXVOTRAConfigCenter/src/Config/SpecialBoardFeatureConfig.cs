namespace IXVOTRA.ConfigCenter.Config;

/// <summary>
/// Each default lies inside its own bounds: vent pressure 200 within 100..1000, stability
/// percentages 0.05 and 0.005 within 0.005..1, and seconds 1 and 2 within 1..60. Nothing here
/// enforces these bounds, so keep any new default inside them. Supply range is absolute kPa, 0 to
/// 100100.
/// </summary>
public class SpecialBoardFeatureConfig
{
    /// <summary>
    /// 排气压力
    /// </summary>
    public double VentPressure_kPa { get; set; } = 200;

    /// <summary>
    /// 排气压力下限
    /// </summary>
    public double VentPressureLower_KPa { get; set; } = 100;

    /// <summary>
    /// 排气压力上限
    /// </summary>
    public double VentPressureUpper_KPa { get; set; } = 1000;

    /// <summary>
    /// 控制速率下限 working in Fast Mode
    /// </summary>
    public double ControlRateLower_kPaPreSecond { get; set; } = 0.1;

    /// <summary>
    /// 控制速率上限 working in Slow Mode
    /// </summary>
    public double ControlRateUpper_kPaPreSecond { get; set; } = 10000;

    /// <summary>
    /// 快速模式下稳定性百分比
    /// </summary>
    public double FastModeStabilityInPercent { get; set; } = 0.05;

    /// <summary>
    /// 快速模式下稳定性秒数
    /// </summary>
    public int FastModeStabilitySeconds { get; set; } = 1;

    /// <summary>
    /// 慢速模式下稳定性百分比
    /// </summary>
    public double StandardModeStabilityInPercent { get; set; } = 0.005;

    /// <summary>
    /// 慢速模式下稳定性秒数
    /// </summary>
    public int StandardModeStablilitySeconds { get; set; } = 2;

    /// <summary>
    /// 稳定性百分比下限
    /// </summary>
    public double StabilityInPercentLower { get; set; } = 0.005;

    /// <summary>
    /// 稳定性百分比上限
    /// </summary>
    public double StabilityInPercentUpper { get; set; } = 1;

    /// <summary>
    /// 稳定性数值上下限范围下限
    /// </summary>
    public double StabilityValueInSingleSideLower_kPa { get; set; } = -1000;
    /// <summary>
    /// 稳定性数值上下限范围上限
    /// </summary>
    public double StabilityValueInSingleSideUpper_kPa { get; set; } = 1000;

    /// <summary>
    /// 稳定性秒数数值范围下限
    /// </summary>
    public int StabilitySecondLower { get; set; } = 1;
    /// <summary>
    /// 稳定性秒数数值范围上限
    /// </summary>
    public int StabilitySecondUpper { get; set; } = 60;

    /// <summary>
    /// 供压能力压力范围下限
    /// </summary>
    public double PressureSupplyAbility_Lower_kPa_Abs { get; set; } = 0;

    /// <summary>
    /// 供压能力压力范围上限
    /// </summary>
    public double PressureSupplyAbility_Upper_kPa_Abs { get; set; } = 100100;
}
