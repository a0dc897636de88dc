namespace IXVOTRA.ConfigCenter.Config;

/// <summary>
/// Bounds are gauge kPa, default -100 to 7700. Enabled defaults to false.
/// </summary>
public class TargetLimitConfig
{
    /// <summary>
    /// 设定存储是否正在启用 
    /// </summary>
    public bool Enabled { get; set; } = false;

    /// <summary>
    /// 设定存储下限 单位kPa
    /// </summary>
    public double Lrv_kPa_G { get; set; } = -100;

    /// <summary>
    /// 设定存储上限 单位kPa
    /// </summary>
    public double Urv_kPa_G { get; set; } = 7700;
}
