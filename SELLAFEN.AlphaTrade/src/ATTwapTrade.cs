/*
 * Puts the same monitor gate on a TWAP algorithm and adds an optional override of slice size. When
 * isSpred is set, each entrust is a fraction SpreadAmount of the item's target amount, capped by
 * what remains and rounded to hands of 100 shares, instead of the base TWAP sizing. TradeMonitor
 * is excluded from JSON and must be attached before responses or sizing calls arrive.
 */
using SELLAFEN.AlgoTrade;
using SELLAFEN.Common;

using Newtonsoft.Json;

using System;

namespace SELLAFEN.AlphaTrade
{
    public class ATTwapTrade : AlgoTWAPTradeMonitor
    {
        /// <summary>
        /// Switches GetEntrustAmount to the SpreadAmount path; the monitor check still runs first.
        /// </summary>
        public bool isSpred = false;

        /// <summary>
        /// Fraction of TargetAmount used per entrust while isSpred is true.
        /// </summary>
        public double SpreadAmount = 0;

        ATTradeMonitor _tradeMonitor;
        /// <summary>
        /// 交易监控器
        /// </summary>
        [JsonIgnore]
        public ATTradeMonitor TradeMonitor
        {
            get
            {
                return _tradeMonitor;
            }
            set
            {
                _tradeMonitor = value;
            }
        }

        protected override double? GetEntrustPrice(AlgoPortfolioMonitorItem item)
        {
            return base.GetEntrustPrice(item);
        }

        public override void UpdateStockEntrust(StockEntrustQueryResponse response)
        {
            base.UpdateStockEntrust(response);
            TradeMonitor.UpdateResponse(response);

        }

        protected override int GetEntrustAmount(int amount, AlgoPortfolioMonitorItem monitorItem = null)
        {
            if (!this.TradeMonitor.CanOrder(this))
            {
                return 0;
            }
            if (isSpred)
            {
                // Example: a target of 10000 and SpreadAmount 0.05 give 500; with 3000 remaining,
                // Min keeps 500, already five whole hands.
                return Utility.Round(Math.Min(monitorItem.TargetAmount * SpreadAmount, monitorItem.RemainAmount), RoundType.Hand, 100);
            }
            return base.GetEntrustAmount(amount, monitorItem);
        }

        protected override bool CanOrder()
        {
            return base.CanOrder();
        }
    }
}
