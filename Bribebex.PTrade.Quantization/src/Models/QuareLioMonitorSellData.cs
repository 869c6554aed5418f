/*
 * Holds one row of position data for sell monitoring. Besides identity and quantities, it carries
 * the cost, close and low prices, market value, asset ratio, four profit-side and loss-side price
 * levels, and a below-average marker. Each property delegates to the base class's GetValue and
 * SetValue with a lambda naming itself, so no field is declared here. No property computes
 * another: CurrentProfit, documented as latest price over cost price, is stored exactly as
 * assigned. A caller following that rule with a LastPrice of 11 and a CostPrice of 10 would set
 * 1.1, and later price changes leave it unchanged until it is set again.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// Shares StockCode, StockName, the three flags and several position fields with the JHJJ sell
    /// model, but neither type derives from the other. Both extend BindableBase directly, so one
    /// cannot be passed where the other is expected, and values move between them only through
    /// their individual properties.
    /// </summary>
    public class QuareLioMonitorSellData : BindableBase
    {
        /// <summary>
        /// Selection flag without a doc comment. It is a non-nullable bool, like the two permission
        /// flags below it, while every price, amount and ratio field is nullable, so those can be
        /// left unset when data is missing.
        /// </summary>
        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }
        /// <summary>
        /// 可监控
        /// </summary>
        public bool IsCanMonitor { get { return GetValue(() => IsCanMonitor); } set { SetValue(() => IsCanMonitor, value); } }
        /// <summary>
        /// 可修改
        /// </summary>
        public bool IsCanModify { get { return GetValue(() => IsCanModify); } set { SetValue(() => IsCanModify, value); } }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }
        /// <summary>
        /// 盈亏比例
        /// </summary>
        public double? ProfitRatio { get { return GetValue(() => ProfitRatio); } set { SetValue(() => ProfitRatio, value); } }
        /// <summary>
        /// 浮动盈亏
        /// </summary>
        public double? FloatProfit { get { return GetValue(() => FloatProfit); } set { SetValue(() => FloatProfit, value); } }
        /// <summary>
        /// 可用数量
        /// </summary>
        public double? EnableAmount { get { return GetValue(() => EnableAmount); } set { SetValue(() => EnableAmount, value); } }
        /// <summary>
        /// 持仓数量
        /// </summary>
        public double? HoldAmount { get { return GetValue(() => HoldAmount); } set { SetValue(() => HoldAmount, value); } }
        /// <summary>
        /// 最新价格
        /// </summary>
        public double? LastPrice { get { return GetValue(() => LastPrice); } set { SetValue(() => LastPrice, value); } }
        /// <summary>
        /// 收益比（最新价/成本价）
        /// </summary>
        public double? CurrentProfit { get { return GetValue(() => CurrentProfit); } set { SetValue(() => CurrentProfit, value); } }
        /// <summary>
        /// 成本价格
        /// </summary>
        public double? CostPrice { get { return GetValue(() => CostPrice); } set { SetValue(() => CostPrice, value); } }
        /// <summary>
        /// 今收价
        /// </summary>
        public double? ClosePrice { get { return GetValue(() => ClosePrice); } set { SetValue(() => ClosePrice, value); } }
        /// <summary>
        /// 今最低价
        /// </summary>
        public double? LowPrice { get { return GetValue(() => LowPrice); } set { SetValue(() => LowPrice, value); } }
        /// <summary>
        /// 市值
        /// </summary>
        public double? MarketValue { get { return GetValue(() => MarketValue); } set { SetValue(() => MarketValue, value); } }
        /// <summary>
        /// 资产占比
        /// </summary>
        public double? AssetRatio { get { return GetValue(() => AssetRatio); } set { SetValue(() => AssetRatio, value); } }
        /// <summary>
        /// 盈利最低价
        /// </summary>
        public double? ProfitLowPrice { get { return GetValue(() => ProfitLowPrice); } set { SetValue(() => ProfitLowPrice, value); } }
        /// <summary>
        /// 盈利成本价
        /// </summary>
        public double? ProfitCostPrice { get { return GetValue(() => ProfitCostPrice); } set { SetValue(() => ProfitCostPrice, value); } }
        /// <summary>
        /// 亏损最低价
        /// </summary>
        public double? LossLowPrice { get { return GetValue(() => LossLowPrice); } set { SetValue(() => LossLowPrice, value); } }
        /// <summary>
        /// 亏损成本价
        /// </summary>
        public double? LossCostPrice { get { return GetValue(() => LossCostPrice); } set { SetValue(() => LossCostPrice, value); } }
        /// <summary>
        /// 持仓均线以下
        /// </summary>
        public string BelowAverage { get { return GetValue(() => BelowAverage); } set { SetValue(() => BelowAverage, value); } }
        /// <summary>
        /// 状态
        /// </summary>
        public string Status { get { return GetValue(() => Status); } set { SetValue(() => Status, value); } }
    }
}
