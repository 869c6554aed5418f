/*
 * Decides whether to sell once a stock that reached its limit-up price weakens. It sells either
 * when the stock is still at limit-up but its first-bid seal is worth less than ClosureBalance ×
 * 10,000, or when it has left limit-up and the last price has fallen to UpPricePercentToLastPrice
 * percent of the limit price or lower. Verify keeps a running maximum of last prices in m_UpPrice
 * across calls and uses it to tell whether limit-up was actually touched. Quotes before 09:30, and
 * call-auction quotes from 14:57 up to 14:59, return false. Reset zeroes the maximum, while Clone
 * copies settings only.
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
    /// 涨停打开卖出策略
    /// </summary>
    public class SellAtLimitUpOpenStrategy : Strategy
    {
        #region 属性

        [DisplayName("开始时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime BeginTime { get; set; }
        [DisplayName("结束时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime EndTime { get; set; }

        /// <summary>
        /// 涨停价的比例
        /// </summary>
        [MinValue(0)]
        [Unit("%")]
        [DisplayName("最新价的涨停比例")]
        [Tooltip("涨停打开后最新价小于等于涨停价*参数值。")]
        public double UpPricePercentToLastPrice { get; set; }

        /// <summary>
        /// 封单金额
        /// </summary>
        [DisplayName("封单金额")]
        [MinValue(0)]
        [Tooltip("涨停封单金额小于参数值")]
        [Unit("万元")]
        public int ClosureBalance { get; set; }

        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap { get; set; }

        /// <summary>
        /// 涨停价
        /// </summary>
        [JsonIgnore]
        double m_UpPrice { get; set; }
        #endregion

        #region 重写方法

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            StrategyType = StrategyType.SellAtLimitUpOpen;
            EntrustBS = '2';
            NeedCallAution = true;
            BeginTime = DateTime.Today.AddHours(9);
            EndTime = DateTime.Today.AddHours(15);
            EntrustHandicap = TriggerHandicap.DownPrice;
            // The default 99.9 means the price must be at least 0.1% below the limit price.
            UpPricePercentToLastPrice = 99.9;
            // The default 500, in the 万元 unit, gives a seal threshold of 5,000,000.
            ClosureBalance = 500;
        }

        /// <summary>
        /// 验证触发条件
        /// </summary> 
        public override bool Verify(QuoteSnapshot snapshot)
        {
            #region 开盘时间
            var time = int.Parse(snapshot.DataTime.ToString("HHmmssfff"));
            // Returning here, before the maximum update, keeps quotes earlier than 09:30:00.000
            // out of m_UpPrice.
            if (time < 93000000)
            {
                LogAction?.Invoke($"{StrategyKey} 未触发 >> 行情时间{snapshot.DataTime} 未达到 9点30分");
                return false;
            }
            #endregion

            #region 维护涨停价
            var lastPrice = ObjectHelper.CastTo<double>(snapshot.LastPrice);
            // The maximum is seeded on the first quote after Reset and only rises after that.
            if (m_UpPrice.DoubleEquals(0) || lastPrice.DoubleGreaterThan(m_UpPrice))
            {
                m_UpPrice = lastPrice;
            }
            #endregion

            #region 集合竞价期间
            // The maximum update above runs first, so auction prices still count toward it.
            if (QuoteHelper.IsCallAuction(snapshot) && time >= 145700000 && time < 145900000)
            {
                LogAction?.Invoke($"{StrategyKey} 未触发 >> 行情时间{snapshot.DataTime} 处于集合竞价期间");
                return false;
            }
            #endregion

            #region 涨停状态
            if (QuoteHelper.IsLimitUp(snapshot))
            {
                #region 判断涨停价的封单金额大于配置的封单金额
                // Seal value = the first bid level's Amount × SharesPerHand × its price; e.g.
                // 5,000 × 100 × 10.00 = 5,000,000.
                var closureBalance = snapshot.BidInfos[0].Amount *
                                     snapshot.SharesPerHand *
                                     ObjectHelper.CastTo<double>(snapshot.BidInfos[0].Price);
                // ClosureBalance is scaled by 10000 into the same unit; in the example the values
                // are equal, so a seal at or above the threshold blocks, and a weaker seal falls
                // through to return true.
                if (closureBalance.DoubleGreaterThanEquals(ClosureBalance*10000))
                {
                    LogAction?.Invoke($"{StrategyKey} 未触发 >> 涨停封单金额 {closureBalance} 大于配置的 {ClosureBalance}");
                    return false;
                }
                else
                {
                    LogAction?.Invoke($"{StrategyKey} 涨停封单金额 >> 行情时间{snapshot.DataTime}  {closureBalance} 小于配置的 {ClosureBalance}");
                }
                #endregion
            }
            #endregion

            #region 没有摸过涨停（错开涨停前买点的吸入信号）
            else
            {
                var upPrice = ObjectHelper.CastTo<double>(snapshot.UpPrice);
                // 没摸过涨停
                if (!m_UpPrice.DoubleEquals(upPrice))
                {
                    LogAction?.Invoke($"{StrategyKey} 未触发 >>  没摸到过涨停={m_UpPrice} 涨停价={upPrice}");
                    return false;
                }

                #region 最新价 是否等于 涨停价*最新价的涨停比例
                // E.g. a limit of 11.00 at 99.9% gives 10.989; a last price of 10.99 is above it
                // and blocks, while 10.98 passes.
                var needUpPrice = upPrice * (UpPricePercentToLastPrice/100);
                if (lastPrice.DoubleGreaterThan(needUpPrice))
                {
                    LogAction?.Invoke($"{StrategyKey} 未触发 >>  最新价={lastPrice} 涨停价={upPrice} 配置的比例={UpPricePercentToLastPrice}% " + $"需要的最新价={needUpPrice}");
                    return false;
                }
                else
                {
                    LogAction?.Invoke($"{StrategyKey} 未触发 >> 行情时间{snapshot.DataTime}  最新价={lastPrice} 涨停价={upPrice} 配置的比例={UpPricePercentToLastPrice}% " + $"需要的最新价={needUpPrice}");
                }
                #endregion
            }
            #endregion

            // Reached either when a limit-up seal is below the threshold or when, after limit-up
            // opened, the price has dropped far enough.
            return true;
        }

        /// <summary>
        /// 触发委托之后重制
        /// </summary>
        public override void Reset()
        {
            // Zero makes the next Verify seed the maximum afresh.
            m_UpPrice = 0;
        }
        /// <summary>
        /// 克隆
        /// </summary>
        public override object Clone()
        {
            // m_UpPrice is not copied, so the clone starts with no maximum.
            return new SellAtLimitUpOpenStrategy()
            {
                BeginTime = this.BeginTime,
                EndTime = this.EndTime,
                EntrustHandicap = this.EntrustHandicap,
                UpPricePercentToLastPrice = this.UpPricePercentToLastPrice,
                ClosureBalance = this.ClosureBalance
            };
        }

        #endregion
    }
}
