/*
 * Describes one holding row in the sell monitoring grid. It holds quantities, the day's prices,
 * profit figures, position ratios, four price values split by profit and loss, and a status. Each
 * property keeps its value in the BindableBase store through GetValue and SetValue. The class
 * derives no value from another, so the code that builds the row must fill in every figure.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class QuareLioMonitorSellData : BindableBase
    {
        /// <summary>
        /// Leaves every property unassigned; rows are filled through the setters.
        /// </summary>
        public QuareLioMonitorSellData() { }

        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }

        /// <summary>
        /// IsCanMonitor and IsCanModify are plain stored flags; nothing here ties them to Status.
        /// </summary>
        public bool IsCanMonitor { get { return GetValue(() => IsCanMonitor); } set { SetValue(() => IsCanMonitor, value); } }

        public bool IsCanModify { get { return GetValue(() => IsCanModify); } set { SetValue(() => IsCanModify, value); } }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }
        public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }

        /// <summary>
        /// 盈利比例
        /// </summary>
        public double? ProfitRatio { get { return GetValue(() => ProfitRatio); } set { SetValue(() => ProfitRatio, value); } }

        /// <summary>
        /// 浮动盈亏
        /// </summary>
        public double? FloatProfit { get { return GetValue(() => FloatProfit); } set { SetValue(() => FloatProfit, value); } }

        /// <summary>
        /// 可用
        /// </summary>
        public double? EnableAmount { get { return GetValue(() => EnableAmount); } set { SetValue(() => EnableAmount, value); } }

        /// <summary>
        /// 持有
        /// </summary>
        public double? HoldAmount { get { return GetValue(() => HoldAmount); } set { SetValue(() => HoldAmount, value); } }

        /// <summary>
        /// 最新价
        /// </summary>
        public double? LastPrice { get { return GetValue(() => LastPrice); } set { SetValue(() => LastPrice, value); } }

        /// <summary>
        /// 实时盈利
        /// </summary>
        public double? CurrentProfit { get { return GetValue(() => CurrentProfit); } set { SetValue(() => CurrentProfit, value); } }

        /// <summary>
        /// Cost price is stored beside the profit figures above, which this class does not compute
        /// from it.
        /// </summary>
        public double? CostPrice { get { return GetValue(() => CostPrice); } set { SetValue(() => CostPrice, value); } }

        /// <summary>
        /// 今收价
        /// </summary>
        public double? ClosePrice { get { return GetValue(() => ClosePrice); } set { SetValue(() => ClosePrice, value); } }

        /// <summary>
        /// 今低价
        /// </summary>
        public double? LowPrice { get { return GetValue(() => LowPrice); } set { SetValue(() => LowPrice, value); } }

        /// <summary>
        /// 市值占整体持仓比例
        /// </summary>
        public double? MarketValue { get { return GetValue(() => MarketValue); } set { SetValue(() => MarketValue, value); } }
        /// <summary>
        /// 资产占比
        /// </summary>
        public double? AssetRatio { get { return GetValue(() => AssetRatio); } set { SetValue(() => AssetRatio, value); } }

        /// <summary>
        /// The four values from here down to LossCostPrice are nullable and set independently, and
        /// no check ties any of them to LowPrice or CostPrice.
        /// </summary>
        public double? ProfitLowPrice { get { return GetValue(() => ProfitLowPrice); } set { SetValue(() => ProfitLowPrice, value); } }

        public double? ProfitCostPrice { get { return GetValue(() => ProfitCostPrice); } set { SetValue(() => ProfitCostPrice, value); } }

        public double? LossLowPrice { get { return GetValue(() => LossLowPrice); } set { SetValue(() => LossLowPrice, value); } }

        public double? LossCostPrice { get { return GetValue(() => LossCostPrice); } set { SetValue(() => LossCostPrice, value); } }

        /// <summary>
        /// Held as text, not as a bool, so its meaning depends on the values callers store.
        /// </summary>
        public string BelowAverage { get { return GetValue(() => BelowAverage); } set { SetValue(() => BelowAverage, value); } }

        /// <summary>
        /// Status is free text, and the class places no limit on which strings it accepts.
        /// </summary>
        public string Status { get { return GetValue(() => Status); } set { SetValue(() => Status, value); } }
    }
}
