/*
 * Holds the progress figures of one algorithm run and wraps them, together with the run's Guid, in
 * event arguments for progress notifications. AlgorithmProgress only stores what callers set, and
 * none of its members computes another, so RemainAmount and Progress stay consistent only if
 * whoever fills them in keeps them so.
 */
using System;

namespace Bribebex.PTrade.Algorithm
{
    /// <summary>
    /// 水止算法的进度数据。
    /// </summary>
    public class AlgorithmProgress
    {
        /// <summary>
        /// 获取或设置水止状态标识。
        /// </summary>
        /// <remarks>[说明]水止水态标识。</remarks>
        public AlgorithmStatus AlgorithmStatus { get; set; }

        /// <summary>
        /// 获取或设置计划交易数量。
        /// </summary>
        /// <remarks>[说明]计划交易数量。</remarks>
        public int PlanAmount { get; set; }

        /// <summary>
        /// 获取或设置委托数量。
        /// </summary>
        /// <remarks>[说明]委托数量。</remarks>
        public int OrderAmount { get; set; }

        /// <summary>
        /// 获取或设置成交数量。
        /// </summary>
        /// <remarks>[说明]成交数量。</remarks>
        public int BusinessAmount { get; set; }

        /// <summary>
        /// 获取或设置未完成数量。
        /// </summary>
        /// <remarks>[说明]计划交易数量减成交数量得到剩余数量。</remarks>
        public int RemainAmount { get; set; }

        /// <summary>
        /// 获取或设置完成进度。
        /// </summary>
        public double Progress { get; set; }
    }

    public partial class AlgorithmProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are stored as given, with no null check on progress.
        /// </summary>
        public AlgorithmProgressChangedEventArgs(Guid id, AlgorithmProgress progress)
        {
            AlgorithmId = id;
            AlgorithmProgress = progress;
        }

        /// <summary>
        /// The private setters fix the identifier and the progress object once the constructor has
        /// run.
        /// </summary>
        public Guid AlgorithmId { get; private set; }

        public AlgorithmProgress AlgorithmProgress { get; private set; }
    }
}
