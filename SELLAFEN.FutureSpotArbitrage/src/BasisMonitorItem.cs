/*
 * Tracks one template's futures contract, its spot legs and an index, and turns published quotes
 * into display values, order calls and chart points. The constructor hooks the adapter's
 * OnPublished event, and KCallBack queues each usable snapshot. Run calls Init, which subscribes
 * the codes, builds CalcResult and fills the display properties, and then starts a worker thread
 * running Do. Do drains the queue until cancelled. The snapshot queue, the AutoResetEvent,
 * isOpenLimitSet and InitCharData are the state shared between the event thread, the worker and
 * the UI dispatcher. CancellationTask stops the worker and drops all subscriptions, while Save and
 * LoadData keep the chart history as one JSON file per day.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using System.Threading.Tasks;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using System.Data;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class BasisMonitorItem : Region
    {
        /// <summary>
        /// Set in SetContainer from the container passed in by the base Region.
        /// </summary>
        private FutureSpotArbitrage _container = null;
        private BlockingCollection<QuoteSnapshot> _snapshots = new BlockingCollection<QuoteSnapshot>();
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string BasisMonitorTemplateName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return GetValue(() => BasisMonitorTemplateName);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => BasisMonitorTemplateName, value);
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string BasisMonitorTemplateID
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return GetValue(() => BasisMonitorTemplateID);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => BasisMonitorTemplateID, value);
            }
        }
        public string FuturesContract
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => FuturesContract); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => FuturesContract, value); }
        }
        public double FuturesPrice
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => FuturesPrice); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => FuturesPrice, value); }
        }
        public double IndexPrice
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => IndexPrice); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => IndexPrice, value); }
        }
        public double BasisValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => BasisValue); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => BasisValue, value); }
        }
        public double BuildCombinationValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => BuildCombinationValue); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => BuildCombinationValue, value); }
        }
        public double BuildBasisValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => BuildBasisValue); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => BuildBasisValue, value); }
        }
        public double BuildImpactValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => BuildImpactValue); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => BuildImpactValue, value); }
        }
        public double BuildDeviationValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => BuildDeviationValue); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => BuildDeviationValue, value); }
        }
        public double CloseCombinationValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => CloseCombinationValue); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => CloseCombinationValue, value); }
        }
        public double CloseBasisValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => CloseBasisValue); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => CloseBasisValue, value); }
        }
        public double CloseImpactValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => CloseImpactValue); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => CloseImpactValue, value); }
        }
        public double CloseDeviationValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => CloseDeviationValue); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => CloseDeviationValue, value); }
        }

        

        /// <summary>
        /// Tells Do whether the trading-time reset has already run. Init sets it when
        /// Utility.IsInitTime() returns true, and Do sets it on the first trading-time quote, so
        /// the reset in Do happens at most once while the flag stays set.
        /// </summary>
        private bool isOpenLimitSet = false;
        private CalcCommonFunc calcCommonFunc = new CalcCommonFunc();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TemplateItem _templateItem=null;

        /// <summary>
        /// Created lazily by BasisMonitorCalcResult. Init and Do read the futures, index, basis and
        /// combination figures from it, so it must exist before Do runs.
        /// </summary>
        public BasisMonitorCalc CalcResult;
        public TemplateItem templateItem
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _templateItem;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _templateItem = value;
            }
        }

        static object _lock = new object();

        /// <summary>
        /// Called from the worker thread with the three points of each new chart sample and the
        /// template ID. Any exception it throws is caught in Do and does not stop the loop.
        /// </summary>
        public Action<List<SpreadsInfo>,string> ChartDataUpdated;
        /// <summary>
        /// Chart history as a list of samples, each holding three SpreadsInfo points. The worker,
        /// Save and the trading-time reset all lock on this list before touching it.
        /// </summary>
        public List<List<SpreadsInfo>> InitCharData
        {
            get { return GetValue(() => InitCharData); }
            set { SetValue(() => InitCharData, value); }
        }
        /// <summary>
        /// Filled by InQuote on the quote event thread and emptied by DeQuote on the worker.
        /// CancalSubscribe sets it to null, after which InQuote drops every snapshot.
        /// </summary>
        private Queue<QuoteSnapshot> quoteSnapshot = new Queue<QuoteSnapshot>();
        /// <summary>
        /// Signalled after each queued quote and on cancellation, so a worker that found the queue
        /// empty wakes up to check again.
        /// </summary>
        AutoResetEvent are = new AutoResetEvent(false);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool isSelected { get; set; }
        /// <summary>
        /// Quotes are queued from construction onward, even before Run starts the worker, and they
        /// wait in the queue until Do drains them.
        /// </summary>
        public BasisMonitorItem()
        {
            QuaberixContext.QuoteAdapter.OnPublished += KCallBack;
            
            InitCharData = new List<List<SpreadsInfo>>();
        }
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            // The cast throws InvalidCastException if the container is not a FutureSpotArbitrage.
            _container = (FutureSpotArbitrage)Container;
        }

        /// <summary>
        /// path is a folder: the file name is the current date in yyyyMMdd form plus ".json". This
        /// is the same layout Init reads from under data/TemplateID. The write is queued on the UI
        /// dispatcher and returns before it runs.
        /// </summary>
        public void Save(string path)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                lock (this.InitCharData)
                {
                    path = Path.Combine(path, $"{DateTime.Now.ToString("yyyyMMdd")}.json");
                    JsonHelper.Save(this.InitCharData, path);
                }
            }));
        }
        /// <summary>
        /// Reads the saved history and keeps only the points dated today, dropping any sample left
        /// with no points. If the file yields null, InitCharData stays as it was. Otherwise the
        /// list is replaced by a new one, so code holding the old list keeps the old contents.
        /// </summary>
        public void LoadData(string path)
        {
            var data = JsonHelper.Read<List<List<SpreadsInfo>>>(path);



            if (data != null)
            {
                var localdata = new List<List<SpreadsInfo>>();
                foreach (var item in data)
                {
                    var temp = item.Where(i => i.DateTime.Date == DateTime.Now.Date).ToList();
                    if (temp.Count > 0)
                    {
                        localdata.Add(temp);
                    }
                }

                InitCharData = localdata;
            }
        }
        /// <summary>
        /// Receives every snapshot the adapter publishes, not only the subscribed codes. A
        /// LastPrice of zero is discarded; otherwise the result of QuoteSnapshot.Clone is queued
        /// and the worker is woken.
        /// </summary>
        private void KCallBack(object sender, QuoteSnapshot SNAPSHOT)
        {
            if (SNAPSHOT.LastPrice == decimal.Zero) return;
            var tmpSnapshotData = QuoteSnapshot.Clone(SNAPSHOT);
            InQuote(tmpSnapshotData);
            are.Set();
        }



        /// <summary>
        /// Returns the text before the first dot, so "SH.main" gives "SH". A code with no dot comes
        /// back unchanged.
        /// </summary>
        public string GetNewMarketCode(string marketCode)
        {
            string[] strarr = (marketCode).Split('.');
            return strarr[0];
        }
        /// <summary>
        /// Cancelling before are.Set matters: the woken worker goes straight back to the while
        /// test, sees the request and leaves the loop. Do swaps in a fresh token source when it
        /// starts, so this cancels whichever source is current at the time of the call.
        /// </summary>
        public void CancellationTask()//取消三线图任务（关闭模板的时候）
        {
            _cancellationTokenSource.Cancel();
            
            CancalSubscribe();
            are.Set();
            UnMonitorSubscribe();
        }
        /// <summary>
        /// Subscribes every build and close spot component, both futures contracts and the index.
        /// The adapter is passed this class as the subscriber.
        /// </summary>
        public void MonitorSubscribe()// 行情订阅
        {
            var ComTempData = templateItem.templateSetting.BuildCloseSetting;//建仓平仓结构体

            foreach (var item in ComTempData.BuildSpotCode.ComTemplateList)//建仓现货行情订阅
            {
                QuaberixContext.QuoteAdapter.Subscribe(item.Code, GetNewMarketCode(item.Market), this);
            }
            foreach (var item in ComTempData.CloseSpot.ComTemplateList)//平仓现货行情订阅
            {
                QuaberixContext.QuoteAdapter.Subscribe(item.Code, GetNewMarketCode(item.Market), this);
            }

            QuaberixContext.QuoteAdapter.Subscribe(ComTempData.BuildFutureCode.ProdCode, ComTempData.BuildFutureCode.Market, this);//建仓期货行情订阅
            QuaberixContext.QuoteAdapter.Subscribe(ComTempData.CloseFutureCode.ProdCode, ComTempData.CloseFutureCode.Market, this);//平仓期货行情订阅
            // The index code and mapped market are joined and split again, so arryStr[1] is the
            // part after the first dot. For example, "000300" with market "SSE" gives "000300" and
            // "SSE".
            string indexName = ComTempData.BuildSpotCode.Index.IndexCode + "." + calcCommonFunc.GetNewMarketCode(ComTempData.BuildSpotCode.Index.MarketCode);
            string[] arryStr = indexName.Split('.');
            QuaberixContext.QuoteAdapter.Subscribe(arryStr[0], arryStr[1], this);//当前两市指数行情订阅

        }
        /// <summary>
        /// An empty code list with SubscribeType.CanncelAll removes this item's subscriptions as a
        /// whole, not code by code.
        /// </summary>
        public void UnMonitorSubscribe()//取消订阅
        {
            QuaberixContext.QuoteAdapter.Subscribe(new List<QuoteCode>(), this, SubscribeType.CanncelAll);
        }
        /// <summary>
        /// CalcResult is created once and then reused, so later calls ignore a different
        /// templateItem argument. Any failure inside the refresh is logged and passed on to the
        /// caller.
        /// </summary>
        public void BasisMonitorCalcResult(TemplateItem templateItem)
        {
            if (CalcResult == null)
            {
                CalcResult = new BasisMonitorCalc(templateItem);
            }
            try
            {
                // The open-limit check below reads the setting from the templateItem property, not
                // from the argument.
                CalcResult.ObtainMethod();

                if (this.templateItem.templateSetting.DetailLimitSetting.IsOpenLimitSet)
                {
                    //替换现货
                    CalcResult.TiHuanStocks();
                }
                else
                {
                    //刷新股票状态，处理停牌的股票和是否开通申购、赎回
                    CalcResult.StocksState();
                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError(ex.ToString());
                throw;
            }
        }
        public void InitChart()
        {
        }
        /// <summary>
        /// Any exception in the steps below, including one rethrown from the dispatcher call, is
        /// logged and turns into a false result, which Run reports to the user.
        /// </summary>
        public bool Init()
        {
            try
            {
                #region 检查ETF交易日是否和模板交易日一致
                TradeDayIsSomesame();
                #endregion
                #region 从本地磁盘加载数据
                // History is loaded from disk only when nothing is in memory, so a second Init
                // keeps the current chart.
                if (InitCharData.Count == 0)
                {
                    var path = Path.Combine(((QCControl)this.Container).GetRootPath(), "data");
                    path = Path.Combine(path, templateItem.templateSetting.TemplateID);
                    var date = DateTime.Now.ToString("yyyyMMdd") + ".json";
                    var file = Path.Combine(path, date);
                    LoadData(file);
                }
                #endregion

                MonitorSubscribe();
                BasisMonitorCalcResult(templateItem);//指标结果刷新

                // IsInitTime has three outcomes, and each picks a different starting calculation.
                // Only the true branch sets isOpenLimitSet, so after a false or null result Do
                // still resets the chart on its first trading-time quote.
                if (Utility.IsInitTime() == false)
                {
                    CalcResult.CalcPerCloseMethod();
                }
                else if (Utility.IsInitTime() == null)
                {
                    CalcResult.CalcLastMethod();
                }
                else
                {
                    isOpenLimitSet = true;
                    CalcResult.CalcMethod();
                }
                // Invoke blocks until the UI thread has copied the first results into the bound
                // properties.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    BasisMonitorTemplateName = templateItem.templateSetting.Name;
                    FuturesContract = CalcResult.futureCode.Split('.')[0];
                    FuturesPrice = (double)CalcResult.futureValue[CalcResult.futureCode].LastQuote.LastPrice;
                    IndexPrice = (double)CalcResult.indexValue[CalcResult.indexCode].LastQuote.LastPrice;
                    BasisValue=CalcResult.basis;
                    BuildCombinationValue = CalcResult.buildCombination;
                    BuildBasisValue = CalcResult.buildBasis;
                    BuildImpactValue = CalcResult.buildImpact;
                    BuildDeviationValue = CalcResult.buildDeviation;
                    CloseCombinationValue = CalcResult.closeCombination;
                    CloseBasisValue = CalcResult.closeBasis;
                    CloseImpactValue = CalcResult.closeImpact;
                    CloseDeviationValue = CalcResult.closeDeviation;
                    templateItem.PortfolioInfo.SetTempalte(templateItem);
                });
                return true;
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// TradeDay and today are compared as yyyyMMdd integers, so an earlier day is always the
        /// smaller number. Each ETF entry in the build or close basket with an older TradeDay adds
        /// to the count. One or more stale entries show a single warning, and Init carries on
        /// either way.
        /// </summary>
        private void TradeDayIsSomesame()
        {
            int isSameFlag = 0;
            int today = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
            foreach (var item in templateItem.templateSetting.BuildCloseSetting.BuildSpotCode.ETFTemplateList)
            {
                if (item.TradeDay < today)
                    isSameFlag++;
            }
            foreach (var item in templateItem.templateSetting.BuildCloseSetting.CloseSpot.ETFTemplateList)
            {
                if (item.TradeDay < today)
                    isSameFlag++;
            }
            if (isSameFlag > 0)
            {
                 templateItem._container.MessageBox.Show("ETF篮子和日期不匹配，是否继续操作？", "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }



        /// <summary>
        /// On success it logs to the container's log region and starts Do on a new thread. That
        /// thread is a foreground thread, so it keeps running until cancellation or an exception
        /// ends its loop.
        /// </summary>
        public void Run()
        {
            if (Init()==false)
            {
                templateItem._container.MessageBox.Show("品种合约不正确或历史数据获取失败!", "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {

                templateItem._container.LogRegion.AddLog("模板:" + templateItem.templateSetting.Name + "初始化成功", HSLogLevel.Warn);
            });

            Thread t2 = new Thread(Do);
            t2.Start();
        }
        /// <summary>
        /// Setting the queue to null is what makes InQuote ignore any quote still in flight after
        /// the event is unhooked.
        /// </summary>
        public void CancalSubscribe()
        {
            QuaberixContext.QuoteAdapter.OnPublished -= KCallBack;
            quoteSnapshot = null;
        }

        /// <summary>
        /// Any exception not handled inside the loop is logged and ends the worker for good. Only
        /// Run starts a new one.
        /// </summary>
        private void Do()
        {
            
            try
            {
                _cancellationTokenSource = new CancellationTokenSource();
                long Sequence = 0;
                DateTime iNow = DateTime.Now;

                while (!_cancellationTokenSource.IsCancellationRequested)
                {
                    if (quoteSnapshot.Count>0)
                    {
                        var theQuote = DeQuote();
                        var isTradeTime = Utility.IsTradeTime();
                        // The first quote seen in trading time without the flag set clears the
                        // pre-session chart, then resubscribes and refreshes CalcResult before the
                        // quote is applied.
                        if ((isTradeTime == true) && (isOpenLimitSet == false))
                        {
                            isOpenLimitSet = true;
                            lock (InitCharData)
                            {
                                InitCharData.Clear();
                            }
                            MonitorSubscribe();
                            BasisMonitorCalcResult(templateItem);
                        }
                        // Every dequeued quote updates the calculation, but only quotes for the
                        // futures contract in trading time go on to the display, orders and chart.
                        CalcResult.UpdateMethod(theQuote);
                        CalcResult.CalcMethod(theQuote);
                        string newMarketCode = calcCommonFunc.GetNewMarketCode(theQuote.MarketCode);
                        // The quote's market is mapped the same way as in MonitorSubscribe so that
                        // the joined code can match CalcResult.futureCode.
                        if (theQuote.ProdCode + "." + newMarketCode == CalcResult.futureCode && isTradeTime == true)//将数据放到对应的序列中，在交易时间内才画线
                        {
                            // Unlike Init, these properties are set directly on the worker thread.
                            FuturesContract = CalcResult.futureCode.Split('.')[0];
                            FuturesPrice = (double)CalcResult.futureValue[CalcResult.futureCode].LastQuote.LastPrice;
                            IndexPrice = (double)CalcResult.indexValue[CalcResult.indexCode].LastQuote.LastPrice;
                            BasisValue=CalcResult.basis;
                            BuildCombinationValue = CalcResult.buildCombination;
                            BuildBasisValue = CalcResult.buildBasis;
                            BuildImpactValue = CalcResult.buildImpact;
                            BuildDeviationValue = CalcResult.buildDeviation;
                            CloseCombinationValue = CalcResult.closeCombination;
                            CloseBasisValue = CalcResult.closeBasis;
                            CloseImpactValue = CalcResult.closeImpact;
                            CloseDeviationValue = CalcResult.closeDeviation;
                            // Orders are checked on every futures quote, before the
                            // once-per-second limit below, so that limit applies only to chart
                            // points.
                            if (templateItem.SolutionsList.Count >= 1)
                            {
                                SolutionsItem bi = templateItem.BuildSoluItem();
                                if (bi != null)
                                {
                                    templateItem.BuildMultipleOrder(bi);
                                }
                                SolutionsItem ci = templateItem.CloseSoluItem();
                                if (ci != null)
                                {
                                    templateItem.CloseMultipleOrder(ci);
                                }
                            }
                            // Integer division groups timestamps that differ only in their last
                            // three digits. For example, 12345678 and 12345999 both give 12345, so
                            // only the first of them produces a chart sample.
                            if (Sequence == theQuote.TimeStamp / 1000 || isTradeTime != true)
                            {
                                continue;
                            }
                            Sequence = theQuote.TimeStamp / 1000;
                            // A quote without a data time is stamped with the local clock instead.
                            if (theQuote.DataTime == DateTime.MinValue)
                            {
                                iNow = DateTime.Now;
                            }
                            else
                            {
                                iNow = theQuote.DataTime;
                            }
                            List<SpreadsInfo> spreadsInfos = new List<SpreadsInfo>()
                            {
                                new SpreadsInfo
                                {
                                    Name = "BasisLine",
                                    Value = BasisValue,
                                    DateTime = iNow
                                },
                                new SpreadsInfo
                                {
                                    Name = "BuildLine",
                                    Value = BuildCombinationValue,
                                    DateTime = iNow
                                },
                                new SpreadsInfo
                                {
                                    Name = "CloseLine",
                                    Value = CloseCombinationValue,
                                    DateTime = iNow
                                }
                            };

                            // Hour*100+Minute turns 9:29 into 929 and 9:30 into 930. Earlier
                            // samples are still sent to ChartDataUpdated but are not kept in
                            // InitCharData, so they are not saved.
                            int nowInt = iNow.Hour * 100 + iNow.Minute;
                            if (nowInt >= 930)
                            {
                                lock (InitCharData)
                                {
                                    InitCharData.Add(spreadsInfos);
                                }

                            }
                            #region 绘制价差线
                            if (ChartDataUpdated != null)
                            {
                                try
                                {
                                    ChartDataUpdated(spreadsInfos, templateItem.templateSetting.TemplateID);

                                }
                                catch
                                {
                                    Console.WriteLine("模板为空啦");
                                }
                            }
                            #endregion                            
                        }
                    }
                    else
                    {
                        // Blocks until KCallBack or CancellationTask signals.
                        are.WaitOne();
                    }
                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Every 3000 ms it queues the adapter's snapshots for two fixed codes in a loop that never
        /// ends. It does not signal are, so a worker waiting in WaitOne picks them up only at its
        /// next wake-up.
        /// </summary>
        public void TaskTest()
        {
            Task.Factory.StartNew(()=> {
                while (true)
                {
                    var snap = QuaberixContext.QuoteAdapter.GetSnapshot("600019.SSE", "SH_main");
                    InQuote(snap);
                    var snap2 = QuaberixContext.QuoteAdapter.GetSnapshot("600000.SSE", "SH_main");
                    InQuote(snap2);
                    Thread.Sleep(3000);
                }
            });
        }
        /// <summary>
        /// The queue reference is read once, so a concurrent CancalSubscribe cannot null it between
        /// the check and the lock. The second check inside the lock stops any enqueue after
        /// cancellation.
        /// </summary>
        private void InQuote(QuoteSnapshot i)
        {
            var q = quoteSnapshot;
            if (q == null) return;
            lock (q)
            {
                if (quoteSnapshot != null) q.Enqueue(i);
            }
        }
        /// <summary>
        /// Returns null when the queue is empty. Do calls it only after seeing a non-empty queue.
        /// </summary>
        private QuoteSnapshot DeQuote()
        {
            lock (quoteSnapshot)
            {
                if (quoteSnapshot.Count > 0) return quoteSnapshot.Dequeue();
                return null;
            }
        }
    }

}
