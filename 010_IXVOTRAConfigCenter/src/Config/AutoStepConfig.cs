using IXVOTRA.Common.Enum;

namespace IXVOTRA.ConfigCenter.Config;


/// <summary>
/// 自动升降压点配置
/// </summary>
public class AutoStepConfig
{
    /// <summary>
    /// 升降压模式
    /// </summary>
    public StepMode StepMode { get; set; } = StepMode.Percent;

    /// <summary>
    /// 运行模式
    /// </summary>
    public TravelMode TravelMode { get; set; } = TravelMode.OneWay;

    /// <summary>
    /// 循环次数
    /// </summary>
    public int Cycles { get; set; } = 0;

    /// <summary>
    /// 驻停时间
    /// </summary>
    public int DwellTimeSeconds { get; set; } = 2;

    /// <summary>
    /// 循环间隔时间
    /// </summary>
    public int CyclesIntervalTimeSeconds { get; set; } = 2;

    /// <summary>
    /// 自动升降压下内量程下限
    /// </summary>
    public double RangeLower_kPa { get; set; } = 0;
    /// <summary>
    /// 自动升降压下内量程上限
    /// </summary>
    public double RangeUpper_kPa { get; set; } = 100;

    /// <summary>
    /// 降升压点点数据
    /// </summary>
    public int PointCount { get; set; } = 2;

    /// <summary>
    /// 百分比模式下持续的百分比值
    /// </summary>
    public double PercentValue { get; set; } = 10;

    /// <summary>
    /// 值模式下的数值
    /// </summary>
    public double StepValue_kPa { get; set; } = 0;

    /// <summary>
    /// 自定义模式下的升降压数值
    /// </summary>
    public List<double> CustomPoints_kPa { get; set; } = new List<double> { 0, 100 };

}
