/*
 * Decides, for each quote snapshot, whether a buy condition holds: the day's running low must be
 * at or below a prior daily low raised by a small percentage, and the latest price must have
 * rebounded from that running low by a set percentage. Verify keeps its state in three private
 * properties. It fetches the reference low through GetPreReferPrice whenever the snapshot's market
 * date changes. Reset clears that state so the next Verify starts over. UpdateParam fetches the
 * same reference low only for display, and Clone copies only the user-set parameters.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Attributes;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    public class BuyAtLowOfOneBeforeTStrategy : Strategy
    {
        /// <summary>
        /// Display-only copy of the reference low, filled by UpdateParam and excluded from JSON;
        /// Verify never reads it.
        /// </summary>
        [JsonIgnore]
        [MinValue(0.00)]
        [IsEnable(false)]
        [DisplayName("昨日最低价")]
        [Tooltip("监控标的的昨日最低价")]
        public double PreLowPriceShow
        {
            get => GetValue(() => PreLowPriceShow);
            set => SetValue(() => PreLowPriceShow, value);
        }

        /// <summary>
        /// In percent units, since Verify divides it by 100: the default 0.02 raises the reference
        /// low by 0.02%, not 2%.
        /// </summary>
        [MinValue(0.00)]
        [DisplayName("上浮比例")]
        [Unit("%")]
        [Tooltip("最新价小于等于昨日最低价上浮比例价格时满足观察价。")]
        public double PreLowPriceFloatingPercent
        {
            get;
            set;
        }

        /// <summary>
        /// Also in percent units: with the default 0.03 and a running low of 10.00, the latest
        /// price must reach 10.003.
        /// </summary>
        [MinValue(0.00)]
        [DisplayName("下跌拐点反弹幅度")]
        [Tooltip("从下跌拐点价格开始计算，反弹幅度大于等于参数值。")]
        [Unit("%")]
        public double ReboundPercent
        {
            get;
            set;
        }

        private DateTime _BeginTime;

        [DisplayName("开始时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime BeginTime
        {
            get
            {
                return _BeginTime;
            }
            set
            {
                _BeginTime = value;
            }
        }

        private DateTime _EndTime;

        [DisplayName("结束时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime EndTime
        {
            get
            {
                return _EndTime;
            }
            set
            {
                _EndTime = value;
            }
        }

        private TriggerHandicap _EntrustHandicap;

        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap
        {
            get
            {
                return _EntrustHandicap;
            }
            set
            {
                _EntrustHandicap = value;
            }
        }

        /// <summary>
        /// Lowest positive last price seen on the current market date; zero means none has been
        /// seen since creation or Reset.
        /// </summary>
        [JsonIgnore]
        private double PreLowPrice
        {
            get;
            set;
        }

        /// <summary>
        /// Reference low fetched for the current market date; zero until a fetch succeeds.
        /// </summary>
        [JsonIgnore]
        private double LowPriceByDownInflectionPoint
        {
            get;
            set;
        }

        /// <summary>
        /// Market date the reference low was fetched for; zero after Reset, so the first snapshot
        /// always triggers a fetch.
        /// </summary>
        [JsonIgnore]
        private int PriceDateOld
        {
            get;
            set;
        }

        /// <summary>
        /// Sets the type, buy side and defaults: a 09:00–15:00 window on today's date, last-price
        /// entrust, and both percentages.
        /// </summary>
        protected override void Initialize()
        {
            //初始化类别
            this.StrategyType = StrategyType.BuyAtLowOfOneBeforeT;
            //买入方向
            this.EntrustBS = '1';
            //默认开始时间
            this.BeginTime = DateTime.Today.AddHours(9.0);
            //默认结束时间
            this.EndTime = DateTime.Today.AddHours(15.0);
            //默认委托报价
            this.EntrustHandicap = TriggerHandicap.LastPrice;

            //默认昨日最低价上浮比例
            PreLowPriceFloatingPercent = 0.02;
            //默认下跌拐点反弹幅度
            ReboundPercent = 0.03;
        }

        public override bool Verify(QuoteSnapshot snapshot)
        {
            double nowPriceOld = ObjectHelper.CastTo<double>(snapshot.LastPrice);
            // A zero last price means no trade yet or a halt; it is not a usable quote.
            if (!DoubleHelper.DoubleGreaterThan(nowPriceOld, 0.0))
            {
                return false;
            }

            // Zero marks the running low as unset, so the first positive price seeds it and later
            // prices only lower it.
            if (DoubleHelper.DoubleEquals(PreLowPrice, 0.0) || DoubleHelper.DoubleLessThan(nowPriceOld, PreLowPrice))
            {
                PreLowPrice = nowPriceOld;
            }
            // On a new market date the running low restarts at the current price and the reference
            // low is fetched for that date, with the snapshot passed as the QuoteCode.
            if (snapshot.MarketDate != PriceDateOld)
            {
                PreLowPrice = nowPriceOld;
                LowPriceByDownInflectionPoint = GetPreReferPrice(snapshot, snapshot.MarketDate);
                // PriceDateOld is not updated on this path, so the next snapshot retries the fetch
                // and restarts the running low again.
                if (DoubleHelper.DoubleEquals(LowPriceByDownInflectionPoint, 0.0))
                {
                    this.LogAction?.Invoke("[" + StrategyKey + "]获取昨日最低价为0，策略观察价规则不满足");
                    return false;
                }

                PriceDateOld = snapshot.MarketDate;
            }
            // Example: reference 10.00 with 0.02 gives 10.00 × 1.0002 = 10.002, so a running low
            // of 10.01 fails and 10.002 passes.
            double dCheckPriceTop = LowPriceByDownInflectionPoint * (1.0 + PreLowPriceFloatingPercent / 100.0);
            if (DoubleHelper.DoubleGreaterThan(PreLowPrice, dCheckPriceTop))
            {
                this.LogAction?.Invoke($"[{StrategyKey}]监控标的的最低价{PreLowPrice}高于昨日最低价{LowPriceByDownInflectionPoint}上浮 {PreLowPriceFloatingPercent}%={dCheckPriceTop},策略观察价规则不满足");
                return false;
            }
            // Example: running low 9.90 with 0.03 gives 9.90 × 1.0003 = 9.90297, so a current
            // price of 9.90 fails and 9.91 passes.
            double dCheckPriceBottom = PreLowPrice * (1.0 + ReboundPercent / 100.0);
            if (DoubleHelper.DoubleLessThan(nowPriceOld, dCheckPriceBottom))
            {
                this.LogAction?.Invoke($"[{StrategyKey}]监控标的的当前价格{nowPriceOld}小于监控标的最低价{PreLowPrice}上调 {ReboundPercent}%={dCheckPriceBottom},策略观察价规则不满足");
                return false;
            }
            this.LogAction?.Invoke($"[{StrategyKey}]{snapshot.DataTime} 监控标的的最低价 {PreLowPrice} 小于昨日最低价 {LowPriceByDownInflectionPoint} 上浮 {PreLowPriceFloatingPercent}% = {dCheckPriceTop},策略观察价规则满足" + $"\r\n监控标的的当前价格 {nowPriceOld} 大于当前最低价 {PreLowPrice} 上调 {ReboundPercent}% = {dCheckPriceBottom}，策略观察价规则满足");
            return true;
        }

        /// <summary>
        /// PriceDateOld 0 forces a refetch on the next Verify, and PreLowPrice 0 lets the next
        /// price seed the running low.
        /// </summary>
        public override void Reset()
        {
            PreLowPrice = 0.0;
            LowPriceByDownInflectionPoint = 0.0;
            PriceDateOld = 0;
        }

        /// <summary>
        /// Only the five configurable values are copied; the three Verify state properties stay
        /// zero in the copy, as after Reset.
        /// </summary>
        public override object Clone()
        {
            return new BuyAtLowOfOneBeforeTStrategy
            {
                BeginTime = BeginTime,
                EndTime = EndTime,
                EntrustHandicap = EntrustHandicap,
                ReboundPercent = ReboundPercent,
                PreLowPriceFloatingPercent = PreLowPriceFloatingPercent
            };
        }

        /// <summary>
        /// A null quoteCode shows 0; otherwise the reference low is fetched for today's local date,
        /// not a snapshot's market date.
        /// </summary>
        public override void UpdateParam(QuoteCode quoteCode)
        {
            PreLowPriceShow = ((quoteCode != null) ? GetPreReferPrice(quoteCode) : 0.0);
        }

        /// <summary>
        /// date is a yyyyMMdd integer; 0 means today's local date.
        /// </summary>
        private double GetPreReferPrice(QuoteCode quoteCode, int date = 0)
        {
            if (date == 0)
            {
                date = ObjectHelper.CastTo<int>(DateTime.Now.ToString("yyyyMMdd"));
            }
            // Requests one daily bar at offset -1 from date; a null or empty result returns 0,
            // which Verify treats as failure.
            IList<KLineInfo> kLineAsync = QuoteHelper.GetKLineByOffset(quoteCode.ProdCode, quoteCode.MarketCode, KLinePeriod.Day, date, -1, 1);
            if (kLineAsync == null || kLineAsync.Count < 1)
            {
                return 0;
            }

            // Low of the first returned bar, converted to double.
            return ObjectHelper.CastTo<double>(kLineAsync[0].LowPrice);
        }
    }
}
