/*
 * Checks each quote snapshot for a sell signal. The day's running high must reach a threshold
 * below a high taken from the daily bars before the current date, and the latest price must then
 * have pulled back from that running high by a set amount or percent. Verify holds per-day state
 * in MaxPrice, PreMaxPrice and SnapshotDate, and refreshes PreMaxPrice through GetHighOfPreDays
 * each time the snapshot's market date changes. Reset zeroes that state to force a refresh.
 * UpdateParam reuses the same lookup for the display-only price, and Clone copies the configured
 * parameters but none of the runtime state.
 */
using System;
using System.ComponentModel.DataAnnotations;
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Attributes;
using Bribebex.PTrade.Stock.Advance.Models.Enums;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    /// <summary>
    /// 多策略交易 - 买入日前两日最高价降幅比卖出策略
    /// </summary>
    public class SellAtHighOfTwoBeforeTStrategy : Strategy
    {
        #region 显示参数
        /// <summary>
        /// 开始时间
        /// </summary>
        [System.ComponentModel.DisplayName("开始时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime BeginTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [System.ComponentModel.DisplayName("结束时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime EndTime { get; set; }

        /// <summary>
        /// 前日最高价
        /// 买入日前两日价格（以日K线从当前往前取第2日的最高价）
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.ComponentModel.DisplayName("前日最高价")]
        [IsEnable(false)]
        [Tooltip("监控标的的前日最高价")]
        [MinValue(0)]
        public double PreHighPriceShow
        {
            // Backed by the base GetValue/SetValue store; UpdateParam is its only writer, and
            // Verify uses the PreMaxPrice field rather than this value.
            get
            {
                return GetValue(() => this.PreHighPriceShow);
            }
            set
            {
                SetValue(() => this.PreHighPriceShow, value);
            }
        }

        /// <summary>
        /// 下浮比例
        /// </summary>
        [System.ComponentModel.DisplayName("下浮比例")]
        [Tooltip("最新价大于等于前日最高价下浮比例价格时满足观察价。")]
        [Unit("%")]
        [MinValue(0)]
        public double PreHighPriceFloatingPercent { get; set; }

        /// <summary>拐点下浮单位</summary>
        public UnitOption SelectedUnit { get; set; }

        /// <summary>
        /// 拐点下浮值
        /// </summary>
        [System.ComponentModel.DisplayName("上涨拐点下跌")]
        [Tooltip("上涨拐点下跌值大于等于参数值（单位：元 或 %）。")]
        [UnitOption(UnitOption.Value, "SelectedUnit")]
        [MinValue(0)]
        public double DecliningValue { get; set; }

        /// <summary>
        /// 委托价格 --五档价格（卖一～卖五）
        /// </summary>
        [System.ComponentModel.DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap { get; set; }
        #endregion

        #region 逻辑参数
        /// <summary>
        /// Running high for the current market date; 0 marks it as unset so the first price seeds
        /// it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        private double MaxPrice = 0;

        /// <summary>
        /// Reference high loaded once per market date; 0 means not loaded yet or the load returned
        /// nothing.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        private double PreMaxPrice = 0;

        /// <summary>当前日期</summary>
        [Newtonsoft.Json.JsonIgnore]
        private int SnapshotDate = 0;
        #endregion


        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            // SelectedUnit is not assigned here, so it keeps the enum's default value until
            // configured.
            this.StrategyType = StrategyType.SellAtHighOfTwoBeforeT;

            this.EntrustBS = '2';
            this.BeginTime = DateTime.Today.AddHours(9);
            this.EndTime = DateTime.Today.AddHours(15);
            this.EntrustHandicap = TriggerHandicap.BidPrice1;
            // The percent is divided by 100 in Verify, and DecliningValue is read as price units
            // or percent depending on SelectedUnit.
            this.PreHighPriceFloatingPercent = 0.02;
            this.DecliningValue = 0.03;
        }

        /// <summary>验证数据</summary>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        public override bool Verify(QuoteSnapshot snapshot)
        {
            //最新价
            double lastPrice = snapshot.LastPrice.CastTo(0.0);
            //监控日最高价
            if (MaxPrice.DoubleEquals(0) || lastPrice.DoubleGreaterThan(MaxPrice))
                MaxPrice = lastPrice;

            //判断是否第二天初始
            if (snapshot.MarketDate != SnapshotDate)
            {
                // A new date, including the first snapshot when SnapshotDate is still 0, discards
                // the running high and restarts it from this price.
                MaxPrice = lastPrice;
                PreMaxPrice = GetHighOfPreDays(snapshot, snapshot.MarketDate);
                // On failure SnapshotDate stays unchanged, so each following snapshot repeats the
                // K-line request.
                if (PreMaxPrice.DoubleEquals(0))
                {
                    LogAction?.Invoke(string.Format("多策略({0})-买入日前两日数据,获取K线数据失败，停止操盘", this.StrategyKey));
                    return false;
                }
                else
                    SnapshotDate = snapshot.MarketDate;
            }

            //判断是否满足买点价。
            //买点价 =  买入日前两日最高价 * （100-下浮比例）%。
            //监控日最高价是否小于 买点价。
            double ObservationPrice = PreMaxPrice * (1 - this.PreHighPriceFloatingPercent / 100.0);
            //买点1
            if (MaxPrice.DoubleLessThan(ObservationPrice))
            {
                // Example: reference high 20.00 with 5 percent gives 19.00; a running high of
                // 18.90 stops here.
                LogAction?.Invoke(string.Format("多策略({0})-监控日数据,最高价{1} < 买点价{4}（ 买入日前两日最高价({2}) * 下浮比例{3}% ），卖出失败",
                               this.StrategyKey, MaxPrice, PreMaxPrice, PreHighPriceFloatingPercent, ObservationPrice));
                return false;
            }

            //最高价从买入点下浮执行
            string log = string.Empty;
            // A SelectedUnit other than Value or Percent skips the pullback test entirely.
            if (SelectedUnit == UnitOption.Value)
            {
                // Example: running high 19.50 minus 0.20 gives 19.30; last price 19.35 fails, and
                // 19.30 or below passes.
                double value = MaxPrice - this.DecliningValue;

                log = string.Format("拐点价格参数 ，{3} = {1} - {2}", lastPrice, MaxPrice, DecliningValue, value);

                if (lastPrice.DoubleGreaterThan(value))
                {
                    LogAction?.Invoke(string.Format("多策略({0})-监控日数据,{1},卖出失败", this.StrategyKey, log));
                    return false;
                }
            }
            else if (SelectedUnit == UnitOption.Percent)
            {
                // Example: running high 20.00 with 1 percent gives 19.80 as the highest passing
                // last price.
                double value = MaxPrice * (1 - this.DecliningValue / 100.0);
                log = string.Format("拐点价格参数 ，{3} = {1} * （100 - {2} / 100）", lastPrice, MaxPrice, DecliningValue, value);

                if (lastPrice.DoubleGreaterThan(value))
                {
                    LogAction?.Invoke(string.Format("多策略({0})-监控日数据,{1},卖出失败", this.StrategyKey, log));
                    return false;
                }
            }

            LogAction?.Invoke(string.Format("多策略({0})-监控日数据,最新价 {1}, - 最高价{2}- 买入日前两日最高价({3})\r\n" +
                                            "需求： 最高价大于等于买点价:  ({3}  * （100 - {4} / 100） = {5} \r\n" +
                                            "满足： {6}",
                        this.StrategyKey,
                        lastPrice,
                        MaxPrice,
                        PreMaxPrice, this.PreHighPriceFloatingPercent, ObservationPrice, log));
            // True only after the threshold check and any configured pullback check have both
            // passed.
            return true;
        }

        /// <summary>重置</summary>
        public override void Reset()
        {
            // With SnapshotDate at 0, the next snapshot takes the new-day branch and reloads
            // PreMaxPrice.
            MaxPrice = 0;
            PreMaxPrice = 0;

            SnapshotDate = 0;
        }

        /// <summary>克隆参数</summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Only user parameters are copied; the clone's runtime fields start at 0 and are
            // rebuilt on its first Verify.
            var res = new SellAtHighOfTwoBeforeTStrategy()
            {
                BeginTime = this.BeginTime,
                EndTime = this.EndTime,
                EntrustHandicap = this.EntrustHandicap,
                PreHighPriceFloatingPercent = this.PreHighPriceFloatingPercent,
                DecliningValue = this.DecliningValue,
                SelectedUnit = this.SelectedUnit
            };

            return res;
        }

        /// <summary>更新参数</summary>
        /// <param name="quoteCode">更新参数盯着的标的</param>
        public override void UpdateParam(QuoteCode quoteCode)
        {
            // Date 0 makes the lookup use today's date; a null code shows 0.
            this.PreHighPriceShow = quoteCode == null ? 0 : GetHighOfPreDays(quoteCode, 0);

        }

        /// <summary>获取前两日K线中的最高价</summary>
        /// <param name="dataDate">数据时间</param>
        /// <returns></returns>
        private double GetHighOfPreDays(QuoteCode quoteCode, int dataDate = 0)
        {
            // Zero is replaced by today's date as a yyyyMMdd integer.
            if (dataDate == 0) dataDate = System.DateTime.Now.ToString("yyyyMMdd").CastTo(0);

            // Asks for two daily bars at offset -1 from dataDate, searching ahead.
            var kLines = QuoteHelper.GetKLineByOffset(quoteCode.ProdCode, quoteCode.MarketCode, KLinePeriod.D, dataDate, -1, 2, SearchDirection.Ahead);

            // Fewer than two bars, or a null list, yields 0.0, which Verify reports as a load
            // failure.
            if (kLines != null && kLines.Count >= 2)
            {
                // Only the first returned bar's high is used; the second bar's high is not
                // compared.
                return kLines[0].HighPrice.CastTo(0.0);
            }

            return 0.0;
        }
    }
}
