/*
 * Decides, one quote snapshot at a time, whether a stock that opened below its limit-up price held
 * limit-up for a while, dropped off, and came back to limit-up with enough new turnover.
 * Initialize sets the default settings. Verify updates private tracking state on each snapshot,
 * then runs its checks in a fixed order and returns true only when all of them pass. Reset clears
 * that tracking, and Clone copies only the settings, so a clone starts with empty tracking.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Attributes;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    public class BuyAtLimitUpBackStrategy : Strategy
    {
        #region 策略设置

        /// <summary>
        /// 开始时间
        /// </summary>
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        [DisplayName("开始时间")]
        public override DateTime BeginTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [DisplayName("结束时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime EndTime { get; set; }

        /// <summary>
        /// 第一次涨停持续时间
        /// </summary>
        [DisplayName("涨停持续时间")]
        [Tooltip("首次涨停持续时间大于参数值。")]
        [MinValue(0)]
        [Unit("秒")]
        public int FirstLimitUpDuration { get; set; }

        /// <summary>
        /// 成交金额，单位W
        /// </summary>
        [MinValue(0)]
        [Tooltip("成交金额大于参数值。")]
        [DisplayName("成交金额")]
        [Unit("万元")]
        public int BusinessBalance { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap { get; set; }

        #endregion 策略设置

        /// <summary>
        /// 买一金额
        /// </summary>
        [JsonIgnore]
        private double TotalBalance { get; set; }

        /// <summary>
        /// 涨停开始时间
        /// </summary>
        [JsonIgnore]
        private DateTime? UpLimitBeginTime { get; set; }

        /// <summary>
        /// 涨停结束时间
        /// </summary>
        [JsonIgnore]
        private DateTime? UpLimitEndTime { get; set; }

        /// <summary>
        /// 本次涨停时间
        /// </summary>
        [JsonIgnore]
        private DateTime? CurrentUpLimitTime { get; set; }

        /// <summary>
        /// 涨停次数
        /// </summary>
        [JsonIgnore]
        private int UpLimitCount { get; set; }

        #region 控制方法

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            this.StrategyType = StrategyType.BuyAtLimitUpBack;
            EntrustBS = '1';
            // Defaults cover 09:00 to 15:00 of the current day; BusinessBalance 500 is in units of
            // ten thousand, so Verify compares against 5,000,000.
            BeginTime = DateTime.Today.AddHours(9);
            EndTime = DateTime.Today.AddHours(15);
            EntrustHandicap = TriggerHandicap.OfferPrice2;
            FirstLimitUpDuration = 60;
            BusinessBalance = 500;
        }

        /// <summary>
        /// Tracking is updated before any check can fail, so every snapshot that passes the
        /// open-price check advances the state, even one rejected later.
        /// </summary>
        public override bool Verify(QUABERIX.Common.Models.QuoteSnapshot snapshot)
        {
            // A stock that opened at or above limit-up is rejected before any state changes, so
            // its snapshots never build a limit-up history.
            if (snapshot.OpenPrice >= snapshot.UpPrice)
            {
                LogAction?.Invoke($"策略{this.StrategyKey} 当日开盘价[{snapshot.OpenPrice}] 等于涨停价[{snapshot.UpPrice}]。忽略");
                return false;
            }
            // The previous cumulative turnover is kept so the amount added since the last snapshot
            // can be measured below.
            var historyTotalBalance = this.TotalBalance;
            this.TotalBalance = snapshot.TotalBalance.CastTo<double>();
            if (QuoteHelper.IsLimitUp(snapshot, false))
            {
                // UpLimitBeginTime is set only at the first limit-up snapshot; later runs never
                // move it.
                if (this.UpLimitBeginTime == null)
                {
                    this.UpLimitBeginTime = snapshot.DataTime;
                }
                // CurrentUpLimitTime marks an ongoing run, and the count rises only on entering a
                // run, so five consecutive limit-up snapshots count once.
                if (this.CurrentUpLimitTime == null)
                {
                    this.CurrentUpLimitTime = snapshot.DataTime;
                    this.UpLimitCount++;
                }
            }
            else
            {
                // UpLimitEndTime records when the first run ended and is never overwritten, so the
                // measured span always belongs to that first run.
                if (this.UpLimitBeginTime != null)
                {
                    if (this.UpLimitEndTime == null)
                    {
                        this.UpLimitEndTime = snapshot.DataTime;
                    }
                }
                this.CurrentUpLimitTime = null;
            }

            if (this.UpLimitBeginTime == null || this.UpLimitEndTime == null)
            {
                this.LogAction?.Invoke($"策略{this.StrategyKey} 未触发涨停。忽略。[涨停开始时间：{this.UpLimitBeginTime}] [涨停结束时间：{this.UpLimitEndTime}]");
                return false;
            }

            // This is the first run's length in seconds; for example, 09:35:00 to 09:36:30 gives
            // 90, which passes the default 60 because the check requires strictly more.
            var span = MultiStrategyTradeService.GetTotalSeconds(this.UpLimitBeginTime.Value, this.UpLimitEndTime.Value);
            if (span.DoubleLessThanEquals(this.FirstLimitUpDuration))
            {
                this.LogAction?.Invoke($"策略{this.StrategyKey} 首次涨停持续时间判断不通过。忽略。[涨停开始时间：{this.UpLimitEndTime}] [涨停结束时间：{this.UpLimitBeginTime}] " +
                    $"[持续时间：{span}][参数值：{this.FirstLimitUpDuration}]");
                return false;
            }

            // A count of at least two means the price returned to limit-up after the first run
            // ended.
            if (this.UpLimitCount < 2)
            {
                this.LogAction?.Invoke($"策略{this.StrategyKey} 当天涨停次数判断不通过。忽略。[当天涨停次数：{this.UpLimitCount}]");
                return false;
            }

            if (snapshot.LastPrice != snapshot.UpPrice)
            {
                this.LogAction?.Invoke($"策略{this.StrategyKey} 当前最新价{snapshot.LastPrice}不等于涨停价{snapshot.UpPrice}。忽略。");
                return false;
            }

            // This is the turnover between this snapshot and the previous one; with
            // BusinessBalance 500, a rise from 120,000,000 to 126,000,000 gives 6,000,000, which
            // exceeds 5,000,000 and passes.
            var balance = this.TotalBalance - historyTotalBalance;
            if (balance.DoubleLessThanEquals(this.BusinessBalance*10000))
            {
                this.LogAction?.Invoke($"策略{this.StrategyKey} 成交金额判断不通过。忽略。[当前成交金额：{this.TotalBalance}][历史成交金额：{historyTotalBalance}][上次成交金额：{balance}][参数：{this.BusinessBalance}]");
                return false;
            }
            this.LogAction?.Invoke(
                $"策略{this.StrategyKey} 行情数据[{snapshot.DataTime} 开盘价{snapshot.OpenPrice} 涨停价{snapshot.UpPrice}][涨停结束时间：{this.UpLimitEndTime}] [涨停开始时间：{this.UpLimitBeginTime}]  " +
                $"[持续时间：{span}][参数值：{this.FirstLimitUpDuration}] [涨停次数：{UpLimitCount}] [当前最新价{snapshot.LastPrice}] [涨停价{snapshot.UpPrice}]  " +
                $"[当前成交金额：{this.TotalBalance}][历史成交金额：{historyTotalBalance}][上次成交金额：{balance}][参数：{this.BusinessBalance}]");
            return true;
        }

        public override void Reset()
        {
            // Returns all tracking to its starting state so the same settings are evaluated again
            // from scratch.
            this.TotalBalance = 0;
            UpLimitBeginTime = null;
            UpLimitEndTime = null;
            CurrentUpLimitTime = null;
            UpLimitCount = 0;
        }

        public override object Clone()
        {
            // Only settings are copied; the new instance's tracking fields keep their defaults.
            return new BuyAtLimitUpBackStrategy()
            {
                BeginTime = BeginTime,
                EndTime = EndTime,
                EntrustHandicap = EntrustHandicap,
                FirstLimitUpDuration = FirstLimitUpDuration,
                BusinessBalance = BusinessBalance
            };
        }

        #endregion 控制方法
    }
}
