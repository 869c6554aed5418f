/*
 * Holds one stock's row in a chase-limit-up monitor as a bindable model. It is built from a quote
 * snapshot plus a parameter set, refreshed by UpdateQuoteInfo, and moved between statuses through
 * UpdateStatus. UpdateStatus ignores every request once the row is Completed, so ResetMonitor,
 * which assigns the status directly, is the only way out of that state. The snapshot buffer is
 * shared with other code, so every clear here runs under SnapshotCacheLocker. Parameter changes
 * only refresh the display strings, and Parameter itself is kept only when set through
 * SetCustomParameter.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 追封今日涨停股监控数据模型
    /// </summary>
    public partial class ChaseLimitUpTwoMonitorInfo : BindableBase
    {
        /// <summary>
        /// JSON deserialization runs through this constructor, so a deserialized row also gets its
        /// lock object, an empty buffer and the default order-type text.
        /// </summary>
        [JsonConstructor]
        public ChaseLimitUpTwoMonitorInfo()
        {
            // The lock field is readonly, so it can only be assigned here; the other constructor
            // chains to this one to get it.
            SnapshotCacheLocker = new object();
            SnapshotCacheInfoList = new List<ChaseLimitUpTwoSnapshotCacheInfo>();
            //初始化默认委托方式描述
            EntrustTypeDescription = "限价买入";
        }

        /// <summary>
        /// The chained this() call runs first, so the lock, the buffer and the default text exist
        /// before SetParameter runs.
        /// </summary>
        public ChaseLimitUpTwoMonitorInfo(QuoteSnapshot snapshot, ChaseLimitUpTwoParameter parameter)
            : this()
        {
            //默认监控
            IsChecked = true;
            StockCode = snapshot.ProdCode;
            MarketCode = snapshot.MarketCode;
            // The exchange type is derived from the snapshot's market code through the helper
            // rather than read from the snapshot.
            ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(snapshot.MarketCode);
            StockName = snapshot.Name;
            //设置默认参数，包括下单数量或金额
            SetParameter(parameter);
        }

        #region 绑定属性
        /// <summary>
        /// 是否监控
        /// </summary>
        public bool IsChecked
        {
            // Each bound property is stored and read through the base class, keyed by the property
            // expression, rather than in a backing field.
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 市场代码
        /// </summary>
        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 委托方式描述
        /// </summary>
        public string EntrustTypeDescription
        {
            get { return GetValue(() => EntrustTypeDescription); }
            set { SetValue(() => EntrustTypeDescription, value); }
        }

        /// <summary>
        /// 下单金额描述
        /// </summary>
        public string BalanceDisplay
        {
            get { return GetValue(() => BalanceDisplay); }
            set { SetValue(() => BalanceDisplay, value); }
        }

        /// <summary>
        /// 监控状态
        /// </summary>
        public ChaseLimitUpTwoMonitorStatus MonitorStatus
        {
            get { return GetValue(() => MonitorStatus); }
            set { SetValue(() => MonitorStatus, value); }
        }

        /// <summary>
        /// 最新价格
        /// </summary>
        public double LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }

        /// <summary>
        /// 涨跌幅
        /// </summary>
        public decimal? UpDownPercent
        {
            get { return GetValue(() => UpDownPercent); }
            set { SetValue(() => UpDownPercent, value); }
        }

        /// <summary>
        /// 五分钟涨速
        /// </summary>
        public decimal? ChangePctMin5
        {
            get { return GetValue(() => ChangePctMin5); }
            set { SetValue(() => ChangePctMin5, value); }
        }

        /// <summary>
        /// 第一档买入金额
        /// </summary>
        public long? BidOneAmount
        {
            get { return GetValue(() => BidOneAmount); }
            set { SetValue(() => BidOneAmount, value); }
        }

        /// <summary>
        /// 第一档卖出金额
        /// </summary>
        public long? OfferOneAmount
        {
            get { return GetValue(() => OfferOneAmount); }
            set { SetValue(() => OfferOneAmount, value); }
        }

        /// <summary>
        /// 备注信息
        /// </summary>
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }
        #endregion

        /// <summary>
        /// 监控参数
        /// </summary>
        public ChaseLimitUpTwoParameter Parameter { get; set; }

        /// <summary>
        /// 初始检查标致(写入条件记录文件标致)
        /// </summary>
        public bool InitialChecked { get; set; }

        /// <summary>
        /// 最后Tick数据时间(收市状态显示收市时间)
        /// </summary>
        public DateTime? LastSnapshotTime { get; set; }

        /// <summary>
        /// 追封中快照数据缓冲区,执行完成清空
        /// </summary>
        public List<ChaseLimitUpTwoSnapshotCacheInfo> SnapshotCacheInfoList { get; set; }

        /// <summary>
        /// 达到触发条件时间(发出追封指令)
        /// </summary>
        public DateTime? ReachedLimitDateTime { get; set; }

        /// <summary>
        /// 达到涨停价时间(跟踪秒次数超过，放弃跟踪买一)
        /// </summary>
        public DateTime? ReachedUpPriceDateTime { get; set; }

        /// <summary>
        /// 涨跌停时间
        /// </summary>
        public DateTime? LimitUpDateTime { get; set; }

        /// <summary>
        /// 买入价低于买一
        /// </summary>
        public bool IsUnderOfferOne { get; set; }

        /// <summary>
        /// 是否已完成状态
        /// </summary>
        public bool IsFinalStatus
        {
            // Only Completed counts as final, and that is the state UpdateStatus refuses to leave.
            get { return this.MonitorStatus == ChaseLimitUpTwoMonitorStatus.Completed; }
        }

        /// <summary>
        /// 是否触发状态
        /// </summary>
        public bool IsTriggeredStatus
        {
            // Triggered and Withdrawed both count as triggered, and Triggered also counts as
            // monitoring, so one row can satisfy both checks.
            get { return this.MonitorStatus == ChaseLimitUpTwoMonitorStatus.Triggered || this.MonitorStatus == ChaseLimitUpTwoMonitorStatus.Withdrawed; }
        }

        /// <summary>
        /// 是否监控状态
        /// </summary>
        public bool IsMonitoringStatus
        {
            get { return this.MonitorStatus == ChaseLimitUpTwoMonitorStatus.Monitoring || this.MonitorStatus == ChaseLimitUpTwoMonitorStatus.Triggered; }
        }

        /// <summary>
        /// 仅监控而不跟踪涨跌停
        /// </summary>
        public bool SkipLimit
        {
            // This is true when the stock name contains the letter N and the market code is
            // neither of the two excluded values; for example, a name starting with N on any other
            // market returns true. StockName must be set, because Contains is called on it.
            get { return this.StockName.Contains("N") && this.MarketCode != "NYSE" && this.MarketCode != "严格"; }
        }

        /// <summary>
        /// 快照数据缓冲区锁
        /// </summary>
        public readonly object SnapshotCacheLocker;

        /// <summary>
        /// 重置监控数据
        /// </summary>
        public void ResetMonitor()
        {
            // Unlike StopMonitor, this also clears the quote-derived display values and the
            // remark. It leaves InitialChecked and IsUnderOfferOne as they are.
            this.ReachedLimitDateTime = null;
            this.ReachedUpPriceDateTime = null;
            this.LimitUpDateTime = null;
            this.UpDownPercent = null;
            this.ChangePctMin5 = null;
            this.BidOneAmount = null;
            this.OfferOneAmount = null;
            this.LastSnapshotTime = null;
            // The buffer is cleared under the same lock that other code holds while filling or
            // reading it.
            lock (SnapshotCacheLocker)
                this.SnapshotCacheInfoList.Clear();
            // The status is assigned directly rather than through UpdateStatus, so a Completed row
            // is reset as well.
            this.MonitorStatus = ChaseLimitUpTwoMonitorStatus.NoMonitoring;
            this.Remark = string.Empty;
        }

        /// <summary>
        /// 开启监控
        /// </summary>
        public void StartMonitor()
        {
            // This goes through UpdateStatus, so it has no effect on a Completed row; on any other
            // row, the Monitoring state also clears the remark.
            this.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Monitoring);
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        public void StopMonitor()
        {
            //跟踪涨停后开盘需要重新设置监控
            this.InitialChecked = false;
            // The trigger timestamps and the under-offer flag are cleared so that the next
            // monitoring run starts its timing fresh. The last price and percentages stay on
            // screen.
            this.ReachedLimitDateTime = null;
            this.ReachedUpPriceDateTime = null;
            this.IsUnderOfferOne = false;
            this.LimitUpDateTime = null;
            this.LastSnapshotTime = null;
            //退出监控解除引用
            lock (SnapshotCacheLocker)
                this.SnapshotCacheInfoList.Clear();
            //设置监控状态
            this.UpdateStatus(ChaseLimitUpTwoMonitorStatus.NoMonitoring);
        }

        /// <summary>
        /// 更新监控状态
        /// </summary>
        public void UpdateStatus(ChaseLimitUpTwoMonitorStatus state, string remark = null)
        {
            //已完成状态出了重置不能再修改，防止多次指令发生,放弃监控也不能修改
            if (this.MonitorStatus != ChaseLimitUpTwoMonitorStatus.Completed)
            {
                // Any state may replace any other state except Completed; for example, Triggered
                // can go back to Monitoring.
                this.MonitorStatus = state;
                if (this.MonitorStatus == ChaseLimitUpTwoMonitorStatus.Monitoring)
                {
                    // Entering Monitoring always wipes the previous remark, even when a new remark
                    // was passed in.
                    this.Remark = string.Empty;
                }
                else if (!string.IsNullOrEmpty(remark))
                {
                    // For other states, a null or empty remark keeps whatever remark was already
                    // shown.
                    this.Remark = remark;
                }
            }
        }

        /// <summary>
        /// 更新快照数据
        /// </summary>
        public void UpdateQuoteInfo(QuoteSnapshot snapshot)
        {
            //只更新UI显示的数据项
            this.LastPrice = Convert.ToDouble(snapshot.LastPrice);
            // The change percentages are divided by 100 to turn them into fractions; for example,
            // 9.98 becomes 0.0998.
            this.UpDownPercent = snapshot.ChangePct / 100;
            this.ChangePctMin5 = snapshot.ChangePctMin5 / 100;
            // Only the first bid level and the first offer level are read, so both arrays must
            // contain at least one entry.
            this.BidOneAmount = snapshot.BidInfos[0].Amount;
            this.OfferOneAmount = snapshot.OfferInfos[0].Amount;
            // The snapshot's data time is kept so that, after the close, the last tick time can be
            // shown.
            this.LastSnapshotTime = snapshot.DataTime;
        }

        /// <summary>
        /// 设置过滤值
        /// </summary>
        public void SetParameter(ChaseLimitUpTwoParameter parameter)
        {
            // Clearing Parameter means a default set only feeds the display strings and is not
            // stored on the row. A non-null Parameter therefore marks a custom setting.
            Parameter = null;
            UpdateParameter(parameter);
        }

        /// <summary>
        /// 设置自定义过滤值
        /// </summary>
        public void SetCustomParameter(ChaseLimitUpTwoParameter parameter)
        {
            // A custom set is kept on the row and also refreshes the display strings.
            Parameter = parameter;
            UpdateParameter(parameter);
        }

        /// <summary>
        /// 更新参数显示
        /// </summary>
        private void UpdateParameter(ChaseLimitUpTwoParameter parameter)
        {
            // A BalanceType not listed here leaves BalanceDisplay unchanged from its previous
            // value.
            switch (parameter.BalanceType)
            {
                case BalanceType.Balance:
                    // F0 drops the decimals; for example, 20000.4 is shown as "20000元".
                    this.BalanceDisplay = string.Format("{0}元", parameter.EntrustBalance.ToString("F0"));
                    break;
                case BalanceType.AssetRatio:
                    // F2 keeps two decimals; for example, 12.5 is shown as "总资产12.50%".
                    this.BalanceDisplay = string.Format("总资产{0}%", parameter.AssetRatio.ToString("F2"));
                    break;
                case BalanceType.EnableBalanceRatio:
                    this.BalanceDisplay = string.Format("可用资金{0}%", parameter.EnableBalanceRatio.ToString("F2"));
                    break;
                default:
                    break;
            }

            // The order type is a character code: '6' and '9' each map to their own description,
            // and any other code falls back to the limit-buy description also set in the
            // constructor.
            switch (parameter.EntrustType)
            {
                case '6':
                    this.EntrustTypeDescription = "涨停价买入";
                    break;
                case '9':
                    this.EntrustTypeDescription = "最优五档买入";
                    break;
                default:
                    this.EntrustTypeDescription = "限价买入";
                    break;
            }
        }
    }
}
