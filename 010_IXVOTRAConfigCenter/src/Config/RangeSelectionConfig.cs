namespace IXVOTRA.ConfigCenter.Config;

/// <summary>
/// Every id defaults to int.MaxValue. Readers must handle that value before using it as a real
/// logic id.
/// </summary>
public class RangeSelectionConfig
{
    /// <summary>
    /// 手动量程选择模式下，内IPMH LogicID
    /// </summary>
    public int ManualMode_IPMH_LogicId { get; set; } = int.MaxValue;

    /// <summary>
    /// 手动量程选择模式下，内IPML LogicID
    /// </summary>
    public int ManualMode_IPML_LogicId { get; set; } = int.MaxValue;

    /// <summary>
    /// 手动量程选择模式下，外控制模块 LogicID
    /// </summary>
    public int ManualMode_Ext_LogicId { get; set; } = int.MaxValue;

    /// <summary>
    /// 控制输出模块 Logic Id
    /// </summary>
    public int CtrlModuleLogicId { get; set; } = int.MaxValue;

}
