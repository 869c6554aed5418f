/*
 * Holds one stock's state for an intraday momentum order: quote fields, order parameters, a buffer
 * of tick snapshots, and the factors derived from them. CalFactors reduces the newest ticks to a
 * change-percent speed, volume and turnover deltas, a volume ratio, and a change-percent range.
 * The volume ratio is measured against a per-minute average from the previous five days.
 * IsTradeTime chooses between differences across the window and cumulative values from the newest
 * tick. CalHisPrice, CalTrendPrice and CalDeviateAvePrice fetch daily bars or the intraday trend
 * line for StockCode and MarketCode and turn them into reference prices or yes/no conditions.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Core.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 分时动量委托点
    /// </summary>
    public partial class TimeMomentumEntrustInfo : BindableBase
    {
        #region 静态字段和构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public TimeMomentumEntrustInfo()
        {
            // Starts with an empty buffer so CalFactors can read Count and slice it before any
            // tick has been added.
            TimeMomentumTicks = new List<TimeMomentumTickInfo>();
        }

        #endregion 静态字段和构造函数

        #region 属性

        /// <summary>
        /// 绝对涨跌幅
        /// </summary>
        public decimal Amp { get; set; }

        /// <summary>
        /// 特别标记(ST，*ST，ST*,S)
        /// </summary>
        public string SpecialMark { get; set; }

        /// <summary>
        /// 创业科创
        /// </summary>
        public string StockType { get; set; }

        /// <summary>
        /// 交易时间
        /// </summary>
        public bool IsTradeTime { get; set; }

        /// <summary>
        /// 是否有涨跌停
        /// </summary>
        public bool HasUpDown { get; set; }

        /// <summary>
        /// 是否偏离平均线
        /// </summary>
        public bool HasDeviateAvePrice { get; set; }

        /// <summary>
        /// 是否破N日价格
        /// </summary>
        public bool HasNDaysHigh { get; set; }

        /// <summary>
        /// 代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 当前涨跌(前复权价格)
        /// </summary>
        public decimal CurrChangePct
        {
            get { return GetValue(() => CurrChangePct); }
            set { SetValue(() => CurrChangePct, value); }
        }

        /// <summary>
        /// 最新
        /// </summary>
        public decimal LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }

        /// <summary>
        /// 市场
        /// </summary>
        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }

        /// <summary>
        /// 交易所
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 委托价格档位
        /// </summary>
        public Handicap PriceProp
        {
            get { return GetValue(() => PriceProp); }
            set { SetValue(() => PriceProp, value); }
        }

        /// <summary>
        /// 挂单手数
        /// </summary>
        public int PriceOffset
        {
            get { return GetValue(() => PriceOffset); }
            set { SetValue(() => PriceOffset, value); }
        }

        /// <summary>
        /// 委托金额
        /// </summary>
        public double EntrustBalance
        {
            get { return GetValue(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value); }
        }

        /// <summary>
        /// 委托量
        /// </summary>
        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// 状态
        /// </summary>
        public TimeMomentumStatus Status
        {
            get { return GetValue(() => Status); }
            set { SetValue(() => Status, value); }
        }

        /// <summary>
        /// 风险状态
        /// </summary>
        public TimeMomentumRiskStatus RiskStatus
        {
            get { return GetValue(() => RiskStatus); }
            set { SetValue(() => RiskStatus, value); }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 请求Id
        /// </summary>
        public int RequestId
        {
            get { return GetValue(() => RequestId); }
            set { SetValue(() => RequestId, value); }
        }

        /// <summary>
        /// 最大分时缓存数(一般为计算长度，与交易策略保持一致)
        /// </summary>
        public int TickLength
        {
            // CalFactors does not read this property; it takes its window size from its length
            // argument.
            get { return GetValue(() => TickLength); }
            set { SetValue(() => TickLength, value); }
        }

        /// <summary>
        /// 分时点缓存
        /// </summary>
        public List<TimeMomentumTickInfo> TimeMomentumTicks
        {
            get { return GetValue(() => TimeMomentumTicks); }
            set { SetValue(() => TimeMomentumTicks, value); }
        }

        /// <summary>
        /// N秒涨跌速度(去掉时间用以对比)(涨跌幅之差)
        /// </summary>
        public decimal Speed
        {
            get { return GetValue(() => Speed); }
            set { SetValue(() => Speed, value); }
        }

        /// <summary>
        /// 每个时点的总委托量(金额之差)
        /// </summary>
        public decimal TotalAmount
        {
            get { return GetValue(() => TotalAmount); }
            set { SetValue(() => TotalAmount, value); }
        }

        /// <summary>
        /// 每个时点的总委托额(价格×量之差)
        /// </summary>
        public decimal TotalBalance
        {
            get { return GetValue(() => TotalBalance); }
            set { SetValue(() => TotalBalance, value); }
        }

        /// <summary>
        /// 成交量比率
        /// </summary>
        public decimal VolRatio
        {
            get { return GetValue(() => VolRatio); }
            set { SetValue(() => VolRatio, value); }
        }

        /// <summary>
        /// 振幅(分段最大振幅)
        /// </summary>
        public decimal Amplitude
        {
            get { return GetValue(() => Amplitude); }
            set { SetValue(() => Amplitude, value); }
        }

        #region 条件三 走势

        /// <summary>
        /// N日前收盘价
        /// </summary>
        public decimal NdaysClosePrice
        {
            get { return GetValue(() => NdaysClosePrice); }
            set { SetValue(() => NdaysClosePrice, value); }
        }

        /// <summary>
        /// N日最高价
        /// </summary>
        public decimal NDaysHighPrice
        {
            get { return GetValue(() => NDaysHighPrice); }
            set { SetValue(() => NDaysHighPrice, value); }
        }

        /// <summary>
        /// 价格弱于走势标签
        /// </summary>
        public bool TrendPriceTag
        {
            get { return GetValue(() => TrendPriceTag); }
            set { SetValue(() => TrendPriceTag, value); }
        }

        #endregion 条件三 走势

        #endregion 属性

        #region 方法

        /// <summary>
        /// 计算函数
        /// </summary>
        /// <param name="length"></param>
        public void CalFactors(int length)
        {
            List<TimeMomentumTickInfo> ticks;
            // Keeps only the newest length ticks from the end of the buffer; e.g. 100 buffered
            // ticks with length 20 gives indices 80 to 99. When length is at or above the count,
            // the buffer itself is used without copying.
            if (TimeMomentumTicks.Count > length)
            {
                ticks = TimeMomentumTicks.GetRange(TimeMomentumTicks.Count - length, length);
            }
            else
            {
                ticks = TimeMomentumTicks;
            }

            // During trading hours the factors are differences between the first and last tick of
            // the window; outside trading hours TotalAmount, TotalBalance and VolRatio come from
            // the newest tick's cumulative values.
            if (IsTradeTime)
            {
                // Differences need two endpoints, so with fewer ticks the factors are reset to
                // zero and Amplitude to a fixed 20.
                if (ticks.Count >= 2)
                {
                    // 计算Speed涨跌速度
                    Speed = ticks.Last().ChangePct - ticks.First().ChangePct;
                    // 计算TotalAmount
                    TotalAmount = ticks.Last().TotalAmount - ticks.First().TotalAmount;
                    TotalBalance = ticks.Last().TotalBalance - ticks.First().TotalBalance;
                    VolRatio = CalVolRatio(ticks);

                    //计算振幅
                    Amplitude = CalAmplitude(ticks);
                }
                else
                {
                    Speed = decimal.Zero;
                    TotalAmount = decimal.Zero;
                    TotalBalance = decimal.Zero;
                    VolRatio = decimal.Zero;
                    Amplitude = 20;
                }
            }
            else
            {
                // This branch calls Last and First with no count check, so the buffer must hold at
                // least one tick or LINQ throws InvalidOperationException; with exactly one tick,
                // Speed is zero.
                Speed = ticks.Last().ChangePct - ticks.First().ChangePct; // 计算Speed涨跌速度
                TotalAmount = ticks.Last().TotalAmount; // 计算TotalAmount
                TotalBalance = ticks.Last().TotalBalance;
                // The single-tick overload compares the newest cumulative amount with the
                // per-minute baseline without dividing by elapsed time.
                VolRatio = CalVolRatio(ticks.Last());

                //计算振幅
                Amplitude = CalAmplitude(ticks);
            }
        }

        /// <summary>
        /// 计算K线数据,druation只传入5日线和30日即可
        /// </summary>
        /// <param name="nDaysClose"></param>
        /// <param name="nDaysHigh"></param>
        /// <returns></returns>
        public bool CalHisPrice(int nDaysClose = 0, int nDaysHigh = 0)
        {
            // One fetch serves both lookbacks, so it asks for the longer of the two plus one extra
            // bar for today.
            int durationDay = (new List<int>() { nDaysClose, nDaysHigh }).Max();

            // For example, nDaysClose 5 and nDaysHigh 30 request 31 daily bars.
            List<KLineInfo> kllist = QuoteHelper.GetKLineByOffset(
                StockCode,
                MarketCode,
                KLinePeriod.Day,
                0,
                -1,
                durationDay + 1).ToList();
            try
            {
                // After this the list holds only past days, newest last. An empty result makes
                // RemoveAt(-1) throw, which the catch turns into false.
                kllist.RemoveAt(kllist.Count() - 1);  //此处取出的最后一日是交易当天，所以移除
                //价格位于N日的High位置，才计算条件二（当股价水平位于N天内最高价位置并出现滞涨时买入）
                if (nDaysClose > 0)
                {
                    // Indexes from the end: with 30 past bars and nDaysClose 5 this reads
                    // kllist[25], the fifth-latest past close. With fewer than nDaysClose past
                    // bars the index is negative, which throws, and the method returns false.
                    NdaysClosePrice = kllist[kllist.Count - nDaysClose].ClosePrice;
                }
                if (nDaysHigh > 0)
                {
                    // When there are too few past bars, the highest high of all available bars is
                    // used instead of failing.
                    if (kllist.Count >= nDaysHigh)
                    {
                        NDaysHighPrice = kllist.GetRange(kllist.Count - nDaysHigh, nDaysHigh).Select(e => e.HighPrice).Max();
                    }
                    else
                    {
                        NDaysHighPrice = kllist.Select(e => e.HighPrice).Max();
                    }
                }
            }
            catch
            {
                // Any exception yields false; properties assigned before the exception keep their
                // new values.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 计算走势
        /// </summary>
        /// <returns></returns>
        public bool CalTrendPrice()
        {
            //计算走势
            List<TrendInfo> trendList = QuaberixContext.QuoteAdapter.GetTrend(StockCode, MarketCode).ToList();
            // Counts intraday trend points whose price is below the average price; a single such
            // point is enough to set the tag.
            int above = trendList.Where(
                e =>
                e.Price < e.AvgPrice
                ).ToList().Count();
            TrendPriceTag = above > 0 ? true : false;
            return TrendPriceTag;
        }

        /// <summary>
        /// 计算偏离均线
        /// </summary>
        /// <param name="ppAveragePriceDeviate"></param>
        /// <param name="downAveragePriceDeviate"></param>
        /// <returns></returns>
        public bool CalDeviateAvePrice(decimal ppAveragePriceDeviate, decimal downAveragePriceDeviate)
        {
            // Scans the whole intraday trend line, not just the latest point.
            List<TrendInfo> trendList = QuaberixContext.QuoteAdapter.GetTrend(StockCode, MarketCode).ToList();

            foreach (TrendInfo var in trendList)
            {
                // Percent deviation from the average line; e.g. Price 10.5 against AvgPrice 10
                // gives 5. A zero AvgPrice throws DivideByZeroException in decimal arithmetic.
                decimal aa = (var.Price - var.AvgPrice) / var.AvgPrice * 100;
                // The upper bound is ppAveragePriceDeviate and the lower bound is the negated
                // downAveragePriceDeviate, so both are passed as positive magnitudes. The values
                // are compared as doubles through DoubleHelper.
                if (DoubleHelper.DoubleGreaterThan((double)aa, (double)ppAveragePriceDeviate) ||
                    DoubleHelper.DoubleLessThan((double)aa, (double)-downAveragePriceDeviate))
                {
                    LogHelper.LogInfo(
                        $"有偏离均线异常了,此股票代码{StockCode},偏离的值=={aa},偏离的时间=={var.Time},当前的值=={var.Price},均线的值=={var.AvgPrice}");
                    // Returns at the first point outside the band and logs only that point; the
                    // method does not set HasDeviateAvePrice.
                    return true;
                }
            }
            return false;
        }

        #endregion 方法

        #region 私有方法

        /// <summary>
        /// Compares the window's per-minute volume with a five-day per-minute average. The tick
        /// list must not be empty, because First and Last are read.
        /// </summary>
        private decimal CalVolRatio(List<TimeMomentumTickInfo> a)
        {
            decimal volRatio = 0;
            List<KLineInfo> kllist = QuoteHelper.GetKLineByOffset(
                StockCode,
                MarketCode,
                KLinePeriod.Day,
                0,
                -1,
                1 + 5).ToList();

            long ypdAmount = 0; //前5日成交量
            long averageVol = 0; //5日每分钟均量
            // The bars run oldest first and the last one is today, so bars 0 to 4 are the five
            // days before it; a stock listed fewer days sums the bars it has before today.
            for (int i = 1; i <= 5 && i < kllist.Count; i++)
            {
                ypdAmount += kllist[i - 1].Amount;
            }

            // Integer division spreads the summed five-day amount over 1200 minutes. If the sum is
            // under 1200, averageVol becomes 0 and the decimal division below throws
            // DivideByZeroException.
            averageVol = ypdAmount / 1200;
            // Converts the tick count to minutes at 3 seconds per tick; e.g. 40 ticks gives 120 /
            // 60 = 2 minutes.
            decimal n = (decimal)(a.Count * 3 / 60f);
            // Example: TotalAmount rising from 10000 to 16000 over 40 ticks is 3000 per minute. A
            // five-day sum of 6,000,000 gives averageVol 5000, so the ratio is 0.6.
            volRatio = (a.Last().TotalAmount - a.First().TotalAmount) / n / averageVol;
            return volRatio;
        }

        /// <summary>
        /// Builds the same five-day baseline as the list overload, but divides the tick's
        /// cumulative TotalAmount by it directly, with no elapsed-time term.
        /// </summary>
        private decimal CalVolRatio(TimeMomentumTickInfo a)
        {
            decimal volRatio = 0;
            List<KLineInfo> kllist = QuoteHelper.GetKLineByOffset(
                     StockCode,
                     MarketCode,
                     KLinePeriod.Day,
                     0,
                     -1,
                     1 + 5).ToList();

            long ypdAmount = 0;    //前5日成交量
            long averageVol = 0;  //5日每分钟均量
            for (int i = 1; i <= 5 && i < kllist.Count; i++)
            {
                ypdAmount += kllist[i - 1].Amount;
            }
            averageVol = ypdAmount / 1200;
            volRatio = a.TotalAmount / averageVol;
            return volRatio;
        }

        /// <summary>
        /// Range of ChangePct across the window; e.g. values 1.2, 3.5 and 2.0 give 2.3. An empty
        /// list makes Max throw.
        /// </summary>
        private decimal CalAmplitude(List<TimeMomentumTickInfo> a)
        {
            var ps = a.Select(e => e.ChangePct);
            decimal max = ps.Max();
            decimal min = ps.Min();
            return max - min;
        }

        #endregion 私有方法
    }
}
