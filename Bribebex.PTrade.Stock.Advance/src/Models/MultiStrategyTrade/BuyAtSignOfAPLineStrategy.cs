/*
 * Decides, quote by quote, whether an AP-line buy signal should fire. Verify can first suppress
 * signals for IgnoreMinutes after a limit-up board opens. It then asks MultiStrategyTradeService
 * for AP data, either keyed to the snapshot time or computed in real time, and fires when either
 * the Attention or the Bottom flag is set. The private fields carry state between successive
 * Verify calls on the same instance, so the suppression window and the duplicate-time check rely
 * on snapshots arriving in time order. Reset clears that state and stops the inherited AP timer,
 * while Clone copies only the configurable settings.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Attributes;
namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    /// <summary>
    /// AP线买点信号
    /// </summary>
    public class BuyAtSignOfAPLineStrategy : APSignStrategy
    {
        #region 属性

        [DisplayName("开始时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime BeginTime { get; set; }
        [DisplayName("结束时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime EndTime { get; set; }

        /// <summary>
        /// 涨停打开
        /// </summary>
        [DisplayName("屏蔽涨停打开信号")]
        public bool IgnoreLimitUpOpen { get; set; }
        /// <summary>
        /// 屏蔽分钟
        /// </summary>
        [MinValue(0)]
        [Unit("分钟")]
        [DisplayName("屏蔽时间")]
        [Tooltip("屏蔽涨停打开后参数值时间内的买入信号。")]
        [Category("IgnoreLimitUpOpen")]
        public int IgnoreMinutes { get; set; }

        [DisplayName("实时计算AP信号")]
        [Tooltip("勾选则按实时计算AP信号，不勾选则按分钟计算AP信号。")]
        public bool IsCalcuRealTime
        {
            get { return GetValue(() => IsCalcuRealTime); }
            set { SetValue(() => IsCalcuRealTime, value); }
        }

        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap { get; set; }

        #endregion

        #region 私有属性

        /// <summary>
        /// Packed HHmmssfff time of the last snapshot evaluated in the non-real-time branch; it is
        /// 0 before the first one and after Reset.
        /// </summary>
        int m_TimeTemp
        {
            get;set;
        }

        /// <summary>
        /// Time the stock was first seen at limit-up in the current run; it is null while the stock
        /// is not at limit-up.
        /// </summary>
        DateTime? m_LimitUpOpenTime
        {
            get;set;
        }

        /// <summary>
        /// Time the stock was first seen leaving limit-up, which starts the suppression window; it
        /// is cleared once a snapshot falls past the window.
        /// </summary>
        DateTime? m_IgnoreTime
        {
            get;set;
        }

        #endregion

        #region 重写方法

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            StrategyType = StrategyType.BuyAtSignOfAPLine;
            EntrustBS = '1';
            // The default window runs from 09:00 to 15:00 of the day Initialize runs.
            BeginTime = DateTime.Today.AddHours(9);
            EndTime = DateTime.Today.AddHours(15);
            IgnoreLimitUpOpen = false;
            IgnoreMinutes = 1;
            EntrustHandicap = TriggerHandicap.UpPrice;
        }

        /// <summary>
        /// 验证触发条件
        /// </summary> 
        public override bool Verify(QuoteSnapshot snapshot)
        {
            // Snapshot time packed as an integer, e.g. 10:16:00.500 → 101600500, so times within
            // one day compare numerically; a string that cannot be cast yields 0.
            var time = ObjectHelper.CastTo<int>(snapshot.DataTime.ToString("HHmmssfff"), 0);

            #region 屏蔽涨停打开信号
            if (IgnoreLimitUpOpen)
            {
                #region 维护涨停打开时间
                // 涨停打开，触发涨停打开时间
                if (QuoteHelper.IsLimitUp(snapshot))
                {
                    // Only the first limit-up time is kept, so staying at limit-up does not move
                    // it.
                    if (m_LimitUpOpenTime == null)
                    {
                        m_LimitUpOpenTime = snapshot.DataTime;
                    }
                }
                else
                {
                    if (m_LimitUpOpenTime != null)
                    {
                        // Leaving limit-up after having been there marks the open; the window
                        // starts at this snapshot, not at the time limit-up began.
                        m_IgnoreTime = snapshot.DataTime;
                        m_LimitUpOpenTime = null;
                    }
                }
                #endregion

                #region 屏蔽买入信号
                if (m_IgnoreTime != null)
                {
                    // 判断涨停打开后屏蔽时间内的买点信号被忽略
                    var ignoreTime = ObjectHelper.CastTo<int>(m_IgnoreTime.Value.AddMinutes(IgnoreMinutes).ToString("HHmmssfff"), 0);
                    // Example: the board opened at 10:15:30.000 with IgnoreMinutes 1, giving a
                    // bound of 101630000; a snapshot at 10:16:00.000 (101600000) is ignored, and
                    // one at 10:16:30.001 clears the window. The bound is inclusive.
                    if (time <= ignoreTime)
                    {
                        LogAction?.Invoke($"{StrategyKey} 屏蔽涨停打开信号 >> 涨停打开时间:{m_IgnoreTime},持续时间:{IgnoreMinutes} 分钟");
                        return false;
                    }
                    else
                    {
                        m_IgnoreTime = null;
                    }
                }
                #endregion
            }
            #endregion

            #region 非实时计算AP信号
            if (!IsCalcuRealTime)
            {
                // A repeated snapshot with the same packed time is rejected without querying the
                // service again.
                if (time == m_TimeTemp)
                {
                    return false;
                }
                m_TimeTemp = time;
                // 获取AP信号
                var apSign = MultiStrategyTradeService.GetApLineSign(snapshot);

                // 买点信号
                var apSignForBuy = (apSign.Attention || apSign.Bottom);

                // A buy fires on either flag; only when both are false is there no signal.
                if (apSignForBuy)
                {
                    LogAction?.Invoke(
                        $"{StrategyKey} 触发 >> 当前行情({snapshot.DataTime}),看涨={apSign.Attention},看跌={apSign.Bottom}");
                }
                else
                {
                    LogAction?.Invoke(
                        $"{StrategyKey} 未触发 >> AP线交易点为{apSign.Attention}，看跌信号为={apSign.Bottom}");
                }

                return apSignForBuy;
            }
            else
            {
                // 获取AP信号
                var data = MultiStrategyTradeService.GetRealTimeApData(snapshot);
                var apSign = data.Sign;
                // The last AP-line point is used only for logging; LastOrDefault gives the default
                // value when the list is empty.
                var lastData = data.PowerLineList.LastOrDefault();
                
                // AP买点信号
                var apSignForBuy = (apSign.Attention || apSign.Bottom);

                if (apSignForBuy)
                {
                    LogAction?.Invoke(
                    $"{StrategyKey} 触发 >> 当前行情({snapshot.DataTime}),看涨={apSign.Attention},看跌={apSign.Bottom},ap线:{JsonConvert.SerializeObject(lastData)}");
                }
                else
                {
                    LogAction?.Invoke(
                    $"{StrategyKey} 未触发 >> AP线交易点为{apSign.Attention}，看跌信号为={apSign.Bottom},ap线:{JsonConvert.SerializeObject(lastData)}");
                }
                return apSignForBuy;
            }
            #endregion
        }

        /// <summary>
        /// 触发委托之后重制
        /// </summary>
        public override void Reset()
        {
            IsPausing = false;
            m_TimeTemp = 0;
            m_LimitUpOpenTime = null;
            m_IgnoreTime = null;

            // The null-conditional calls let Reset run when no timer was created.
            APStrategyTimer?.Stop();
            APStrategyTimer?.Dispose();
        }
        /// <summary>
        /// 克隆
        /// </summary>
        public override object Clone()
        {
            // The runtime fields m_TimeTemp, m_LimitUpOpenTime and m_IgnoreTime are not copied, so
            // the clone starts with cleared state.
            return new BuyAtSignOfAPLineStrategy()
            {
                BeginTime = this.BeginTime,
                EndTime = this.EndTime,
                IgnoreLimitUpOpen = this.IgnoreLimitUpOpen,
                IgnoreMinutes = this.IgnoreMinutes,
                EntrustHandicap = this.EntrustHandicap,
                IsCalcuRealTime = this.IsCalcuRealTime
            };
        }

        #endregion
    }
}
