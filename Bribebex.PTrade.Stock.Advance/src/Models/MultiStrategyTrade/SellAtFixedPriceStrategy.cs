/*
 * Decides, snapshot by snapshot, whether a sell should fire after the price has reached FixedPrice
 * and then pulled back from its peak. Verify keeps the first nonzero last price, a flag that
 * latches once the price reaches FixedPrice, and the highest last price since tracking began. It
 * returns true once the last price falls SwerveDecliningPercent or more below that peak. Reset
 * clears this state for a new run, and Clone copies only the configurable properties.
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
    /// 卖出.固定价格策略
    /// </summary>
    public class SellAtFixedPriceStrategy : Strategy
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
        /// 定价
        /// </summary>
        [Tooltip("最新价大于等于定价满足观察价。")]
        [MinValue(0)]
        [Unit("元")]
        [DisplayName("定价")]
        public double FixedPrice { get; set; }

        /// <summary>
        /// 拐点下跌比例
        /// </summary>
        [MinValue(0d)]
        [DisplayName("拐点下跌比例")]
        [Unit("%")]
        [Tooltip("最新价小于等于拐点下跌比例价格。")]
        public double SwerveDecliningPercent { get; set; }

        /// <summary>
        /// 委托盘口
        /// </summary>
        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap { get; set; }
        #endregion

        #region 内部配置
        /// <summary>
        /// 第一次达到观察价时的最高价
        /// </summary>
        [JsonIgnore]
        private double _currentHighestPrice;

        /// <summary>
        /// 达到定价时的当前价格
        /// </summary>
        [JsonIgnore]
        private double _currentPrice;

        /// <summary>
        /// 是否到达观察价
        /// </summary>
        [JsonIgnore]
        private bool _isObservationPrice;

        /// <summary>
        /// 首次获取的最新价
        /// </summary>
        [JsonIgnore]
        private double _openPrice;

        #endregion

        #region 公共实现

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            StrategyType = StrategyType.SellAtFixedPrice;
            EntrustBS = '2';
            BeginTime = DateTime.Today.AddHours(9);
            EndTime = DateTime.Today.AddHours(15);
            // With the default FixedPrice of 0, any positive opening price is above it, so Verify
            // takes the early pullback branch from the first snapshot.
            FixedPrice = 0;
            SwerveDecliningPercent = 0.5;
            EntrustHandicap = TriggerHandicap.BidPrice1;
        }

        /// <summary>
        /// The result depends on every snapshot seen since the last Reset, because each call can
        /// set the opening price, the latch and the peak.
        /// </summary>
        public override bool Verify(QUABERIX.Common.Models.QuoteSnapshot snapshot)
        {
            double curPrice = ObjectHelper.CastTo(snapshot.LastPrice, 0d);
            // A zero last price is rejected before any state changes, so zero never becomes the
            // opening price or the peak and stays usable as the unset marker.
            if (DoubleHelper.DoubleEquals(curPrice, 0))
            {
                LogAction?.Invoke($"{StrategyKey}:最新价{curPrice}，不满足");
                return false;
            }

            // The first valid last price after Reset is kept as the opening price and stays fixed
            // until the next Reset.
            if (DoubleHelper.DoubleEquals(_openPrice, 0))
            {
                _openPrice = curPrice;
            }

            // An opening price strictly above FixedPrice skips the observation gate, and this
            // branch always returns. An opening price equal to FixedPrice goes through the gate
            // instead, which it passes at once.
            if (DoubleHelper.DoubleGreaterThan(_openPrice, FixedPrice))
            {
                // Keeps the highest last price seen; zero means no peak has been recorded yet.
                if (DoubleHelper.DoubleEquals(_currentHighestPrice, 0) || DoubleHelper.DoubleGreaterThan(curPrice, _currentHighestPrice))
                {
                    _currentHighestPrice = curPrice;
                }

                // Pullback level: a peak of 20.00 with SwerveDecliningPercent 0.5 gives 20.00 ×
                // 0.995 = 19.90, so a last price of 19.90 or lower succeeds.
                double roundingValue = _currentHighestPrice * (1 - SwerveDecliningPercent / 100);
                if (DoubleHelper.DoubleGreaterThan(curPrice, roundingValue))
                {
                    LogAction?.Invoke($"最新价大于等于定价:{StrategyKey}:当前价格：{curPrice}，最高价：{_currentHighestPrice}，拐点下跌比例:{SwerveDecliningPercent},比例价格{roundingValue}");
                    return false;
                }
                else
                {
                    LogAction?.Invoke($"{StrategyKey}:开盘价相比较前一交易日收盘价跌幅高于设定负百分比:{_openPrice}-{FixedPrice}，最新价：{curPrice}，最高价：{_currentHighestPrice}，拐点下跌比例:{SwerveDecliningPercent},比例价格{roundingValue}，判断成功");
                    return true;
                }
            }

            // Until the price first reaches FixedPrice, every snapshot below it is rejected; once
            // reached, the flag latches and later dips under FixedPrice no longer block.
            if (_isObservationPrice == false)
            {
                // Reads the same value as curPrice; after the latch it is only read by the success
                // log.
                _currentPrice = ObjectHelper.CastTo(snapshot.LastPrice, 0d);
                if (DoubleHelper.DoubleLessThan(_currentPrice, FixedPrice))
                {
                    LogAction?.Invoke($"{StrategyKey}:当前价格：{_currentPrice}，负百分比:{FixedPrice}，不满足跌停观察价格");
                    return false;
                }
                else
                {
                    _isObservationPrice = true;
                }
            }

            // Peak tracking on this path starts on the snapshot that passes the gate, so lower
            // prices from before FixedPrice was reached never become the peak.
            if (DoubleHelper.DoubleEquals(_currentHighestPrice, 0) || DoubleHelper.DoubleGreaterThan(curPrice, _currentHighestPrice))
            {
                _currentHighestPrice = curPrice;
            }

            double roundValue = _currentHighestPrice * (1 - SwerveDecliningPercent / 100);

            // On the snapshot that sets a new peak the level is below the price, so that call
            // returns false, except when SwerveDecliningPercent is 0. Then the level equals the
            // price and the call succeeds at once. For example, a peak of 12.00 at 1% gives 11.88.
            if (DoubleHelper.DoubleGreaterThan(curPrice, roundValue))
            {
                LogAction?.Invoke($"最新价大于等于定价:{StrategyKey}:当前价格：{curPrice}，最高价：{_currentHighestPrice}，拐点下跌比例:{SwerveDecliningPercent},比例价格{roundValue}");
                return false;
            }
            else
            {
                LogAction?.Invoke($"{StrategyKey}:当前价格：{_openPrice}-{FixedPrice}，{_currentPrice}-{FixedPrice}，最新价：{curPrice}，最高价：{_currentHighestPrice}，拐点下跌比例:{SwerveDecliningPercent},比例价格{roundValue}，判断成功");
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
            return new SellAtFixedPriceStrategy()
            {
                BeginTime = this.BeginTime,
                EndTime = this.EndTime,
                FixedPrice = this.FixedPrice,
                SwerveDecliningPercent = this.SwerveDecliningPercent,
                EntrustHandicap = this.EntrustHandicap
            };
        }

        /// <summary>
        /// 重置动态参数
        /// </summary>
        public override void Reset()
        {
            // Zero and false are the markers Verify tests for "nothing captured", so the next
            // valid snapshot becomes the new opening price and the gate is checked again.
            _currentHighestPrice = 0;
            _openPrice = 0;
            _isObservationPrice = false;
            _currentPrice = 0;
        }
        #endregion
    }
}
