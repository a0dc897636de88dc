using IXVOTRA.Common.Enum;

namespace IXVOTRA.ConfigCenter.Config;

/// <summary>
/// NaN bounds mean no range is set. Every comparison with NaN is false, so test double.IsNaN before
/// using these as a range.
/// </summary>
public class CommonBoardFeatureConfig
{
    /// <summary>
    /// 介质类型< see cref="PressureMedium"/>
    /// </summary>
    public PressureMedium Medium { get; set; } = PressureMedium.None;

    /// <summary>
    /// 前门检查是否启用
    /// </summary>
    public bool CheckFrontDoorEnable { get; set; } = false;

    /// <summary>
    /// 下控制压力范围下限
    /// </summary>
    public double NominalControlPressureLower { get; set; } = double.NaN;

    /// <summary>
    /// 下控制压力范围上限
    /// </summary>
    public double NominalControlPressureUpper { get; set; } = double.NaN;

    /// <summary>
    /// < see cref="Xmas12.Core.PressureUnit"/>
    /// </summary>
    public Xmas12.Core.PressureUnit NominalControlPressureUnit { get; set; } = Xmas12.Core.PressureUnit.kPa;
}
