/*
 * Decides, snapshot by snapshot, whether a buy should fire once a stock has fallen far enough and
 * then bounced off its low. Verify keeps state across calls: the first change percentage it sees
 * that isn't zero, a flag that latches once the live change percentage reaches NegativePercentage,
 * and the lowest last price since tracking began. It returns true when the last price climbs
 * SwerveFloatingPercent above that low. Reset clears this state for a new run, and Clone copies
 * only the configurable properties.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Attributes;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    /// <summary>
    /// 买入.负百分比策略
    /// </summary>
    public class BuyAtNegativePercentageStrategy : Strategy
    {
        #region 公共配置

        /// <summary>
        /// 开始时间
        /// </summary>
        [DisplayName("开始时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime BeginTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [DisplayName("结束时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime EndTime { get; set; }

        /// <summary>
        /// 负百分比
        /// </summary>
        [Unit("%")]
        [DisplayName("负百分比")]
        [Tooltip("最新涨幅小于等于负百分比满足观察价。")]
        public double NegativePercentage { get; set; }

        /// <summary>
        /// 拐点上涨比例
        /// </summary>
        [Unit("%")]
        [MinValue(0d)]
        [Tooltip("最新价大于等于拐点上涨比例价格。")]
        [DisplayName("拐点上涨比例")]
        public double SwerveFloatingPercent { get; set; }

        /// <summary>
        /// 委托盘口
        /// </summary>
        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap { get; set; }
        #endregion

        #region 内部配置

        /// <summary>
        /// 到达观察价时的最新涨幅
        /// </summary>
        [JsonIgnore]
        private double _currentPrice;

        /// <summary>
        /// 满足观察价后的最低价格
        /// </summary>
        [JsonIgnore]
        private double _highestPrice;

        /// <summary>
        /// 是否到达观察价
        /// </summary>
        [JsonIgnore]
        private bool _isObservationPrice;

        /// <summary>
        /// 首次获取的涨幅
        /// </summary>
        [JsonIgnore]
        private double _declinePercentageValue;

        #endregion

        #region 公共实现

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            StrategyType = StrategyType.BuyAtNegativePercentage;
            EntrustBS = '1';
            // Defaults to the 09:00 to 15:00 window of the day the strategy is initialized.
            BeginTime = DateTime.Today.AddHours(9);
            EndTime = DateTime.Today.AddHours(15);
            // A default of -7 means a change of -7% or lower; the 0.5 below means a 0.5% rebound
            // from the low is needed.
            NegativePercentage = -7;
            SwerveFloatingPercent = 0.5;
            EntrustHandicap = TriggerHandicap.BidPrice1;
        }

        /// <summary>
        /// The result depends on every snapshot seen since the last Reset, because each call can
        /// update the captured change percentage, the latch and the low.
        /// </summary>
        public override bool Verify(QUABERIX.Common.Models.QuoteSnapshot snapshot)
        {
            // Zero doubles as "not captured yet", so a snapshot whose change percentage is zero
            // leaves this unset and the next snapshot tries again.
            if (DoubleHelper.DoubleEquals(_declinePercentageValue, 0))
            {
                _declinePercentageValue = ObjectHelper.CastTo(snapshot.ChangePct, 0d);
            }

            var curPrice = ObjectHelper.CastTo(snapshot.LastPrice, 0d);

            // If the first captured change is already strictly below the threshold (e.g. -8 < -7),
            // the observation gate is skipped and this branch always returns. A first change
            // exactly equal to -7 goes through the gate instead, which it passes at once.
            if (DoubleHelper.DoubleLessThan(_declinePercentageValue, NegativePercentage))//最新涨幅 < 负百分比
            {
                // Keeps the lowest last price seen; zero means no low has been recorded yet.
                if (DoubleHelper.DoubleEquals(_highestPrice, 0) || DoubleHelper.DoubleLessThan(curPrice, _highestPrice))
                {
                    _highestPrice = curPrice;
                }

                // Rebound level: a low of 10.00 with SwerveFloatingPercent 0.5 gives 10.00 × 1.005
                // = 10.05, so 10.05 or higher succeeds.
                double roundingValue = _highestPrice * (1 + SwerveFloatingPercent / 100);

                // On the snapshot that sets a new low, a positive price is always below this level
                // unless SwerveFloatingPercent is 0, so that call returns false.
                if (DoubleHelper.DoubleLessThan(curPrice, roundingValue))
                {
                    LogAction?.Invoke($"{StrategyKey}:最新价：{curPrice}，最高价：{_highestPrice}，拐点上涨比例:{SwerveFloatingPercent},比例价格{roundingValue}");
                    return false;
                }
                else
                {
                    LogAction?.Invoke($"{StrategyKey}:开盘价相比较前一交易日收盘价跌幅高于设定负百分比:{_declinePercentageValue}-{NegativePercentage}，最新价：{curPrice}，最高价：{_highestPrice}，拐点上涨比例:{SwerveFloatingPercent},比例价格{roundingValue}，判断成功");
                    return true;
                }
            }

            // Checks the live change percentage on each snapshot until it reaches
            // NegativePercentage, then latches so later recoveries above the threshold no longer
            // block.
            if (_isObservationPrice == false)
            {
                // Holds a change percentage rather than a price; after the latch it is only read
                // by the success log.
                _currentPrice = ObjectHelper.CastTo(snapshot.ChangePct, 0d);

                if (DoubleHelper.DoubleGreaterThan(_currentPrice, NegativePercentage))
                {
                    LogAction?.Invoke($"{StrategyKey}:当前价格：{_currentPrice}，负百分比:{NegativePercentage}，不满足跌停价格");
                    return false;
                }
                else
                {
                    _isObservationPrice = true;
                }
            }

            // Low tracking on this path starts on the snapshot that passes the gate, so prices
            // from before the threshold was reached never count as the low.
            if (DoubleHelper.DoubleEquals(_highestPrice, 0) || DoubleHelper.DoubleLessThan(curPrice, _highestPrice))
            {
                _highestPrice = curPrice;
            }

            // Same rebound rule as the early branch, e.g. a low of 9.30 at 0.5% needs a last price
            // of at least 9.3465.
            double roundValue = _highestPrice * (1 + SwerveFloatingPercent / 100);

            if (DoubleHelper.DoubleLessThan(curPrice, roundValue))
            {
                LogAction?.Invoke($"{StrategyKey}:最新价：{curPrice}，最高价：{_highestPrice}，拐点上涨比例:{SwerveFloatingPercent},比例价格{roundValue}");
                return false;
            }
            else
            {
                LogAction?.Invoke($"{StrategyKey}:{_declinePercentageValue}-{NegativePercentage}，当前价格：{_currentPrice}-{NegativePercentage}，最新价：{curPrice}，最高价：{_highestPrice}，拐点上涨比例:{SwerveFloatingPercent},比例价格{roundValue}，判断成功");
                return true;
            }

        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The private tracking fields are not copied, so the clone starts a fresh evaluation
            // with the same settings.
            return new BuyAtNegativePercentageStrategy()
            {
                BeginTime = this.BeginTime,
                EndTime = this.EndTime,
                NegativePercentage = this.NegativePercentage,
                SwerveFloatingPercent = this.SwerveFloatingPercent,
                EntrustHandicap = this.EntrustHandicap
            };
        }

        /// <summary>
        /// 重置动态参数
        /// </summary>
        public override void Reset()
        {
            // Zero and false are the markers Verify tests for "nothing captured", so the next
            // snapshot recaptures the starting change percentage and the low.
            _highestPrice = 0;
            _declinePercentageValue = 0;
            _isObservationPrice = false;
            _currentPrice = 0;
        }

        #endregion
    }
}
