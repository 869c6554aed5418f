/*
 * Streams a live strategy's intraday performance into a trend chart and a two-row return summary.
 * A trade id arrives through the event aggregator in PubTradeIdChanged, which resets the shared
 * offset, the point lists and the summary. When the chart reports that it is initialized,
 * ChartComplete adds the two line series and fires the one-shot timer at once. Each timer tick
 * pages through QueryTradeResult from StateTimeUpdateTick, keeps only today's points, hands
 * drawing to the UI thread and then re-arms itself for a minute later. IsIdle keeps a tick from
 * running while another load is in progress, and OnOpened creates the timer dormant, so nothing
 * polls before the view opens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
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
using System.Windows.Media;
using System.Windows.Ink;
using QUABERIX.Core;
using ICSharpCode.AvalonEdit;
using QUABERIX.Component.BackTesting;
using Bribebex.PBOXFAST.Infrastructure.Models;


using ResultModel = Bribebex.PTrade.SmartInvest.ResultModel;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("StrategyMallDetailChartViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StrategyMallDetailChartViewModel : Plugin
    {
        /// <summary>
        /// Found by name in OnOpened. ChartComplete is hooked only when the chart was found, and
        /// PubTradeIdChanged checks it for null before reloading.
        /// </summary>
        private QUABERIX.Component.Quote.QuaberixQuoteTrendChart DetailChart;
        /// <summary>
        /// Accumulated points for the two series. They are cleared only when the trade id changes,
        /// so each tick adds to what earlier ticks collected.
        /// </summary>
        private List<KeyValuePair<DateTime, double>> StrategyTradeResultList;
        private List<KeyValuePair<DateTime, double>> MarketIndexChartResultList;
        /// <summary>
        /// 策略结果列表
        /// </summary>
        private List<StrategyDetailInfo> StrategyDetailList;

        /// <summary>
        /// Null until the first trade message arrives; while it is null, every tick only re-arms
        /// the timer.
        /// </summary>
        private string TradeID = null;
        private Timer TimerUpdateQ;
        /// <summary>
        /// Offset of the next record to request. Each page's count advances it, and a new trade id
        /// or a chart init resets it to 0, so the next query starts from the first record.
        /// </summary>
        private int StateTimeUpdateTick = 0;


        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrategyMallDetailChartViewModel()
            : base()
        {
            StrategyTradeResultList = new List<KeyValuePair<DateTime, double>>();
            MarketIndexChartResultList = new List<KeyValuePair<DateTime, double>>();
            StrategyDetailList = new List<StrategyDetailInfo>();
        }

        public ObservableCollection<ResultModel> ResultCollection
        {
            get { return GetValue(() => ResultCollection); }
            set { SetValue(() => ResultCollection, value); }
        }

        #region 定时查询

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartTimerUpdateQueryQ(int dueTime = 60000)
        {
            // One-shot scheduling: with the period set to Infinite, the callback runs once per
            // Change call, so every tick must re-arm the timer. A dueTime of -1 (Timeout.Infinite)
            // stops it and 0 fires it at once. Before OnOpened creates the timer, the ?. makes
            // this call do nothing.
            TimerUpdateQ?.Change(dueTime, Timeout.Infinite);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TimerUpdateQuoteValue(object state)
        {
            // Runs on a thread-pool thread. A tick that finds no trade id, or finds another load
            // in progress, only re-arms for the next minute.
            if (TradeID == null || !IsIdle)
            {
                StartTimerUpdateQueryQ();
                return;
            }

            IsIdle = false;

            bool hasNewData = false;
            // Pages until the API reports an error, returns no result block or returns an empty
            // page. A page's count also says how many array entries to read.
            while (true)
            {
                QuantizationApiResult<QuantizationTradeResultInfos> ret = QuantizationStatic.GetApi().QueryTradeResult(TradeID, StateTimeUpdateTick);
                if (ret.ErrorNo != 0 || ret.Result.result == null)
                {
                    break;
                }
                int count = ret.Result.count;
                if (count <= 0)
                {
                    break;
                }
                // The offset is advanced before parsing, so a page whose arrays throw below is not
                // requested again.
                StateTimeUpdateTick += count;
                hasNewData = true;

                

                try
                {
                    var signal = ret.Result.result.benchmark.time;

                    var open = ret.Result.result.benchmark.value;
                    var close = ret.Result.result.overallReturn.value;                   

                    for (int i = 0; i < count; i++)
                    {
                        DateTime UpdateDataTime = new DateTime(1900, 1, 1);
                        // Times are milliseconds counted from the 1900 base date in the line
                        // above. For example, 86,400,000 becomes 86,400 seconds, one day after the
                        // base. A null entry maps to the base itself.
                        UpdateDataTime = UpdateDataTime.AddSeconds((signal[i] == null ? 0 : (double)signal[i]) / 1000.0);
                        // Only points from midnight today onward are kept. Older records still
                        // advance the offset but are dropped, and null values are stored as 0.
                        if (UpdateDataTime >= DateTime.Today)
                        {

                            StrategyTradeResultList.Add(new KeyValuePair<DateTime, double>(UpdateDataTime, (open[i] == null ? 0 : (double)open[i])));
                            MarketIndexChartResultList.Add(new KeyValuePair<DateTime, double>(UpdateDataTime, (close[i] == null ? 0 : (double)close[i])));
                        }
                        
                    }
                }
                catch
                {
                    break;
                }
            }

            if (hasNewData)
            {
                // The chart and the summary are UI objects, so binding is marshalled to the UI
                // thread; a poll that found nothing skips it.
                Execute.OnUIThread(() => { BindStrategyTradeResultData(); });
            }

            IsIdle = true;
            StartTimerUpdateQueryQ();
        }

        /// <summary>
        /// 开始策略绩效事件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ChartComplete(object sender, EventArgs e)
        {
            // These series names are the keys that BindStrategyTradeResultData appends to, so both
            // places must use the same text.
            DetailChart.AddPercentLineSeries(0, "策略绩效", System.Windows.Media.Colors.Red); // 策略绩效
            DetailChart.AddPercentLineSeries(0, "大盘指数", System.Windows.Media.Colors.Orange); // 大盘指数

            // Restarts from the first record and fires the timer immediately instead of waiting a
            // minute.
            StateTimeUpdateTick = 0;
            StartTimerUpdateQueryQ(0);
        }

        /// <summary>
        /// 初始化收益结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateResultCollection(string s1 = null, string s2 = null)
        {
            // Always rebuilds exactly two rows, with s2 filling the first row and s1 the second. A
            // null argument shows the DefaultNull placeholder, so a call with no arguments gives
            // two placeholder rows.
            if (ResultCollection == null)
            {
                ResultCollection = new ObservableCollection<ResultModel>();
            }
            ResultCollection.Clear();

            if (s2 != null)
            {
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().StrategyReturn1, s2, true));
            }
            else
            {
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().StrategyReturn1, ResourceUtil.GetReourceClass<ViewResource>().DefaultNull, true));
            }


            if (s1 != null)
            {
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().StrategyReturn2, s1, true));
            }
            else
            {
                ResultCollection.Add(new ResultModel(ResourceUtil.GetReourceClass<ViewResource>().StrategyReturn2, ResourceUtil.GetReourceClass<ViewResource>().DefaultNull, true));
            }



        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BindStrategyTradeResultData()
        {
            // Both lists must be non-empty, so a cleared state draws nothing and leaves the
            // summary untouched.
            if (MarketIndexChartResultList.Count > 0 && StrategyTradeResultList.Count > 0)
            {
                DetailChart.AppendValue("策略绩效", MarketIndexChartResultList);
                DetailChart.AppendValue("大盘指数", StrategyTradeResultList);

                // Shows the latest value of each list in the "P" percent format; for example,
                // 0.0523 shows as about 5.23%, with the exact form depending on culture.
                UpdateResultCollection(StrategyTradeResultList[StrategyTradeResultList.Count - 1].Value.ToString("P"), MarketIndexChartResultList[MarketIndexChartResultList.Count - 1].Value.ToString("P"));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PubTradeIdChanged(StrategyMallTradeMessage message)
        {
            // A repeated id is ignored, so an identical message does not reset the chart.
            if (message.TradeId != TradeID)
            {
                TradeID = message.TradeId;

                StateTimeUpdateTick = 0;

                StrategyTradeResultList.Clear();
                MarketIndexChartResultList.Clear();

                UpdateResultCollection();

                // An empty or null id clears the view and stops polling with Infinite.
                // BindStrategyTradeResultData draws nothing here because both lists were just
                // emptied.
                if (string.IsNullOrEmpty(TradeID))
                {
                    Execute.OnUIThread(() => BindStrategyTradeResultData());                   
                     

                    StartTimerUpdateQueryQ(-1);
                    return;
                }
                if (DetailChart != null)
                {
                    // Reloads the chart and points it at the fixed index code. This method does
                    // not re-arm the timer; polling for the new id resumes through ChartComplete
                    // when ChartInitComplete fires, or at the next tick already scheduled.
                    Execute.OnUIThread(() =>
                    {
                        DetailChart.ReloadChart(false); // 重载   
                        var stockCodeKey = new QuoteCode(BaseConstants.IndexChartCode, BaseConstants.IndexChartMarketId); // 暂定指数用       
                        this.DetailChart.StockCodeKey = stockCodeKey;
                    });
                }               

            }
        }
        #endregion

        #region 视图加载完毕事件

        /// <summary>
        /// 视图加载完毕
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            UpdateResultCollection();

            if (TimerUpdateQ == null)
            {
                // Created with both the due time and the period set to Infinite, so it stays idle
                // until ChartComplete or a tick calls Change.
                TimerUpdateQ = new Timer(TimerUpdateQuoteValue, null, Timeout.Infinite, Timeout.Infinite);
            }            

                      
            DetailChart = VisualTreeOper.FindFirstVisualChild<QUABERIX.Component.Quote.QuaberixQuoteTrendChart>(View, SR.chartControl);
            if (DetailChart != null)
            {
                DetailChart.ChartInitComplete += ChartComplete;
            }

            // Trade ids reach this view model only through this subscription.
            Bribebex.WPF.Core.IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyMallTradeMessage>>().Subscribe(PubTradeIdChanged);
        }

        #endregion


    }
}
