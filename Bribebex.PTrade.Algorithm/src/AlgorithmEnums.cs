namespace Bribebex.PTrade.Algorithm
{
    /// <summary>
    /// 算法状态
    /// </summary>
    public enum AlgorithmStatus
    {
        /// <summary>
        /// Zero, so an unset status field defaults to Initial.
        /// </summary>
        Initial = 0,
        /// <summary>
        /// A new algorithm is ready to start: the same value as Initial.
        /// </summary>
        Ready = Initial,
        Running = 1,
        Paused = 2,
        Cancelled = 3,
        Finished = 4,
    }

    /// <summary>
    /// 算法类型
    /// </summary>
    public enum AlgorithmType
    {
        /// <summary>
        /// Numbering starts at 1, so a default zero is not a defined type.
        /// </summary>
        TWAP = 1,
        VWAP = 2,
    }
}
