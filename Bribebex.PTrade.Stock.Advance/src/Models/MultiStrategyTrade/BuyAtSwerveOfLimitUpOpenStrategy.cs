/*
 * Decides, one quote snapshot at a time, whether to signal a buy after a stock has held its
 * limit-up price, broken open, dipped and begun to rebound. Verify is called per snapshot and
 * carries state between calls in three private runtime fields: the first limit-up time, the first
 * time the price left the limit after that, and the lowest last price seen since. A true result
 * needs every check to pass in order, and each failing check logs its reason and returns false.
 * Reset clears that state, and Clone copies only the user-set parameters.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Attributes;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    /// <summary>
    /// 涨停开板拐点买入
    /// </summary>
    public class BuyAtSwerveOfLimitUpOpenStrategy : Strategy
    {
        /// <summary>
        /// 策略开始时间
        /// </summary>
        [DisplayName("开始时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime BeginTime { get; set; }

        /// <summary>
        /// 策略结束时间
        /// </summary>
        [DisplayName("结束时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime EndTime { get; set; }

        /// <summary>
        /// 刚刚经历一次涨停的持续时间
        /// </summary>
        [MinValue(0)]
        [Unit("秒")]
        [System.ComponentModel.DisplayName("涨停持续时间")]
        [Tooltip("涨停持续时间大于参数值。")]
        public int LimitUpDuration { get; set; }

        /// <summary>
        /// 拐点的涨停价比例
        /// </summary>
        [MinValue(0)]
        [Unit("%")]
        [DisplayName("拐点的涨停价比例")]
        [Tooltip("拐点价格小于等于涨停价*参数值")]
        public double UpPricePercentToSwervePrice { get; set; }

        /// <summary>
        /// 反弹幅度
        /// </summary>
        [MinValue(0)]
        [DisplayName("反弹幅度")]
        [Tooltip("反弹幅度大于参数值。")]
        [Unit("%")]
        public double ReboundPercent { get; set; }

        /// <summary>
        /// 监控委托价的方式
        /// </summary>
        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap { get; set; }
        #region 运行时内部变量
        /// <summary>
        /// 触发涨停的时间点
        /// </summary>
        [JsonIgnore]
        private DateTime? TriggerLimitUpTime { get; set; }

        /// <summary>
        /// 触发开板的时间点
        /// </summary>
        [JsonIgnore]
        private DateTime? TriggerLimitOpenTime { get; set; }

        /// <summary>
        /// 拐点价
        /// </summary>
        [JsonIgnore]
        private double SwervePrice { get; set; }
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            // Defaults are a 9:00–15:00 window on today's date, entrust at bid price 1, more than
            // 60 seconds held at the limit, a turning point at or below 99.5% of the limit-up
            // price, and a rebound above 0.3%. EntrustBS is set to '1'.
            StrategyType = StrategyType.BuyAtSwerveOfLimitUpOpen;
            EntrustBS = '1';
            BeginTime = DateTime.Today.AddHours(9);
            EndTime = DateTime.Today.AddHours(15);
            EntrustHandicap = TriggerHandicap.BidPrice1;
            LimitUpDuration = 60;
            UpPricePercentToSwervePrice = 99.5;
            ReboundPercent = 0.3;
        }

        /// <summary>
        /// 验证策略是否满足
        /// </summary>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        public override bool Verify(QuoteSnapshot snapshot)
        {
            //真正涨停的时间点
            if (QuoteHelper.IsLimitUp(snapshot, false))
            {
                // Only the first limit-up is recorded, so later snapshots at the limit keep the
                // original time until Reset.
                if (!this.TriggerLimitUpTime.HasValue)
                    this.TriggerLimitUpTime = snapshot.DataTime;
            }
            else
            {
                // An open is recorded only after a limit-up has been seen, and only the first one.
                // A later return to the limit clears neither time.
                if (this.TriggerLimitUpTime.HasValue)
                {
                    if (!this.TriggerLimitOpenTime.HasValue)
                        this.TriggerLimitOpenTime = snapshot.DataTime;
                }
            }
            //还没有触发开板
            if (!this.TriggerLimitUpTime.HasValue || !this.TriggerLimitOpenTime.HasValue)
            {
                // Until both times exist the strategy only logs and waits, and the turning point
                // is not tracked yet.
                base.LogAction?.Invoke($"[策略监控中][{this.StrategyKey}]触板价:{this.TriggerLimitUpTime},开板价:{this.TriggerLimitOpenTime}");
                return false;
            }
            var price = snapshot.LastPrice.CastTo(0.0);
            // The turning point is the lowest last price seen since the open. Zero means none is
            // recorded yet, so the first post-open price seeds it. For example, prices 9.93, 9.90
            // and 9.94 leave it at 9.90.
            if (this.SwervePrice.DoubleEquals(0) ||
                price.DoubleLessThan(this.SwervePrice))
            {
                //更新拐点价(取较小值)
                this.SwervePrice = price;
            }
            // The seconds between the recorded limit-up and open times must strictly exceed
            // LimitUpDuration. With the default of 60, a hold of exactly 60 seconds still fails.
            var seconds = MultiStrategyTradeService.GetTotalSeconds(this.TriggerLimitUpTime.Value, this.TriggerLimitOpenTime.Value);
            if (seconds.DoubleLessThanEquals(this.LimitUpDuration))
            {
                base.LogAction?.Invoke($"[策略监控中][{this.StrategyKey}]开板时间:{this.TriggerLimitOpenTime},封板时间:{this.TriggerLimitUpTime}" +
                                       $"[涨停持续时间:{seconds}等于或者小于参数{this.LimitUpDuration}]");
                return false;
            }
            // The day's high must equal the limit-up price exactly, which means the stock touched
            // the limit.
            if (snapshot.HighPrice != snapshot.UpPrice)
            {
                base.LogAction?.Invoke($"[策略监控中][{this.StrategyKey}]开盘后最高价({snapshot.HighPrice})已低于涨停价({snapshot.UpPrice})");
                return false;
            }
            // A buy is allowed only while the price is back below the limit.
            if (snapshot.LastPrice >= snapshot.UpPrice)
            {
                base.LogAction?.Invoke($"[策略监控中][{this.StrategyKey}]最新价({snapshot.LastPrice})高于等于涨停价({snapshot.UpPrice})");
                return false;
            }
            // This is the ceiling for the turning point. With a limit-up price of 10.00 and the
            // default 99.5, it is 9.95, so a low of 9.96 fails and 9.95 passes.
            var upPriceSwervePrice = snapshot.UpPrice.CastTo(0) * this.UpPricePercentToSwervePrice / 100.0;
            if (this.SwervePrice.DoubleGreaterThan(upPriceSwervePrice))
            {
                base.LogAction?.Invoke($"[策略监控中][{this.StrategyKey}]拐点价({this.SwervePrice})大于(涨停价({snapshot.UpPrice}*拐点的涨停价比例({this.UpPricePercentToSwervePrice}%)={upPriceSwervePrice})");
                return false;
            }

            // The price must rise strictly above the turning point by ReboundPercent. A low of
            // 9.90 at 0.3% gives 9.9297, so 9.93 passes and 9.92 fails. Because a new low is
            // stored before this check in the same call, a snapshot that sets a new low cannot
            // pass here.
            var reboundPrice = this.SwervePrice * (1 + this.ReboundPercent / 100.0);
            if (price.DoubleLessThanEquals(reboundPrice))
            {
                base.LogAction?.Invoke($"[策略监控中][{this.StrategyKey}]最新价({price})小于等于拐点价({this.SwervePrice})*(1+反弹幅度({this.ReboundPercent})%)={reboundPrice}");
                return false;
            }
            // The runtime state is left as is on success, so later snapshots are judged against
            // the same times and low.
            base.LogAction?.Invoke($"[策略验证成功][{this.StrategyKey}]当前时间:{snapshot.DataTime}==开板时间:{this.TriggerLimitOpenTime}封板时间:{this.TriggerLimitUpTime}==" +
                                   $"涨停持续时间:{seconds}大于参数{this.LimitUpDuration},最高价({snapshot.HighPrice})=涨停价({snapshot.UpPrice})==最新价({snapshot.LastPrice})小于涨停价({snapshot.UpPrice})==" +
                                   $"拐点价({this.SwervePrice})小于等于涨停价({snapshot.UpPrice})*拐点的涨停价比例({this.UpPricePercentToSwervePrice})=={upPriceSwervePrice}" +
                                   $"==最新价({price})小于最低价以上({this.SwervePrice})*(1+反弹幅度({this.ReboundPercent}%))=={reboundPrice}");
            return true;
        }

        /// <summary>
        /// 重置运行时内部变量
        /// </summary>
        public override void Reset()
        {
            // Zero for SwervePrice is the marker Verify reads as "no turning point yet".
            this.TriggerLimitUpTime = null;
            this.TriggerLimitOpenTime = null;
            this.SwervePrice = 0;
        }

        /// <summary>
        /// 克隆策略
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Only configuration is copied. StrategyType, EntrustBS and the runtime fields are not
            // set in this initializer.
            return new BuyAtSwerveOfLimitUpOpenStrategy
            {
                BeginTime = this.BeginTime,
                EndTime = this.EndTime,
                EntrustHandicap = this.EntrustHandicap,
                LimitUpDuration = this.LimitUpDuration,
                UpPricePercentToSwervePrice = this.UpPricePercentToSwervePrice,
                ReboundPercent = this.ReboundPercent
            };
        }
    }
}
