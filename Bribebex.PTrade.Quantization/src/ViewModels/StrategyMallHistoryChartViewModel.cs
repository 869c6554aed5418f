/*
 * Loads a strategy run's full return history and risk statistics for a chart and a summary list.
 * OnOpened starts QueryTraderData on a background task, which pages through QueryTradeStat by
 * offset. It keeps the latest page's statistics in GetStat and turns pages of two or more points
 * into ReturnChartRecord entries. When that yields fewer than two records, it pages through
 * QueryTradeResult as well. The results are then pushed to ResultCollection and Records on the UI
 * thread, and IsIdle stays false for the whole load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using System.Collections.ObjectModel;
using QUABERIX.Engine.BackTesting;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Quantization.HttpRequest;
using QUABERIX.Component.Quote;
using QUABERIX.Common.Models;
using System.Windows.Ink;
using QUABERIX.Core;
using ICSharpCode.AvalonEdit;
using QUABERIX.Component.BackTesting;
using Bribebex.PBOXFAST.Infrastructure.Models;

using ResultModel = Bribebex.PTrade.SmartInvest.ResultModel;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("StrategyMallHistoryChartViewModel", typeof(IPlugin))]
    public class StrategyMallHistoryChartViewModel : Plugin
    {
        /// <summary>
        /// Grows across pages. Each load starts from a new list, so records from an earlier load
        /// are not appended to.
        /// </summary>
        private List<ReturnChartRecord> DetailList;

        /// <summary>
        /// Statistics block of the most recent non-empty page. UpdateResultCollection reads the
        /// last entry of each of its series for the summary.
        /// </summary>
        private TradeStat GetStat;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrategyMallHistoryChartViewModel()
            : base()
        {
            DetailList = new List<ReturnChartRecord>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            QueryTraderTask();
        }

        public ObservableCollection<ResultModel> ResultCollection
        {
            get { return GetValue(() => ResultCollection); }
            set { SetValue(() => ResultCollection, value); }
        }

        /// <summary>
        /// Must be set before the view opens, since OnOpened starts the load with this id at once.
        /// </summary>
        public string TradeID
        {
            get { return GetValue(() => TradeID); }
            set { SetValue(() => TradeID, value); }
        }
        /// <summary>
        /// Bound chart data; BindStrategyTradeResultData assigns the whole DetailList reference to
        /// it.
        /// </summary>
        public IEnumerable<ReturnChartRecord> Records
        {
            get { return GetValue(() => Records); }
            set { SetValue(() => Records, value); }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryTraderTask()
        {
            // Marks the view busy before the background load starts; QueryTraderData sets it back
            // when it finishes.
            IsIdle = false;
            Task.Run(() => QueryTraderData());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateResultCollection()
        {
            if (ResultCollection == null)
            {
                ResultCollection = new ObservableCollection<ResultModel>();
            }
            ResultCollection.Clear();
            // The return rows use the newest record; for example, a StragegyReturn of 0.125
            // formats with "P" as about 12.50%.
            if (DetailList != null && DetailList.Count > 0)
            {
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().StrategyReturn1, DetailList.LastOrDefault().StragegyReturn.ToString("P"), true));
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().StrategyReturn2, DetailList.LastOrDefault().BenchmarkReturn.ToString("P"), true));
            }
            else
            {
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().StrategyReturn1, ResourceUtil.GetReourceClass<ViewResource>().DefaultNull, true));
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().StrategyReturn2, ResourceUtil.GetReourceClass<ViewResource>().DefaultNull, true));
            }

            // All five metrics are read at the last index of the sortino time series, so every
            // other series must have at least that many entries. A null value passes through ?. as
            // null text, and "0.##" prints 1.2345 as 1.23 and 2.0 as 2.
            if (GetStat != null && GetStat.sortino.time.Count() > 0)
            {
                int StatCount = GetStat.sortino.time.Count();

                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().HistoryIndexSortino, GetStat.sortino.value[StatCount - 1]?.ToString("0.##"), true));
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().HistoryIndexSharpe, GetStat.sharpe.value[StatCount - 1]?.ToString("0.##"), true));
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().HistoryIndexAlpha, GetStat.alpha.value[StatCount - 1]?.ToString("0.##"), true));
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().HistoryIndexBeta, GetStat.beta.value[StatCount - 1]?.ToString("0.##"), true));
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().HistoryIndexDrawDown, GetStat.max_drawdown.value[StatCount - 1]?.ToString("P"), true));
            }
            else
            {
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().HistoryIndexSortino, ResourceUtil.GetReourceClass<ViewResource>().DefaultNull, true));
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().HistoryIndexSharpe, ResourceUtil.GetReourceClass<ViewResource>().DefaultNull, true));
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().HistoryIndexAlpha, ResourceUtil.GetReourceClass<ViewResource>().DefaultNull, true));
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().HistoryIndexBeta, ResourceUtil.GetReourceClass<ViewResource>().DefaultNull, true));
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().HistoryIndexDrawDown, ResourceUtil.GetReourceClass<ViewResource>().DefaultNull, true));
            }
        }

        private void BindStrategyTradeResultData()
        {
            this.Records = DetailList;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryTraderData()
        {
            int st = 0;
            // A fresh list is created for each load, so the UI keeps showing the previous list
            // until the new one is bound.
            DetailList = new List<ReturnChartRecord>();
            // Any exception from the stat calls ends stat paging without a message, and the
            // fallback below still runs.
            try
            {
            while (true)
            {
                // st is the record offset. Each page advances it by its count, and the loop ends
                // on an error, a missing stat block or an empty page.
                var ret = QuantizationStatic.GetApi().QueryTradeStat(TradeID, st);
                if (ret.ErrorNo != 0 || ret.Result.stat == null)
                {
                    break;
                }
                int count = ret.Result.count;

                if (count <= 0)
                {
                    break;
                }
                // Overwritten on every page, so the summary reflects the final non-empty page.
                GetStat = ret.Result.stat;

                st += count;

                // A page with a single point adds no records, but it still advances the offset and
                // replaces GetStat.
                if (count >= 2)
                {
                    try
                    {
                        var signal = GetStat.benchmark_return.time;
                        var open = GetStat.benchmark_return.value;
                        var close = GetStat.algorithm_return.value;



                        for (int i = 0; i < count; i++)
                        {
                            ReturnChartRecord record = new ReturnChartRecord();
                            DateTime UpdateDataTime = new DateTime(1900, 1, 1);
                            // Millisecond times are counted from the 1900 base date. A null time
                            // maps to the base date, and a null return maps to 0.
                            UpdateDataTime = UpdateDataTime.AddSeconds((signal[i] == null ? 0 : (double)signal[i]) / 1000.0);
                            record.InitDate = UpdateDataTime;
                            record.BenchmarkReturn = (open[i] == null ? 0 : (double)open[i]);
                            record.StragegyReturn = (close[i] == null ? 0 : (double)close[i]);
                            DetailList.Add(record);

                        }
                    }
                    catch
                    {
                        // A page whose arrays cannot be read ends paging and keeps the records
                        // gathered so far.
                        break;
                    }
                }
            }
            }
            catch
            {
            }
            // Fewer than two stat records triggers the fallback to the trade result series.
            // Records already in DetailList are kept, and the fallback appends to them.
            if (DetailList.Count < 2)
            {
                int Details = 0;
                while (true)
                {
                    // Uses the same offset paging as the stat loop, with Details as the offset and
                    // the same three ways to stop.
                    var ret = QuantizationStatic.GetApi().QueryTradeResult(TradeID, Details);
                    if (ret.ErrorNo != 0 || ret.Result.result == null)
                    {
                        break;
                    }
                    int count = ret.Result.count;
                    if (count <= 0)
                    {
                        break;
                    }
                    Details += count;

                    try
                    {
                        var signal = ret.Result.result.benchmark.time;
                        var open = ret.Result.result.benchmark.value;
                        var close = ret.Result.result.overallReturn.value;



                        for (int i = 0; i < count; i++)
                        {
                            ReturnChartRecord record = new ReturnChartRecord();
                            DateTime UpdateDataTime = new DateTime(1900, 1, 1);
                            UpdateDataTime = UpdateDataTime.AddSeconds((signal[i] == null ? 0 : (double)signal[i]) / 1000.0);
                            record.InitDate = UpdateDataTime;
                            record.BenchmarkReturn = (open[i] == null ? 0 : (double)open[i]);
                            record.StragegyReturn = (close[i] == null ? 0 : (double)close[i]);
                            DetailList.Add(record);
                        }
                    }
                    catch
                    {
                        break;
                    }
                }
            }


            // The summary and the chart data are UI-bound, so both are set on the UI thread, the
            // summary first, both from the same DetailList.
            Execute.OnUIThread(() =>
            {
                UpdateResultCollection();
                BindStrategyTradeResultData();
            });

            
            IsIdle = true;

        }
    }

    /// <summary>
    /// One chart point. CsvHelper skips the two return properties when it maps this type, so only
    /// InitDate takes part in CSV mapping.
    /// </summary>
    public class ReturnChartRecord : BindableBase
    {
        public DateTime InitDate { get; set; }
        [CsvHelper.Configuration.Attributes.Ignore]
        public double StragegyReturn { get { return GetValue(() => StragegyReturn); } set { SetValue(() => StragegyReturn, value); } }
        [CsvHelper.Configuration.Attributes.Ignore]
        public double BenchmarkReturn { get { return GetValue(() => BenchmarkReturn); } set { SetValue(() => BenchmarkReturn, value); } }
    }
}
