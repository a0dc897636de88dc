namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 自动步进运行状态
    /// </summary>
    public enum AutoStepRunningState : int
    {
        /// <summary>
        /// -1 lies outside the Stopped, Running and Pausing values and marks that no state is
        /// known.
        /// </summary>
        Unkown = -1,
        /// <summary>
        /// 停止
        /// </summary>
        Stopped = 0,
        /// <summary>
        /// 正在运行
        /// </summary>
        Running = 1,
        /// <summary>
        /// 正在暂停
        /// </summary>
        Pausing = 2,
        /// <summary>
        /// 已完成
        /// </summary>
        Finished = 3
    }
}
