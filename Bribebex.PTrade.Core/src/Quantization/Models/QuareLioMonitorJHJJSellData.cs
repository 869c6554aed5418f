/*
 * Describes one holding row for closing-auction selling: the stock, its cost, quantities and
 * profit, the sell settings the row carries, and its status. All values sit in the BindableBase
 * store behind GetValue and SetValue, and the class computes none of them from the others.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// One grid row for closing-auction selling. It repeats the holding fields of
    /// QuareLioMonitorSellData but does not inherit from it, so a shared field changed in one class
    /// must be changed in the other by hand.
    /// </summary>
    public class QuareLioMonitorJHJJSellData : BindableBase
    {
        /// <summary>
        /// Leaves every property unassigned; callers fill the row through the setters.
        /// </summary>
        public QuareLioMonitorJHJJSellData() { }
        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }

        /// <summary>
        /// A stored flag; nothing in this class sets it from Status or the other fields.
        /// </summary>
        public bool IsCanMonitor { get { return GetValue(() => IsCanMonitor); } set { SetValue(() => IsCanMonitor, value); } }

        public bool IsCanModify { get { return GetValue(() => IsCanModify); } set { SetValue(() => IsCanModify, value); } }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }
        public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }
        /// <summary>
        /// 市值占整体持仓比例
        /// </summary>
        public double? MarketValue { get { return GetValue(() => MarketValue); } set { SetValue(() => MarketValue, value); } }
        /// <summary>
        /// Cost price is stored beside MarketValue, and ProfitRatio and FloatProfit are not
        /// computed from it here.
        /// </summary>
        public double? CostPrice { get { return GetValue(() => CostPrice); } set { SetValue(() => CostPrice, value); } }

        /// <summary>
        /// 可用
        /// </summary>
        public double? EnableAmount { get { return GetValue(() => EnableAmount); } set { SetValue(() => EnableAmount, value); } }

        /// <summary>
        /// 浮动盈亏
        /// </summary>
        public double? FloatProfit { get { return GetValue(() => FloatProfit); } set { SetValue(() => FloatProfit, value); } }

        /// <summary>
        /// 持有
        /// </summary>
        public double? HoldAmount { get { return GetValue(() => HoldAmount); } set { SetValue(() => HoldAmount, value); } }

        /// <summary>
        /// 最新价：
        /// </summary>
        public double? LastPrice { get { return GetValue(() => LastPrice); } set { SetValue(() => LastPrice, value); } }

        /// <summary>
        /// 盈利比例
        /// </summary>
        public double? ProfitRatio { get { return GetValue(() => ProfitRatio); } set { SetValue(() => ProfitRatio, value); } }

        /// <summary>
        /// Stored as a string rather than a number, like ThreeValuePrice below, so any arithmetic
        /// must parse it first.
        /// </summary>
        public string ThreeValueRate { get { return GetValue(() => ThreeValueRate); } set { SetValue(() => ThreeValueRate, value); } }

        public string ThreeValuePrice { get { return GetValue(() => ThreeValuePrice); } set { SetValue(() => ThreeValuePrice, value); } }

        /// <summary>
        /// AMTime and PMTime are held as text and are not parsed or validated here.
        /// </summary>
        public string AMTime { get { return GetValue(() => AMTime); } set { SetValue(() => AMTime, value); } }
        public string PMTime { get { return GetValue(() => PMTime); } set { SetValue(() => PMTime, value); } }

        /// <summary>
        /// A numeric sell setting stored next to the time values; its setter here applies no range
        /// check.
        /// </summary>
        public double? SellRate { get { return GetValue(() => SellRate); } set { SetValue(() => SellRate, value); } }

        public string Status { get { return GetValue(() => Status); } set { SetValue(() => Status, value); } }

        /// <summary>
        /// Text kept separately from Status; the two are stored independently.
        /// </summary>
        public string ObStatus { get { return GetValue(() => ObStatus); } set { SetValue(() => ObStatus, value); } }
    }
}
