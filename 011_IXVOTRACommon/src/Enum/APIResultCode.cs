namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// API返回结果Code
    /// </summary>
    public enum APIResultCode
    {
        /// <summary>
        /// 处理成功
        /// </summary>
        Execution_Success = 1000,

        /// <summary>
        /// 处理失败
        /// </summary>
        Execution_Error = 1001,

        /// <summary>
        /// 达到上限点
        /// </summary>
        ManualStep_ReachedUpper = 2001,

        /// <summary>
        /// 达到下限点
        /// </summary>
        ManualStep_ReachedLower = 2002,

        /// <summary>
        /// 高量程模块已掉线
        /// </summary>
        HPM_IsOffLine = 2003,

        /// <summary>
        /// 低量程模块已掉线
        /// </summary>
        LPM_IsOffLine = 2004,

        /// <summary>
        /// 自定义压力单位不存在
        /// </summary>
        CustomPUnit_NotFound = 3001,

        /// <summary>
        /// 自定义压力单位已存在
        /// </summary>
        CustomPUnit_SameNameExist = 3002,

        /// <summary>
        /// 自动升降压无可用点(所有点超出控制和量程范围)
        /// </summary>
        AutoStep_NoAvailablePoint = 4001
    }
}
