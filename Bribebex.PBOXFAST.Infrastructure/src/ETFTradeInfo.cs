using Bribebex.WPF.Core;
using Bribebex.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Plain figures used to size and direct a run. It has no change notification, so a grid cannot
    /// follow edits to it.
    /// </summary>
    public class ETFTradeInfo
    {

        /// <summary>
        /// ETF计划申购委托数量 (实际申购数量等于批量委托完成后的实际份额)
        /// </summary>
        public int ETFEntrustAmount { get; set; }
        /// <summary>
        /// ETF申赎委托成交数量
        /// </summary>
        public int ETFDealAmount { get; set; }
        /// <summary>
        /// ETF申赎委托待成交数量
        /// </summary>
        public int ETFWaitAmount { get; set; }
        /// <summary>
        /// ETF实时盘口价格
        /// </summary>
        public double ETFHandicapPrice { get; set; }
        /// <summary>
        /// ETF实时IOPV
        /// </summary>
        public double ETFIOPV { get; set; }
        /// <summary>
        /// ETF申赎可用份数
        /// </summary>
        public int ETFEnableAmount { get; set; }
        /// <summary>
        /// ETF申赎委托赎回数量
        /// </summary>
        public int ETFRedeemAmount { get; set; }
        /// <summary>
        /// ETF单位净值篮子份数
        /// </summary>
        public int BasketUnit { get; set; }
        /// <summary>
        /// 股票盘口(1:买盘 2:卖盘)
        /// </summary>
        public string StockHandicap { get; set; }
        /// <summary>
        /// 股票差额成分股交易方向(1:买入 2:卖出)
        /// </summary>
        public string StocksOffsetType { get; set; }
        /// <summary>
        /// 股票差额成分股总额
        /// </summary>
        public double StocksOffsetAmount { get; set; }
        /// <summary>
        /// ETF盘口(1:买盘 2:卖盘) (用作申购赎回)
        /// </summary>
        public string ETFHandicap { get; set; }
        /// <summary>
        /// 兑换比例(1:1000 | 1:985)
        /// </summary>
        public int TradeRatio { get; set; }
        /// <summary>
        /// 是否存在持仓
        /// </summary>
        public bool IsPosition { get; set; }
        /// <summary>
        /// 是否出现买入上证价差超预警
        /// </summary>
        public bool ExceptBuyUpCode { get; set; }
        /// <summary>
        /// 是否出现买入深证价差超预警
        /// </summary>
        public bool ExceptBuyDownCode { get; set; }
        /// <summary>
        /// 是否出现卖出上证价差超预警
        /// </summary>
        public bool ExceptSellUpCode { get; set; }
        /// <summary>
        /// 是否出现卖出深圳价差超预警
        /// </summary>
        public bool ExceptSellDownCode { get; set; }
        /// <summary>
        /// ETF计算委托份额(实际委托份额需要对其进行批量委托过滤最终才是ETF委托份数)
        /// </summary>
        public int ETFCalculateEntrustAmount { get; set; }
    }

}
