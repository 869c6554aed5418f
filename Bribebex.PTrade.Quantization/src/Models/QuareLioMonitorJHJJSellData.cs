/*
 * Holds one row of per-stock sell-monitoring data as bindable properties: the stock's identity,
 * position quantities, several prices and ratios, morning and afternoon start times, and a pair of
 * status texts. Every property reads and writes through the base class's GetValue and SetValue,
 * passing a lambda that names the property itself, so the class declares no backing fields and no
 * logic of its own. Numeric values are nullable doubles, so a missing quote or quantity stays null
 * rather than zero. The grouped rates, grouped prices and session times are plain strings, and
 * their format is whatever the assigning code puts in them.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// Extends BindableBase, so the stored value of every property lives in the base class. A new
    /// property should follow the same GetValue/SetValue pattern, with the lambda naming that same
    /// property, because the lambda is the only thing here that identifies which stored value is
    /// read or written.
    /// </summary>
    public class QuareLioMonitorJHJJSellData : BindableBase
    {
        /// <summary>
        /// Selection flag with no doc comment, unlike the rest. Like IsCanMonitor and IsCanModify
        /// it is a non-nullable bool, so unlike the price and quantity fields it has no null, unset
        /// state.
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
        /// 今收盘价
        /// </summary>
        public double? MarketValue { get { return GetValue(() => MarketValue); } set { SetValue(() => MarketValue, value); } }
        /// <summary>
        /// 昨收价
        /// </summary>
        public double? CostPrice { get { return GetValue(() => CostPrice); } set { SetValue(() => CostPrice, value); } }
        /// <summary>
        /// 可用数量
        /// </summary>
        public double? EnableAmount { get { return GetValue(() => EnableAmount); } set { SetValue(() => EnableAmount, value); } }
        /// <summary>
        /// 盈亏金额
        /// </summary>
        public double? FloatProfit { get { return GetValue(() => FloatProfit); } set { SetValue(() => FloatProfit, value); } }
        /// <summary>
        /// 持仓数量
        /// </summary>
        public double? HoldAmount { get { return GetValue(() => HoldAmount); } set { SetValue(() => HoldAmount, value); } }
        /// <summary>
        /// 最新价格
        /// </summary>
        public double? LastPrice { get { return GetValue(() => LastPrice); } set { SetValue(() => LastPrice, value); } }
        /// <summary>
        /// 盈亏比例
        /// </summary>
        public double? ProfitRatio { get { return GetValue(() => ProfitRatio); } set { SetValue(() => ProfitRatio, value); } }
        /// <summary>
        /// 三率
        /// </summary>
        public string ThreeValueRate { get { return GetValue(() => ThreeValueRate); } set { SetValue(() => ThreeValueRate, value); } }
        /// <summary>
        /// 三价
        /// </summary>
        public string ThreeValuePrice { get { return GetValue(() => ThreeValuePrice); } set { SetValue(() => ThreeValuePrice, value); } }
        /// <summary>
        /// 早盘开始
        /// </summary>
        public string AMTime { get { return GetValue(() => AMTime); } set { SetValue(() => AMTime, value); } }
        /// <summary>
        /// 晚盘开始
        /// </summary>
        public string PMTime { get { return GetValue(() => PMTime); } set { SetValue(() => PMTime, value); } }
        /// <summary>
        /// 卖出价格
        /// </summary>
        public double? SellRate { get { return GetValue(() => SellRate); } set { SetValue(() => SellRate, value); } }
        /// <summary>
        /// 状态
        /// </summary>
        public string Status { get { return GetValue(() => Status); } set { SetValue(() => Status, value); } }
        /// <summary>
        /// 强弱状态
        /// </summary>
        public string ObStatus { get { return GetValue(() => ObStatus); } set { SetValue(() => ObStatus, value); } }
    }
}
