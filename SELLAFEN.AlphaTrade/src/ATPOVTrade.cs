/*
 * Adds a shared trade-monitor gate to a POV algorithm. Before the base class sizes an order, the
 * attached ATTradeMonitor is asked whether this trade may order, and a refusal yields an amount of
 * zero. Entrust query responses go to the base handler first and are then passed to the same
 * monitor, so TradeMonitor must be set before either path runs.
 */
using SELLAFEN.AlgoTrade;

using Newtonsoft.Json;


namespace SELLAFEN.AlphaTrade
{
    public class ATPOVTrade : AlgoPOVTradeMonitor
    {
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
            // Runs after the base handler, so the monitor receives each response only once the
            // algorithm's own update has been called.
            TradeMonitor.UpdateResponse(response);

        }

        protected override int GetEntrustAmount(int amount, AlgoPortfolioMonitorItem monitorItem = null)
        {
            // A refusal is signalled by returning zero; the base sizing is then skipped entirely.
            if (!this.TradeMonitor.CanOrder(this))
            {
                return 0;
            }

            return base.GetEntrustAmount(amount, monitorItem);
        }

        protected override bool CanOrder()
        {
            return base.CanOrder();
        }
    }
}
