/*
 * Sell trigger that watches quote snapshots and fires on a pullback from a tracked high once the
 * change percentage has reached a threshold. Verify runs per snapshot and keeps its progress in
 * four private fields, which Reset clears. The first snapshot's change percentage picks the path:
 * above the threshold, the pullback check runs at once. Otherwise Verify waits until the change
 * percentage reaches the threshold, latches that stage, then runs the same check.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Attributes;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    public class SellAtPercentageStrategy : Strategy
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        [DisplayName("开始时间")]
        [System.ComponentModel.DataAnnotations.DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime BeginTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [DisplayName("结束时间")]
        [System.ComponentModel.DataAnnotations.DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime EndTime { get; set; }

        /// <summary>
        /// 百分比
        /// </summary>
        [Unit("%")]
        [Tooltip("最新涨幅大于等于百分比满足观察条件。")]
        [DisplayName("百分比")]
        public double Percentage { get; set; }

        /// <summary>
        /// 	拐点下跌比例
        /// </summary>
        [MinValue(0)]
        [Unit("%")]
        [DisplayName("拐点下跌比例")]
        [Tooltip("最新价小于等于拐点下跌比例价格。")]
        public double SwerveDecliningPercent { get; set; }


        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap { get; set; }




        /// <summary>
        /// Highest last price seen since the pullback check began; 0 means none has been recorded
        /// yet.
        /// </summary>
        [JsonIgnore]
        private double _maxPrice;
        /// <summary>
        /// Change percentage from the first Verify call that gave a nonzero value; it is not
        /// refreshed after that.
        /// </summary>
        [JsonIgnore]
        private double _topPrice;
        /// <summary>
        /// Latched once the change percentage first reaches Percentage, so later dips below it no
        /// longer block the pullback check.
        /// </summary>
        [JsonIgnore]
        private bool _isBottomStage;
        [JsonIgnore]
        private double _topPricePercentage;

        protected override void Initialize()
        {
            StrategyType = StrategyType.SellAtPercentage;
            EntrustBS = '2';
            // Defaults are a window of 09:00 to 15:00 today, a 7% threshold and a 0.5% pullback.
            BeginTime = DateTime.Today.AddHours(9);
            EndTime = DateTime.Today.AddHours(15);
            Percentage = 7;
            SwerveDecliningPercent = 0.5;
            EntrustHandicap = TriggerHandicap.BidPrice2;
        }

        public override bool Verify(QUABERIX.Common.Models.QuoteSnapshot snapshot)
        {
            // Set only while still zero, so a first snapshot with a zero change percentage is
            // retried on the next call.
            if (_topPrice.DoubleEquals(0))
            {
                _topPrice = snapshot.ChangePct.CastTo(0.0);
            }


            var lastPrice = snapshot.LastPrice.CastTo(0.0);
            ///
            ///阶段1：达到最低涨幅要求
            ///
            if (_topPrice.DoubleGreaterThan(Percentage))
            {
                // This path needs a change strictly above Percentage; a first change of exactly 7
                // with the default setting falls to the staged path, which latches at once.
                if (_maxPrice.DoubleEquals(0) ||
                    lastPrice.DoubleGreaterThan(_maxPrice))
                {
                    _maxPrice = lastPrice;
                }

                // Example: a max of 10.00 and a 0.5% pullback give 9.95; a last of 9.96 keeps
                // waiting, while 9.95 or lower returns true because it is not greater.
                var swerveDecliningPrice = _maxPrice * (1 - SwerveDecliningPercent / 100.0);
                if (lastPrice.DoubleGreaterThan(swerveDecliningPrice))
                {
                    LogAction?.Invoke($"策略{StrategyKey}开始检测拐点，当前Last {lastPrice}，最大Last {_maxPrice}，下降百分比{SwerveDecliningPercent}%，拐点下跌价格{swerveDecliningPrice}");
                    return false;
                }

                LogAction?.Invoke($"策略{StrategyKey}检测到拐点，最新涨幅{_topPrice}，第一阶段要求百分比{Percentage}，最新Last {lastPrice}，最大Last {_maxPrice}，下降百分比{SwerveDecliningPercent}%，拐点下跌价格{swerveDecliningPrice}");
                return true;
            }



            ///
            /// 阶段2：未达到最低涨幅，跟踪趋势
            ///
            if (!_isBottomStage)
            {
                // Updated only until the stage latches, so it holds the change percentage from the
                // moment the threshold was reached.
                _topPricePercentage = snapshot.ChangePct.CastTo(0.0);
                if (_topPricePercentage.DoubleLessThan(Percentage))
                {
                    LogAction?.Invoke($"策略{StrategyKey}正在跟踪趋势($%)，当前：{_topPricePercentage}，要求{Percentage}");
                    return false;
                }
                _isBottomStage = true;
            }


            ///
            /// 趋势调头
            ///
            if (_maxPrice.DoubleEquals(0) ||
                lastPrice.DoubleGreaterThan(_maxPrice))
            {
                _maxPrice = lastPrice;
            }
            // Same pullback rule as the first path, with _maxPrice counted only from the snapshot
            // that latched the stage onward.
            var bottomPrice = _maxPrice * (1 - SwerveDecliningPercent / 100.0);
            if (lastPrice.DoubleGreaterThan(bottomPrice))
            {
                LogAction?.Invoke($"策略{StrategyKey}开始检测拐点，当前Last {lastPrice}，最大Last {_maxPrice}，下降百分比{SwerveDecliningPercent}%，拐点下跌价格{bottomPrice}");
                return false;
            }
            LogAction?.Invoke($"策略{StrategyKey}检测到趋势调头，最新涨幅{_topPrice}，第一阶段要求百分比{Percentage}，最大涨幅{_topPricePercentage}，要求{Percentage}，最新Last {lastPrice}，最大Last {_maxPrice}，下降百分比{SwerveDecliningPercent}%，拐点下跌价格{bottomPrice}");
            return true;
        }

        public override object Clone()
        {
            // Copies only the five settings, so the clone's tracking fields start at zero.
            return new SellAtPercentageStrategy
            {
                BeginTime = BeginTime,
                EndTime = EndTime,
                Percentage = Percentage,
                SwerveDecliningPercent = SwerveDecliningPercent,
                EntrustHandicap = EntrustHandicap
            };
        }

        public override void Reset()
        {
            // Clears all progress, so the next Verify captures _topPrice afresh from its snapshot.
            _maxPrice = default(double);
            _topPrice = default(double);
            _isBottomStage = false;
            _topPricePercentage = default(double);
        }
    }
}
