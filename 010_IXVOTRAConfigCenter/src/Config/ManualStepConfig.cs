/*
 * Manual pressure stepping settings: by default value mode with a 1.0 kPa step.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.ConfigCenter.Config;

public class ManualStepConfig
{
    /// <summary>
    /// 手动升降压模式
    /// </summary>
    public StepMode ManualStepMode { get; set; } = StepMode.Value;

    /// <summary>
    /// 值模式数值设置
    /// </summary>
    public double ValueModeStepValueKPa { get; set; } = 1.0;
}
