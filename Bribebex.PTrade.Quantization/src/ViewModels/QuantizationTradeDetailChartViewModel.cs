/*
 * Drives a back-test detail panel that shows a log control and a K-line chart found in its view.
 * It polls a back-test result API on a one-shot timer and draws strategy net-value and benchmark
 * lines, plus entrust markers, on the chart. Aggregator messages set the current trade id and
 * business type. The timer callback pages results using the offset in _resultCount, keeps points
 * dated today or later, and hands drawing to the UI thread. A reset flag, set by the chart's init
 * callback, clears the collected series so the lines are rebuilt from offset zero.
 */
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.Core;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Input;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Media;
using QUABERIX.Component.BackTesting;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.Component.Quote;
using System.Collections.ObjectModel;

using ResultModel = Bribebex.PTrade.SmartInvest.ResultModel;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QuantizationTradeDetailChartViewModel", typeof(IPlugin))]
    public class QuantizationTradeDetailChartViewModel:Plugin
    {
        private QuaberixStrategyLog TradeLog; //查看回测日志控件

        private QuaberixQuoteTrendChart DetailChart;//回测K线行情控件

        /// <summary>
        /// Both lists get a point in the same loop iteration, so they stay equal in length and
        /// aligned by time.
        /// </summary>
        private List<KeyValuePair<DateTime, double>> _benchmarkValues; //基准数据
        private List<KeyValuePair<DateTime, double>> _strategyNetValues; //策略净值数据

        /// <summary>
        /// While null, the timer callback returns at once; a different id arriving in
        /// OnTradeSelected starts a new result stream.
        /// </summary>
        private string _currentTradeId; //记录当前处理的回测id
        private string _businessType; //记录当前处理的业务类型

        /// <summary>
        /// Created with due time -1, so it stays dormant until SetLogGetIntervalTime schedules it;
        /// each run schedules at most one further run.
        /// </summary>
        private Timer _queryTimer; //查询回测结果定时器
        /// <summary>
        /// Set by InitDetailChartCallBack and read by the timer callback, both before paging and
        /// inside its paging loop.
        /// </summary>
        private bool _needReset; //重置标记
        /// <summary>
        /// Offset passed to QueryTradeResult; it grows by each page's count so the next query
        /// starts after the rows already read.
        /// </summary>
        private int _resultCount; //回测结果数量
        
        /// <summary>
        /// False while the chart is switching stock code; AppendNetValueLines draws nothing until
        /// InitDetailChartCallBack sets it.
        /// </summary>
        private bool _isChartReady;
        /// <summary>
        /// Snapshot high and low of the charted code; GetMarkerPrice uses them as marker heights
        /// when markers are not limited to the current code.
        /// </summary>
        private double _highPrice; // k线最大值
        private double _lowPrice; // k线最小值

        private int _tradeState;
        /// <summary>
        /// Looked up in GetEntrustStatusName to turn a status character into a display name.
        /// </summary>
        private ConfigItem _entrustStatusConfig; //委托状态数据字典

        public QuantizationTradeDetailChartViewModel()
        {
            _benchmarkValues = new List<KeyValuePair<DateTime, double>>();
            _strategyNetValues = new List<KeyValuePair<DateTime, double>>();
            // Code-switch messages are subscribed here at construction, while the other
            // subscriptions wait for OnOpened.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuoteCodeMessage>>().Subscribe(OnQuoteCodeMessage);
        }

        public override void OnOpened()
        {
            // If the "EntrustStatus" config or its child with Value "1" is missing,
            // _entrustStatusConfig stays null and status names fall back to the raw character.
            ConfigItem entrustStatus = ((Global)IoC.Get<IGlobal>())?.SystemConfig["EntrustStatus"];
            _entrustStatusConfig = entrustStatus?.Items.Find((ConfigItem x) => x.Value == "1");
            
           if (_queryTimer == null)
           {
               // Due time and period of -1 keep the timer disabled.
               _queryTimer = new Timer(OnQueryTimer, null, -1, -1);
           }
            // 取得日志和图表控件
            InitChart();
            // 订阅 "显示当前选中的回测"
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeMessage>>().Subscribe(OnQuantizationTradeMessage);
            // 从参数寻优界面获取日志信息和委托信息
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSendLogMessage>>().Subscribe(OnTradeLogReceived);
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSelectedMessage>>().Subscribe(OnTradeSelected);
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSendObjectMessage>>().Subscribe(OnResultObjectReceived);
        }

        /// <summary>
        /// Replaced wholesale by OnResultObjectReceived.
        /// </summary>
        public ObservableCollection<ResultModel> ResultCollection
        {
            get { return GetValue(() => ResultCollection); }
            set { SetValue(() => ResultCollection, value); }
        }

        public QuoteCode QuoteCode
        {
            get
            {
                return GetValue(() => QuoteCode);
            }
            set
            {
                SetValue(() => QuoteCode, value);
            }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public bool OnlyShowCurrentCode
        {
            get
            {
                return GetValue(() => OnlyShowCurrentCode);
            }
            set
            {
                // The callback passed to SetValue runs the timer at once, so markers are redrawn
                // under the new filter and price rule.
                SetValue(() => OnlyShowCurrentCode, value, () => SetLogGetIntervalTime(0));
            }
        }

        /// <summary>
        /// Each get builds a new command; it writes the global log text, not the log control's
        /// text, to the chosen file.
        /// </summary>
        public DelegateCommand ExportLogCommand
        {
            get
            {
                return new DelegateCommand
                (() =>
                {
                    System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                    sfd.DefaultExt = ".txt";
                    sfd.Filter = "文本文件(.txt)|*.txt";
                    sfd.FilterIndex = 1;
                    sfd.FileName = "QuanTrade_Log";
                    if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {

                        try
                        {
                            // FileMode.Create overwrites an existing file of the same name.
                            using (FileStream myStream = new FileStream(sfd.FileName, FileMode.Create, FileAccess.Write))
                            {
                                using (StreamWriter sw = new StreamWriter(myStream, Encoding.UTF8))
                                {
                                    sw.Write(QuantizationStatic.TradeLogInfo);
                                    sw.Close();
                                }
                                myStream.Close();
                            }
                            MessageBox.Info("导出成功!", "提示");
                        }
                        catch (Exception ex)
                        {
                            // Any I/O error is reported in a message box instead of being raised.
                            MessageBox.Error(ex.Message, "保存失败!");
                            sfd.Dispose();
                        }
                    }
                    sfd.Dispose();
                });

            }
        }

        public ICommand QuoteCodeSelectedCommand
        {
            get
            {
                return new DelegateCommand
                (() =>
                {
                    SelectQuoteCodeCommandEx();

                });
            }
        }

        public ICommand StockCodeChangedCommand
        {
            get
            {
                return new DelegateCommand
                (() =>
                {
                    IsCurrentStockCode();

                });
            }
        }

        #region 从主框架获取股票代码切换
        /// <summary>
        /// Points the chart at the selected code and stores that code's snapshot high and low for
        /// marker placement.
        /// </summary>
        private void SelectQuoteCodeCommandEx()
        {
            QuoteCode quoteCode = QuoteCode;
            // With no code selected, the chart keeps its current code.
            if (quoteCode == null)
            {
                return;
            }
            Execute.OnUIThread(() =>
            {
                if (DetailChart != null)
                {
                    // Lines stay undrawn until InitDetailChartCallBack sets the flag again.
                    _isChartReady = false;
                    DetailChart.StockCodeKey = quoteCode;

                    QUABERIX.Common.Models.QuoteSnapshot quoteSnapshot = Bribebex.PTrade.Core.QuoteHelper.GetSnapshot(quoteCode.ProdCode, quoteCode.MarketCode);
                    _highPrice = (double)quoteSnapshot.HighPrice;
                    _lowPrice = (double)quoteSnapshot.LowPrice;
                }
            });
        }

        /// <summary>
        /// True only when a code is set and StockCode equals its ProdCode.
        /// </summary>
        private bool IsCurrentStockCode()
        {
            return QuoteCode != null && StockCode == QuoteCode.ProdCode;
        }
        #endregion 

        #region 订阅
        /// <summary>
        /// 获取日志控件和行情控件
        /// </summary>
        private void InitChart()
        {
            // Each control is looked up only while its field is null, so repeated calls skip the
            // visual-tree search and add the ChartInitComplete handler once per found chart; any
            // exception is swallowed.
            try
            {
                // 第一次获取日志控件信息
                if (TradeLog == null)
                {
                    TradeLog = VisualTreeOper.FindFirstVisualChild<QuaberixStrategyLog>(base.View, "QuaberixStrategyLog");
                    if (TradeLog != null)
                    {
                        // Seeds the log control with log text already collected before the control
                        // was found.
                        if (!string.IsNullOrEmpty(QuantizationStatic.TradeLogInfo))
                        {
                            TradeLog.LogInfo = QuantizationStatic.TradeLogInfo;
                        }
                    }
                }

                // 获取行情控件信息
                if (DetailChart == null)
                {
                    DetailChart = VisualTreeOper.FindFirstVisualChild<QuaberixQuoteTrendChart>(base.View, "QuaberixQuoteTrendChart");

                    if (DetailChart != null)
                    {
                        _isChartReady = false;
                        DetailChart.ChartInitComplete += InitDetailChartCallBack;
                        // With no trade selected, the chart starts on this fixed code, and its
                        // snapshot supplies the marker high and low.
                        QuoteCode quoteCode = new QuoteCode("510300", QuoteCode.ETF);
                        DetailChart.StockCodeKey = quoteCode;

                        QUABERIX.Common.Models.QuoteSnapshot quoteSnapshot = Bribebex.PTrade.Core.QuoteHelper.GetSnapshot("510300", QuoteCode.ETF);
                        _highPrice = (double)quoteSnapshot.HighPrice;
                        _lowPrice = (double)quoteSnapshot.LowPrice;
                    }
                }
            }
            catch { }

        }

        /// <summary>
        /// Period -1 makes each call a single shot: the default waits 60 s, 0 runs the callback at
        /// once, and 100 is the short retry used while busy. If the timer does not exist yet,
        /// nothing happens.
        /// </summary>
        private void SetLogGetIntervalTime(int intervalMilliseconds = 60000)
        {
            _queryTimer?.Change(intervalMilliseconds, -1);
        }

        /// <summary>
        /// 查询回测结果+绘制交易标识点
        /// </summary>
        /// <param name="state"></param>
        private void OnQueryTimer(object state)
        {
            // Returning here does not reschedule, so polling stays off until something calls
            // SetLogGetIntervalTime.
            if (_currentTradeId == null)
            {
                return;
            }

            // IsIdle works as a busy flag; a run that finds it cleared retries in 100 ms instead
            // of overlapping the running pass.
            if (!base.IsIdle)
            {
                SetLogGetIntervalTime(100);
                return;
            }

            // Markers are rebuilt on every pass, before the results are queried.
            base.IsIdle = false;

            //开始绘制标识点
            DrawTradeMarker();

            // true 有数据  false 没有数据
            bool hasData = false;

            // 需要重新加载时清空已有数据
            if (_needReset)
            {
                // A reset restarts paging at offset 0 and sets hasData, so the lines are redrawn even
                // if the query returns nothing new.
                _resultCount = 0;
                _benchmarkValues.Clear();
                _strategyNetValues.Clear();
                _needReset = false;
                hasData = true;
            }

            #region 查询回测结果
            // Pages until an API error, a null result, a zero count or a parse failure. For
            // example, a first page with count 50 raises _resultCount to 50, and the next query
            // asks from offset 50.
            while (true)
            {
                // A reset raised mid-loop by the chart callback abandons this pass; the callback
                // has already scheduled an immediate run that will clear the lists.
                if (_needReset)
                {
                    base.IsIdle = true;
                    return;
                }

                QuantizationApiResult<QuantizationTradeResultInfos> quantizationApiResult = QuantizationStatic.GetApi().QueryTradeResult(_currentTradeId, _resultCount);
                if (quantizationApiResult.ErrorNo != 0 || quantizationApiResult.Result.result == null)
                {
                    break;
                }

                int count = quantizationApiResult.Result.count;
                if (count <= 0)
                {
                    break;
                }

                // The offset is advanced before parsing, so a page that fails to parse is not
                // requested again.
                _resultCount += count;

                try
                {
                    var timeArray = quantizationApiResult.Result.result.benchmark.time;
                    var valueArray = quantizationApiResult.Result.result.benchmark.value;
                    var overallReturnArray = quantizationApiResult.Result.result.overallReturn.value;
                    for (int i = 0; i < count; i++)
                    {
                        // Times are millisecond offsets added to a fixed base date, and a null
                        // counts as 0. For example, 3,600,000 gives the base plus 3600 s, one hour
                        // later.
                        DateTime dateTime = DateTime.Parse("2022-01-01 00:00:00").AddSeconds((timeArray[i] ?? 0.0) / 1000.0);
                        // Points dated before today are skipped but still counted in _resultCount,
                        // so they are not fetched again.
                        if (dateTime < DateTime.Today)
                        {
                            continue;
                        }

                        // Null values are recorded as 0.0.
                        _benchmarkValues.Add(new KeyValuePair<DateTime, double>(dateTime, valueArray[i] ?? 0.0));
                        _strategyNetValues.Add(new KeyValuePair<DateTime, double>(dateTime, overallReturnArray[i] ?? 0.0));
                        hasData = true;
                    }
                }
                catch
                {
                    // An exception here, such as an array shorter than count, ends paging; points
                    // added before it remain.
                    break;
                }
            }
            #endregion 

            // After a reset, hasData is true even when no point was added, so AppendNetValueLines
            // still runs and can publish an empty data message.
            if (hasData)
            {
                Execute.OnUIThread(() => AppendNetValueLines());
            }

            base.IsIdle = true;
            // Schedules the next poll 60 s later.
            SetLogGetIntervalTime();
        }

        /// <summary>
        /// 订阅处理 - 详细行情控件加载回调处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InitDetailChartCallBack(object sender, EventArgs e)
        {
            // Series names must match the keys used in AppendNetValueLines; both start at 0 on a
            // percent scale.
            DetailChart?.AddPercentLineSeries(0, "StrategyNv", Colors.Red);   //净值数据
            DetailChart?.AddPercentLineSeries(0, "Benchmark", Colors.Orange);   //基准数据
            // Marks the lists for clearing and runs the timer now, so the new chart gets every
            // point from offset 0.
            _needReset = true;
            _isChartReady = true;
            SetLogGetIntervalTime(0);
        }

        /// <summary>
        /// 加载绘制净值和基准线到控件上
        /// </summary>
        private void AppendNetValueLines()
        {
            // Runs on the UI thread; while the chart is not ready, the collected points stay in
            // the lists and are not drawn.
            if (!_isChartReady)
            {
                return;
            }

            // Points are drawn only when both series have data; otherwise null values are
            // published.
            if (_strategyNetValues.Count > 0 && _benchmarkValues.Count > 0)
            {
                DetailChart?.AppendValue("StrategyNv", _strategyNetValues); // 净值数据
                DetailChart?.AppendValue("Benchmark", _benchmarkValues);  // 基准数据

                // Publishes the latest benchmark and strategy values as strings formatted with the
                // current culture.
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSendDataMessage>>().Publish(new QuantizationTradeSendDataMessage(
                    _benchmarkValues[_benchmarkValues.Count - 1].Value.ToString(),
                    _strategyNetValues[_strategyNetValues.Count - 1].Value.ToString()));
                return;
            }

            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSendDataMessage>>().Publish(new QuantizationTradeSendDataMessage(null, null));
        }

       #endregion 订阅

        #region 绘制交易标识点
        /// <summary>
        /// 绘制交易标识点
        /// </summary>
        private void DrawTradeMarker()
        {
            // Runs on the timer thread. It builds markers there and posts only the chart update to
            // the UI thread. An unknown business type leaves the dictionary empty, which clears
            // the chart's markers. A margin type without credit trade data returns early and
            // leaves the existing markers as they are.
            try
            {
                var dicTradeMarker = new Dictionary<string, TradeMarker>();
                // 根据不同业务类型处理数据
                switch (_businessType)
                {
                    case "normal_trade":  // 普通交易业务
                        ProcessNormalTrade(dicTradeMarker, IsNormalEntrust);
                        break;

                    case "other_trade":
                        ProcessNormalTrade(dicTradeMarker, IsExchangeEntrust);
                        break;

                    case "margin_trade":  // 融资交易业务
                        if (!ProcessMarginTrade(dicTradeMarker))
                        {
                            return;
                        }
                        break;

                    default:
                        break;
                }

                Execute.OnUIThread(() => UpdateTradeMarkers(dicTradeMarker));
            }
            catch
            { }
        }

        // <summary>
        // 处理普通交易
        // </summary>
        private void ProcessNormalTrade(Dictionary<string, TradeMarker> dicTradeMarker, Predicate<EntrustQryResponse> predicate)
        {
            // Adds one marker for each entrust that passes the given filter.
            foreach (EntrustQryResponse item in base.SecuUser.TradeData.GetEntrustInfos(predicate))
            {
                AddTradeMarker(dicTradeMarker, Get_EntrustDatetime(item), item.EntrustStatus, item.EntrustBS, item.EntrustPrice);
            }
        }

        // <summary>
        // 处理融资交易 
        // </summary>
        private bool ProcessMarginTrade(Dictionary<string, TradeMarker> dicTradeMarker)
        {
            // A null credit user or trade data returns false, so the caller skips the marker
            // update.
            var entrustInfosMargin = base.CreUser?.TradeData?.GetEntrustInfos(IsMarginEntrust);
            if (entrustInfosMargin == null)
            {
                return false;
            }

            foreach (MarginEntrustQryResponse item in entrustInfosMargin)
            {
                AddTradeMarker(dicTradeMarker, GetMarginEntrustDatetime(item), item.EntrustStatus, item.EntrustBS, item.EntrustPrice);
            }
            return true;
        }

        /// <summary>
        /// The key joins the minute-resolution time and the direction, so entrusts in the same
        /// minute and direction share the first one's marker. For example, two buys at 09:31 give
        /// one marker, typed by the first buy's status.
        /// </summary>
        private void AddTradeMarker(Dictionary<string, TradeMarker> dicTradeMarker, DateTime entrustDatetime, char entrustStatus, char entrustBS, double entrustPrice)
        {
            string key = entrustDatetime.ToString() + entrustBS.ToString();
            if (dicTradeMarker.ContainsKey(key))
            {
                return;
            }

            TradeMarkerType tradeMarkerType = GetTradeMarkerType(entrustStatus, entrustBS);
            double price = GetMarkerPrice(entrustPrice, entrustBS);

            var tradeMarker = new TradeMarker(tradeMarkerType, entrustDatetime, price);
            // The context menu item passes the clicked marker to ShowEntrustDetail.
            var tradeMarkerContextMenu = new TradeMarkerContextMenu("查看详情", ShowEntrustDetail);
            tradeMarker.ContextMenuList.Add(tradeMarkerContextMenu);
            dicTradeMarker.Add(key, tradeMarker);
        }

        // <summary>
        // 更新k线图委托点
        // </summary>
        private void UpdateTradeMarkers(Dictionary<string, TradeMarker> dicTradeMarker)
        {
            // Clears every marker and adds the new set; the chart is refreshed only when a
            // dictionary was given.
            if (DetailChart == null) return;

            QuoteChartTradeMarker.ClearTradeMarker(DetailChart);

            if (dicTradeMarker != null)
            {
                foreach (KeyValuePair<string, TradeMarker> kvp in dicTradeMarker)
                {
                    QuoteChartTradeMarker.AddTradeMarker(DetailChart, kvp.Value);
                }
                DetailChart.Chart.Update();
            }
        }
        #endregion

        #region 查看详情、切换股票、显示当前回测行情
        /// <summary>
        /// 查看详情
        /// </summary>
        /// <param name="marker"></param>
        private void ShowEntrustDetail(TradeMarker marker)
        {
            // Queries entrusts again and lists each one that maps to the clicked marker. For
            // normal_trade, a match needs the same time, type and price. For other_trade and
            // margin_trade, only the time must match, so both directions in that minute are
            // listed.
            try
            {
                // 获取当前点击的标识点的时间
                DateTime markerDatetime = marker.DateTime;

                string text = "";
                switch (_businessType)
                {
                    case "normal_trade":
                        foreach (EntrustQryResponse entrustQryResponse in base.SecuUser.TradeData.GetEntrustInfos(IsNormalEntrust))
                        {
                            DateTime entrustDatetime = Get_EntrustDatetime(entrustQryResponse);
                            TradeMarkerType tradeMarkerType = GetTradeMarkerType(entrustQryResponse.EntrustStatus, entrustQryResponse.EntrustBS);
                            // The price is computed the same way as when the marker was drawn, so
                            // it can be compared with the marker's price.
                            double price = GetMarkerPrice(entrustQryResponse.EntrustPrice, entrustQryResponse.EntrustBS);
                            // 找出相对应标识点的所有委托数据
                            if (markerDatetime == entrustDatetime
                                && marker.TradeMarkerType == tradeMarkerType
                                && DoubleHelper.DoubleEquals(price, marker.Price))
                            {
                                text = AppendEntrustDetail(text, entrustQryResponse.EntrustTime, entrustQryResponse.StockCode, entrustQryResponse.EntrustBS,
                                    entrustQryResponse.EntrustPrice, entrustQryResponse.EntrustAmount, entrustQryResponse.EntrustStatus);
                            }
                        }
                        break;

                    case "other_trade":
                        foreach (EntrustQryResponse entrustQryResponse in base.SecuUser.TradeData.GetEntrustInfos(IsExchangeEntrust))
                        {
                            if (markerDatetime == Get_EntrustDatetime(entrustQryResponse))
                            {
                                text = AppendEntrustDetail(text, entrustQryResponse.EntrustTime, entrustQryResponse.StockCode, entrustQryResponse.EntrustBS,
                                    entrustQryResponse.EntrustPrice, entrustQryResponse.EntrustAmount, entrustQryResponse.EntrustStatus);
                            }
                        }
                        break;

                    case "margin_trade":
                        var entrustInfosMargin = base.CreUser?.TradeData?.GetEntrustInfos(IsMarginEntrust);
                        if (entrustInfosMargin == null)
                        {
                            return;
                        }
                        foreach (MarginEntrustQryResponse marginEntrustQryResponse in entrustInfosMargin)
                        {
                            if (markerDatetime == GetMarginEntrustDatetime(marginEntrustQryResponse))
                            {
                                text = AppendEntrustDetail(text, marginEntrustQryResponse.EntrustTime, marginEntrustQryResponse.StockCode, marginEntrustQryResponse.EntrustBS,
                                    marginEntrustQryResponse.EntrustPrice, marginEntrustQryResponse.EntrustAmount, marginEntrustQryResponse.EntrustStatus);
                            }
                        }
                        break;

                    default:
                        break;
                }

                // When no entrust matches, no message box appears.
                if (text != "")
                {
                    MessageBox.Info(text, "提示");
                }
            }
            catch { }
        }

        /// <summary>
        /// 拼接委托详情信息
        /// </summary>
        private string AppendEntrustDetail(string text, object entrustTime, string stockCode, char entrustBS, object entrustPrice, object entrustAmount, char entrustStatus)
        {
            // The header carries only the first match's time; each entrust then adds its own
            // block. A direction of '1' is shown as buy and any other as sell.
            if (text == "")
            {
                text = "委托日期时间 " + entrustTime;
            }
            return text + $"\r\n证券代码：{stockCode}\r\n方向：{((entrustBS == '1') ? "买入" : "卖出")}\r\n委托价格：{entrustPrice}\r\n委托数量：{entrustAmount}\r\n状态：{GetEntrustStatusName(entrustStatus)}";
        }

        /// <summary>
        /// 切换股票(从主框架获取股票代码)
        /// </summary>
        /// <param name="a"></param>
        private void OnQuoteCodeMessage(QuoteCodeMessage a)
        {
            // Messages for other groups are ignored; StockCode is set before QuoteCode, and
            // IsCurrentCodeEntrust compares against both.
            if (a.GroupId == base.GroupId)
            {
                StockCode = a.QuoteCode.ProdCode;
                QuoteCode = a.QuoteCode;
                SelectQuoteCodeCommandEx();
            }
        }

        /// <summary>
        /// 订阅显示当前回测行情
        /// </summary>
        /// <param name="a"></param>
        private void OnQuantizationTradeMessage(QuantizationTradeMessage a)
        {
            // Once both controls have been found, nothing is done. Otherwise the lookup is retried
            // 3 s later on the UI thread, away from the message handler's thread.
            if (a.IsOpenDetail)
            {
                if (TradeLog != null && DetailChart != null)
                {
                    return;
                }
                Task.Run(() =>
               {
                   Thread.Sleep(3000);
                   Execute.OnUIThread(() => InitChart());
               });
            }
        }

        /// <summary>
        /// 订阅显示日志信息
        /// </summary>
        /// <param name="a"></param>
        private void OnTradeLogReceived(QuantizationTradeSendLogMessage a)
        {
            // In both branches, the log control's text is replaced by the message text when the
            // control exists.
            if (a.Add)
            {
                if (TradeLog != null)
                {
                    TradeLog.LogInfo = a.StrLog;
                }
            }
            else if (TradeLog != null)
            {
                TradeLog.LogInfo = a.StrLog;
            }
        }

        /// <summary>
        /// 从参数寻优获取信息
        /// </summary>
        /// <param name="a"></param>
        private void OnTradeSelected(QuantizationTradeSelectedMessage a)
        {
            try
            {
                InitChart();
                // Reselecting the same id changes nothing, and polling of that stream continues.
                if (a.TradeId != _currentTradeId)
                {
                    if (TradeLog != null)
                    {
                        TradeLog.LogInfo = "";
                    }

                    // The timer is not scheduled here; polling starts when InitDetailChartCallBack
                    // or the OnlyShowCurrentCode setter runs it.
                    _currentTradeId = a.TradeId;
                    _businessType = a.BusinessType;
                    _tradeState = 0;
                    if (DetailChart != null)
                    {
                        // The chart returns to the default code, and line drawing waits for
                        // InitDetailChartCallBack.
                        _isChartReady = false;
                        QuoteCode quoteCode = new QuoteCode("510300", QuoteCode.ETF);
                        DetailChart.StockCodeKey = quoteCode;

                        QUABERIX.Common.Models.QuoteSnapshot quoteSnapshot = Bribebex.PTrade.Core.QuoteHelper.GetSnapshot("510300", QuoteCode.ETF);
                        _highPrice = (double)quoteSnapshot.HighPrice;
                        _lowPrice = (double)quoteSnapshot.LowPrice;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 从参数寻优获取结果集合
        /// </summary>
        /// <param name="a"></param>
        private void OnResultObjectReceived(QuantizationTradeSendObjectMessage a)
        {
            // The message object must be an ObservableCollection of ResultModel, or the cast
            // throws.
            ResultCollection = (ObservableCollection<ResultModel>)a.Obj;
        }

        #endregion

        #region 工具方法
        // <summary>
        // 普通交易委托过滤条件
        // </summary>
        private bool IsNormalEntrust(EntrustQryResponse a)
        {
            // Excludes exchange types "4" and "5"; when OnlyShowCurrentCode is set, it also keeps
            // only entrusts for the current code.
            return a.ExchangeType != "4" && a.ExchangeType != "5" &&
                   (!OnlyShowCurrentCode || IsCurrentCodeEntrust(a.StockCode, a.ExchangeType));
        }

        private bool IsExchangeEntrust(EntrustQryResponse a)
        {
            // Type "4" passes whatever the flag; type "5" passes only when the flag is off or the
            // entrust is for the current code.
            return a.ExchangeType == "4" ||
                   (a.ExchangeType == "5" && (!OnlyShowCurrentCode || IsCurrentCodeEntrust(a.StockCode, a.ExchangeType)));
        }

        // <summary>
        // 融资交易委托过滤条件
        // </summary>
        private bool IsMarginEntrust(MarginEntrustQryResponse a)
        {
            // Excludes entrust property "X"; the code filter works as in IsNormalEntrust.
            return a.EntrustProp != "X" &&
                   (!OnlyShowCurrentCode || IsCurrentCodeEntrust(a.StockCode, a.ExchangeType));
        }

        private bool IsCurrentCodeEntrust(string stockCode, string exchangeType)
        {
            // The exchange type is derived from the selected code's market, so the same stock code
            // on another market does not match.
            return stockCode == StockCode && exchangeType == MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);
        }

        private double GetMarkerPrice(double entrustPrice, char entrustBS)
        {
            // With OnlyShowCurrentCode, markers sit at the entrust price. Otherwise buys are drawn
            // at the snapshot low and sells at the high of the charted code.
            return OnlyShowCurrentCode ? entrustPrice :
                   (entrustBS == '1' ? _lowPrice : _highPrice);
        }

        // <summary>
        // 获取委托时间
        // </summary>
        private DateTime Get_EntrustDatetime(EntrustQryResponse a)
        {
            // Reduces the time to HHmm. For example, 93015 (5 digits) pads to 093015, giving 0930.
            // 93015123 (over 6 digits) drops 3 to 93015, giving 0930. 3 digits or fewer gives
            // 0000. 1500 (4 digits) pads to 001500, giving 0015.
            string valueString = a.EntrustTime.ToString();
            if (valueString.Length <= 3)
            {
                valueString = "000";
            }
            else if (valueString.Length == 5)
            {
                valueString = valueString.PadLeft(6, '0');
            }
            else if (valueString.Length > 6)
            {
                valueString = valueString.Remove(valueString.Length - 3, 3);
            }
            valueString = valueString.PadLeft(6, '0');
            valueString = valueString.Remove(valueString.Length - 2, 2);
            // A date that is not 8 characters is replaced by today's date.
            string valueString2 = a.EntrustDate.ToString();
            if (valueString2.Length != 8)
            {
                valueString2 = DateTime.Today.ToString("yyyyMMdd");
            }
            return DateTime.ParseExact(valueString2 + valueString, "yyyyMMddHHmm", CultureInfo.CurrentCulture);
        }

        // <summary>
        // 获取融资委托时间
        // </summary>
        private DateTime GetMarginEntrustDatetime(MarginEntrustQryResponse a)
        {
            // Same normalisation as Get_EntrustDatetime, applied to margin entrusts.
            string valueString = a.EntrustTime.ToString();
            if (valueString.Length <= 3)
            {
                valueString = "000";
            }
            else if (valueString.Length == 5)
            {
                valueString = valueString.PadLeft(6, '0');
            }
            else if (valueString.Length > 6)
            {
                valueString = valueString.Remove(valueString.Length - 3, 3);
            }
            valueString = valueString.PadLeft(6, '0');
            valueString = valueString.Remove(valueString.Length - 2, 2);
            string valueString2 = a.EntrustDate.ToString();
            if (valueString2.Length != 8)
            {
                valueString2 = DateTime.Today.ToString("yyyyMMdd");
            }
            return DateTime.ParseExact(valueString2 + valueString, "yyyyMMddHHmm", CultureInfo.CurrentCulture);
        }

        private string GetEntrustStatusName(char a)
        {
            // Returns the configured name for the status when present; otherwise returns the
            // status character itself.
            if (_entrustStatusConfig?.HasItem(a.ToString()) ?? false)
            {
                return _entrustStatusConfig[a.ToString()].Name;
            }
            return a.ToString();
        }

        /// <summary>
        /// 获取交易标识
        /// </summary>
        /// <param name="entrustStatus">委托状态</param>
        /// <param name="entrustBS">委托方向</param>
        private TradeMarkerType GetTradeMarkerType(char entrustStatus, char entrustBS)
        {
            // Direction '1' gives buy types and any other direction gives sell types. Status '8'
            // gives the plain Buy or Sell type, and any other status gives the Entrust variant.
            if(entrustBS == '1')
            {
                if (entrustStatus != '8') 
                    return TradeMarkerType.BuyEntrust;
                return TradeMarkerType.Buy;
            }
            else if (entrustStatus != '8') 
                    return TradeMarkerType.SellEntrust;
            
            return TradeMarkerType.Sell;
        }
 
        #endregion
    }
}
