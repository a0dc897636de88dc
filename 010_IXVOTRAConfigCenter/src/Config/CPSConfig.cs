/*
 * Plain configuration objects for the extended-interface outputs (CPS, DO, DRV) and the parameter
 * groups each output mode uses. Every output class pairs an OutputMode with one parameter object
 * per mode it supports. All of these are created eagerly by initializers, so a freshly built
 * config never holds null parameter objects. Most parameter classes carry just an on/off
 * SwitchStatus, and their defaults differ per class.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.ConfigCenter.Config;

/// <summary>
/// CPS output settings: OutputMode chooses between the manual parameter and the status-output
/// parameter, both defaulting to new instances.
/// </summary>
public class CPSConfig
{
    /// <summary>
    /// 输出设置模式
    /// </summary>
    public ExtendInterfaceOutputMode OutputMode { get; set; } = ExtendInterfaceOutputMode.Manual;

    /// <summary>
    /// 手动输出配置
    /// </summary>
    public ManualParameter ManualParameter { get; set; } = new ManualParameter()
    {

    };

    /// <summary>
    /// 状态输出配置
    /// </summary>
    public CPSOutputParameter CPSOutputParameter { get; set; } = new CPSOutputParameter()
    {
    };
}


/// <summary>
/// DO output settings: the same mode selector as CPS, but its automatic mode uses
/// StatusModeParameter with a list of system states.
/// </summary>
public class DOConfig
{
    /// <summary>
    /// 输出设置模式
    /// </summary>
    public ExtendInterfaceOutputMode OutputMode { get; set; } = ExtendInterfaceOutputMode.Manual;

    /// <summary>
    /// 手动输出配置
    /// </summary>
    public ManualParameter ManualParameter { get; set; } = new ManualParameter();

    /// <summary>
    /// 状态输出配置
    /// </summary>
    public StatusModeParameter StatusModeParameter { get; set; } = new StatusModeParameter();
}

/// <summary>
/// DRV output settings, with separate parameter groups for manual, vacuum pump, remote, positive
/// supply and reciprocation control.
/// </summary>
public class DRVConfig
{
    /// <summary>
    /// Defaults to Manual, so ManualParameter, which starts Off, applies until the mode changes.
    /// </summary>
    public ExtendInterfaceOutputMode OutputMode { get; set; } = ExtendInterfaceOutputMode.Manual;

    /// <summary>
    /// 手动输出配置
    /// </summary>
    public ManualParameter ManualParameter { get; set; } = new ManualParameter();

    /// <summary>
    /// 真空泵参数配置
    /// </summary>
    public VacuumPumpParameter VacuumPumpParameter { get; set; } = new VacuumPumpParameter();

    /// <summary>
    /// 远程参数配置
    /// </summary>
    public RemoteParameter RemoteParameter { get; set; } = new RemoteParameter();

    /// <summary>
    /// 正压供应参数配置
    /// </summary>
    public PositiveSupplyParameter PositiveSupplyParameter { get; set; } = new PositiveSupplyParameter();

    /// <summary>
    /// 往复控制模式配置
    /// </summary>
    public ReciprocationControlModeParameter ReciprocationControlModeParameter { get; set; } = new ReciprocationControlModeParameter();
}


/// <summary>
/// Switch state used in Manual output mode; it starts Off, so nothing is driven until it is set.
/// </summary>
public class ManualParameter
{
    public Xmas12.Core.Switch.SwitchStatus SwitchStatus { get; set; } = Xmas12.Core.Switch.SwitchStatus.Off;
}

/// <summary>
/// Unlike ManualParameter, this status-output switch defaults to On.
/// </summary>
public class CPSOutputParameter
{
    /// <summary>
    /// 进出
    /// </summary>
    public Xmas12.Core.Switch.SwitchStatus SwitchStatus { get; set; } = Xmas12.Core.Switch.SwitchStatus.On;

}

/// <summary>
/// Remote switch starts Off.
/// </summary>
public class RemoteParameter
{
    /// <summary>
    /// 进出
    /// </summary>
    public Xmas12.Core.Switch.SwitchStatus SwitchStatus { get; set; } = Xmas12.Core.Switch.SwitchStatus.Off;
}

/// <summary>
/// Positive supply switch starts On.
/// </summary>
public class PositiveSupplyParameter
{
    /// <summary>
    /// 进出
    /// </summary>
    public Xmas12.Core.Switch.SwitchStatus SwitchStatus { get; set; } = Xmas12.Core.Switch.SwitchStatus.On;
}

/// <summary>
/// Vacuum pump settings: the switch starts On and a kPa setpoint is kept alongside it.
/// </summary>
public class VacuumPumpParameter
{
    /// <summary>
    /// 进出
    /// </summary>
    public Xmas12.Core.Switch.SwitchStatus SwitchStatus { get; set; } = Xmas12.Core.Switch.SwitchStatus.On;

    /// <summary>
    /// Default vacuum pump setpoint is 5 kPa.
    /// </summary>
    public double Setpoint_kPa { get; set; } = 5;
}

/// <summary>
/// Switch-mode parameters: a setpoint and resetpoint in kPa checked against the process variable
/// chosen by RefProcessVariable.
/// </summary>
public class SwitchModeParameter
{
    public Xmas12.Core.Switch.SwitchStatus SwitchStatus { get; set; } = Xmas12.Core.Switch.SwitchStatus.On;

    /// <summary>
    /// Defaults to comparing against the target value.
    /// </summary>
    public ExtendInterfaceRefProcessVariable RefProcessVariable { get; set; } = ExtendInterfaceRefProcessVariable.Target;

    /// <summary>
    /// Setpoint and resetpoint both start at 0 kPa, so they are equal until set.
    /// </summary>
    public double Setpoint_kPa { get; set; } = 0;

    /// <summary>
    /// Reset threshold, kept apart from Setpoint_kPa.
    /// </summary>
    public double Resetpoint_kPa { get; set; } = 0;

    /// <summary>
    /// SystemStatus操作项， 在DO/CPS中用来表示， 当积攒到什么模式的时候，进行操作, 使用枚举ExtendInterfaceSystemStatus
    /// </summary>
    public List<string> SystemStatusOption { get; set; } = new();
}

/// <summary>
/// 窗口模式参数
/// </summary>
public class WindowModeParameter
{
    /// <summary>
    /// Window-mode parameters: a lower and upper kPa bound with a hysteresis band, checked against
    /// RefProcessVariable.
    /// </summary>
    public Xmas12.Core.Switch.SwitchStatus SwitchStatus { get; set; } = Xmas12.Core.Switch.SwitchStatus.On;

    public ExtendInterfaceRefProcessVariable RefProcessVariable { get; set; } = ExtendInterfaceRefProcessVariable.Target;

    /// <summary>
    /// Lower_kPa, Upper_kPa and Hysteresis_kPa are public fields, not properties like the other
    /// members, so code that only looks at properties will not see them.
    /// </summary>
    public double Lower_kPa = 0;

    public double Upper_kPa = 0;

    public double Hysteresis_kPa = 0;

    /// <summary>
    /// Stored as strings here, while StatusModeParameter keeps the same option as a typed enum
    /// list.
    /// </summary>
    public List<string> SystemStatusOption { get; set; } = new();
}

/// <summary>
/// Used by DOConfig's status output mode; starts On with no system states selected.
/// </summary>
public class StatusModeParameter
{
    /// <summary>
    /// 开关状态
    /// </summary>
    public Xmas12.Core.Switch.SwitchStatus SwitchStatus { get; set; } = Xmas12.Core.Switch.SwitchStatus.On;

    /// <summary>
    /// SystemStatus操作项， 在DO/CPS中用来表示， 当积攒到什么模式的时候，进行操作
    /// </summary>
    public List<ExtendInterfaceSystemStatus> SystemStatusOption { get; set; } = new();
}

/// <summary>
/// Reciprocation control switch starts Off.
/// </summary>
public class ReciprocationControlModeParameter
{
    /// <summary>
    /// 开关状态
    /// </summary>
    public Xmas12.Core.Switch.SwitchStatus SwitchStatus { get; set; } = Xmas12.Core.Switch.SwitchStatus.Off;
}

/// <summary>
/// 开关配置
/// </summary>
public class SwitchConfig
{
    /// <summary>
    /// 开关输出模式设置
    /// </summary>
    public Xmas12.Core.Switch.SwitchCategory SwitchCategory { get; set; } = Xmas12.Core.Switch.SwitchCategory.StatusMode;
}
