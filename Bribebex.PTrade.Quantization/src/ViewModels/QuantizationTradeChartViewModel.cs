/*
 * Shows a chosen quantization trade's performance as a table of figures and a benchmark chart with
 * daily alpha, beta, Sharpe and Sortino lines, fetching the figures page by page from the
 * quantization API. Selecting a trade over the event aggregator records its id and fires a
 * one-shot thread-pool timer. The timer callback pages through the trade statistics into a shared
 * ResultMessage, then marshals to the UI thread to rebuild the table and chart, and re-arms itself
 * for an hour later. IsIdle is the busy flag shared by the timer callback and the send-data
 * handler, so a table refresh never reads the details while a fetch is filling them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.BackTesting;
using QUABERIX.Engine.BackTesting;
using Bribebex.PTrade.Quantization;
using Timer = System.Threading.Timer;

using ResultModel = Bribebex.PTrade.SmartInvest.ResultModel;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 量化交易图表页
    /// </summary>
    [Export("QuantizationTradeChartViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuantizationTradeChartViewModel : Bribebex.PTrade.Core.Plugin
    {
        /// <summary>
        /// 绩效图表
        /// </summary>
        private QuaberixStrategyBenchmarkChart m_StrategyBenchmarkChart;

        /// <summary>
        /// 绩效结果
        /// </summary>
        private QUABERIX.Engine.BackTesting.ResultMessage m_ResultMessage;

        /// <summary>
        /// 当前选中日期的交易详情
        /// </summary>
        private StrategyDetailInfo m_SelectedStrategyDetailInfo;

        /// <summary>
        /// 策略Id
        /// </summary>
        private string m_TradeId;
        /// <summary>
        /// 策略名称
        /// </summary>
        private string m_TradeName;

        /// <summary>
        /// 基准收益
        /// </summary>
        private string m_BenchMark = null;

        /// <summary>
        /// 策略收益
        /// </summary>
        private string m_OverallReturn = null;

        /// <summary>
        /// 定时器
        /// </summary>
        private Timer m_UpdateTimer;

        /// <summary>
        /// 交易详情已返回数量
        /// </summary>
        private int m_ReturnCount = 0;

        /// <summary>
        /// 清空交易详情
        /// </summary>
        private bool m_ClearStratieyDetail = false;

        /// <summary>
        /// 发送表格数据
        /// </summary>
        private bool m_IsSendObject;

        /// <summary>
        /// 委托单
        /// </summary>
        private OrderInfo[] m_orderInfos;

        /// <summary>
        /// 持仓
        /// </summary>
        private PositionInfo[] m_PositionInfos;

        /// <summary>
        /// 交易单
        /// </summary>
        private TransactionInfo[] m_TransactionInfos;

        /// <summary>
        /// 表格数据集合
		/// </summary>
		public ObservableCollection<ResultModel> ResultCollection
		{
            // Backed by the base class's property store, so assigning a new collection raises
            // change notification; it stays null until FillData or the send-data handler first
            // creates it.
            get { return GetValue(() => ResultCollection); }
            set { SetValue(() => ResultCollection, value); }
        }

        /// <summary>
        /// Every fetched detail points at these arrays, so starting them empty means the chart gets
        /// empty order, position and transaction sets rather than nulls.
        /// </summary>
        public QuantizationTradeChartViewModel()
        {
            m_orderInfos = new OrderInfo[0];
            m_PositionInfos = new PositionInfo[0];
            m_TransactionInfos = new TransactionInfo[0];
        }

        /// <summary>
        /// Can run more than once for the same instance; the timer is only created the first time,
        /// and the chart lookup and subscriptions run again each time.
        /// </summary>
        public override void OnOpened()
        {
            if (m_UpdateTimer == null)
            {
                // Created with both due time and period infinite, so nothing fires until
                // StartRefreshTimer is called after a trade is selected.
                m_UpdateTimer = new Timer(UpdateTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            }
            // 绩效对象
            m_StrategyBenchmarkChart = VisualTreeOper.FindFirstVisualChild<QuaberixStrategyBenchmarkChart>(View, "QuaberixBenchmarkChart");

            // The result message is only built when the named chart control exists in the view,
            // and the timer callback and FlushInfo both use it.
            if (m_StrategyBenchmarkChart != null)
            {
                m_StrategyBenchmarkChart.DisplayDailyOrder = false;
                m_StrategyBenchmarkChart.DisplayDailyProfit = false;
                m_StrategyBenchmarkChart.DisplayPopup = false;

                // One ResultMessage lives for the whole view; later fetches add to and clear its
                // Details list instead of replacing the object.
                m_ResultMessage = new ResultMessage();
                m_ResultMessage.StrategyInfo = new StrategyInfo();
                m_ResultMessage.StrategyInfo.StrategyEngine = "";
                m_ResultMessage.Details = new List<StrategyDetailInfo>();
            }

            #region 事件订阅

            // The selection message starts fetching; the send-data message supplies the
            // precomputed return strings shown in the table.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSelectedMessage>>().Subscribe(m_Section_TradeSelected);

            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSendDataMessage>>().Subscribe(m_Section_QuantizationTradeSendData);

            #endregion

        }

        /// <summary>
        /// Runs on whatever thread publishes the message, and may arrive before or after any detail
        /// fetch.
        /// </summary>
        private void m_Section_QuantizationTradeSendData(QuantizationTradeSendDataMessage obj)
        {
            // A non-null string here takes precedence in FillData over the value from the last
            // fetched day.
            m_BenchMark = obj.BenchMark; 
            m_OverallReturn = obj.OverallReturn;
            //交易详情请求完成则刷新表格,否则不刷新
            if (IsIdle)
                FillData();
            // The collection object is published once, so later FillData calls must keep it and
            // change only its contents for subscribers to see updates.
            if (!m_IsSendObject)
            {
                if (ResultCollection == null)
                {
                    ResultCollection = new ObservableCollection<ResultModel>();
                }
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSendObjectMessage>>().Publish(new QuantizationTradeSendObjectMessage(ResultCollection));
                m_IsSendObject = true;
            }
        }

        /// <summary>
        /// 交易选中变化触发
        /// </summary>
        /// <param name="updates"></param>
        private void m_Section_TradeSelected(QuantizationTradeSelectedMessage updates)
        {
            //主动请求
            if (m_TradeId != updates.TradeId)
            {
                // Only a change of id triggers a fetch; the clear flag makes the next timer run
                // drop the previous trade's days and start paging again from offset 0.
                m_TradeId = updates.TradeId;
                m_TradeName = updates.TradeName; ;
                m_ResultMessage.StrategyInfo.StrategyName = m_TradeName;
                //请求交易详情
                m_ClearStratieyDetail = true;
                //启动定时器
                StartRefreshTimer(0);
            }
            else if (m_TradeName !=updates.TradeName)
            {
                // Only the stored name changes here; no fetch is scheduled and the strategy name
                // already in the result message is left as it is.
                m_TradeName = updates.TradeName; ;
            }
        }

        /// <summary>
        /// 设置定时器
        /// </summary>
        /// <param name="ms"></param>
        private void StartRefreshTimer(int ms = 3600000)
        {
            // Every call sets a one-shot run (period infinite), so the callback must call this
            // again itself to keep refreshing; the default of 3600000 ms is one hour.
            if (m_UpdateTimer != null)
            {
                m_UpdateTimer.Change(ms, Timeout.Infinite);
            }

        }

        /// <summary>
        /// 定时器回调
        /// </summary>
        /// <param name="state"></param>
        private void UpdateTimerCallback(object state)
        {
            // Nothing to fetch until a trade has been selected.
            if (m_TradeId == null)
                return;

            // Another run or a table refresh holds the flag, so this run backs off and tries again
            // in 100 ms instead of overlapping it.
            if (!IsIdle)
            {
                StartRefreshTimer(100);
                return;
            }
            // Claimed before the details are touched; every exit below sets it back to true.
            IsIdle = false;

            // A newly selected trade resets the paging offset and the cached days, then redraws
            // the chart empty through ClearLine on the UI thread.
            if (m_ClearStratieyDetail)
            {
                m_ReturnCount = 0;
                m_ResultMessage.Details.Clear();
                m_SelectedStrategyDetailInfo = null;
                Execute.OnUIThread(ClearLine);
                //清理一次即可
                m_ClearStratieyDetail = false;
            }
            //策略明细是否成功获取标记
            bool strategyInfoSucceed = false;
            // Pages until the API reports an error, returns no statistics or a non-positive count,
            // or parsing fails; m_ReturnCount is the offset of the next page.
            while (true)
            {
                // Another trade was selected while paging, so this run stops at once; the timer
                // run scheduled by that selection does the clear and the new fetch.
                if (m_ClearStratieyDetail)
                {
                    IsIdle = true;
                    return;
                }
                //获取交易详情
                  var result = QuantizationStatic.GetApi().QueryTradeStat(m_TradeId, m_ReturnCount);
                // Any non-zero error number ends paging, keeping the days already added.
                if (result.ErrorNo != 0)
                {
                    break;
                }
                if (result.Result.stat == null) break;
                var getCount = result.Result.count; //获取数量   
                // A count of zero means every day has been fetched.
                if (getCount <= 0)
                    break;
                // The offset moves forward before parsing, e.g. a first page of 20 days makes the
                // next request start at 20.
                m_ReturnCount += getCount;   //已获取数量
                try
                {
                    // Dates come only from the alpha series, and every series is read with the
                    // same index i, so all of them are expected to hold at least getCount entries.
                    var time = result.Result.stat.alpha.time;
                    var benchmarkReturnRatios = result.Result.stat.benchmark_return.value;
                    var algorithmReturnRatios = result.Result.stat.algorithm_return.value;
                    for (int i = 0; i < getCount; i++)
                    {
                        StrategyDetailInfo info = new StrategyDetailInfo();
                        // Times are in milliseconds; for example 86400000 becomes 86400 seconds,
                        // giving 1970-01-02 08:00, and only the date part is kept.
                        info.DateTime = DateTime.Parse("1970-01-01 08:00:00").AddSeconds((time[i] ?? 0.0) / 1000.0).Date;
                        info.BenchmarkPeriodReturn = benchmarkReturnRatios[i] ?? 0.0;
                        info.AlgorithmPeriodReturn = algorithmReturnRatios[i] ?? 0.0;
                        info.Sortino = result.Result.stat.sortino.value[i] ?? 0.0;
                        info.Sharpe = result.Result.stat.sharpe.value[i] ?? 0.0;
                        info.Beta = result.Result.stat.beta.value[i] ?? 0.0;
                        info.Alpha = result.Result.stat.alpha.value[i] ?? 0.0;
                        info.MaxDrawdown = result.Result.stat.max_drawdown.value[i] ?? 0.0;
                        // From here on a series may be missing entirely; the null-conditional
                        // yields null and then 0, while a null entry in a present series also
                        // becomes 0.
                        info.AnnualReturn = result.Result.stat.annual_return?.value[i] ?? 0.0;
                        info.BenchmarkAnnualReturn = result.Result.stat.benchmark_annual_return?.value[i] ?? 0.0;
                        info.ExcessReturn = result.Result.stat.excess_return?.value[i] ?? 0;  
                        info.ExcessAnnualReturn = result.Result.stat.excess_annual_return?.value[i] ?? 0;
                        info.DailyWinRatio = result.Result.stat.daily_win_ratio?.value[i] ?? 0;
                        info.TradeWinRatio = result.Result.stat.trade_win_ratio?.value[i] ?? 0;
                        info.ProfitLossRatio = result.Result.stat.profit_loss_ratio?.value[i] ?? 0;
                        // The counts arrive as doubles and the cast drops any fraction, e.g. 12.0
                        // becomes 12.
                        info.WinTime = (int)(result.Result.stat.win_time?.value[i] ?? 0.0);
                        info.LostTime =(int)(result.Result.stat.lost_time?.value[i] ?? 0.0);
                        info.Information = result.Result.stat.information?.value[i] ?? 0.0;
                            // All days share the same three arrays, not copies.
                            info.Orders = m_orderInfos;
                            info.Positions = m_PositionInfos;
                            info.Transactions = m_TransactionInfos;
                        m_ResultMessage.Details.Add(info);
                        // The last day of each page becomes the selected day, so after paging ends
                        // the table shows the latest fetched day.
                        if (i == getCount - 1)
                        {
                            m_SelectedStrategyDetailInfo = info;
                            strategyInfoSucceed = true;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading the page, such as an index past the end of a
                    // series, ends paging; days added before it stay in Details.
                    break;
                }

            }
            //交易详情请求完成则刷新
            if (strategyInfoSucceed)
                Execute.OnUIThread(FlushInfo);
            // Re-armed for an hour later whether or not the fetch succeeded, so the trade's later
            // days are picked up from the current offset.
            StartRefreshTimer();
            IsIdle = true;
        }

        /// <summary>
        /// 填入数据
        /// </summary>
        private void FillData()
        {
            // Can run on the handler's thread or on the UI thread, and creates the collection if
            // no message has yet done so.
            if (ResultCollection == null)
            {
                ResultCollection = new ObservableCollection<ResultModel>();
            }

            // The same collection is reused and cleared, keeping the object published to
            // subscribers valid.
            ResultCollection.Clear();

            // Each return row prefers the pushed string, then the selected day's value, and shows
            // "无" when neither is available.
            if (m_OverallReturn != null)
            {
                ResultCollection.Add(new ResultModel("总收益率", m_OverallReturn, true));
            }
            else if (m_SelectedStrategyDetailInfo != null)
            {
                ResultCollection.Add(new ResultModel("总收益率", m_SelectedStrategyDetailInfo.AlgorithmPeriodReturn.ToString(), true));
            }
            else
            {
                ResultCollection.Add(new ResultModel("总收益率", "无", true));
            }
            if (m_BenchMark != null)
            {
                ResultCollection.Add(new ResultModel("基准收益率", m_BenchMark, true));
            }
            else if (m_SelectedStrategyDetailInfo != null)
            {
                ResultCollection.Add(new ResultModel("基准收益率", m_SelectedStrategyDetailInfo.BenchmarkPeriodReturn.ToString(), true));
            }
            else
            {
                ResultCollection.Add(new ResultModel("基准收益率", "无", true));
            }
            // Without a selected day, for example right after a trade switch clears it, every
            // remaining row shows "无" so the table always has the same rows.
            if (m_SelectedStrategyDetailInfo != null)
            {
                ResultCollection.Add(new ResultModel("索提诺比率", m_SelectedStrategyDetailInfo.Sortino.ToString(), true));
                ResultCollection.Add(new ResultModel("夏普比率", m_SelectedStrategyDetailInfo.Sharpe.ToString(), true));
                ResultCollection.Add(new ResultModel("阿尔法", m_SelectedStrategyDetailInfo.Alpha.ToString(), true));
                ResultCollection.Add(new ResultModel("贝塔", m_SelectedStrategyDetailInfo.Beta.ToString(), true));
                ResultCollection.Add(new ResultModel("最大回撤", m_SelectedStrategyDetailInfo.MaxDrawdown.ToString(), true));
                ResultCollection.Add(new ResultModel("年化收益", m_SelectedStrategyDetailInfo.AnnualReturn.ToString(), true));
                ResultCollection.Add(new ResultModel("基准年化收益", m_SelectedStrategyDetailInfo.BenchmarkAnnualReturn.ToString(), true));
                ResultCollection.Add(new ResultModel("超额收益", m_SelectedStrategyDetailInfo.ExcessReturn.ToString(), true));
                ResultCollection.Add(new ResultModel("超额年化收益", m_SelectedStrategyDetailInfo.ExcessAnnualReturn.ToString(), true));
                ResultCollection.Add(new ResultModel("日胜率", m_SelectedStrategyDetailInfo.DailyWinRatio.ToString(), true));
                ResultCollection.Add(new ResultModel("交易胜率", m_SelectedStrategyDetailInfo.TradeWinRatio.ToString(), true));
                ResultCollection.Add(new ResultModel("盈亏比", m_SelectedStrategyDetailInfo.ProfitLossRatio.ToString(), true));
                ResultCollection.Add(new ResultModel("总盈利交易日数量", m_SelectedStrategyDetailInfo.WinTime.ToString(), true));
                ResultCollection.Add(new ResultModel("总亏损交易日数量", m_SelectedStrategyDetailInfo.LostTime.ToString(), true));
                ResultCollection.Add(new ResultModel("信息比率", m_SelectedStrategyDetailInfo.Information.ToString(), true));

            }
            else
            {
                ResultCollection.Add(new ResultModel("索提诺比率", "无", true));
                ResultCollection.Add(new ResultModel("夏普比率", "无", true));
                ResultCollection.Add(new ResultModel("阿尔法", "无", true));
                ResultCollection.Add(new ResultModel("贝塔", "无", true));
                ResultCollection.Add(new ResultModel("最大回撤", "无", true));
                ResultCollection.Add(new ResultModel("年化收益", "无", true));
                ResultCollection.Add(new ResultModel("基准年化收益", "无", true));
                ResultCollection.Add(new ResultModel("超额收益", "无", true));
                ResultCollection.Add(new ResultModel("超额年化收益", "无", true));
                ResultCollection.Add(new ResultModel("日胜率", "无", true));
                ResultCollection.Add(new ResultModel("交易胜率", "无", true));
                ResultCollection.Add(new ResultModel("盈亏比", "无", true));
                ResultCollection.Add(new ResultModel("总盈利交易日数量", "无", true));
                ResultCollection.Add(new ResultModel("总亏损交易日数量", "无", true));
                ResultCollection.Add(new ResultModel("信息比率", "无", true));
            }
        }

        /// <summary>
        /// 刷新交易详请详情的结果
        /// </summary>
        private void FlushInfo()
        {
            //刷新绩效表格
            FillData();
            //绩效信息

            try
            {
                // Takes the first connected server with the simple quote level; if none exists the
                // null Status access throws and the catch below resets the details.
                var strategyState = QuaberixContext.QuoteAdapter.ConnectedServers.Where(c => c.QuoteLevel == QuoteLevel.SimpleQuote).FirstOrDefault().Status;

                if (strategyState != SessionStatus.ConnectOK)
                {
                    // This clears the cached details as well, not just the display. m_ReturnCount
                    // goes back to 0, so those days are fetched again on the next run.
                    m_ResultMessage.Details.Clear();
                    m_ReturnCount = 0;
                }
                // Called with the current Details, which may be empty after a trade switch, so the
                // chart redraws from whatever is cached.
                m_StrategyBenchmarkChart.SetResult(m_ResultMessage);
                // The indicator panel is built only when there are days to plot.
                if (m_ResultMessage.Details.Count > 0)
                {
                    // Each list pairs a day's date with one indicator, in the order the days were
                    // fetched.
                    List<KeyValuePair<DateTime, double>> dailyAlpha = new List<KeyValuePair<DateTime, double>>();
                    List<KeyValuePair<DateTime, double>> dailyBeta = new List<KeyValuePair<DateTime, double>>();
                    List<KeyValuePair<DateTime, double>> dailySharpe = new List<KeyValuePair<DateTime, double>>();
                    List<KeyValuePair<DateTime, double>> dailySortino = new List<KeyValuePair<DateTime, double>>();
                    foreach (StrategyDetailInfo detail in m_ResultMessage.Details)
                    {
                        dailyAlpha.Add(new KeyValuePair<DateTime, double>(detail.DateTime, detail.Alpha));
                        dailyBeta.Add(new KeyValuePair<DateTime, double>(detail.DateTime, detail.Beta));
                        dailySharpe.Add(new KeyValuePair<DateTime, double>(detail.DateTime, detail.Sharpe));
                        dailySortino.Add(new KeyValuePair<DateTime, double>(detail.DateTime, detail.Sortino));
                    }
                    // A panel index comes from the chart and the four series are attached to it;
                    // AppendValue looks each series up by name, so the names in AddSeries and
                    // AppendValue must match.
                    int chartPanelIndex = m_StrategyBenchmarkChart.AddChartPanel();
                    m_StrategyBenchmarkChart.AddSeries(chartPanelIndex, "阿尔法", System.Windows.Media.Colors.Red);
                    m_StrategyBenchmarkChart.AddSeries(chartPanelIndex, "贝塔", System.Windows.Media.Colors.Orange);
                    m_StrategyBenchmarkChart.AddSeries(chartPanelIndex, "Sharpe", System.Windows.Media.Colors.AliceBlue);
                    m_StrategyBenchmarkChart.AddSeries(chartPanelIndex, "索提诺比率", System.Windows.Media.Colors.Green);
                    m_StrategyBenchmarkChart.AppendValue("阿尔法", dailyAlpha);
                    m_StrategyBenchmarkChart.AppendValue("贝塔", dailyBeta);
                    m_StrategyBenchmarkChart.AppendValue("Sharpe", dailySharpe);
                    m_StrategyBenchmarkChart.AppendValue("索提诺比率", dailySortino);
                }
            }
            catch (Exception)
            {
                // Any failure while drawing resets to the same empty state as a disconnect, and
                // the next fetch starts again from the first day.
                m_ResultMessage.Details.Clear();
                m_ReturnCount = 0;
                m_StrategyBenchmarkChart.SetResult(m_ResultMessage);
            }
        }
        /// <summary>
        /// Used by the timer callback after it empties Details, so that FlushInfo redraws the table
        /// and chart with no days on the UI thread.
        /// </summary>
        private void ClearLine()
        {
            FlushInfo();
        }
    }
}
