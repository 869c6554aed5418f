/*
 * Decides, for each incoming quote snapshot, whether a limit-up entry condition holds, under one
 * of two mutually exclusive rule sets chosen by EnableStrategy1 and EnableStrategy2. Initialize
 * supplies the default configuration and Clone copies it into a new instance. Verify is stateful:
 * every call overwrites TotalBalance with the snapshot's cumulative turnover, and strategy two
 * compares it with the value stored by the previous call. Reset stores -1, so the first snapshot
 * after a reset always fails strategy two; the one after it can pass.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Attributes;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    /// <summary>
    /// 买在涨停板
    /// </summary>
    public class BuyAtLimitUpStrategy : Strategy
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        [DisplayName("开始时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime BeginTime { get; set; }

        /// <summary>
        /// 截至时间
        /// </summary>
        [DisplayName("结束时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime EndTime { get; set; }

        /// <summary>
        /// 开启策略1
        /// </summary>
        [DisplayName("策略一")]
        public bool EnableStrategy1
        {
            // Reads go through the base class's GetValue/SetValue store, not a backing field.
            get => GetValue(() => EnableStrategy1);
            // Setting either flag sets the other to its opposite through the callback, which keeps
            // the two strategies mutually exclusive.
            set => SetValue(() => EnableStrategy1, value, () => EnableStrategy2 = !value);
        }

        /// <summary>
        /// 涨停价比例
        /// </summary>
        [Category("EnableStrategy1")]
        [Tooltip("最新价大于等于涨停价*参数值。")]
        [Unit("%")]
        [MinValue(0)]
        [DisplayName("涨停价比例")]
        public double UpPricePercent { get; set; }

        /// <summary>
        /// 开启策略2
        /// </summary>
        [DisplayName("策略二")]
        public bool EnableStrategy2
        {
            // Mirrors EnableStrategy1: turning this on turns strategy one off, and the reverse.
            get => GetValue(() => EnableStrategy2);
            set => SetValue(() => EnableStrategy2, value, () => EnableStrategy1 = !value);
        }

        /// <summary>
        /// 成交金额
        /// </summary>
        [Category("EnableStrategy2")]
        [Tooltip("成交金额大于参数值。")]
        [Unit("万元")]
        [MinValue(0)]
        [DisplayName("成交金额")]
        public int BusinessBalance { get; set; }

        /// <summary>
        /// 最新价昨收盘比例
        /// </summary>
        [Category("EnableStrategy2")]
        [Tooltip("最新价大于等于昨收盘价*参数值。")]
        [Unit("%")]
        [MinValue(0)]
        [DisplayName("最新价昨收盘比例")]
        public double PreClosePercentToLastPrice { get; set; }

        /// <summary>
        /// 开盘价昨收盘比例
        /// </summary>
        [Category("EnableStrategy2")]
        [Tooltip("开盘价小于涨停价，且开盘价小于昨收盘价*参数值。")]
        [Unit("%")]
        [MinValue(0)]
        [DisplayName("开盘价昨收盘比例")]
        public double PreClosePercentToOpenPrice { get; set; }

        /// <summary>
        /// 是否需要适配板块
        /// </summary>
        [Category("EnableStrategy2")]
        [DisplayName("科创板/创业板昨收盘比例增加10%")]
        public bool PreClosePercentAdaptBlock { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap { get; set; }

        /// <summary>
        /// Cumulative turnover from the previous snapshot seen by Verify, with -1 meaning none
        /// since Reset; JsonIgnore keeps this runtime state out of the serialized settings.
        /// </summary>
        [JsonIgnore]
        private double TotalBalance { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            // Defaults run with strategy one enabled, which turns strategy two off through the
            // setter callback.
            StrategyType = StrategyType.BuyAtLimitUp;
            EntrustBS = '1';
            // The default window runs from 09:00 to 15:00 of the day Initialize runs.
            BeginTime = DateTime.Today.AddHours(9);
            EndTime = DateTime.Today.AddHours(15);
            EntrustHandicap = TriggerHandicap.OfferPrice5;
            EnableStrategy1 = true;
            UpPricePercent = 99;
            BusinessBalance = 500;
            PreClosePercentToLastPrice = 109.5;
            PreClosePercentToOpenPrice = 108;
            PreClosePercentAdaptBlock = true;
        }

        /// <summary>
        /// 鉴定策略方法
        /// </summary>
        /// <param name="snapshot">现在的快照</param>
        /// <returns>bool值</returns>
        public override bool Verify(QuoteSnapshot snapshot)
        {
            // The previous value is kept before the overwrite, and the overwrite happens whichever
            // strategy is enabled.
            var oldTotalBalance = TotalBalance;
            TotalBalance = snapshot.TotalBalance.CastTo(0D);

            if (EnableStrategy1)
            {
                // Decimal threshold, for example UpPrice 11.00 at 99% gives 10.89, so 10.88 fails
                // and 10.89 passes.
                var limitUp = snapshot.UpPrice * UpPricePercent.CastTo<decimal>() / 100;
                if (snapshot.LastPrice < limitUp)
                {
                    LogAction?.Invoke($"[{StrategyKey}][{snapshot.LastPrice}]小于[{snapshot.LastPrice}]涨停价{UpPricePercent}%:[{limitUp}]。");
                    return false;
                }
                else
                {
                    LogAction?.Invoke($"[{StrategyKey}][{snapshot.DataTime}]收到快照：[{snapshot.LastPrice}]大于等于涨停价[{snapshot.LastPrice}]{UpPricePercent}%：[{limitUp}]。");
                }
            }
            else if (EnableStrategy2)
            {
                // An open at or above the limit-up price rejects the snapshot before turnover is
                // examined.
                if (snapshot.OpenPrice >= snapshot.UpPrice)
                {
                    LogAction?.Invoke($"[{StrategyKey}]开盘价大于涨停价[{snapshot.OpenPrice}],[{snapshot.UpPrice}]。");
                    return false;
                }

                // The -1 left by Reset lands here, so the first snapshot only primes TotalBalance.
                if (oldTotalBalance.DoubleLessThan(0))
                {
                    LogAction?.Invoke($"[{StrategyKey}]接收上一秒快照的成交金额:[{oldTotalBalance}]无效。");
                    return false;
                }
                else
                {
                    // Turnover traded between two consecutive snapshots, taken from the difference
                    // of cumulative totals.
                    var businessBalance = TotalBalance - oldTotalBalance;
                    // BusinessBalance is in units of ten thousand yuan; with 500 the threshold is
                    // 5,000,000, and a rise from 120,000,000 to exactly 125,000,000 is rejected
                    // because the difference must strictly exceed it.
                    if (businessBalance.DoubleLessThanEquals(BusinessBalance * 10000))
                    {
                        LogAction?.Invoke($"[{StrategyKey}]成交金额计算:[{TotalBalance}]-[{oldTotalBalance}]=[{businessBalance}]，小于等于{BusinessBalance}万元。");
                        return false;
                    }
                }

                // Local copies let the board adjustment below apply to this call only, leaving the
                // configured percentages unchanged.
                var preClosePercentToLastPrice = PreClosePercentToLastPrice;
                var preClosePercentToOpenPrice = PreClosePercentToOpenPrice;

                if (PreClosePercentAdaptBlock)
                {
                    // Only the growth and science-and-technology boards (the quote adapter's CY and KC, told by
                    // the code's segment) get the 10-point increase, and only when
                    // PreClosePercentAdaptBlock is set.
                    if (QuaberixQuoteAdapter.OnBoard("CY", snapshot.MarketCode, snapshot.ProdCode) || QuaberixQuoteAdapter.OnBoard("KC", snapshot.MarketCode, snapshot.ProdCode))
                    {
                        // With the defaults, 109.5 becomes 119.5 and 108 becomes 118.
                        preClosePercentToLastPrice += 10;
                        preClosePercentToOpenPrice += 10;
                    }
                }

                // With PreClose 10.00 at 109.5%, the last price must reach at least 10.95.
                var lastPrice = snapshot.PreClose * preClosePercentToLastPrice.CastTo<decimal>() / 100;
                if (snapshot.LastPrice < lastPrice)
                {
                    LogAction?.Invoke($"[{StrategyKey}]最新价[{snapshot.LastPrice}]小于昨收盘价[{snapshot.PreClose}]{preClosePercentToLastPrice}%:[{lastPrice}]。");
                    return false;
                }

                // With PreClose 10.00 at 108%, the open must stay strictly below 10.80.
                var openPrice = snapshot.PreClose * preClosePercentToOpenPrice.CastTo<decimal>() / 100;
                if (snapshot.OpenPrice >= openPrice)
                {
                    LogAction?.Invoke($"[{StrategyKey}]开盘价[{snapshot.OpenPrice}]大于等于昨收盘价[{snapshot.PreClose}]{preClosePercentToOpenPrice}%:[{openPrice}]。");
                    return false;
                }

                // Reached only when every strategy-two check has passed.
                LogAction?.Invoke($"[{StrategyKey}][{snapshot.DataTime}]收到快照：[{snapshot.OpenPrice}]-涨停价{snapshot.UpPrice}。[{TotalBalance}]-[{oldTotalBalance}]=[{TotalBalance - oldTotalBalance}]大于等于{BusinessBalance}万元。" +
                             $"[{snapshot.LastPrice}]大于等于昨收盘价[{snapshot.PreClose}]{preClosePercentToLastPrice}%:[{lastPrice}]。" +
                $"[{snapshot.OpenPrice}]小于昨收盘价[{snapshot.PreClose}]{preClosePercentToOpenPrice}%:[{openPrice}]。");
            }

            // Reached when the enabled strategy passes. If neither flag is set, no condition is
            // checked and the result is still true.
            return true;
        }

        /// <summary>
        /// 重置策略方法
        /// </summary>
        public override void Reset()
        {
            // Marks the stored turnover as invalid so that strategy two cannot compare against a
            // snapshot from before the reset.
            TotalBalance = -1;
        }

        /// <summary>
        /// 复制
        /// </summary>
        public override object Clone()
        {
            // Copies only the configurable properties. TotalBalance is not assigned, so the copy
            // does not carry over the source's previous snapshot turnover.
            return new BuyAtLimitUpStrategy
            {
                BeginTime = BeginTime,
                EndTime = EndTime,
                EntrustHandicap = EntrustHandicap,
                // 策略一
                EnableStrategy1 = EnableStrategy1,
                UpPricePercent = UpPricePercent,
                // 策略二
                EnableStrategy2 = EnableStrategy2,
                BusinessBalance = BusinessBalance,
                PreClosePercentToLastPrice = PreClosePercentToLastPrice,
                PreClosePercentToOpenPrice = PreClosePercentToOpenPrice,
                PreClosePercentAdaptBlock = PreClosePercentAdaptBlock,
            };
        }
    }
}
