/*
 * Event payloads for algorithm notifications: one carries the algorithm whose progress changed,
 * the other the entrust (order) an algorithm just placed.
 */
using System;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Algorithm
{
    /// <summary>
    /// Algorithm进度跟踪事件参数
    /// </summary>
    public partial class AlgorithmProgressChangedEventArgs : EventArgs
    {
        public IAlgorithm Algorithm { get; set; }
    }

    /// <summary>
    /// 新算法委托事件参数
    /// </summary>
    public partial class AlgorithmOrderCreatedEventArgs : EventArgs
    {
        public EntrustInfo Entrust { get; set; }
    }
}
