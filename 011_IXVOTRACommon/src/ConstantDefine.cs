namespace IXVOTRA.Common
{
    /// <summary>
    /// Densities are in kg/m³ and G is in N/kg. For example, a 1 m water column gives 1000 × 9.8 ×
    /// 1 = 9800 Pa.
    /// </summary>
    public class ConstantDefine
    {
        /// <summary>
        /// 氮气密度 单位kg/立方
        /// </summary>
        public const float NitrogenDensity = 1.251f;

        /// <summary>
        /// 空气密度 单位kg/立方
        /// </summary>
        public const float AirDensity = 1.293f;
        /// <summary>
        /// 水密度 单位kg/立方
        /// </summary>
        public const float WaterDensity = 1000f;
        /// <summary>
        /// 油密度 单位kg/立方
        /// </summary>
        public const float OilDensity = 915f;
        /// <summary>
        /// 重力加速度g 单位N/kg
        /// </summary>
        public const float G = 9.8f;//不同城市有差异
    }
}
