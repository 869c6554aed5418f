/*
 * Drives a price line chart for one monitored instrument in a grid-trading view, drawing it on the
 * container's TimeSharingWireChart. SetMonitorItem is the entry point: it resets the chart, starts
 * a worker task that loads the day's ticks (or trend data when no ticks are returned), and calls
 * TimeSharingWireChart. That method sets trading periods and trigger lines, blocks on ResetEvent
 * until the worker finishes, then plots the loaded points and order signals on the UI thread. Live
 * quote pushes are filtered by StockCodeKey and appended one point at a time, and OnClosed
 * detaches every subscription.
 */
using SELLAFEN;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using ModulusFE;
using ModulusFE.LineStudies;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

#pragma warning disable
namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// 走势图
    /// </summary>
    public class GTLineChart : Region
    {
        /// <summary>
        /// Holds delayed callbacks; SetMonitorItem uses it to schedule a reload of the same item at
        /// the next session open.
        /// </summary>
        private OEventQueue eventQueue;
        /// <summary>
        /// Number of decimal places for the Y-axis scale; starts at 4 and is recomputed from the
        /// item's ChangedUnit in SetMonitorItem.
        /// </summary>
        private int pointAccu;
        /// <summary>
        /// Left unsignaled while InitTiFromTick loads data and set in its finally block, so
        /// TimeSharingWireChart's WaitOne returns even when loading fails.
        /// </summary>
        private ManualResetEvent ResetEvent;
        /// <summary>
        /// Reset to false by RefreshEntrusts.
        /// </summary>
        private bool isCancel;
        /// <summary>
        /// RefreshEntrusts stops doing anything once this reaches 5000.
        /// </summary>
        private int kIndex;

        public GTLineChart() : base()
        {
            eventQueue = new OEventQueue();
            pointAccu = 4;
            ResetEvent = new ManualResetEvent(false);
            isCancel = false;
            kIndex = 0;
            // These handlers keep the chart subscribed to quote events until OnClosed removes
            // them.
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            QuaberixContext.QuoteAdapter.OnMarketInitialized += QuoteAdapter_OnMarketInitialized;
        }

        /// <summary>
        /// When market data is initialized, the current item is loaded again, so the chart and the
        /// quote subscription are rebuilt.
        /// </summary>
        private void QuoteAdapter_OnMarketInitialized(object sender, ServerInfo e, MarketInfo info)
        {
            if (this.MonitorItem != null)
                this.SetMonitorItem(this.MonitorItem);
        }


        #region [ Members ]

        /// <summary>
        /// 分时数据
        /// </summary>
        [CloneIgnore]
        [JsonIgnore]
        private List<SpreadsInfo> InitTimeSharingWireData
        {
            // Replaced with a fresh list each time SetMonitorItem accepts an item; the worker task
            // fills it, and UpdateTimeSharingWireChart creates it on demand if it is still null.
            get { return GetValue<List<SpreadsInfo>>(() => InitTimeSharingWireData); }
            set { SetValue<List<SpreadsInfo>>(() => InitTimeSharingWireData, value); }
        }

        /// <summary>
        /// Identifies the instrument whose pushes are drawn; null means nothing is monitored, and
        /// OnPublished then drops every quote.
        /// </summary>
        [JsonIgnore]
        [CloneIgnore]
        public QuoteCode StockCodeKey
        {
            // TimeSharingWireChart overwrites the value built from the snapshot with one holding
            // only the item's UnderlyingCode and Market, and that later value is the one passed to
            // Subscribe.
            get { return GetValue<QuoteCode>(() => StockCodeKey); }
            set { SetValue<QuoteCode>(() => StockCodeKey, value); }
        }

        /// <summary>
        /// 监控对象
        /// </summary>
        public GTMonitorItem MonitorItem { get; set; }

        /// <summary>
        /// 行情推送更新分时图
        /// </summary>     
        private void QuoteAdapter_OnPublished(object c, QuoteSnapshot e)
        {
            // Reads the property once into a local so that a concurrent reset to null cannot take
            // effect between the null check and the ProdCode comparison.
            var key = StockCodeKey;
            if (key == null) return;
            if (key.ProdCode != e.ProdCode) return;

            // Runs on the quote adapter's thread; the method marshals the drawing to the UI thread
            // itself.
            this.UpdateTimeSharingWireChart(e);

        }

        /// <summary>
        /// 设置监控对象
        /// </summary>
        /// <param name="item"></param>
        public void SetMonitorItem(GTMonitorItem item)
        {
            // The outer catch only covers failures outside the inner try, such as the precision
            // calculation or the chart clearing.
            try
            {
                // Locks on the instance so that calls from the market-initialized event, the
                // delayed reload and the UI cannot interleave their resets.
                lock (this)
                {
                    // 精度设置
                    if (item != null)
                    {
                        // The text of the change unit, minus two characters for the leading "0.",
                        // gives the number of decimals: "0.01" gives 4-2=2, and a one-character
                        // text gives -1, which is clamped to 0.
                        var len = item.TradePrepareSetting.ChangedUnit.ToString().Length - 2;
                        pointAccu = len < 0 ? 0 : len; // 确保精度非负
                    }
                    // A fresh unsignaled event, so the upcoming TimeSharingWireChart waits for
                    // this load's worker and not one from an earlier call.
                    ResetEvent = new ManualResetEvent(false);
                    // Clearing the key first means quote pushes arriving during the reload are
                    // ignored.
                    StockCodeKey = null;
                    // The old subscription is dropped before a new one is made later in this
                    // method.
                    QuaberixContext.QuoteAdapter.CancelSubscribe(this);
                    // Runs synchronously on the UI thread and reapplies pointAccu, so an empty
                    // chart already shows the new precision.
                    this.ClearTimeSharingWireChart();

                    // A null item leaves the chart cleared and unsubscribed, but MonitorItem keeps
                    // its previous value.
                    if (item == null)
                    {
                        return;
                    }

                    // 初始化
                    try
                    {
                        // Without a snapshot the item cannot be shown, so the throw sends control
                        // to the catch, which logs the error and clears the chart.
                        var mSnapshot = QuoteHelper.GetSnapshot(item.UnderlyingCode, item.Market);
                        if(mSnapshot == null)
                        {
                            throw new NullReferenceException("获取快照为空");
                        }
                        // MonitorItem and the data list must be set before the worker starts,
                        // because InitTiFromTick reads both.
                        MonitorItem = item;
                        InitTimeSharingWireData = new List<SpreadsInfo>();
                        // Loads history off the calling thread; the only handshake with
                        // TimeSharingWireChart is ResetEvent.
                        Task.Factory.StartNew(() =>
                        {
                            this.InitTiFromTick();
                        });
                        StockCodeKey = new QuoteCode()
                        {
                            ProdCode = mSnapshot.ProdCode,
                            IndividualMenuId = mSnapshot.IndividualMenuId,
                            MarketCode = mSnapshot.MarketCode,
                        };

                        // Stays null when the session has already opened, so no reload is
                        // scheduled.
                        var delayTime = new Nullable<double>();
                        if (item.tradeSections != null)
                        {
                            // Time left until the first trade section opens; for example, an open
                            // 20 minutes away gives a delay of 1,200,000 ms.
                            var t = DateTimeHelper.IntToTime(item.tradeSections[0].OpenTime) - DateTime.Now;

                            if (t.TotalMilliseconds >= 0)
                            {
                                delayTime = t.TotalMilliseconds;
                            }
                        }
                        else
                        {
                            // Without trade sections, the reload targets 09:30 today.
                            var t = DateTime.Now.Date.AddHours(9.5) - DateTime.Now;

                            if (t.TotalMilliseconds >= 0)
                            {
                                delayTime = t.TotalMilliseconds;
                            }
                        }

                        // 刷新分时图
                        if (delayTime.HasValue && delayTime.Value>0)
                        {
                            // At session open the same item is loaded again, but only if the chart
                            // still shows this underlying; after a switch to another item, or to
                            // null, the key no longer matches.
                            eventQueue.AddDelayEvent(0, null, (int)(delayTime.Value), eventItem =>
                            {
                                var key = StockCodeKey;
                                if (key != null && key.ProdCode == item.UnderlyingCode)
                                {
                                    this.SetMonitorItem(item);
                                }
                            });
                        }

                        // Blocks this thread until the worker has finished loading.
                        TimeSharingWireChart();

                        // Subscribes only after the history is in place; pushes before this point
                        // never reach OnPublished, because the key was cleared earlier.
                        QuaberixContext.QuoteAdapter.Subscribe(StockCodeKey, this, SubscribeType.Quote);
                    }
                    catch (Exception exp)
                    {
                        ((QCControl)this.Container).LogRegion.AddLog("分时图加载异常:" + exp.ToString(), TORREBEX.Log.HSLogLevel.Error);
                        this.ClearTimeSharingWireChart();
                        return;
                    }
                }
            }
            catch (Exception exp)
            {
                (this.Container as QCControl)?.LogRegion.AddLog("分时图加载异常:" + exp.ToString(), TORREBEX.Log.HSLogLevel.Error);
            }
        }

        /// <summary>
        /// Raw ticks from the last load; reset to null at the start of each load.
        /// </summary>
        private IList<TickInfo> TickData { get; set; }

        /// <summary>
        /// Runs on a worker thread and fills InitTimeSharingWireData from ticks or, if none are
        /// returned, from trend data.
        /// </summary>
        private void InitTiFromTick()
        {
            // Cleared first, so an exception from GetTick leaves it null and the trend fallback
            // runs.
            TickData = null;
            try
            {
                
                    // A failing tick query is swallowed on purpose, so that the trend source is
                    // used instead.
                    try
                    {
                        TickData = QuoteHelper.GetTick(MonitorItem.UnderlyingCode, MonitorItem.Market, 0, 0, SearchDirection.Up);
                    }
                    catch
                    {
                    }
                    // A non-null but empty tick list adds no points and does not fall back to
                    // trend data.
                    if (TickData != null)
                    {
                        var ticks = TickData;
                        // Walks the returned list from its end to its start, so points are stored
                        // in the reverse of the order the query returned them.
                        for (int i = ticks.Count - 1; i >= 0; i--)
                        {
                            var tick = ticks[i];
                            var price = (double)tick.Price;
                            // The tick time divided by 1000 is compared against 150000 below; for
                            // example, 213000000 becomes 213000.
                            int time = (int)(tick.Time) / 1000;
                            // Stocks take today's date for every tick.
                            int initDate = (int)DateTimeHelper.DateTimeToLongDate(DateTime.Now);
                             // For futures, ticks later than 150000 belong to the previous trading
                             // date and the rest to the current one. For example, 213000 maps to
                             // LastInitTradeDate and 093000 to InitTradeDate; both are set in
                             // InitTiLocalData.
                             if (MonitorItem.TradePrepareSetting.UnderlyingCodeType == UnderlyingTypeEnum.Future)
                            {
                                if (time > 150000)
                                {
                                    initDate = MonitorItem.LastInitTradeDate;
                                }
                                else
                                {
                                    initDate = MonitorItem.InitTradeDate;
                                }
                            }
                            var sinfo = new SpreadsInfo()
                            {
                                Name = "分时图",
                                Value = price,
                                DateTime = DateTimeHelper.IntToDateTime(time, initDate)
                            };                        
                            InitTimeSharingWireData.Add(sinfo);
                        }
                    }
                    else
                    {
                        // Trend points already carry a full DateTime, so no date mapping is
                        // needed.
                        var trendInfos = QuaberixContext.QuoteAdapter.GetTrend(MonitorItem.UnderlyingCode, MonitorItem.Market, 0, 0, 0);
                        if (trendInfos != null)
                            for (int i = trendInfos.Count - 1; i >= 0; i--)
                            {
                                var trend = trendInfos[i];
                                var price = (double)trend.Price;
                                var sinfo = new SpreadsInfo()
                                {
                                    Name = "分时图",
                                    Value = price,
                                    DateTime = trend.DateTime
                                };                           
                                InitTimeSharingWireData.Add(sinfo);
                            }
                    }
            }
            catch (Exception exp)
            {
                (this.Container as QCControl)?.LogRegion.AddLog("分时图加载异常:" + exp.ToString(), TORREBEX.Log.HSLogLevel.Error);
            }
            finally
            {
                // Always signals, so TimeSharingWireChart is released even after a failure.
                ResetEvent.Set();
            }
        }

        /// <summary>
        /// 清除行情走势图
        /// </summary>
        public void ClearTimeSharingWireChart()
        {
            // Invoke blocks until the UI thread has cleared the chart, so callers can rely on it
            // being empty when this returns.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if ((this.Container as GridTrade).TimeSharingWireChart != null)
                {
                    (this.Container as GridTrade).TimeSharingWireChart.ClearChart();
                    // 重置精度
                    (this.Container as GridTrade).TimeSharingWireChart.YAxisScalePrecision = pointAccu;
                    (this.Container as GridTrade).TimeSharingWireChart.Chart.ScalePrecision = pointAccu;
                }
            });
        }
        /// <summary>
        /// 更新行情快照到行情走势图
        /// </summary>
        /// <param name="snapshot">行情快照</param>
        public void UpdateTimeSharingWireChart(QuoteSnapshot snapshot)
        {
            // Copies the pushed product and market codes into the shared key object in place,
            // without replacing the key.
            var key = StockCodeKey;
            if (key != null)
            {
                key.ProdCode = snapshot.ProdCode;
                key.MarketCode = snapshot.MarketCode;
            }
            // Posted asynchronously, so each pushed quote becomes one UI work item that is handled
            // in arrival order.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var sinfo = new SpreadsInfo()
                {
                    Name = "分时图",
                    Value = (double)(snapshot.LastPrice),
                    DateTime = snapshot.DataTime,
                };

                // If the list is still null, the pushed point starts a new list and the whole
                // series is added, along with the precision settings.
                if (InitTimeSharingWireData == null)
                {
                    // This branch reads the data list on the UI thread, while SetMonitorItem
                    // replaces it on other threads.
                    this.InitTimeSharingWireData = new List<SpreadsInfo>();
                    this.InitTimeSharingWireData.Add(sinfo);
                    var chart = (this.Container as GridTrade)?.TimeSharingWireChart;
                    if (chart != null)
                    {
                        // 添加数据点
                        chart.AddPointList(
                            new List<List<SpreadsInfo>>() { InitTimeSharingWireData },
                            MonitorItem.UnderlyingCode.ToString()
                        );
                        // 重置精度
                        chart.YAxisScalePrecision = this.pointAccu;
                        // Precision is set again because AddPointList on a new series may not keep
                        // the earlier scale settings.
                        chart.Chart.ScalePrecision = this.pointAccu;
                    }
                }
                else
                {
                    // With existing data, only the new point is appended, under the underlying's
                    // code.
                    var chart = (this.Container as GridTrade)?.TimeSharingWireChart;
                    if (chart != null)
                    {
                        // 添加数据点
                        chart.AddPoint(
                            sinfo,
                            MonitorItem.UnderlyingCode.ToString()
                        );
                    }
                }
            }));
        }

        /// <summary>
        /// Prepares the chart's axis: trading periods, the series symbol, the given initial points
        /// and one horizontal line per trigger.
        /// </summary>
        private void InitTiLocalData(List<SpreadsInfo> initData)
        {
            (this.Container as GridTrade).TimeSharingWireChart.ClearChart();
            (this.Container as GridTrade).TimeSharingWireChart.Chart.AddChartPanel();

            //设置交易时段
            var snapshot = QuoteHelper.GetSnapshot(MonitorItem.UnderlyingCode, MonitorItem.Market);
            // Non-stock instruments take their sessions from market data, with dates from the last
            // two daily K lines; stocks get fixed 09:30–11:30 and 13:00–15:00 periods for today.
            if (MonitorItem.TradePrepareSetting.UnderlyingCodeType != UnderlyingTypeEnum.Stock)
            {

                (this.Container as GridTrade).TimeSharingWireChart.TradePeriods = new TradePeriods();
                // Requests two daily bars; the code below assumes at least two are returned, with
                // ks[0] as the earlier trading date and ks[1] as the current one.
                var ks = QuaberixContext.QuoteAdapter.GetKLineByOffset(MonitorItem.TradePrepareSetting.MonitorCode, MonitorItem.TradePrepareSetting.MarketCode.Split('.')[0], KLinePeriod.Day, 0, -1, 2, SearchDirection.Up, RightRecoveryMode.BEFORE);
                // startTime carries night sessions, which belong to the earlier date; endTime
                // carries day sessions.
                var startTime = DateTimeHelper.IntToDate(ks[0].Date);
                var endTime = DateTimeHelper.IntToDate(ks[1].Date);
                // These dates are what InitTiFromTick uses to date futures ticks before and after
                // 15:00.
                MonitorItem.LastInitTradeDate = ks[0].Date;
                MonitorItem.InitTradeDate = ks[1].Date;

                // The snapshot is not checked for null here; a failure propagates to the caller's
                // catch.
                var tradeSection = snapshot.MarketInfo.TradeSections;
                foreach (var section in tradeSection)
                {
                    // Open and close times are HHMM integers; for example, 2100 gives hour 21 and
                    // minute 0.
                    var so = section.OpenTime / 100;
                    var so2 = section.OpenTime % 100;
                    var sc = section.CloseTime / 100;
                    var sc2 = section.CloseTime % 100;
                    // A negative OpenMinutes marks a night session. When CloseMinutes is also
                    // positive, the session is split at midnight: open 2100 with close 0230 gives
                    // startTime 21:00 to 24:00 plus endTime 00:00 to 02:30.
                    if (section.OpenMinutes < 0)
                    {
                        //跨夜时段
                        if (section.CloseMinutes > 0)
                        {
                            (this.Container as GridTrade).TimeSharingWireChart.TradePeriods.Add(new TradePeriod(startTime.Date.Add(new TimeSpan(so, so2, 0)), startTime.Date.Add(new TimeSpan(24, 0, 0))));
                            (this.Container as GridTrade).TimeSharingWireChart.TradePeriods.Add(new TradePeriod(endTime.Date.Add(new TimeSpan(0, 0, 0)), endTime.Date.Add(new TimeSpan(sc, sc2, 0))));
                        }
                        else
                        {
                            (this.Container as GridTrade).TimeSharingWireChart.TradePeriods.Add(new TradePeriod(startTime.Date.Add(new TimeSpan(so, so2, 0)), startTime.Date.Add(new TimeSpan(sc, sc2, 0))));
                        }
                    }
                    else
                    {
                        (this.Container as GridTrade).TimeSharingWireChart.TradePeriods.Add(new TradePeriod(endTime.Date.Add(new TimeSpan(so, so2, 0)), endTime.Date.Add(new TimeSpan(sc, sc2, 0))));
                    }

                }

            }
            else
            {
                (this.Container as GridTrade).TimeSharingWireChart.TradePeriods = new TradePeriods();
                (this.Container as GridTrade).TimeSharingWireChart.TradePeriods.Add(new TradePeriod(DateTime.Now.Date.Add(new TimeSpan(9, 30, 0)), DateTime.Now.Date.Add(new TimeSpan(11, 30, 0))));
                (this.Container as GridTrade).TimeSharingWireChart.TradePeriods.Add(new TradePeriod(DateTime.Now.Date.Add(new TimeSpan(13, 0, 0)), DateTime.Now.Date.Add(new TimeSpan(15, 0, 0))));
            }

            // Posted after the periods are set. WPF runs items of equal priority in posting order,
            // so the clear and symbol setup here happen before the point list posted later by
            // TimeSharingWireChart.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                (this.Container as GridTrade).TimeSharingWireChart.ClearChart();
                (this.Container as GridTrade).TimeSharingWireChart.SetSymbol(new List<SpreadSeries>() { new SpreadSeries() { LineColor = Colors.Yellow, Name = "分时图" } }, MonitorItem.UnderlyingCode.ToString());
                (this.Container as GridTrade).TimeSharingWireChart.YAxisScalePrecision = pointAccu;
                (this.Container as GridTrade).TimeSharingWireChart.Chart.ScalePrecision = pointAccu;
                (this.Container as GridTrade).TimeSharingWireChart.AddPoint(initData, MonitorItem.UnderlyingCode.ToString());
                // Trigger-line failures are swallowed, so the price series still shows without its
                // lines.
                try
                {
                    var lineinfos = new List<LineInfo>();
                    // The collection is read on the UI thread; it is not copied first, unlike
                    // OrderInfos in TimeSharingWireChart.
                    foreach (var trigger in MonitorItem.TriggerList)
                    {
                        // GetTriggerLineInfo may change the trigger's type to Init, and that
                        // happens before the type check on the next line, so zero-amount triggers
                        // get the WhiteSmoke brush.
                        var lineInfo = this.GetTriggerLineInfo(MonitorItem, trigger);
                        if (trigger.TriggerType == TriggersType.Init)
                            lineInfo.Brush = Brushes.WhiteSmoke;
                        else
                            lineInfo.Brush = Brushes.Gray;

                        // The key matches the one GetTriggerLineInfo already set, the trigger's
                        // hash code.
                        lineInfo.Key = trigger.GetHashCode().ToString();
                        lineinfos.Add(lineInfo);
                    }

                    (this.Container as GridTrade).TimeSharingWireChart.AddHorizontalLineList(lineinfos);
                }
                catch
                {
                }
            }));
        }

        /// <summary> 
        /// 绘制分时图（确保昨结显示）
        /// </summary>
        public void TimeSharingWireChart()
        {
            // All exceptions are swallowed, so a failure here leaves the chart with only what
            // InitTiLocalData drew.
            try
            {
                // Replaces the snapshot-based key set by SetMonitorItem; this key is the one
                // passed to Subscribe.
                StockCodeKey = new QuoteCode()
                {
                    ProdCode = MonitorItem.UnderlyingCode,
                    MarketCode = MonitorItem.Market,
                };

                // 初始化数据
                InitTiLocalData(new List<SpreadsInfo>());
                // Waits for InitTiFromTick to finish filling InitTimeSharingWireData; with no
                // timeout, it blocks until the worker's finally runs.
                ResetEvent.WaitOne();
                // The reference price is the previous close for stock items and the previous
                // settlement price for all others.
                var snapshot = QuoteHelper.GetSnapshot(MonitorItem.UnderlyingCode, MonitorItem.Market);
                var prePx = MonitorItem is GTStockMonitorItem ? snapshot.PreClose : (snapshot.PreSettlementPrice);

                TradePeriod firstPeriod = null;
                // Invoke is synchronous, so firstPeriod is set before it is used below; reading
                // TradePeriods[0] throws if no period was added.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    firstPeriod = (this.Container as GridTrade).TimeSharingWireChart.TradePeriods[0];
                }));

                // Anchors the line at the start of the first session, at the reference price.
                SpreadsInfo preSettlementPoint = new SpreadsInfo()
                {
                    Name = "分时图",
                    Value = (double)prePx,
                    DateTime = firstPeriod.StartTime
                };
               
                // The reference point is inserted only into an empty list, so an item with no
                // ticks or trend data still shows one point.
                if (InitTimeSharingWireData.Count  == 0)
                    InitTimeSharingWireData.Insert(0, preSettlementPoint);

                // After the insert above, the Count check always passes; drawing then depends only
                // on the container being a GridTrade.
                if (InitTimeSharingWireData.Count > 0 && (this.Container as GridTrade) != null)
                {
                    // Runs after the setup posted by InitTiLocalData, so the symbol exists before
                    // the points are added.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var chart = (this.Container as GridTrade)?.TimeSharingWireChart;
                        try
                        {
                            //绘制分时图
                            chart.AddPointList(new List<List<SpreadsInfo>>() { InitTimeSharingWireData }, MonitorItem.UnderlyingCode);
                            // Precision is applied again after the bulk add, matching
                            // UpdateTimeSharingWireChart.
                            chart.YAxisScalePrecision = pointAccu;
                            chart.Chart.ScalePrecision = pointAccu;

                            //绘制信号点
                            var signals = MonitorItem.OrderInfos.ToList();
                            // Each signal goes through DrawSignalPoint's filters, so some are
                            // skipped.
                            foreach (var signal in signals)
                            {
                                DrawSignalPoint(MonitorItem, signal);
                            }
                        }
                        catch
                        {
                        }
                    }));
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// 画信号点
        /// </summary>
        /// <param name="item">监控对象</param>
        /// <param name="signal">信号</param>
        public void DrawSignalPoint(GTMonitorItem item, AnomalySignal signal)
        {
            // Signals for any item other than the one currently shown are ignored.
            if (item != this.MonitorItem)
                return;

            //9点之后不绘制当日之前的信号
            if (DateTime.Now.Date.AddHours(9) < DateTime.Now && signal.Time.Date < DateTime.Now.Date)
            {
                return;
            }

            try
            {
                //获取坐标索引值
                GridTrade gt = (GridTrade)this.Container;
                if (signal == null)
                    return;
                // Sets signal.index from the loaded data. If the first point is already later than
                // the signal, index is left untouched, so the < 0 check below depends on the value
                // it had before.
                GetSignalIndex(signal);
                // Also drops signals for another product, even when the item matches.
                if (signal.QuoteCode.ProdCode != this.MonitorItem.UnderlyingCode)
                    return;
                if (signal.index < 0)
                    return;

                // Sells are drawn as red Up symbols and bids as green Down symbols; both
                // Directions branches give the same brush within each side.
                SymbolType symType = SymbolType.Up;
                SolidColorBrush brush = Brushes.Red;
                if (signal.EntrustBS == EntrustBS.Bid)
                {
                    symType = SymbolType.Down;
                    brush = Brushes.Green;
                    //暂时改为全部绿色
                    if (signal.Directions != null)
                    {
                        if (signal.Directions == FuturesDirection.Buy)
                            brush = Brushes.Green;
                        else
                            brush = Brushes.Green;
                    }
                }
                else
                {
                    if (signal.Directions != null)
                    {
                        if (signal.Directions == FuturesDirection.Buy)
                            brush = Brushes.Red;
                        else
                            brush = Brushes.Red;
                    }
                }
                // The drawing position comes from the chart's own timestamps, not from
                // signal.index; if no nearby stamp is found, the previous stamp is used.
                int index = gt.TimeSharingWireChart.Chart.GetTimeStampIndexNear(signal.Time);
                if (index < 0)//当tick对应的时间戳索引值小于0
                    index = gt.TimeSharingWireChart.Chart.GetTimeStampIndexPrevious(signal.Time);

                this.AddSingalPoint(symType, signal.Price, index, brush, signal.QuoteCode.ProdCode);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 获取信号索引
        /// </summary>
        private void GetSignalIndex(AnomalySignal anomalySignal)
        {
            // Assumes the list is in ascending time order and keeps the last point at or before
            // the signal. For example, with points at 9:30, 9:31 and 9:32, a signal at 9:31:30
            // gets index 1.
            for (int i = 0; i < InitTimeSharingWireData.Count; i++)
            {
                if (InitTimeSharingWireData[i].DateTime <= anomalySignal.Time)
                {
                    anomalySignal.index = i;
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// 添加信号点
        /// </summary>
        /// <param name="direction">方向</param>
        /// <param name="value">价格</param>
        /// <param name="index">分时数据对应索引值</param>
        /// <param name="brush">绘制图形样式</param>
        /// <param name="key">绘制图形Key值</param>
        /// <param name="text">绘制提示信息</param>
        private void AddSingalPoint(SymbolType direction, double value, int index, SolidColorBrush brush, string key, string text = null)
        {
            //创建图形坐标点
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Errors are swallowed so that one bad symbol does not stop the rest from being
                // drawn.
                try
                {
                    SELLAFENUserContext.Logger.LogDebug($"信号点：{index},{value},{key}");
                    GridTrade gt = (GridTrade)this.Container;
                    // The 12×12 symbol is keyed by product code, so every signal for one product
                    // shares the same key.
                    ImageObject imageObject = gt.TimeSharingWireChart.Chart.CreateSymbolObject(direction, key, 0, new Size(12, 12), brush) as ImageObject;
                    // Both corners sit at the same index and price, so the symbol is pinned to a
                    // single point.
                    imageObject.SetXYValues(index, value, index, value);
                    // Shifts the symbol 6 units along Y: +6 for Up symbols and -6 for Down
                    // symbols, keeping it clear of the line.
                    if (direction == SymbolType.Up)
                    {
                        imageObject.Offset = new Point(0, 6);
                    }
                    else
                    {
                        imageObject.Offset = new Point(0, -6);
                    }
                    imageObject.Selectable = false;
                    // Painting with LineStatus.Selected makes the symbol show right away;
                    // Selectable is false, so the user cannot pick it.
                    imageObject.Paint(0, 0, LineStatus.Selected);
                }
                catch
                {
                }
            }));
        }

        /// <summary>
        /// 设置阈值线样式
        /// </summary>
        /// <param name="item">监控对象</param>
        private LineInfo GetTriggerLineInfo(GTMonitorItem item, GTTriggerItem trigger)
        {
            // Starts as a selectable gray dashed line at the trigger price; the rules below may
            // change it.
            LineInfo lineInfo = new LineInfo();
            lineInfo.Brush = Brushes.Gray;

            lineInfo.LinePattern = LinePattern.Dash;//默认为普通虚线样式
            lineInfo.Price = trigger.TriggerValue;
            lineInfo.Selectable = true;
            lineInfo.Key = trigger.GetHashCode().ToString();

            // A trigger with no planned amount is marked Init on the trigger object itself, drawn
            // in WhiteSmoke and made unselectable.
            if (trigger.PlanAmount == 0)
            {
                trigger.TriggerType = TriggersType.Init;
                lineInfo.Brush = Brushes.WhiteSmoke;
                lineInfo.Selectable = false;
            }
            // Lines cannot be selected until the item's strategy has started.
            if (!item.TradePrepareSetting.isStart)
                lineInfo.Selectable = false;

            return lineInfo;
        }

        /// <summary>
        /// 刷新委托
        /// </summary>
        private void RefreshEntrusts()
        {
            // Past 5000 the method returns without logging or querying.
            if (kIndex >= 5000)
            {
                return;
            }
            isCancel = false;
            ((QCControl)this.Container).LogRegion.AddLog("B撤单进度：" + kIndex.ToString(), TORREBEX.Log.HSLogLevel.Debug);
            // Works only on the futures account of the container.
            var account = ((QCControl)this.Container).GetAccount(OptionGroupAccountType.Futures);
            var entrusts = SELLAFEN.DataCenter.SELLAFENContext.EntrustData.GetFutuEntrusts(account);
            var ii = 0;
            var d = DateTime.Now;
            if (entrusts != null)
            {
                // Only entrusts that IsStockOnTrading treats as still active are queried, one at a
                // time, with their identifying fields copied into the request.
                foreach (var entrust in entrusts)
                {
                    if (ArbitrageHelper.IsStockOnTrading(entrust.EntrustStatus))
                    {
                        try
                        {
                            // 查询委托
                            SELLAFEN.DataCenter.SELLAFENContext.EntrustData.QueryFutureEntrustByEntrustNo(account,
                                new FutureQryEntrustRequest()
                                {
                                    ContractCode = entrust.ContractCode,
                                    EntrustNo = entrust.EntrustNo,
                                    ExchangeType = "",
                                    FrontId = entrust.FrontId,
                                    OrderRef = entrust.OrderRef,
                                    SessionId = entrust.SessionId
                                });
                        }
                        finally
                        {
                            ((QCControl)this.Container).LogRegion.AddLog(string.Format("...第{1}个撤单，耗时{0}毫秒", (DateTime.Now - d).TotalMilliseconds, ii), TORREBEX.Log.HSLogLevel.Debug);
                        }

                        // Counts the queries made; the summary line reports it along with the
                        // total elapsed time since d.
                        ii++;
                    }
                }
                ((QCControl)this.Container).LogRegion.AddLog(string.Format("共耗时{0}毫秒，总数{1}", (DateTime.Now - d).TotalMilliseconds, ii), TORREBEX.Log.HSLogLevel.Debug);
            }
        }

        /// <summary>
        /// Releases everything the constructor and SetMonitorItem attached, so the chart stops
        /// receiving quotes.
        /// </summary>
        public override void OnClosed()
        {
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            QuaberixContext.QuoteAdapter.OnMarketInitialized -= QuoteAdapter_OnMarketInitialized;
            QuaberixContext.QuoteAdapter.CancelSubscribe(this);
            // With the key cleared, any push that is already in flight fails OnPublished's null
            // check.
            StockCodeKey = null;
            (this.Container as GridTrade).TimeSharingWireChart?.ClearChart();
        }

        #endregion
    }
}
#pragma warning restore
