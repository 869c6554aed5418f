/*
 * Drives a stock-screening strategy panel. A one-shot threading timer fires first when the view
 * opens and is re-armed for 30 seconds after each tick. Each tick polls a quantization API for the
 * strategy list, the current trade status, the screened stock list and the trade log, and writes
 * the results to bound properties and a log control on the UI thread. The monitor command starts
 * or stops a trade on a background task, then fires the timer at once so the state is re-read from
 * the server. Row commands turn "code.market" strings into quote codes and either publish them as
 * messages or open a trade dialog, while tickLock serializes ticks and IsIdle is shared by the
 * export command and the stock-list query.
 */
using QUABERIX.Common.Models;
using QUABERIX.Component.BackTesting;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("QuantizationChoseStockStrategyViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuantizationChoseStockStrategyViewModel : Plugin
    {
        /// <summary>
        /// Log control looked up in the view by OnOpened. Ticks start only from OnOpened, so it is
        /// set before any query writes to it.
        /// </summary>
        private QuaberixStrategyLog logCtrl;
        /// <summary>
        /// One-shot timer created with both periods infinite. It fires only when _Start gives it a
        /// due time, and each tick re-arms it.
        /// </summary>
        private System.Threading.Timer tmr;
        /// <summary>
        /// Id of the running trade, set from AddTrade's Message or the status query's trade_id. It
        /// is null when no trade runs, which makes _QueryTradeLog return at once.
        /// </summary>
        private string tradeApiId;
        /// <summary>
        /// Position the next log request starts from. At 0 the next page replaces the log text
        /// instead of being appended.
        /// </summary>
        private int logOffset;
        /// <summary>
        /// Strategy id of the current trade. Once it is non-null, _QueryTradeStatus stops matching
        /// trade names against StrategyTypes.
        /// </summary>
        private string strategyApiId;
        /// <summary>
        /// Day key in yyyyMMdd form, sent with each log request. When a tick sees a different day,
        /// it resets the offset and the log view.
        /// </summary>
        private string tradeTime;
        /// <summary>
        /// Stays true until the first non-empty stock list has loaded and its first row has been
        /// clicked automatically.
        /// </summary>
        private bool isFristItemCommand;
        /// <summary>
        /// Held for a whole tick, so a tick fired by _Start(0) from a command task cannot overlap
        /// one already running.
        /// </summary>
        private readonly object tickLock = new object();
        /// <summary>
        /// Puts the market plugin in group 163, the same group id that MouseClickCommand publishes,
        /// and creates the empty collections the polling methods fill. tradeTime starts as today,
        /// so the first tick does not reset the log.
        /// </summary>
        public QuantizationChoseStockStrategyViewModel()
        {
            // 获取当前时间
            tradeTime = DateTime.Now.ToString("yyyyMMdd");
            isFristItemCommand = true;
            MarketPlugin = IoC.Get<IPlugin>("MarketPlugin");
            MarketPlugin.UpdateGroup(163);
            ChoseStockDataInfos = new ObservableCollection<ChoseStockData>();
            StrategyTypes = new List<KeyValuePair<string, string>>();
        }
        /// <summary>
        /// The timer is created only on the first open, and _Start(0) then fires the first tick at
        /// once on a pool thread. Idle and IsCanModify false hold until the status query reports
        /// the server's state.
        /// </summary>
        public override void OnOpened()
        {
            logCtrl = VisualTreeOper.FindFirstVisualChild<QuaberixStrategyLog>(View, "logCtrl");
            MonitorState = EnmMonitorState.Idle;
            IsCanModify = false;
            if (tmr == null)
            {
                tmr = new System.Threading.Timer(_OnTimer, null, Timeout.Infinite, Timeout.Infinite);
                _Start(0);
            }
        }
        /// <summary>
        /// 行情插件
        /// </summary>
        public IPlugin MarketPlugin
        {
            get { return GetValue<IPlugin>(() => MarketPlugin); }
            set { SetValue<IPlugin>(() => MarketPlugin, value); }
        }
        /// <summary>
        /// 选股策略实体类
        /// </summary>
        public ObservableCollection<ChoseStockData> ChoseStockDataInfos
        {
            get { return GetValue<ObservableCollection<ChoseStockData>>(() => ChoseStockDataInfos); }
            set { SetValue<ObservableCollection<ChoseStockData>>(() => ChoseStockDataInfos, value); }
        }
        /// <summary>
        /// 一键导出
        /// </summary>
        public ICommand ExportCommand
        {
            get
            {
                // A new command is built on each get. Each row's StockCode is split on '.', so
                // "600000.SH" gives code "600000" with the SH market. Rows that do not split into
                // exactly two parts are skipped, and a suffix other than SZ or SH leaves market
                // empty but is still published. The success box shows whenever the list is
                // non-empty, even if no row parsed. Exceptions are swallowed, and IsIdle is
                // restored after the try either way.
                return new DelegateCommand(() =>
                {
                    if (IsIdle == false) return;
                    IsIdle = false;
                    try
                    {
                        if (ChoseStockDataInfos.Count > 0)
                        {
                            foreach (var item in ChoseStockDataInfos)
                            {
                                var arr = item.StockCode.Split('.');
                                if (arr.Length == 2)
                                {
                                    string code = arr[0];
                                    string market = "";
                                    if (arr[1] == "SZ")
                                    {
                                        market = QuoteInfoEnum.SZ;
                                    }
                                    else if (arr[1] == "SH")
                                    {
                                        market = QuoteInfoEnum.SH;
                                    }
                                    QuoteCode quoteCode = new QuoteCode(code, market);
                                    EventAggregator.GetEvent<PubSubEvent<OptionalStockMessage>>().Publish(new OptionalStockMessage() { QuoteCode = quoteCode, EventType = EventType.Add });
                                }
                            }
                            MessageBox.Success("导出成功", "提示");
                        }
                        else
                        {
                            MessageBox.Error("导出失败，没有相关数据", "错误");
                        }
                    }
                    catch
                    {
                    }
                    IsIdle = true;
                });
            }
        }

        /// <summary>
        /// 单击命令
        /// </summary>
        public ICommand MouseClickCommand
        {
            get
            {
                // Parses the clicked row the same way as ExportCommand and publishes it with group
                // 163. A null row or a null StockCode throws inside the try and is ignored.
                return new DelegateCommand<ChoseStockData>(p =>
                {
                    try
                    {
                        var arr = p.StockCode.Split('.');
                        if (arr.Length == 2)
                        {
                            string code = arr[0];
                            string market = "";
                            if (arr[1] == "SZ")
                            {
                                market = QuoteInfoEnum.SZ;
                            }
                            else if (arr[1] == "SH")
                            {
                                market = QuoteInfoEnum.SH;
                            }
                            QuoteCode quoteCode = new QuoteCode(code, market);
                            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(new H5QuoteCodeMessage() { GroupId = 163, QuoteCode = quoteCode, IsOnlyRefreshMarket = false });
                        }
                    }
                    catch
                    {
                    }
                });
            }
        }
        /// <summary>
        /// 双击命令
        /// </summary>
        public ICommand DoubleClickCommand
        {
            get
            {
                return new DelegateCommand<ChoseStockData>(p =>
                {
                    try
                    {
                        var arr = p.StockCode.Split('.');
                        if (arr.Length == 2)
                        {
                            string code = arr[0];
                            string market = "";
                            if (arr[1] == "SZ")
                            {
                                market = QuoteInfoEnum.SZ;
                            }
                            else if (arr[1] == "SH")
                            {
                                market = QuoteInfoEnum.SH;
                            }
                            QuoteCode quoteCode = new QuoteCode(code, market);
                            // The snapshot lookup runs synchronously, and if it returns null no
                            // dialog opens. Otherwise the trade plugin is fetched from IoC, given
                            // entrust side '1' and the last price as entrust price, and shown
                            // modally.
                            var snapShotData = QuoteHelper.GetSnapshot(code, market, null);
                            if (snapShotData != null)
                            {
                                FlashTradeData param = new FlashTradeData();
                                param.Quote = quoteCode;
                                param.EntrustBs = '1';
                                param.EntrustPrice = (double)snapShotData.LastPrice;
                                var m_TranadePlugin = IoC.Get<IPlugin>("StockFlashTradeViewModel");
                                m_TranadePlugin.UpdateParam(param);
                                WindowManager.ShowDialog(m_TranadePlugin, null);
                            }
                        }
                    }
                    catch
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Acts only in Running (stop) or in History/Runed (start). In any other state, including
        /// Idle, a click does nothing.
        /// </summary>
        public ICommand MonitorCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Setting Idle before the task runs turns further clicks into no-ops until a
                    // tick re-reads the real status from the server.
                    if (MonitorState == EnmMonitorState.Running)
                    {
                        MonitorState = EnmMonitorState.Idle;
                        MonitorPrompt = "监控已停止";
                        Task.Run(() =>
                        {
                            // Status "100" is taken as success, and only then is the trade deleted
                            // and tradeApiId cleared. After a failed stop the log keeps being
                            // polled.
                            QuantizationApiResultEx ret = QuantizationStatic.GetApi().StopTrade(tradeApiId);
                            if (ret.Status != "100")
                            {
                                MessageBox.Error("操作执行失败" + ret.Message, "错误");
                            }
                            else
                            {
                                QuantizationStatic.GetApi().DeleteTrade(tradeApiId);
                                tradeApiId = null;
                            }
                            // Fires a tick at once whether the call succeeded or not, so
                            // MonitorState and the prompt are refreshed from the server.
                            _Start(0);
                        });
                    }
                    else if (MonitorState == EnmMonitorState.History || MonitorState == EnmMonitorState.Runed)
                    {
                        // A default KeyValuePair has a null Key, so this catches a strategy list
                        // that has not loaded or an empty selection.
                        if (StrategyType.Key == null)
                        {
                            MessageBox.Error("请选择策略类型", "错误");
                            return;
                        }
                        MonitorState = EnmMonitorState.Idle;
                        MonitorPrompt = "监控已启动";
                        Task.Run(() =>
                        {
                            // The template is created from the selected key. Only when that yields
                            // a non-empty strategy_id is a trade added, named from the strategy's
                            // display name plus the current time.
                            QuantizationApiResult<TradeTemplateIdInfo> ret = QuantizationStatic.GetApi().TradeTemplateStrategyAdd(StrategyType.Key);
                            if (ret.ErrorNo == 0 && ret.Result != null && ret.Result.strategy_id != null && ret.Result.strategy_id != "")
                            {
                                QuantizationApiResultEx ret1 = QuantizationStatic.GetApi().AddTrade(StrategyType.Value + DateTime.Now.ToString(), "0", ret.Result.strategy_id, "1.12", "10", null, null, "账户ID",
                                    null, "100", "100", null);
                                if (ret1.Status == "100")
                                {
                                    strategyApiId = ret.Result.strategy_id;
                                    // The new trade id comes back in Message. Resetting the offset
                                    // and clearing the log make the next tick load the new trade's
                                    // log from its start.
                                    tradeApiId = ret1.Message;
                                    logOffset = 0;
                                    Execute.OnUIThread(() =>
                                    {
                                        logCtrl.LogInfo = "";
                                    });
                                }
                                else
                                {
                                    tradeApiId = null;
                                    MessageBox.Error("创建Trade失败:" + ret1.Message, "错误");
                                }
                            }
                            else
                            {
                                MessageBox.Error("创建模板失败:" + ret.ErrorInfo, "错误");
                            }
                            _Start(0);
                        });
                    }
                });
            }
        }
        /// <summary>
        /// Strategy id and name pairs, filled in place by _QueryParams, which stops querying once
        /// the list holds any item.
        /// </summary>
        public IList<KeyValuePair<string, string>> StrategyTypes
        {
            get { return GetValue<IList<KeyValuePair<string, string>>>(() => StrategyTypes); }
            set { SetValue<IList<KeyValuePair<string, string>>>(() => StrategyTypes, value); }
        }
        /// <summary>
        /// Selected strategy: Key is the id sent to TradeTemplateStrategyAdd, and Value is the name
        /// used in the trade name.
        /// </summary>
        public KeyValuePair<string, string> StrategyType
        {
            get { return GetValue<KeyValuePair<string, string>>(() => StrategyType); }
            set { SetValue<KeyValuePair<string, string>>(() => StrategyType, value); }
        }
        /// <summary>
        /// Holds the raw trade_status string from the server, compared against the EnmMonitorState
        /// constants.
        /// </summary>
        public string MonitorState
        {
            get { return GetValue<string>(() => MonitorState); }
            set { SetValue<string>(() => MonitorState, value); }
        }
        public string MonitorPrompt
        {
            get { return GetValue<string>(() => MonitorPrompt); }
            set { SetValue<string>(() => MonitorPrompt, value); }
        }
        /// <summary>
        /// True only after a successful status query reports a state other than Running.
        /// </summary>
        public bool IsCanModify
        {
            get { return GetValue<bool>(() => IsCanModify); }
            set { SetValue<bool>(() => IsCanModify, value); }
        }
        /// <summary>
        /// The order of the queries matters. _QueryParams loads StrategyTypes before
        /// _QueryTradeStatus matches a running trade against them, and _QueryTradeStatus sets or
        /// clears tradeApiId before _QueryTradeLog reads it. _Start re-arms the timer only when all
        /// four queries return normally, so the 30-second gap is counted from the end of a tick.
        /// </summary>
        private void _OnTimer(object nameValueCollection)
        {
            lock (tickLock)
            {
                // When the formatted date differs from the stored day, the log view is emptied and
                // paging restarts at 0 for the new day's log.
                if (tradeTime != DateTime.Now.ToString("yyyyMMdd"))
                {
                    logOffset = 0;
                    Execute.OnUIThread(() =>
                    {
                        logCtrl.LogInfo = "";
                    });
                    tradeTime = DateTime.Now.ToString("yyyyMMdd");
                }
                _QueryParams();
                _QueryTradeStatus();
                _QueryTemplateParams();
                _QueryTradeLog();
                _Start();
            }
        }

        /// <summary>
        /// The default 30000 ms is the poll interval, and 0 fires now. An infinite period keeps the
        /// timer one-shot, and the null check covers calls made before OnOpened creates it.
        /// </summary>
        private void _Start(int timeOut = 30000)
        {
            tmr?.Change(timeOut, Timeout.Infinite);
        }

        private void _QueryTradeStatus()
        {
            QuantizationApiResult<TradeTemplateStatusInfo> ret = QuantizationStatic.GetApi().TradeTemplateStatusQuery("0", null);
            if (ret.ErrorNo == 0 && ret.Result != null)
            {
                // MonitorState takes the server's status string as it is.
                MonitorState = ret.Result.trade_status;
                if (MonitorState == EnmMonitorState.Running)
                {
                    tradeApiId = ret.Result.trade_id;
                    IsCanModify = false;
                    // Runs once, because strategyApiId is set from trade_name even when no key
                    // matches. The first key contained in the name becomes the selection: with
                    // keys "A1" and "B2" and the name "B2_x", B2 is selected.
                    if (strategyApiId == null && ret.Result.trade_name != null && StrategyTypes.Count > 0)
                    {
                        strategyApiId = ret.Result.trade_name;
                        foreach (var item in StrategyTypes)
                        {
                            if (strategyApiId.Contains(item.Key))
                            {
                                StrategyType = item;
                                break;
                            }
                        }
                    }
                    MonitorPrompt = "量化任务运行中...";
                }
                else
                {
                    // Any state other than Running drops the trade id, so _QueryTradeLog stops
                    // requesting logs.
                    if (tradeApiId != null)
                    {
                        tradeApiId = null;
                    }
                    MonitorPrompt = "";
                    IsCanModify = true;
                }
            }
            else
            {
                // Idle matches neither branch of MonitorCommand, so the monitor button does
                // nothing until a later tick succeeds.
                IsCanModify = false;
                MonitorState = EnmMonitorState.Idle;
                MonitorPrompt = "获取任务状态失败，" + ret.ErrorInfo;
            }
        }

        private void _QueryParams()
        {
            // The request is made only while the list is empty. After a failed or empty reply it
            // is tried again on every tick.
            if (StrategyTypes.Count > 0) return;
            var ret = QuantizationStatic.GetApi().TemplateParamsQuery("0", "config");
            if (ret.ErrorNo == 0 && ret.Result.params_chose_strategy_list != null)
            {
                foreach (var item in ret.Result.params_chose_strategy_list)
                {
                    // Ids are trimmed because _QueryTradeStatus matches them as substrings of the
                    // trade name.
                    StrategyTypes.Add(new KeyValuePair<string, string>(item.strategy_id.Trim(), item.strategy_name));
                }
                if (StrategyTypes.Count > 0) StrategyType = StrategyTypes[0];
            }
        }

        private void _QueryTemplateParams()
        {
            // IsIdle works as a busy flag shared with ExportCommand. While an export runs, the
            // stock list is not refreshed on this tick.
            if (IsIdle == false) return;
            IsIdle = false;
            var ret = QuantizationStatic.GetApi().TemplateParamsQuery("0", "monitor");
            if (ret.ErrorNo == 0 && ret.Result.params_chose_stock_list != null)
            {
                // The bound collection is cleared and rebuilt on the UI thread, because a
                // WPF-bound ObservableCollection must be changed there. On an error reply the
                // previous list stays as it was.
                Execute.OnUIThread(() =>
                {
                    ChoseStockDataInfos.Clear();
                    foreach (var item in ret.Result.params_chose_stock_list)
                    {
                        ChoseStockData temp = new ChoseStockData();
                        temp.StockCode = item.code;
                        temp.StockName = item.name;
                        ChoseStockDataInfos.Add(temp);
                    }
                    //获取到列表后，自动订阅第一个股票
                    if (ChoseStockDataInfos.Count > 0 && isFristItemCommand == true)
                    {
                        // The flag is cleared only after a non-empty list, so empty replies leave
                        // the automatic click pending.
                        ChoseStockData currentData = ChoseStockDataInfos[0];
                        MouseClickCommand.Execute(currentData);
                        isFristItemCommand = false;

                    }
                });

            }
            IsIdle = true;
        }


        private void _QueryTradeLog()
        {
            // A null trade id means no trade is running, so no log request is made.
            if (tradeApiId == null) return;
            // This pulls log pages until the server errors or returns an empty page. The offset
            // moves only when the server reports a positive one; a page with offset 0 ends the
            // loop and is fetched again on the next tick.
            while (true)
            {
                // Each page is requested for the current day's tradeTime, starting from logOffset.
                QuantizationApiResult<QuantizationTradeLogInfo> ret = QuantizationStatic.GetApi().QueryTradeLog(tradeApiId, logOffset, tradeTime);
                if (ret.ErrorNo != 0)
                {
                    break;
                }
                // The cap is checked after the page arrives, so a page at or past 10,000,000 is
                // dropped and a notice line is appended instead. Because the offset stays where it
                // is, each later tick appends the notice again until a new day or a new trade
                // resets the offset.
                if (logOffset >= 10000000)
                {
                    Execute.OnUIThread(() =>
                    {
                        string time = DateTime.Now.ToString("yyyy-MM-dd");
                        string logInfo = time + " 日志行数过多,已停止加载";
                        logCtrl.LoadAddedLogDetail(logInfo);
                    });
                    break;      //日志行数过多, 停止日志
                }
                if (ret.Result.logArr == null || ret.Result.logArr == "")
                {
                    break;
                }
                // Offset 0 means a fresh log, so the page replaces the control's text, while later
                // pages are appended. For example, a first page at 0 replaces the view and reports
                // 250, so the next request starts at 250 and its text is appended.
                if (logOffset == 0)
                {
                    Execute.OnUIThread(() =>
                    {
                        logCtrl.LogInfo = ret.Result.logArr;
                    });
                }
                else
                {
                    Execute.OnUIThread(() =>
                    {
                        logCtrl.LoadAddedLogDetail(ret.Result.logArr);
                    });
                }
                if (ret.Result.offset > 0) logOffset = ret.Result.offset;
                else break;
            }
        }
    }

    /// <summary>
    /// Row of the screened stock list. _QueryTemplateParams fills StockCode and StockName, and
    /// StockCode is expected as "code.market" with SZ or SH, the form all three row commands parse.
    /// </summary>
    public class ChoseStockData : BindableBase
    {
        //股票代码
        public string StockCode
        {
            get { return GetValue<string>(() => StockCode); }
            set { SetValue<string>(() => StockCode, value); }
        }

        //股票名称
        public string StockName
        {
            get { return GetValue<string>(() => StockName); }
            set { SetValue<string>(() => StockName, value); }
        }
        //创建时间
        public string CreateTime
        {
            get { return GetValue<string>(() => CreateTime); }
            set { SetValue<string>(() => CreateTime, value); }
        }

    }

}
