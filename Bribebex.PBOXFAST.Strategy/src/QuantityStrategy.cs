/*
 * Fires when the stock is at its limit-up state and the day's total turnover is still below a
 * threshold given in units of ten thousand. Verify returns false outside trading time and
 * otherwise needs both conditions.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PBOXFAST.Strategy
{
    public class QuantityStrategy : Strategy
    {
        /// <summary>
        /// 总成交额
        /// </summary>
        private double totalBalance;

        /// <summary>
        /// 总成交额
        /// </summary>
        [Tooltip("代码处于涨停状态，并且行情的总成交额小于设置成交额，则触发。")]
        [DisplayName("成交额(万元)")]
        [MinValue(0), DisplayFormat(DataFormatString = "N4")]
        public double TotalBalance { get { return totalBalance; } set { totalBalance = value; } }

        protected override void Initialize()
        {
            AllowActionType = ActionType.Trade;
        }

        public override object Clone()
        {
            // Copies the routing fields and the threshold; AllowActionType comes from Initialize
            // in the new instance's constructor.
            return new QuantityStrategy
            {
                ExchangeType = ExchangeType,
                StockType = StockType,
                NodeType = NodeType,

                TotalBalance = TotalBalance
            };
        }

        public override bool Verify(QuoteSnapshot snapshot, NodeType nodeType)
        {
            //是否在交易时间段
            if (!TradeHelper.IsTradeTime(StockType, ExchangeType, nodeType))
            {
                return false;
            }

            //行情的总成交额小于设置成交额
            bool isTrigger = false;
            // The setting is in ten-thousands, so TotalBalance 500 becomes 5,000,000; at limit-up
            // a snapshot turnover of 3,000,000 triggers, but 5,000,000 does not because the
            // comparison is strict.
            if (QuoteHelper.IsLimitUp(snapshot, false) && DoubleHelper.DoubleLessThan((double)snapshot.TotalBalance, TotalBalance * 10000))
            {
                isTrigger = true;
            }
            return isTrigger;
        }

        public override string ToString()
        {
            return string.Format("(行情的总成交额小于{0}万)", TotalBalance);
        }
    }
}
