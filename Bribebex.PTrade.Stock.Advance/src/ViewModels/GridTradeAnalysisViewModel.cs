/*
 * Loads one grid trade's daily records from a CSV file, rebuilds strategy and benchmark return
 * curves from them, and publishes return and risk metrics as bindable properties. OnOpened runs
 * the work on a background task. StartAnalysis reads and deduplicates the records.
 * StartAnalysisEffect fills each record's returns and drawdown and sets the return, profit, fare
 * and drawdown totals. StartCalculateRisk then derives Beta, Alpha, volatility, Sharpe and
 * Sortino. That order is required, because the risk step reads the DayReturn, BenchmarkDayReturn
 * and annualized returns written by the step before it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CsvHelper;
using CsvHelper.Configuration;
using QUABERIX.Core;
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    ///     网格交易分析
    /// </summary>
    public class GridTradeAnalysisViewModel : Plugin
    {
        /// <summary>
        /// Must be set before OnOpened, since its account, credit flag, trade id and codes drive
        /// both the file path and the quote lookup.
        /// </summary>
        public GridTradeInfo TradeInfo { get; set; }

        public double TotalProfit
        {
            get { return GetValue(() => TotalProfit); }
            set { SetValue(() => TotalProfit, value); }
        }

        public double TotalFare
        {
            get { return GetValue(() => TotalFare); }
            set { SetValue(() => TotalFare, value); }
        }

        public double Return
        {
            get { return GetValue(() => Return); }
            set { SetValue(() => Return, value); }
        }

        public double AnnualizedReturn
        {
            get { return GetValue(() => AnnualizedReturn); }
            set { SetValue(() => AnnualizedReturn, value); }
        }

        public double BenchmarkReturn
        {
            get { return GetValue(() => BenchmarkReturn); }
            set { SetValue(() => BenchmarkReturn, value); }
        }

        public double BenchmarkAnnualizedReturn
        {
            get { return GetValue(() => BenchmarkAnnualizedReturn); }
            set { SetValue(() => BenchmarkAnnualizedReturn, value); }
        }

        public double MDD
        {
            get { return GetValue(() => MDD); }
            set { SetValue(() => MDD, value); }
        }

        public double Volatility
        {
            get { return GetValue(() => Volatility); }
            set { SetValue(() => Volatility, value); }
        }

        public double Alpha
        {
            get { return GetValue(() => Alpha); }
            set { SetValue(() => Alpha, value); }
        }

        public double Beta
        {
            get { return GetValue(() => Beta); }
            set { SetValue(() => Beta, value); }
        }

        public double SharpRatio
        {
            get { return GetValue(() => SharpRatio); }
            set { SetValue(() => SharpRatio, value); }
        }

        public double SortinoRatio
        {
            get { return GetValue(() => SortinoRatio); }
            set { SetValue(() => SortinoRatio, value); }
        }

        public IEnumerable<AnalysisRecord> Records
        {
            get { return GetValue(() => Records); }
            set { SetValue(() => Records, value); }
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // IsIdle stays false while the task runs; the continuation restores it whatever the
            // outcome, and on a fault shows the first inner exception's message.
            IsIdle = false;
            Task.Run(() =>
                {
                    var records = StartAnalysis();
                    // A null result means the CSV file was not found; null and empty both end as
                    // the "no results" error shown by the continuation.
                    if (records == null || records.Count() <= 0)
                    {
                        throw new Exception("没有分析结果");
                    }

                    StartAnalysisEffect(records);
                    StartCalculateRisk(records);
                    Records = records;
                })
                .ContinueWith(t =>
                {
                    IsIdle = true;
                    if (t.Status == TaskStatus.Faulted)
                    {
                        MessageBox.Error(t.Exception.InnerExceptions[0].Message, "网格交易");
                    }
                });
        }

        private IEnumerable<AnalysisRecord> StartAnalysis()
        {
            var configuration = new CsvConfiguration(CultureInfo.InvariantCulture);
            // Credit trades are read from folder '7', others from '0'; e.g. account A, non-credit,
            // trade T gives Data\A\交易\0\T.csv, relative to the current directory.
            var potype = TradeInfo.Parameter.IsCredit ? '7' : '0';
            var path = string.Format(@"Data\{0}\交易\{1}\{2}.csv", TradeInfo.FundAccount, potype, TradeInfo.TradeId);
            if (!File.Exists(path))
            {
                return null;
            }
            using (var sr = new StreamReader(path))
            using (var csv = new CsvReader(sr, configuration))
            {
                // DistinctBy keeps the first row for each InitDate, so every date is compounded
                // and averaged once; file order is kept, and later steps treat the first row as
                // the start and the last as the end.
                var records = csv.GetRecords<AnalysisRecord>()
                    .DistinctBy(r => r.InitDate)
                    .ToList();

                return records;
            }
        }

        private void StartAnalysisEffect(IEnumerable<AnalysisRecord> records)
        {
            // The date gets four extra digits, so 20240105 becomes 202401050000, and the end adds
            // 2000 to those digits.
            var beginDate = records.First().InitDate*10000L;
            var endDate = records.Last().InitDate*10000L + 2000;

            var klines = QuoteHelper.GetKlineByRange(TradeInfo.TradeCode, TradeInfo.MarketCode
                , beginDate, endDate, KLinePeriod.DayLine);
            if (klines == null)
            {
                throw new Exception("无法获取基准行情");
            }

            // Keys use the yyyyMMdd text so they match InitDate.ToString(); ToDictionary throws if
            // two klines share a date.
            var klineDict = klines.ToDictionary(kline => kline.DateTime.ToString("yyyyMMdd"), kline => kline);

            var total = 1d;
            var maxTotal = 1d;
            var benchmarkTotal = 1d;
            foreach (var record in records)
            {
                KLineInfo kline;
                // With no kline for the date, BenchmarkDayReturn keeps whatever value the record
                // already held.
                if (klineDict.TryGetValue(record.InitDate.ToString(), out kline))
                {
                    record.BenchmarkDayReturn = (double) (kline.ClosePrice/kline.PreClosePrice - 1);
                }

                // Compounded; day returns 0.01 then -0.02 give 1.01*0.98 = 0.9898, so
                // BenchmarkReturn is -0.0102.
                benchmarkTotal *= 1 + record.BenchmarkDayReturn;
                record.BenchmarkReturn = benchmarkTotal - 1;

                // 对比持仓
                var count = 0;

                // count is the part of the position held through the whole day, taken only when
                // the opening and closing holdings have the same sign: begin 1000, end 600 gives
                // 600; begin -500, end -800 gives -500; anything else leaves 0.
                if (record.BeginHoldAmount > 0 && record.EndHoldAmount > 0)
                {
                    count = Math.Min(record.BeginHoldAmount, record.EndHoldAmount);
                }
                else if (record.BeginHoldAmount < 0 && record.EndHoldAmount < 0)
                {
                    count = Math.Max(record.BeginHoldAmount, record.EndHoldAmount);
                }

                var holdReturn = 0d;
                // 期初持仓对比数量
                if (record.BeginHoldAmount != 0)
                {
                    // The benchmark move applied to the held share of the opening balance, e.g.
                    // 600/1000 * 10000 * 0.01 = 60; otherReturn is whatever remains of Profit.
                    holdReturn = (double) count/record.BeginHoldAmount*record.BeginHoldBalance*
                                 record.BenchmarkDayReturn;
                }

                // 其他操作
                var otherReturn = record.Profit - holdReturn;

                // The day is split between held and other profit by absolute size; if both are
                // zero, weight stays 1.
                var sum = Math.Abs(holdReturn) + Math.Abs(otherReturn);
                var dayReturn = 1d;
                var weight = 1d;

                if (sum > 0)
                {
                    weight = Math.Abs(holdReturn)/sum;
                }

                // 对比持仓收益
                if (count > 0)
                {
                    // A long overlap earns the weighted benchmark move and a short one its
                    // negation, e.g. 0.01 * 0.6 gives a factor of 1.006 or 0.994.
                    dayReturn *= 1 + record.BenchmarkDayReturn*weight;
                }
                else if (count < 0)
                {
                    dayReturn *= 1 - record.BenchmarkDayReturn*weight;
                }

                // 其他收益
                var avgBalance = (record.BuyBusinessBalance + record.SellBusinessBalance)/2;
                // Other profit counts only when there was turnover, as a return on the mean of buy
                // and sell turnover, e.g. otherWeight 0.4, otherReturn 40, avgBalance 8000 gives a
                // factor of 1.002.
                if (avgBalance.DoubleGreaterThan(0))
                {
                    var otherWeight = 1d;

                    if (sum > 0)
                    {
                        otherWeight = Math.Abs(otherReturn)/sum;
                    }

                    dayReturn *= otherWeight*otherReturn/avgBalance + 1;
                }

                record.DayReturn = dayReturn - 1;

                total *= 1 + record.DayReturn;
                record.Return = total - 1;

                if (total > maxTotal)
                    maxTotal = total;

                // Drawdown from the running peak: peak 1.10 and total 1.045 give 0.05.
                record.DD = (maxTotal - total)/maxTotal;

                // TotalProfit ends as the last record's HisProfit, TotalFare sums every Fare, and
                // MDD keeps the largest DD seen.
                TotalProfit = record.HisProfit;
                TotalFare += record.Fare;

                if (record.DD > MDD)
                    MDD = record.DD;
            }

            Return = total - 1;
            AnnualizedReturn = GetAnnualizedReturn(Return, records.Count());

            BenchmarkReturn = benchmarkTotal - 1;
            BenchmarkAnnualizedReturn = GetAnnualizedReturn(BenchmarkReturn, records.Count());
        }

        private double GetAnnualizedReturn(double ret, int count)
        {
            // Scales the compounded return to 250 trading days: 0.05 over 125 days gives 1.05^2 -
            // 1 = 0.1025.
            return Math.Pow(ret + 1, 250/(double) count) - 1;
        }

        private void StartCalculateRisk(IEnumerable<AnalysisRecord> records)
        {
            var count = records.Count();
            // Average would throw on an empty sequence, but OnOpened stops before this step when
            // there are no records.
            var dayReturnAver = records.Average(r => r.DayReturn);
            var benchmarkReturnAver = records.Average(r => r.BenchmarkDayReturn);

            // Alpha & Beta
            // Beta = Covar(dayReturn,benchmarkDayReturn)/Var(benchmarkDayReturn)
            var sumCovar = 0d;
            var sumBenchmarkVar = 0d;
            var sumVar = 0d;
            var sumBelow = 0d;
            foreach (var record in records)
            {
                // Raw sums of products; the record count cancels in the Beta ratio and is divided
                // out for volatility and downside deviation.
                sumCovar += (record.DayReturn - dayReturnAver)*(record.BenchmarkDayReturn - benchmarkReturnAver);
                sumBenchmarkVar += (record.BenchmarkDayReturn - benchmarkReturnAver)*
                                   (record.BenchmarkDayReturn - benchmarkReturnAver);
                // Volatility & Sharp
                // Volatility = Sqrt(Var(dayReturn)*250)
                sumVar += (record.DayReturn - dayReturnAver)*
                          (record.DayReturn - dayReturnAver);

                // Sortino
                if (record.DayReturn < 0.03/250)
                {
                    // Only days below the daily share of 0.03 count towards the downside deviation;
                    // 0.03 is the same annual rate used as the risk-free rate below.
                    sumBelow += (record.DayReturn - 0.03/250)*(record.DayReturn - 0.03/250);
                }
            }

            // Beta is the covariance over the benchmark variance; Alpha compares annualized excess
            // returns over the same 0.03 rate. With zero benchmark variance, both keep their
            // previous values.
            if (sumBenchmarkVar != 0)
            {
                Beta = sumCovar/sumBenchmarkVar;
                Alpha = AnnualizedReturn - 0.03 - Beta*(BenchmarkAnnualizedReturn - 0.03);
            }

            // 无风险利率
            if (sumVar != 0)
            {
                // Population variance times 250, then the square root; sumVar 0.01 over 100 days
                // gives sqrt(0.025) ≈ 0.158.
                Volatility = Math.Sqrt(sumVar*250/count);
                SharpRatio = (AnnualizedReturn - 0.03)/Volatility;
            }

            if (sumBelow != 0)
            {
                // The same excess return divided by the annualized downside deviation, computed
                // the same way as Volatility.
                SortinoRatio = (AnnualizedReturn - 0.03)/Math.Sqrt(sumBelow*250/count);
            }
        }
    }
}
