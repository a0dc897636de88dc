namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// No explicit values, so Module is 0, and reordering members changes their numbers.
    /// </summary>
    public enum CalibrationRecordType
    {
        /// <summary>
        /// 装机校准
        /// </summary>
        Module,

        /// <summary>
        /// 外部压力源
        /// </summary>
        PressureSource,

        /// <summary>
        /// 仪器自校准
        /// </summary>
        SelfCalibration
    }

}
