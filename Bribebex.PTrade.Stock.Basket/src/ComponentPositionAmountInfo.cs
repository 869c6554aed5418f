/*
 * Plain data holder pairing a component security's held and available amounts with its NodeType,
 * with no logic of its own.
 */
using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX.Common.Models;
using QUABERIX.Common;
using QUABERIX.Core;

namespace Bribebex.PTrade.Stock.Basket
{
    /// <summary>
    /// Setters apply no checks, so nothing here ties EnableAmount to HoldAmount.
    /// </summary>
    public class ComponentPositionAmountInfo
    {
        /// <summary>
        /// 成分券持仓量
        /// </summary>
        public int HoldAmount { get; set; }
        /// <summary>
        /// 成分券可用量
        /// </summary>
        public int EnableAmount { get; set; }
        /// <summary>
        /// 分级基金类别
        /// </summary>
        public NodeType NodeType { get; set; }
    }
}
