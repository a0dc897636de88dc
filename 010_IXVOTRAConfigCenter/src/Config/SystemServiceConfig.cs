/*
 * Holds a single float, PressureHeightAltitude, which starts at zero.
 */
namespace IXVOTRA.ConfigCenter.Config
{
    /// <summary>
    /// 压力高度计算配置
    /// </summary>
    public class SystemServiceConfig
    {
        public float PressureHeightAltitude { get; set; } = 0;

        public SystemServiceConfig()
        {
        }
    }


   
}
