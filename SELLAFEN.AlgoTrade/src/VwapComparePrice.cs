/*
 * Computes a volume-weighted comparison price for one stock across the periods in which the
 * algorithm trades, weighting each period by its expected share of volume from historical
 * per-minute amounts. Init loads that distribution once and must run before any period weight is
 * computed. StartOrEndTimeSpan closes the open period and, on start, opens a new one, then
 * rebuilds the running totals from SectionList; UpdateSnapShot stretches the open period with each
 * quote and adjusts the totals incrementally. Both set ComparePrice. Private state is marked
 * JsonProperty so Newtonsoft.Json can save and restore it.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SELLAFEN.AlgoTrade
{
    /// <summary>
    /// 比较价格计算类
    /// </summary>
    public class VwapComparePrice : AlgoComparePrcieClcBase
    {
        //每分钟平均成交量分布
        [JsonProperty]
        private double[] minuteDistribution;
        /// <summary>
        /// 挂起区间或者已经完成的区间集合
        /// </summary>
        [JsonProperty]
        private List<SuspendSection> SectionList { get; set; }
        /// <summary>
        /// Sum of SectionAmount over all sections, the total expected-volume weight; currentAmount
        /// divided by this gives avgPriceValue.
        /// </summary>
        [JsonProperty]
        private double currentRange { get; set; }
        [JsonProperty]
        private double currentAmount { get; set; }
        [JsonProperty]
        private double lastRange { get; set; }
        /// <summary>
        /// The last section's share of currentAmount, kept so UpdateSnapShot can swap it for a
        /// fresh value without re-summing every section.
        /// </summary>
        [JsonProperty]
        private double lastAmount { get; set; }
        [JsonProperty]
        private double avgPriceValue { get; set; }

        public VwapComparePrice()
        {
            this.SectionList = new List<SuspendSection>();
            this.currentRange = 0;
            this.currentAmount = 0;
            this.avgPriceValue = 0;
            this.RefType = CompRefType.VWAP;
        }
        /// <summary>
        /// 初始化方法
        /// </summary>
        public void Init()
        {
            GetDistribution();
        }
        public override void UpdateSnapShot(QuoteSnapshot snapshot)
        {
            base.UpdateSnapShot(snapshot);
            if (this.isTrading)
            {
                //更新粒度更细的计算，应放于持仓计算之前，否则会使用延长了的时间
                var curSectionItem = this.SectionList.Last();
                // Captured before the section is stretched so the old weight can be taken out of
                // currentRange below.
                double oldValue = curSectionItem.SectionAmount;
                if (curSectionItem != null)
                {
                    //更新该区间结束数据
                    curSectionItem.EndTime = int.Parse(DateTime.Now.ToString("HHmmss"));
                    curSectionItem.EndTotalAmount = (double)snapshot.TotalAmount;
                    curSectionItem.EndTotalBalance = (double)snapshot.TotalBalance;
                    // The weight is the expected volume between start and end from the historical
                    // distribution, not the volume actually traded.
                    curSectionItem.SectionAmount = GetRangeValue(curSectionItem.EndTime.Value) - GetRangeValue(curSectionItem.StartTime.Value);
                    //重新计算该区间均价
                    curSectionItem.Clc(snapshot);
                }
                else
                    return;

                double newValue = curSectionItem.SectionAmount;
                //更新分布总量
                currentRange = currentRange - oldValue + newValue;

                double currentRangeTotalAmount = curSectionItem.AvgPrice * newValue;
                //更新粒度更细的计算，应放于持仓计算之前，否则会使用延长了的时间
                if (double.IsNaN(currentAmount))
                {
                    currentAmount = 0;
                }
                else
                {
                    currentAmount = currentAmount - lastAmount + currentRangeTotalAmount;
                }
                lastAmount = currentRangeTotalAmount;
                //更新当前分布有效值
                if (currentRange != 0)
                    avgPriceValue = currentAmount / currentRange;
                // BusinessPirce is used when RefType equals its enum default, otherwise the
                // weighted average.
                ComparePrice = RefType == default(CompRefType) ? this.BusinessPirce : avgPriceValue;
            }
        }
        public override void StartOrEndTimeSpan(bool isStart)
        {
            var ss = QuoteHelper.GetSnapshot(StockCode, Market);
            base.StartOrEndTimeSpan(isStart);
            //检查是否有区间未结束
            if (isStart)
            {
                // Close the previous section at the current quote before opening a new one, so its
                // weight runs up to now.
                if (this.SectionList.Count > 0)
                {
                    var tmpSectionItem = this.SectionList.Last();
                    //更新该区间结束数据
                    tmpSectionItem.EndTime = int.Parse(DateTime.Now.ToString("HHmmss"));
                    tmpSectionItem.EndTotalAmount = (double)(ss.TotalAmount);
                    tmpSectionItem.EndTotalBalance = (double)(ss.TotalBalance);
                    tmpSectionItem.Clc(ss);
                    tmpSectionItem.SectionAmount = GetRangeValue(tmpSectionItem.EndTime.Value) - GetRangeValue(tmpSectionItem.StartTime.Value);

                }

                var tmpItem = new SuspendSection();
                tmpItem.StartTime = int.Parse(DateTime.Now.ToString("HHmmss"));
                tmpItem.StartTotalAmount = (double)(ss.TotalAmount); ;
                tmpItem.StartTotalBalance = (double)(ss.TotalBalance);
                tmpItem.EndTime = int.Parse(DateTime.Now.ToString("HHmmss"));
                tmpItem.EndTotalAmount = (double)(ss.TotalAmount);
                tmpItem.EndTotalBalance = (double)(ss.TotalBalance);
                tmpItem.SectionAmount = 0;
                tmpItem.Clc(ss);
                SectionList.Add(tmpItem);
            }
            else
            {
                // On stop only the end quotes and average are refreshed; SectionAmount keeps its
                // value from the latest snapshot update.
                var tmpSectionItem = this.SectionList.Last();
                //更新该区间结束数据
                tmpSectionItem.EndTime = int.Parse(DateTime.Now.ToString("HHmmss"));
                tmpSectionItem.EndTotalAmount = (double)(ss.TotalAmount);
                tmpSectionItem.EndTotalBalance = (double)(ss.TotalBalance);
                tmpSectionItem.Clc(ss);
            }
            var sampleString = new StringBuilder();
            sampleString.Append("持仓更新 当前标的:" + this.StockCode + " 有以下持仓区间,该持仓计算打包完成以后将重新计算！");
            double rangTotalAmount = 0;
            double rang = 0;
            double lastAmount = 0;
            double lastRang = 0;
            // Rebuilds the totals from scratch; a NaN price product is left out of the amount
            // while its weight still counts. Afterwards lastAmount and lastRang hold the final
            // section's values, matching what UpdateSnapShot subtracts next.
            for (int i = 0; i < SectionList.Count; i++)
            {
                double thisRange = this.SectionList[i].SectionAmount;
                lastRang = thisRange;
                lastAmount = (thisRange * this.SectionList[i].AvgPrice);
                rang += thisRange;
                if (!double.IsNaN(lastAmount))
                    rangTotalAmount += lastAmount;

                sampleString.Append("区间均价为：" + this.SectionList[i].AvgPrice.ToString() + "   数量为：" + (thisRange).ToString());
            }
            //更新总分布金额和总分布范围
            this.currentAmount = rangTotalAmount;
            this.currentRange = rang;
            this.lastAmount = lastAmount;
            this.lastRange = lastRang;
            //更新粒度更细的计算，应放于持仓计算之前，否则会使用延长了的时间
            if (this.totalAmount == 0 || this.currentRange == 0)
                avgPriceValue = (double)ss.LastPrice;
            // Otherwise the weighted average is used in place of the last price.
            else
                avgPriceValue = this.currentAmount / this.currentRange;
            sampleString.Append("总均价为：" + avgPriceValue.ToString());
            SELLAFENUserContext.Logger.LogDebug(sampleString.ToString());
            ComparePrice = RefType == default(CompRefType) ? this.BusinessPirce : avgPriceValue;
        }
        /// <summary>
        /// 根据HHmmss格式的时间计算自9:30起累计的成交量分布权重
        /// </summary>
        private double GetRangeValue(int timestamp)
        {
            double result = 0;
            // HHmmss is split arithmetically: 93230 gives second 30, minute 932 % 100 = 32, hour
            // 9.
            int second = timestamp % 100;
            int minute = (timestamp - second) / 100 % 100;
            int hour = timestamp / 10000;
            var curTime = DateTime.Now;
            curTime = curTime.Date;
            curTime = curTime.AddHours(hour);
            curTime = curTime.AddMinutes(minute);
            curTime = curTime.AddSeconds(second);
            DateTime tmpTime = curTime.Date;
            DateTime baseTime = tmpTime.AddHours(9.5d);
            if (curTime < baseTime)
                return 0;
            int index = 0;
            // Adds one whole weight for every minute start at or before the time, stopping at the
            // array's end. For 9:32:30 with one-minute steps this adds entries 0, 1 and 2 and
            // leaves baseTime at 9:33.
            while (baseTime <= curTime)
            {
                result += minuteDistribution[index];
                index++;
                if (index >= minuteDistribution.Length)
                {
                    break;
                }
                baseTime = Utility.AddTradeSeconds(baseTime, 60);
            }
            // Caps index at the last entry so the partial-minute read stays inside the array.
            if (index >= minuteDistribution.Length)
                index = minuteDistribution.Length - 1;
            if (index == 0)
                return 0;
            // The next entry is added in part, scaled by 1 minus the seconds Utility.GetSeconds
            // reports between the time and baseTime over 60; if that call throws, half the entry
            // is added.
            try
            { result += minuteDistribution[index--] * ((1 - (Utility.GetSeconds(curTime, baseTime) / 60d))); }
            catch { result += minuteDistribution[index--] * ((1d / 2d)); }
            return result;
        }

        /// <summary>
        /// 获取股票分布数据方法
        /// </summary>
        private void GetDistribution()
        {
            // Loaded only once; a distribution restored from JSON is kept as well.
            if (this.minuteDistribution != null)
                return;
            var result = Utility.GetKLinesMinuteByDays(this.StockCode, this.Market, 60);
            if (result.Count == 0)
            {
                //默认都是第一份权
                minuteDistribution = new double[240];
                for (int i = 0; i < 240; i++)
                    minuteDistribution[i] = 100;
                return;
            }
            // Minute count comes from the longest day; a shorter day adds nothing for the minutes
            // it lacks.
            minuteDistribution = new double[result.Max(d => d.Count)];
            for (int i = 0; i < minuteDistribution.Length; i++)
            {
                foreach (var item in result)
                {
                    if (i < item.Count)
                        minuteDistribution[i] += item[i].Amount;
                }
            }
            // Divides by the total day count, so a minute present in only one of three days gets a
            // third of that day's amount.
            for (int i = 0; i < minuteDistribution.Length; i++)
            {
                minuteDistribution[i] = minuteDistribution[i] / result.Count;
            }
        }
    }
}
