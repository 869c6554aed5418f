/*
 * Computes an intraday buy/sell analysis line and its trade signals from one-minute bars, from
 * 09:31 up to a given time. GetAPData fetches the bars, seeds the line from the first bar that
 * closed off its previous close, and then walks the remaining bars in order. For each bar it
 * normalises the close within a recent low/high window, smooths it against the previous line
 * value, sets trend and threshold flags, and derives signals by comparing with the previous bar.
 * Signals are suppressed while the same signal type already appears in a rolling window of recent
 * signs. The result carries every line value, every sign, and the last sign.
 */
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;

namespace Bribebex.PTrade.Stock.Advance
{
    public static class APService
    {
        /// <summary>
        /// 计算当天主买主卖分析线
        /// </summary>
        /// <param name="prodCode"></param>
        /// <param name="marketCode"></param>
        /// <param name="date"></param>
        /// <param name="time"></param>
        /// <param name="signParam"></param>
        /// <returns></returns>
        public static APData GetAPData(string prodCode, string marketCode, int date, int time, SignParam signParam)
        {
            // The default sign carries the requested time, so callers still get a sign when there
            // are no bars or no seed value.
            var sign = new APSign(time, signParam);
            // Date and time are packed into one number: a date d with time 1030 gives
            // d*10000+1030, so the range starts at the 09:31 bar of that day.
            long beginTime = date * 10000L + 931L;
            long endTime = date * 10000L + time;
            var datas = QuoteHelper.GetKlineByRange(prodCode, marketCode, beginTime, endTime, KLinePeriod.Min1, RightRecoveryMode.None);
            if (datas == null || datas.Count == 0)
            {
                return new APData { Sign = sign };
            }

            // The seed value comes from the first bar that moved off its
            // previous close. If every bar closed flat, there is no value and only the default
            // sign is returned.
            var firstPowerLine = GetFirstPowerLine(datas);
            if (!firstPowerLine.PowerValue.HasValue)
            {
                return new APData { Sign = sign };
            }
            return GetAPData(firstPowerLine, datas, signParam);
        }

        /// <summary>
        /// 计算首根分析线
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        private static PowerLineData GetFirstPowerLine(IList<KLineInfo> datas)
        {
            // The line's time is always bar 0's time, even when the seed value comes from a later
            // bar. Bar 0's close is passed as the close and as both window bounds.
            var powerLineData = new PowerLineData(datas[0].Time, (double)datas[0].ClosePrice, (double)datas[0].ClosePrice, (double)datas[0].ClosePrice);
            for (var i = 0; i < datas.Count; i++)
            {
                // Bar 0 is scored for direction too; the scan starts at index 0.
                var powerValue = GetPowerValue(datas[i].ClosePrice, datas[i].PreClosePrice);
                if (powerValue.HasValue)
                {
                    powerLineData.PowerValue = powerValue;
                    // No previous line is passed, so the threshold flags are plain strict
                    // comparisons and the trend is left untouched.
                    powerLineData.SetSign();
                    break;
                }
            }
            return powerLineData;
        }

        /// <summary>
        /// 计算从第二根开始的分析线及信号
        /// </summary>
        /// <param name="firstPowerLine"></param>
        /// <param name="datas"></param>
        /// <param name="signParam"></param>
        /// <returns></returns>
        private static APData GetAPData(PowerLineData firstPowerLine, IList<KLineInfo> datas, SignParam signParam)
        {
            var powerLineList = new List<PowerLineData> { firstPowerLine };
            // This variable also holds the most recently produced sign. After the loop it is the
            // last bar's sign, and with a single bar it stays this bar-0 sign.
            var firstSign = new APSign(datas[0].Time, signParam);
            var signList = new List<APSign> { firstSign };
            var signLineList = new List<APSign> { firstSign };
            // Despite its name, this list holds each bar's own close in bar order, starting with
            // bar 0, and it feeds the rolling min/max windows.
            var preClosePrice = new List<double> { (double)datas[0].ClosePrice }; //当日收盘价列表
            var prowerLineData = firstPowerLine;
            for (var i = 1; i < datas.Count; i++)
            {
                var item = datas[i];
                var closePrice = (double)item.ClosePrice;
                preClosePrice.Add(closePrice);
                // Both windows include the current close. With only 5 closes so far, both the min
                // and the max use all 5.
                var minPrice = preClosePrice.Min(10); //最近10根最小值
                var maxPrice = preClosePrice.Max(25); //最近25根最大值
                // The line value is the close's position inside the window scaled to 0..4, then
                // smoothed with the previous value. The previous value is carried forward
                // unchanged when the window is flat.
                var powerValue = SetPowerValue(new PowerLineData(item.Time, closePrice, minPrice, maxPrice), prowerLineData.PowerValue);
                var powerLineData = powerValue.SetSign(prowerLineData);
                powerLineList.Add(powerLineData);
                // The check runs against the window before the new sign is added, so a signal type
                // fires at most once within 20 consecutive signs.
                firstSign = powerLineData.GetSignData(prowerLineData, signLineList, signParam);
                // Trimming before adding keeps the window at no more than 20 entries. signList
                // keeps every sign.
                if (signLineList.Count == 20)
                {
                    signLineList.RemoveAt(0);
                }
                signLineList.Add(firstSign);
                signList.Add(firstSign);
                prowerLineData = powerLineData;
            }
            var apData = new APData
            {
                Sign = firstSign,
                PowerLineList = powerLineList,
                SignList = signList
            };
            return apData;
        }

        /// <summary>
        /// 首根分析线初值：收盘价高于昨收为4，低于昨收为0，相等为空
        /// </summary>
        /// <param name="closePrice"></param>
        /// <param name="preClosePrice"></param>
        /// <returns></returns>
        private static double? GetPowerValue(decimal closePrice, decimal preClosePrice)
        {
            // Decimal comparison is exact, so only an identical close counts as flat and yields no
            // seed.
            if (preClosePrice.Equals(closePrice))
            {
                return null;
            }
            return preClosePrice < closePrice ? 4 : 0;
        }

        /// <summary>
        /// 指数分析SoPower值
        /// </summary>
        /// <param name="powerLine"></param>
        /// <param name="preValue"></param>
        private static PowerLineData SetPowerValue(this PowerLineData powerLine, double? preValue)
        {
            // A flat window (LP equal to HP) would divide by zero, and a missing previous value
            // has nothing to smooth against. In both cases the previous value is kept.
            if (powerLine.LP == powerLine.HP || !preValue.HasValue)
            {
                powerLine.PowerValue = preValue;
            }
            else
            {
                //指数平滑移动平均  Sopower=(((closePrice-LP)/(HP-LP))*4*2 + preValue*(m-1))/(m+1)
                powerLine.PowerValue = GetPowerValue((powerLine.ClosePrice - powerLine.LP) / (powerLine.HP - powerLine.LP) * 4, 4, preValue.Value);
            }
            return powerLine;
        }

        /// <summary>
        /// 分析线信号：趋势及与各阈值的位置关系
        /// </summary>
        /// <param name="powerLine"></param>
        /// <param name="preLineData"></param>
        private static PowerLineData SetSign(this PowerLineData powerLine, PowerLineData preLineData = null)
        {
            if (powerLine.PowerValue.HasValue)
            {
                if (preLineData?.PowerValue != null)
                {
                    // When the value equals the previous one, TrendStatus is not assigned and
                    // keeps whatever the new line object already holds.
                    if (!powerLine.PowerValue.DoubleEquals(preLineData.PowerValue.Value))
                    {
                        powerLine.TrendStatus = powerLine.PowerValue.DoubleLessThan(preLineData.PowerValue.Value) ? -1 : 1;
                    }
                }
                // Each flag uses hysteresis: a value exactly on a threshold keeps the previous
                // bar's state. Touching the threshold therefore neither sets nor clears a flag
                // unless the previous bar had already crossed it.
                powerLine.LessBottom = powerLine.PowerValue.DoubleLessThan(powerLine.BottomValue) ||
                    preLineData?.LessBottom == true && powerLine.PowerValue.DoubleEquals(powerLine.BottomValue);
                powerLine.LessAttation = powerLine.PowerValue.DoubleLessThan(powerLine.AttationValue) ||
                    preLineData?.LessAttation == true && powerLine.PowerValue.DoubleEquals(powerLine.AttationValue);
                powerLine.GreatClean = powerLine.PowerValue.DoubleGreaterThan(powerLine.CleanValue) ||
                    preLineData?.GreatClean == true && powerLine.PowerValue.DoubleEquals(powerLine.CleanValue);
                powerLine.GreatStage1 = powerLine.PowerValue.DoubleGreaterThan(powerLine.Stage1Value) ||
                    preLineData?.GreatStage1 == true && powerLine.PowerValue.DoubleEquals(powerLine.Stage1Value);
                powerLine.GreatStage2 = powerLine.PowerValue.DoubleGreaterThan(powerLine.Stage2Value) ||
                    preLineData?.GreatStage2 == true && powerLine.PowerValue.DoubleEquals(powerLine.Stage2Value);
            }
            return powerLine;
        }

        /// <summary>
        /// 分析线交易信号：主买主卖
        ///（1）观察：向上穿过观察值，且之前没信号
        ///（2）观察2：在时间段和数值区间内由下降转为回升，且之前没信号
        ///（3）低点：向上穿过低点，且之前没信号
        ///（4）清仓：向下穿过清仓值，且之前没信号
        ///（5）阶段1、阶段2：向下穿过对应阶段值，且之前没信号
        /// </summary>
        /// <param name="powerLine"></param>
        /// <param name="preLineData"></param>
        /// <param name="signList"></param>
        /// <param name="signParam"></param>
        private static APSign GetSignData(this PowerLineData powerLine, PowerLineData preLineData, List<APSign> signList, SignParam signParam)
        {
            var sign = new APSign(powerLine.Time, signParam);
            // Each signal fires on the bar where the previous line had a state and the current
            // line has left it, for example rising out of below-attention.
            sign.Attention = preLineData.LessAttation && !powerLine.LessAttation && !signList.Any(i => i.Attention);
            // Attention2 needs the value strictly between MM and NN, the time strictly inside the
            // begin/end bounds, and the trend turning from falling (-1) on the previous bar to
            // rising (1) on this one.
            var ignore = powerLine.PowerValue.DoubleGreaterThan(signParam.MM) && powerLine.PowerValue.DoubleLessThan(signParam.NN);
            sign.Attention2 = sign.Time > signParam.BeginTime && sign.Time < signParam.EndTime && ignore &&
                powerLine.TrendStatus == 1 && preLineData.TrendStatus == -1 && !signList.Any(i => i.Attention2);
            sign.Bottom = preLineData.LessBottom && !powerLine.LessBottom && !signList.Any(i => i.Bottom);
            sign.Clean = preLineData.GreatClean && !powerLine.GreatClean && !signList.Any(i => i.Clean);
            sign.Stage1 = preLineData.GreatStage1 && !powerLine.GreatStage1 && !signList.Any(i => i.Stage1);
            sign.Stage2 = preLineData.GreatStage2 && !powerLine.GreatStage2 && !signList.Any(i => i.Stage2);
            return sign;
        }

        /// <summary>
        /// 计算最大值
        /// </summary>
        /// <param name="values"></param>
        /// <param name="count">最近N个值</param>
        /// <returns></returns>
        private static double Max(this IEnumerable<double> values, int count)
        {
            // Takes the last count values when there are more than count, otherwise all of them.
            // For example, 30 values with count 25 skip the first 5. The caller's list always
            // holds at least bar 0.
            return count < values.Count() ? values.Skip(values.Count() - count).Max() : values.Max();
        }

        /// <summary>
        /// 计算最小值
        /// </summary>
        /// <param name="values"></param>
        /// <param name="count">最近N个值</param>
        /// <returns></returns>
        private static double Min(this IEnumerable<double> values, int count)
        {
            return count < values.Count() ? values.Skip(values.Count() - count).Min() : values.Min();
        }


        /// <summary>
        /// 指数公式 = (X * 2 + Y*（M-1)) / (M+1)
        /// </summary>
        /// <param name="x">当前值</param>
        /// <param name="m">平滑周期</param>
        /// <param name="y">前一根K线的值</param>
        /// <returns></returns>
        private static double GetPowerValue(double x, double m, double y)
        {
            // With m = 4, the current value gets weight 2/5 and the previous value 3/5.
            return (x * 2 + y * (m - 1)) / (m + 1);
        }
    }
}
