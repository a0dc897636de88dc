namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 海拔气压计算提示信息类型
    /// </summary>
    public enum AltitudeTipInfoType
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknow = 0,

        /// <summary>
        /// 海拔之间的差值的压力差对指导参考的作用。
        /// </summary>
        AltitudeDiff = 1,

        /// <summary>
        /// 内部压力源的参考部分
        /// </summary>
        InnerPressureSource = 2,

        /// <summary>
        /// 外部压力源的参考部分
        /// </summary>
        ExternPressureSource = 3
    }
}
