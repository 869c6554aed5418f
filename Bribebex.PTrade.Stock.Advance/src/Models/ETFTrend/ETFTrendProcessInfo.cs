/*
 * Holds the progress record of one ETF one-click execution run: what is being traded (exchange,
 * trade type, ETF code, direction, basket units), counts of entrusts and completions, cash
 * amounts, status text and start and end times. Most members read and write through the inherited
 * GetValue/SetValue pair. ExchangeType, TradeType, HasError, RedemptionEntrustIsSuccess,
 * IsBatchEntrustComplete and the two lists are plain auto-properties that bypass that pair.
 * Neither list is created in this class, so both stay null until a caller assigns them.
 */
using System.Collections.Generic;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models.ETFTrend
{
    /// <summary>
    /// 一键执行的过程信息
    /// </summary>
    public class ETFTrendProcessInfo : BindableBase
    {
        /// <summary>
        /// 交易所
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 交易类型
        /// </summary>
        public string TradeType { get; set; }

        /// <summary>
        /// 是否选择
        /// </summary>
        public bool IsChecked
        {
            // The lambda handed to GetValue and SetValue names this same property and is the only
            // argument that tells them which value to use, so each accessor pair must name its own
            // property.
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 序号
        /// </summary>
        public int TradeNo
        {
            get { return GetValue(() => TradeNo); }
            set { SetValue(() => TradeNo, value); }
        }

        /// <summary>
        /// ETF代码
        /// </summary>
        public string ETFCode
        {
            get { return GetValue(() => ETFCode); }
            set { SetValue(() => ETFCode, value); }
        }

        /// <summary>
        /// 方向
        /// </summary>
        public string Direction
        {
            // Direction is a free string; nothing here limits it to a fixed set of values.
            get { return GetValue(() => Direction); }
            set { SetValue(() => Direction, value); }
        }

        /// <summary>
        /// 申赎套数
        /// </summary>
        public int BasketUnit
        {
            get { return GetValue(() => BasketUnit); }
            set { SetValue(() => BasketUnit, value); }
        }

        /// <summary>
        /// 状态
        /// </summary>
        public string Status
        {
            // Status is free text with no fixed set of values enforced here.
            get { return GetValue(() => Status); }
            set { SetValue(() => Status, value); }
        }

        /// <summary>
        /// 委托个数
        /// </summary>
        public int EntrustCount
        {
            // EntrustCount and CompleteCount are set independently; nothing here keeps
            // CompleteCount at or below EntrustCount.
            get { return GetValue(() => EntrustCount); }
            set { SetValue(() => EntrustCount, value); }
        }

        /// <summary>
        /// 完成个数
        /// </summary>
        public int CompleteCount
        {
            get { return GetValue(() => CompleteCount); }
            set { SetValue(() => CompleteCount, value); }
        }

        /// <summary>
        /// 现金差额
        /// </summary>
        public double CashBalance
        {
            // The cash amounts are doubles, so sums can carry binary rounding, for example 0.1 +
            // 0.2 does not equal exactly 0.3.
            get { return GetValue(() => CashBalance); }
            set { SetValue(() => CashBalance, value); }
        }

        /// <summary>
        /// 替代金额
        /// </summary>
        public double ReplaceBalance
        {
            get { return GetValue(() => ReplaceBalance); }
            set { SetValue(() => ReplaceBalance, value); }
        }

        /// <summary>
        /// 买差额
        /// </summary>
        public double BuyBalance
        {
            // BuyBalance and SellBalance are stored as separate values and are not netted against
            // each other here.
            get { return GetValue(() => BuyBalance); }
            set { SetValue(() => BuyBalance, value); }
        }
        /// <summary>
        /// 卖差额
        /// </summary>
        public double SellBalance
        {
            get { return GetValue(() => SellBalance); }
            set { SetValue(() => SellBalance, value); }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string BeginTime
        {
            // BeginTime and EndTime are strings with no format enforced, so comparing them as
            // times depends on callers writing a consistent format.
            get { return GetValue(() => BeginTime); }
            set { SetValue(() => BeginTime, value); }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndTime
        {
            get { return GetValue(() => EndTime); }
            set { SetValue(() => EndTime, value); }
        }

        /// <summary>
        /// 过程中是否出错了
        /// </summary>
        public bool HasError { get; set; }

        /// <summary>
        /// 记录处理过程中错误信息
        /// </summary>
        public List<string> ProcessErrorInfos { get; set; }

        /// <summary>
        /// 申赎是否全部成功
        /// </summary>
        public bool RedemptionEntrustIsSuccess { get; set; }

        /// <summary>
        /// 申赎委托和委托查询是否完成一个批次
        /// </summary>
        public bool IsBatchEntrustComplete { get; set; }

        /// <summary>
        /// ETF代码和委托编号关系
        /// </summary>
        public List<ETFTrendEntrustKey> ETFCodeEntrustNos { get; set; }
    }
}
