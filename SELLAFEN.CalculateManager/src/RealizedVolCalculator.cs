/*
 * Estimates volatility from price series using log returns, kept as running sums of returns and
 * squared returns so that each new price updates the estimate without rescanning history. The
 * constructor that takes windows computes rolling window volatilities for each window, annualised
 * by √365, and leaves per-window sums and return queues for GetVols to continue from. The
 * single-list constructor computes one volatility over all prices and leaves Period, FirstNumber,
 * LastPrice and percent-scaled sums for GetHighFreqHisVol to extend. GetLowFreqHisVol is stateless
 * and hands OHLC lists to the chosen estimator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELLAFEN.CalculateManager
{
    /// <summary>
    /// 已实现波动率估计器（又称 Realized Volatility 或高频波动率，
    /// 在期权定价、风险管理中常用于观察实际波动而非隐含波动）。
    /// 该类主要用于根据历史收盘价来估计年化的已实现波动率，包括简单滚动窗口法和
    /// 在线更新的方式。此外，若价格数据包含开高低等字段，可使用其他方法
    /// （如 Parkinson、Garman-Klass 等）进行已实现波动率计算。
    /// </summary>
    public class RealizedVolCalculator
    {
        /// <summary>
        /// 最近一次输入的价格，用于对下一次的对数收益率进行计算
        /// </summary>
        protected double LastPrice { get; set; }

        /// <summary>
        /// 当前累计的对数收益率总和
        /// </summary>
        protected double Sum { get; set; }

        /// <summary>
        /// 当前累计的对数收益率平方和
        /// </summary>
        protected double SquareSum { get; set; }

        /// <summary>
        /// 当前（在线增量方式）内部计数器，用于统计处理了多少个价格数据
        /// </summary>
        protected int Period { get; set; }

        /// <summary>
        /// 首次的价格（在两个数据的等价计算时使用）
        /// </summary>
        protected double FirstNumber { get; set; }

        /// <summary>
        /// 已实现的高频（Realized High-Freq）波动率结果
        /// </summary>
        protected double RealizedHighFreqVol { get; set; }

        /// <summary>
        /// 用于在线（Rolling）周期模式下（GetVols方法）记录多个窗口周期的收益率累计和
        /// </summary>
        protected List<double> SumList { get; set; }

        /// <summary>
        /// 与 <see cref="SumList"/> 对应，用于记录多个窗口周期的对数收益率平方和
        /// </summary>
        protected List<double> SquareSumList { get; set; }

        /// <summary>
        /// 在线模式下要统计多个窗口周期（时间窗口）
        /// </summary>
        protected List<int> Periods { get; set; }

        /// <summary>
        /// 每个窗口周期所对应的波动率序列
        /// </summary>
        public List<List<double>> Vols { get; set; }

        /// <summary>
        /// 存储各窗口周期累积的收益率以便滚动时移除
        /// </summary>
        public List<Queue<double>> Caches { get; set; }

        /// <summary>
        /// 构造函数：在构造时直接给定整体价格列表和一个或多个窗口周期，
        /// 它会先对整个序列做一次批量计算，然后记录起来，
        /// 也可在此基础上使用后续的在线更新方法。
        /// </summary>
        /// <param name="prices">输入的价格列表</param>
        /// <param name="periods">要统计的多个窗口周期</param>
        public RealizedVolCalculator(List<double> prices, List<int> periods)
        {
            // Each pass of the loop below adds exactly one entry to SumList, SquareSumList, Caches
            // and Vols, so index i in all four always refers to Periods[i].
            this.Periods = periods;
            SumList = new List<double>();
            SquareSumList = new List<double>();
            Vols = new List<List<double>>();
            Caches = new List<Queue<double>>();

            for (int i = 0; i < Periods.Count; i++)
            {
                int p = Periods[i];
                // Windows of length 1 or less are rejected because coef1 = 1/(p−1) would divide by
                // zero. Without prices LastPrice stays 0, so GetVols treats its first price as a
                // starting point only.
                if (prices == null || prices.Count < 1 || p <= 1)
                {
                    // LastPrice is one field shared by all windows, so every pass overwrites it
                    // with the same value; with an empty Periods list it keeps its default 0.
                    LastPrice = (prices == null || prices.Count < 1) ? 0 : prices.Last();
                    SumList.Add(0);
                    SquareSumList.Add(0);
                    Caches.Add(new Queue<double>());
                    Vols.Add(new List<double>());
                }
                else if (prices.Count == 1)
                {
                    // A single price gives no return, so only the starting point for the next
                    // return is kept.
                    LastPrice = prices[0];
                    SumList.Add(0);
                    SquareSumList.Add(0);
                    Caches.Add(new Queue<double>());
                    Vols.Add(new List<double>());
                }
                else
                {
                    double d = 0;          // 当前收益率
                    double s = 0;          // 累计收益率 (∑r)
                    double sSq = 0;        // 累计平方收益率 (∑r²)
                    // coef1·Σr² − coef2·(Σr)² equals (Σr² − (Σr)²/p)/(p−1), the sample variance of
                    // p returns; for returns 0.01, 0.02, 0.03 and p = 3 that is (0.0014 −
                    // 0.0012)/2 = 0.0001, giving 0.01 before annualising.
                    double coef1 = 1.0 / (p - 1.0);
                    double coef2 = coef1 / p;
                    double annual = Math.Sqrt(365);
                    int count = 0;

                    var cache = new Queue<double>();
                    var localVols = new List<double>();

                    // For p = 3 and five prices (returns r1..r4), the window r1..r3 is measured at
                    // j = 3 and r2..r4 at j = 4, so localVols holds prices.Count − p values.
                    for (int j = 1; j < prices.Count; j++)
                    {
                        // 计算当前对数收益率并加到累计值中
                        d = Math.Log(prices[j] / prices[j - 1]);
                        cache.Enqueue(d);
                        s += d;
                        sSq += d * d;
                        count++;

                        // 保证窗口大小不超过 p
                        if (cache.Count > p)
                        {
                            // The queue keeps the latest p returns, while s and sSq drop back to p
                            // − 1 returns after each measured window.
                            cache.Dequeue();
                        }

                        // 当可以得出完整窗口波动率时，在列表中记录
                        if (count >= p)
                        {
                            // Math.Max keeps a slightly negative rounding result from becoming NaN
                            // under Math.Sqrt.
                            localVols.Add(Math.Sqrt(Math.Max(0, coef1 * sSq - coef2 * s * s)) * annual);
                            // 从累计值中移出最左端窗口的一个数据
                            d = Math.Log(prices[j - p + 1] / prices[j - p]);
                            s -= d;
                            sSq -= d * d;
                            count--;
                        }
                    }

                    // Hands GetVols sums over the last p − 1 returns and a queue of up to p
                    // returns; GetVols relies on this difference of one.
                    LastPrice = prices.Last();
                    Caches.Add(cache);
                    SumList.Add(s);
                    SquareSumList.Add(sSq);
                    Vols.Add(localVols);
                }
            }
        }

        /// <summary>
        /// 构造函数：将全量价格直接一次性计算已实现波动率，
        /// 然后记录以备调用 <see cref="GetHighFreqHisVol(double)" />
        /// 来在线更新。
        /// </summary>
        /// <param name="prices">输入的整体价格列表</param>
        public RealizedVolCalculator(List<double> prices)
        {
            // Leaving Period at 0 makes the first GetHighFreqHisVol call record its price as
            // FirstNumber.
            if (prices == null || prices.Count < 1)
            {
                LastPrice = 0;
                Sum = 0;
                SquareSum = 0;
                RealizedHighFreqVol = 0;
                Period = 0;
            }
            else
            {
                if (prices.Count == 1)
                {
                    FirstNumber = prices[0];
                    LastPrice = prices[0];
                    Period = 1;
                    Sum = 0;
                    SquareSum = 0;
                    RealizedHighFreqVol = 0;
                }
                else
                {
                    FirstNumber = prices[0];
                    Period = prices.Count;

                    double d = 0;
                    // 对应公式中的 c1, c2, annual
                    double c1 = 1.0 / (Period - 2);
                    double c2 = c1 / (Period - 1);
                    double annual = Math.Sqrt(365);

                    for (int i = 1; i < prices.Count; i++)
                    {
                        d = Math.Log(prices[i] / prices[i - 1]);
                        Sum += d;
                        SquareSum += d * d;
                    }
                    // This starting value is in log units and annualised by √365, whereas values
                    // later returned by GetHighFreqHisVol are in percent and not annualised.
                    RealizedHighFreqVol = Math.Sqrt(c1 * SquareSum - c2 * Sum * Sum) * annual;
                    // Scaling the sums to percent units lets later updates add 100 × log returns
                    // to them.
                    Sum *= 100;
                    SquareSum *= 100 * 100;
                    LastPrice = prices[Period - 1];
                }
            }
        }

        /// <summary>
        /// 静态工具方法：处理标准格式数据，一次性根据 OHLC 计算 "低频" 已实现波动率。
        /// [low freq] → open, close, high, low
        /// </summary>
        /// <param name="open">开盘价序列</param>
        /// <param name="close">收盘价序列</param>
        /// <param name="high">最高价序列</param>
        /// <param name="low">最低价序列</param>
        /// <param name="period">窗口周期</param>
        /// <param name="estimatorType">使用的估计器类型</param>
        /// <param name="tradingDays">年化折算所用交易日数量（默认为 365）</param>
        /// <returns>返回计算结果列表</returns>
        public static List<double> GetLowFreqHisVol(
            List<double> open, List<double> close,
            List<double> high, List<double> low,
            int period,
            LFHVEstimator estimatorType = LFHVEstimator.CC,
            int tradingDays = 365)
        {
            IRealizedVol est;
            // Any enum value not listed falls back to the CC estimator.
            switch (estimatorType)
            {
                case LFHVEstimator.CC:
                    est = new CCHVEstimator(); break;
                case LFHVEstimator.PARKINSON:
                    est = new ParkinsonHVEstimator(); break;
                case LFHVEstimator.GARMAN_KLASS:
                    est = new GarmanKlassHVEstimator(); break;
                case LFHVEstimator.ROGERS_SATCHELL:
                    est = new RogersSatchellHVEstimator(); break;
                case LFHVEstimator.GK_YANG_ZHANG:
                    est = new VolatilityEstimators.GarmanKlassOvernightHVEstimator(); break;
                case LFHVEstimator.YANG_ZHANG:
                    est = new YangZhangHVEstimator(); break;
                default:
                    est = new CCHVEstimator(); break;
            }

            // All inputs, including tradingDays, go unchanged to the estimator, and its list is
            // returned as is.
            return est.CalcRV(open, close, high, low, period, tradingDays);
        }

        /// <summary>
        /// 在线更新一次价格并返回对应的已实现波动率。
        /// </summary>
        /// <param name="price">当前价格</param>
        /// <returns>在线计算的已实现波动率</returns>
        public double GetHighFreqHisVol(double price)
        {
            // A non-positive price returns 0 and leaves every field unchanged.
            if (price <= 0)
            {
                return 0;
            }
            else
            {
                // The first two prices only set up state and return 0; FirstNumber is written only
                // for the very first price.
                if (Period <= 1)
                {
                    if (Period == 0)
                    {
                        FirstNumber = price;
                    }
                    Period++;
                    LastPrice = price;
                    return 0;
                }
                else
                {
                    // With the third price there are two returns; for 100, 110, 99, r1 ≈ 9.531 and
                    // r2 ≈ −10.536, each about 10.03 from the mean, giving √(2 × 100.67) ≈ 14.19.
                    if (Period == 2)
                    {
                        // 只有两个数据时的等价计算
                        double antl = 1;
                        double r1 = 100 * Math.Log(LastPrice / FirstNumber);
                        double r2 = 100 * Math.Log(price / LastPrice);
                        double mean = (r1 + r2) / 2.0;
                        RealizedHighFreqVol =
                            Math.Sqrt(
                                (r1 - mean) * (r1 - mean)
                              + (r2 - mean) * (r2 - mean)
                            );
                        RealizedHighFreqVol *= antl;
                        // Seeds the percent-scaled sums for the general branch, and Period becomes
                        // 3 to match three prices seen.
                        Sum = r1 + r2;
                        SquareSum = r1 * r1 + r2 * r2;
                        Period++;
                        LastPrice = price;
                        return RealizedHighFreqVol;
                    }
                    else
                    {
                        // After the increment Period counts prices including this one; at the
                        // fourth price Period = 4, n = 3 returns, c1 = 1/2 and c2 = 1/6.
                        Period++;
                        double d = 0;
                        // 与公式中 c1, c2, annual 一致
                        double c1 = 1.0 / (Period - 2);
                        double c2 = c1 / (Period - 1);
                        // The result from this branch is left unannualised.
                        double annual = 1;

                        // The return is in percent (100 × log), the same scale as the two-return
                        // branch. Sum and SquareSum from the list constructor are rescaled to percent.
                        d = 100 * Math.Log(price / LastPrice);
                        Sum += d;
                        SquareSum += d * d;
                        RealizedHighFreqVol = Math.Sqrt(c1 * SquareSum - c2 * Sum * Sum) * annual;
                        LastPrice = price;
                        return RealizedHighFreqVol;
                    }
                }
            }
        }

        /// <summary>
        /// 当有新的价格输入时，进行滚动窗口的在线波动率计算。
        /// 每进来一个价格都会更新内部累计量，
        /// 并依据多个窗口周期要求（<see cref="Periods"/>）
        /// 更新对应的波动率序列 <see cref="Vols"/>。
        /// 
        /// 主要思路：
        /// 1) 先计算当期对数收益率 d = ln(newPrice / LastPrice)，
        /// 2) 将其加入并更新累计量 <see cref="SumList"/> 以及平方和 <see cref="SquareSumList"/>，
        /// 3) 根据窗口周期 p，在队列中剔除最早数据，再更新年化波动率。
        /// </summary>
        /// <param name="newPrice">新的价格来临</param>
        /// <returns>更新后的各窗口周期的波动率序列</returns>
        public List<List<double>> GetVols(double newPrice)
        {
            // 若上一次的价格不可用，此时无法进行完整计算
            if (LastPrice <= 0)
            {
                // The first usable price after construction (LastPrice still 0) gives no return
                // and only becomes the base for the next one.
                LastPrice = newPrice;
                return Vols;
            }
            else
            {
                double annual = Math.Sqrt(365);
                for (int i = 0; i < Periods.Count; i++)
                {
                    double c1 = 1.0 / (Periods[i] - 1.0);
                    double c2 = c1 / Periods[i];
                    // The same return is used for every window; only the sums and queues differ
                    // per window.
                    double d = Math.Log(newPrice / LastPrice);

                    // 累加新的数据
                    SumList[i] += d;
                    SquareSumList[i] += d * d;
                    Caches[i].Enqueue(d);

                    // 如果窗口已超过，移除最早的数据
                    if (Caches[i].Count > Periods[i])
                    {
                        // Adding d to sums that held p − 1 returns and trimming the queue to p
                        // makes both cover the same p returns.
                        Caches[i].Dequeue();
                    }
                    // Windows of length 1 or less never record a value here, and others record
                    // only once their queue holds p returns.
                    if (Periods[i] > 1 && Caches[i].Count == Periods[i])
                    {
                        // 计算并记录本周期的波动率
                        Vols[i].Add(Math.Sqrt(Math.Max(0, c1 * SquareSumList[i]
                                             - c2 * SumList[i] * SumList[i]))
                                    * annual);
                        // Peek gives the oldest of the p returns just measured; subtracting it
                        // brings the sums back to p − 1 returns for the next price.
                        double dq = Caches[i].Peek();
                        SumList[i] -= dq;
                        SquareSumList[i] -= dq * dq;
                    }
                }
                LastPrice = newPrice; // 更新以便下次计算
                // Returns the Vols property itself, so a caller holding it sees values that later
                // calls append.
                return Vols;
            }
        }
    }
}
