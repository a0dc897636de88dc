namespace IXVOTRA.ConfigCenter.Config;

/// <summary>
/// SlewRateType 0 is Normal and 1 is Fast. Other byte values are not rejected here.
/// </summary>
public class SlewRateConfig
{
    /// <summary>
    /// 速率(kPa/s)
    /// </summary>
    public double SlewRatekPaPerSeconds { get; set; } = 100;

    /// <summary>
    /// 类型 0: Normal 1:Fast
    /// </summary>
    public byte SlewRateType { get; set; } = 0;
}
