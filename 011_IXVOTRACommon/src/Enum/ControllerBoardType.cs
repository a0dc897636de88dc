namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// Liquid is 0, so an unset field of this type reads as Liquid.
    /// </summary>
    public enum ControllerBoardType
    {
        /// <summary>
        /// 液压
        /// </summary>
        Liquid = 0,

        /// <summary>
        /// 气压
        /// </summary>
        Gas = 1,
    }
}
