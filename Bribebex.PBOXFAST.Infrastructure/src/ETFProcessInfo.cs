/*
 * Holds the state of one ETF process row: the account and ETF code, selection, direction, basket
 * units, order and fill counts, several balance figures, start and end times, and the run flag.
 * Most properties keep their values through the GetValue/SetValue pair inherited from
 * BindableBase. Six plain auto-properties hold their values in their own backing fields instead.
 * ETFCodeEntrustNos has no initializer, so it is null until a caller assigns a list.
 */
using Bribebex.WPF.Core;
using System.Collections.Generic;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Each property built on GetValue and SetValue passes a lambda that names that same property.
    /// When an accessor pair is copied to a new property, both lambdas must be renamed, or the copy
    /// reads and writes the old property's value.
    /// </summary>
    public class ETFProcessInfo : BindableBase
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get => GetValue<bool>(() => this.IsChecked);
            set => SetValue<bool>(() => this.IsChecked, value);
        }

        /// <summary>
        /// 证券账户
        /// </summary>
        public long TradeNo
        {
            // Holds the account as a long, while ETFTradeNoInfo keys accounts by string; matching
            // the two takes a conversion on one side.
            get => GetValue<long>(() => this.TradeNo);
            set => SetValue<long>(() => this.TradeNo, value);
        }
        /// <summary>
        /// ETF代码
        /// </summary>
        public string ETFCode
        {
            get => GetValue<string>(() => this.ETFCode);
            set => SetValue<string>(() => this.ETFCode, value);
        }
        /// <summary>
        /// 买入/赎回
        /// </summary>
        public string Direction
        {
            get => GetValue<string>(() => this.Direction);
            set => SetValue<string>(() => this.Direction, value);
        }
        /// <summary>
        /// 份数(篮子)
        /// </summary>
        public int BasketUnit
        {
            // Baskets are held as a whole-number count; ETFTradeInfo has its own BasketUnit, and
            // nothing in this class ties the two together.
            get => GetValue<int>(() => this.BasketUnit);
            set => SetValue<int>(() => this.BasketUnit, value);
        }
        /// <summary>
        /// 状态
        /// </summary>
        public string Status
        {
            get => GetValue<string>(() => this.Status);
            set => SetValue<string>(() => this.Status, value);
        }
        /// <summary>
        /// 委托数
        /// </summary>
        public int EntrustCount
        {
            // EntrustCount is set independently of CompleteCount, and this class never updates one
            // from the other, so callers keep them consistent.
            get => GetValue<int>(() => this.EntrustCount);
            set => SetValue<int>(() => this.EntrustCount, value);
        }
        /// <summary>
        /// 成交数
        /// </summary>
        public int CompleteCount
        {
            get => GetValue<int>(() => this.CompleteCount);
            set => SetValue<int>(() => this.CompleteCount, value);
        }
        /// <summary>
        /// 预估差额
        /// </summary>
        public double EstimateBalance
        {
            // EstimateBalance, ReplaceBalance, BuyBalance and SellBalance are independent doubles;
            // none is computed from the others here, so each must be assigned by the caller.
            get => GetValue<double>(() => this.EstimateBalance);
            set => SetValue<double>(() => this.EstimateBalance, value);
        }
        /// <summary>
        /// 替代差额
        /// </summary>
        public double ReplaceBalance
        {
            get => GetValue<double>(() => this.ReplaceBalance);
            set => SetValue<double>(() => this.ReplaceBalance, value);
        }
        /// <summary>
        /// 买盘差额
        /// </summary>
        public double BuyBalance
        {
            get => GetValue<double>(() => this.BuyBalance);
            set => SetValue<double>(() => this.BuyBalance, value);
        }
        /// <summary>
        /// 卖盘差额
        /// </summary>
        public double SellBalance
        {
            get => GetValue<double>(() => this.SellBalance);
            set => SetValue<double>(() => this.SellBalance, value);
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string BeginTime
        {
            // BeginTime and EndTime are strings, not DateTime values, so comparing or ordering
            // them, or working out a duration, needs the caller to parse them first.
            get => GetValue<string>(() => this.BeginTime);
            set => SetValue<string>(() => this.BeginTime, value);
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndTime
        {
            get => GetValue<string>(() => this.EndTime);
            set => SetValue<string>(() => this.EndTime, value);
        }
        /// <summary>
        /// ETF处理方式
        /// </summary>
        public string TradeType { get; set; }

        /// <summary>
        /// 是否存在异常信息
        /// </summary>
        public bool HasError { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ProcessErrorInfo { get; set; }

        /// <summary>
        /// 申赎委托是否成功
        /// </summary>
        public bool RedemptionEntrustIsSuccess { get; set; }

        /// <summary>
        /// 批量委托是否完成
        /// </summary>
        public bool IsBatchEntrustComplete { get; set; }

        /// <summary>
        /// ETF相关的委托合同编号
        /// </summary>
        public List<string> ETFCodeEntrustNos { get; set; }
        /// <summary>
        /// 是否启动ETF处理中
        /// </summary>
        public bool IsStart
        {
            // Unlike HasError, IsBatchEntrustComplete and the other plain flags, the run state
            // goes through SetValue in the same way as the displayed fields.
            get => GetValue<bool>(() => this.IsStart);
            set => SetValue<bool>(() => this.IsStart, value);
        }
        /// <summary>
        /// 下载ETF组合差额
        /// </summary>
        public double IncomeBalance
        {
            // Stored the same way as the other balance figures and, like them, not derived
            // anywhere in this class.
            get => GetValue<double>(() => this.IncomeBalance);
            set => SetValue<double>(() => this.IncomeBalance, value);
        }
    }

}
