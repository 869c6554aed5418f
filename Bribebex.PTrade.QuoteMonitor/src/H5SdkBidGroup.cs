using Bribebex.Core;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.QuoteMonitor
{
    /// <summary>
    /// 委托价队列
    /// </summary>
    public class H5SdkBidGroup
    {
        /// <summary>
        /// 档位
        /// </summary>
        public int No { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double Price { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        /// <summary>
        /// 委托量
        /// </summary>
        public long Amount { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        /// <summary>
        /// 委托笔数
        /// </summary>
        public uint EntrustCount { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
    }
}
