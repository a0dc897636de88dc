using IXVOTRA.Common.Enum;
using Xmas12.Core;

namespace IXVOTRA.ConfigCenter.Config;

/// <summary>
/// Defaults are gauge pressure, auto zero off, auto range selection, standard mode and 100 kPa vent
/// pressure. AuxiliaryInfo starts empty, not null.
/// </summary>
public class ControllerConfig
{
    /// <summary>
    /// 压力类型配置
    /// </summary>
    public PressureType PressureType { get; set; } = PressureType.Gauge;

    /// <summary>
    /// 自动调零状态
    /// </summary>
    public bool IsAutoZero { get; set; } = false;

    /// <summary>
    /// 量程选择方式
    /// </summary>
    public RangeSelectionMode RangeSelectionMode { get; set; } = RangeSelectionMode.Auto;

    /// <summary>
    /// 控制器工作模式
    /// </summary>
    public ControlWorkingPattern ControllerMode { get; set; } = ControlWorkingPattern.Standard;

    /// <summary>
    /// 付加信息 附加模式
    /// </summary>
    public List<string> AuxiliaryInfo { get; set; } = new();

    /// <summary>
    /// 排空压力
    /// </summary>
    public double VentPressure_kPa { get; set; } = 100.0;

    /// <summary>
    /// 调零控制策略
    /// </summary>
    public ZeroPointControlStrategy ZeroPointCtrlStrategy { get; set; } = ZeroPointControlStrategy.RelateOutput;
}
