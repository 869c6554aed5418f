using System;

namespace Bribebex.PTrade.Algorithm
{
    /// <summary>
    /// 表示水止运行产生委托单的事件参数。
    /// </summary>
    /// <remarks>[说明]记录水止标识以供参考。</remarks>
    public partial class AlgorithmOrderCreatedEventArgs : EventArgs
    {
        /// <summary>
        /// 初始化类实例。
        /// </summary>
        /// <param name="id">[说明]水止标识。</param>
        /// <param name="order">[说明]水止运行的委托单。</param>
        public AlgorithmOrderCreatedEventArgs(Guid id, AlgorithmOrder order)
        {
            // The identifier travels with every order so a handler can tell which of several
            // running instances produced it.
            AlgorithmId = id;
            AlgorithmOrder = order;
        }

        /// <summary>
        /// 获取水止标识。
        /// </summary>
        /// <remarks>[说明]水止标识。</remarks>
        public Guid AlgorithmId { get; private set; }

        /// <summary>
        /// 获取水止运行的委托单。
        /// </summary>
        /// <remarks>[说明]水止运行的委托单。</remarks>
        public AlgorithmOrder AlgorithmOrder { get; private set; }
    }
}
