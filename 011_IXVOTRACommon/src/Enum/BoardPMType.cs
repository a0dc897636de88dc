namespace IXVOTRA.Common.Enum
{
    public enum BoardPMType
    {
        /// <summary>
        /// Members run from -1 and 1 upward; 0 is not a member, so default(BoardPMType) names no
        /// module.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// 当前控制模块
        /// </summary>
        Controlling = 1,
        /// <summary>
        /// 高量程
        /// </summary>
        PMH = 2,
        /// <summary>
        /// 低量程
        /// </summary>
        PML = 3,
        /// <summary>
        /// 额外A
        /// </summary>
        ExtA = 4,
        /// <summary>
        /// 额外B
        /// </summary>
        ExtB = 5,
        ATM = 6,
        BPM = 7
    }
}
