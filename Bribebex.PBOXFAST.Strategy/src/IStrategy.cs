using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using System;

namespace Bribebex.PBOXFAST.Strategy
{
    /// <summary>
    /// Clone lets each instance of a rule keep its own parameters.
    /// </summary>
    public interface IStrategy : ICloneable
    {
        /// <summary>
        /// 策略允许的交易类型
        /// </summary>
        ActionType AllowActionType { get; }
        /// <summary>
        /// 交易所类型
        /// </summary>
        string ExchangeType { get; set; }
        /// <summary>
        /// 证券类型
        /// </summary>
        string StockType { get; set; }
        /// <summary>
        /// 持仓类型
        /// </summary>
        NodeType NodeType { get; set; }
        /// <summary>
        /// 验证策略是否允许触发
        /// </summary>
        /// <param name="snapshot">证券snapshot</param>
        /// <returns>返回</returns>
        bool Verify(QUABERIX.Common.Models.QuoteSnapshot snapshot, NodeType NodeType);
    }
}
