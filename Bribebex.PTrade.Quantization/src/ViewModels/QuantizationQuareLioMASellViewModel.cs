/*
 * Shows the account's current holdings as rows of sell-monitoring data, lets the user start or
 * stop a server-side monitoring trade for the checked rows, and can fire a one-time timed sell at
 * a configured clock time. A one-shot refresh timer reloads holdings, sell parameters and monitor
 * state on a thread-pool thread, then re-arms itself for 30 s; RefreshNow pulls that tick forward
 * to 100 ms. A second timer ticks every second and compares the clock with sellTime; its settings
 * come from the user config on open or from TimeToSellMessage events. Commands either call the
 * quantization API on a background task and then request a refresh, or open modal dialogs whose
 * success also requests a refresh. IsIdle acts as a busy flag shared by the refresh, start-monitor
 * and sell paths so they skip or refuse work while another is running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using System.Windows.Input;
using Bribebex.WPF.Controls;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Quantization.HttpRequest;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// MEF creates a new instance for each import because of the NonShared policy; hosts find it as
    /// an IPlugin under the contract name given in the Export attribute.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QuantizationQuareLioMASellViewModel", typeof(IPlugin))]
    public class QuantizationQuareLioMASellViewModel: Plugin
    {
        /// <summary>
        /// 刷新定时器
        /// </summary>
        private System.Threading.Timer refreshTimer;
        /// <summary>
        /// Serialises whole refresh ticks, so a tick brought forward by RefreshNow cannot run
        /// RefreshAccountHold and RefreshMonitorState at the same time as a tick already running on
        /// another thread-pool thread.
        /// </summary>
        private readonly object tickLock = new object();
        /// <summary>
        /// 定时卖出定时器
        /// </summary>
        private System.Threading.Timer sellDataTimer;
        /// <summary>
        /// 监控交易ID
        /// </summary>
        private string tradeId;

        /// <summary>
        /// 持仓数据
        /// </summary>
        public ObservableCollection<QuareLioMonitorSellData> QuareLioMonitorSellDataInfos
        {
            get { return GetValue(() => QuareLioMonitorSellDataInfos); }
            set { SetValue(() => QuareLioMonitorSellDataInfos, value); }
        }

        /// <summary>
        /// 是否可以设置
        /// </summary>
        public bool IsCanModify
        {
            get { return GetValue(() => IsCanModify); }
            set { SetValue(() => IsCanModify, value); }
        }
        /// <summary>
        /// 监控状态
        /// </summary>
        public string MonitorState
        {
            get { return GetValue(() => MonitorState); }
            set { SetValue(() => MonitorState, value); }
        }
        /// <summary>
        /// 监控提示
        /// </summary>
        public string MonitorPrompt
        {
            get { return GetValue(() => MonitorPrompt); }
            set { SetValue(() => MonitorPrompt, value); }
        }
        /// <summary>
        /// TAB名称
        /// </summary>
        public string TabItemName
        {
            get { return GetValue(() => TabItemName); }
            set { SetValue(() => TabItemName, value); }
        }
        /// <summary>
        /// 定时提示
        /// </summary>
        public string SellTimerPrompt
        {
            get { return GetValue(() => SellTimerPrompt); }
            set { SetValue(() => SellTimerPrompt, value); }
        }
        /// <summary>
        /// 全选
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }

        /// <summary>
        /// 盈亏总计
        /// </summary>
        public double TotalProfit
        {
            get { return GetValue(() => TotalProfit); }
            set { SetValue(() => TotalProfit, value); }
        }

        /// <summary>
        /// 当前资产总计
        /// </summary>
        public double TotalAssetRatio
        {
            get { return GetValue(() => TotalAssetRatio); }
            set { SetValue(() => TotalAssetRatio, value); }
        }

        /// <summary>
        /// Total assets is the denominator for each row's AssetRatio; it comes from GetFundInfo or
        /// from QuantizationTradeFundMessage and stays 0 when the fund query fails, which turns
        /// AssetRatio into null.
        /// </summary>
        double? TotalFundValue, CashFundValue;
        /// <summary>
        /// 是否启用定时卖出
        /// </summary>
        private bool timerChecked;
        /// <summary>
        /// 定时卖出是否按均价判断
        /// </summary>
        private bool timerMA5;
        /// <summary>
        /// 定时卖出时间
        /// </summary>
        private string sellTime;
        /// <summary>
        /// 监控状态命令
        /// </summary>
        public ICommand MonitorCommand
        {
            // MonitorState holds the trade_status text written by RefreshMonitorState, so this
            // toggle follows the server: "启动" stops the trade, while "True" or "监控中" starts one.
            // Any other value, such as the "停止中" set while a request is pending, makes the command
            // do nothing.
            get { return new DelegateCommand(() => { if (MonitorState == "启动") StopMonitor();else if(MonitorState == "True" || MonitorState == "监控中") StartMonitor(); }); }
        }
        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand RefreshCommand
        {
            get { return new DelegateCommand(() => { RefreshNow(); }); }
        }
        /// <summary>
        /// 设置命令
        /// </summary>
        public ICommand SettingCommand
        {
            get { return new DelegateCommand(OnSettingCommand); }
        }
        /// <summary>
        /// 卖出命令
        /// </summary>
        public ICommand SellCommand
        {
            get { return new DelegateCommand(OnSellCommand); }
        }

        /// <summary>
        /// 选择命令
        /// </summary>
        public ICommand IsCheckedCommand
        {
            get { return new DelegateCommand<bool>(is_checked_command); }
        }

        /// <summary>
        /// 全选命令
        /// </summary>
        public ICommand IsAllCheckedCommand
        {
            get { return new DelegateCommand<bool>(is_all_checked_command); }
        }
        /// <summary>
        /// 构造方法
        /// </summary>
        public QuantizationQuareLioMASellViewModel()
        {
            TotalFundValue = 0;
            CashFundValue = 0;
            // The collection exists before OnOpened, so bindings and the commands can enumerate it
            // even before the first refresh has filled it.
            this.QuareLioMonitorSellDataInfos = new ObservableCollection<QuareLioMonitorSellData>();
        }
        /// <summary>
        /// TAB打开事件
        /// </summary>
        public override void OnOpened()
        {
            // Every open resets the display to the stopped state; the first refresh tick then
            // replaces these values with the real state reported by the server.
            this.MonitorState = "停止中";
            this.MonitorPrompt = "";
            this.TabItemName = "策略监控";
            this.SellTimerPrompt = "";
            this.IsCanModify = false;
            this.TotalProfit = 0;
            this.TotalAssetRatio = 0;
            GetFundInfo();
            // Fund messages keep TotalFundValue current between refreshes, and TimeToSellMessage
            // lets the settings UI turn the timed sell on or off while this tab is open.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeFundMessage>>().Subscribe(OnTradeFund);
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<TimeToSellMessage>>().Subscribe(OnTimerChecked);
            // The refresh timer is created disarmed (Infinite/Infinite) and Set(0) fires its first
            // tick at once; after that each tick re-arms the timer itself, so it behaves as a
            // chain of one-shots rather than a periodic timer.
            if (refreshTimer == null)
            {
                refreshTimer = new System.Threading.Timer(OnRefreshTimer, null, Timeout.Infinite, Timeout.Infinite);
                Set(0);
            }
            if (sellDataTimer == null)
            {
                sellDataTimer = new System.Threading.Timer(OnSellDataTimer, null, Timeout.Infinite, Timeout.Infinite);
                // Timed-sell settings persist in the user config item "SellDataTimerChecked": its
                // value is the on/off flag and its attributes hold the MA5 switch and the HH:mm
                // sell time. When the item or the config is missing, the fields keep their
                // defaults (off) and the sell timer stays disarmed.
                ConfigItem configItem = QuantizationStatic.UserConfig?.GetItem("SellDataTimerChecked");
                if (configItem != null)
                {
                    timerChecked = configItem.Value == "True" ? true : false;
                    timerMA5 = configItem.GetAttribute("MA5") == "True" ? true : false;
                    sellTime = configItem.GetAttribute("SellTime");
                }
                // Arming with period 1000 makes OnSellDataTimer run immediately and then once a
                // second, until it finds the matching minute and disarms itself.
                if (timerChecked)
                {
                    this.SellTimerPrompt = "策略监控启动时间" + sellTime + "，程序运行中。。。。。。";
                    StartMonitorSellSellDataTimer(1000);
                }
            }
        }
        /// <summary>
        /// 设置刷新间隔
        /// </summary>
        /// <param name="dueTime"></param>
        private void Set(int dueTime = 30000)
        {
            // A single due time with an infinite period fires the callback exactly once; Change
            // replaces any pending due time, so Set(100) after Set(30000) brings the next tick
            // forward rather than adding a second one.
            if (refreshTimer != null)
                refreshTimer.Change(dueTime, Timeout.Infinite);
        }
        /// <summary>
        /// 设置监控定时时间
        /// </summary>
        /// <param name="period"></param>
        private void StartMonitorSellSellDataTimer(int period = 1000)
        {
            // -1 equals Timeout.Infinite, so Change(-1, -1) disarms the timer; any other value
            // starts it with no delay and repeats it every period milliseconds.
            if(period == -1)
                sellDataTimer?.Change(period, period);
            else
                sellDataTimer?.Change(0, period);
        }

        /// <summary>
        /// 立即刷新
        /// </summary>
        private void RefreshNow()
        {
            // A 100 ms delay, not a direct call, moves the reload onto the refresh timer's thread,
            // where tickLock and the IsIdle guard apply, and also pushes the next regular tick
            // back by re-arming the one-shot timer.
            Set(100);
        }

        /// <summary>
        /// 启动监控
        /// </summary>
        private void StartMonitor()
        {
            // IsIdle is shared with RefreshAccountHold and OnSellCommand; if another of these
            // holds it, the start request is silently dropped.
            if (!IsIdle)
                return;
            IsIdle = false;
            string stockCodes = "";
            foreach (QuareLioMonitorSellData quareLioMonitorSellData in QuareLioMonitorSellDataInfos)
            {
                if (quareLioMonitorSellData.IsChecked)
                {
                    // One checked row without sell parameters aborts the whole start, even when
                    // other checked rows are ready; IsCanMonitor is set by RefreshAccountHold only
                    // when at least one sell threshold could be computed for that stock.
                    if (!quareLioMonitorSellData.IsCanMonitor)
                    {
                        MessageBox.Error(quareLioMonitorSellData.StockCode + "没有设置卖出参数，请选择其他股票监控", "量化交易");
                        IsIdle = true;
                        return;
                    }
                    stockCodes += (quareLioMonitorSellData.StockCode + ",");
                }
            }
            // An empty string means no row was checked, so no API call is made and only an error
            // box is shown.
            if (stockCodes != "")
            {
                MonitorState = "停止中";
                MonitorPrompt = "股票监控中，请等待。。。。。。";
                // The three API calls run in sequence off the UI thread, each needing the previous
                // one to succeed. For example, checked rows 600000.SS and 000001.SZ give the list
                // [600000.SS,000001.SZ] sent below.
                Task.Run(()=>
                {
                    // Drops the trailing comma and wraps the codes in a JSON-like object with the
                    // stock list.
                    stockCodes = "{'stock_code_list':[" + stockCodes.Substring(0, stockCodes.Length - 1) + "]}";
                    // This call stores the stock list on the template named "码表交易模版"; the same
                    // template name is used for every query, clear and order in this class.
                    QuantizationApiResult result1 = QuantizationStatic.GetApi().TemplateTradeParamsAdd("码表交易模版", stockCodes);
                    if (result1.ErrorNo == 0)
                    {
                        // A strategy id is requested next; a null or empty id ends the task
                        // without an error box, and the stock list stays on the template.
                        QuantizationApiResult<TradeTemplateIdInfo> result2 = QuantizationStatic.GetApi().TradeTemplateStrategyAdd("华安交易策略");
                        if (result2.ErrorNo == 0)
                        {
                            string strategy_id = result2.Result.strategy_id;
                            if (strategy_id != null && strategy_id != "")
                            {
                                // AddTrade reports success as Status "是", and in that case its
                                // Message carries the new trade id, which StopMonitor later needs.
                                QuantizationApiResultEx result3 = QuantizationStatic.GetApi().AddTrade("策略监控" + DateTime.Now.ToString(), "码表交易模版", strategy_id, "是", "3", null, null, "监控中", null, "启动", "启动");
                                if (result3.Status == "是")
                                {
                                    tradeId = result3.Message;
                                }
                                else
                                {
                                    tradeId = null;
                                    // Writing an empty stock_code_list undoes the first call so
                                    // the template no longer lists the stocks whose trade failed
                                    // to start.
                                    QuantizationStatic.GetApi().TemplateTradeParamsAdd("码表交易模版", "{'stock_code_list':[]}");
                                    MessageBox.Error("监控错误：" + result3.Message, "量化交易");
                                }
                            }
                        }
                        else
                        {
                            QuantizationStatic.GetApi().TemplateTradeParamsAdd("码表交易模版", "{'stock_code_list':[]}");
                            MessageBox.Error("监控错误(添加监控策略)：" + result2.ErrorInfo, "量化交易");
                        }
                    }
                    else
                    {
                        MessageBox.Error("监控错误(模板配置)：" + result1.ErrorInfo, "量化交易");
                    }
                    // Whatever the outcome, a refresh is requested so MonitorState, the prompt and
                    // the tab name reflect the server state instead of the interim "停止中".
                    RefreshNow();
                });
            }
            else
            {
                MessageBox.Error("没有配置卖出策略，请选择要监控的卖出策略", "量化交易");
            }
            IsIdle = true;
        }
        /// <summary>
        /// 停止监控
        /// </summary>
        private void StopMonitor()
        {
            MonitorState = "停止中";
            MonitorPrompt = "股票监控关闭中，请等待。。。。。。";
            Task.Run(()=>
            {
                // tradeId is whatever StartMonitor or RefreshMonitorState last stored; a stop
                // reported as "停止" is followed by clearing the template's stock list and deleting
                // the trade record.
                QuantizationApiResultEx result = QuantizationStatic.GetApi().StopTrade(tradeId);
                if (result.Status == "停止")
                {
                    QuantizationStatic.GetApi().TemplateTradeParamsAdd("码表交易模版", "{'stock_code_list':[]}");
                    QuantizationStatic.GetApi().DeleteTrade(tradeId);
                }
                else
                {
                    MessageBox.Error("停止监控错误：" + result.Message, "量化交易");
                }
                RefreshNow();
            });
        }
        /// <summary>
        /// 刷新监控状态
        /// </summary>
        private void RefreshMonitorState()
        {
            // The template's trade status drives the whole tab: MonitorState, MonitorPrompt,
            // TabItemName and IsCanModify are all set from this single query.
            QuantizationApiResult<TradeTemplateStatusInfo> result = QuantizationStatic.GetApi().TradeTemplateStatusQuery("码表交易模版", null);
            if (result.ErrorNo == 0)
            {
                MonitorState = result.Result.trade_status;
                // A running trade hands its id back to tradeId so StopMonitor works even after the
                // tab is reopened, and locks modification of settings while it runs.
                if (MonitorState == "启动")
                {
                    tradeId = result.Result.trade_id;
                    IsCanModify = false;
                    MonitorPrompt = "策略监控运行中。。。。。。";
                    TabItemName = "策略监控（运行中）";
                    return;
                }
                // From here on the trade is not running, so settings become editable again and the
                // running labels are removed.
                MonitorPrompt = "";
                TabItemName = "策略监控";
                IsCanModify = true;
                if (tradeId != null)
                {
                    // Only a known tradeId leads here: rows still marked "运行中" are flipped to
                    // "已停止". If none were marked, the id is forgotten; otherwise the template's
                    // stock list is emptied on the server.
                    bool allStopped = true;
                    foreach (QuareLioMonitorSellData quareLioMonitorSellData in QuareLioMonitorSellDataInfos)
                    {
                        if (quareLioMonitorSellData.Status == "运行中")
                        {
                            allStopped = false;
                            quareLioMonitorSellData.Status = "已停止";
                        }
                    }
                    if (allStopped)
                    {
                        tradeId = null;
                        return;
                    }
                    QuantizationStatic.GetApi().TemplateTradeParamsAdd("码表交易模版", "{'stock_code_list':[]}");
                    return;
                }
            }
            else
            {
                // A failed status query is treated as stopped and not modifiable, and the error
                // text is shown in the prompt instead of a running label.
                IsCanModify = false;
                MonitorState = "停止中";
                TabItemName = "策略监控";
                MonitorPrompt = "查询监控状态错误：" + result.ErrorInfo;
            }
        }
        /// <summary>
        /// 获取资金信息
        /// </summary>
        private void GetFundInfo()
        {
            // Fills the two fund fields once on open; both fall back to 0 when the query fails or
            // returns no result, so asset ratios show as null rather than dividing by a stale
            // total.
            QuantizationApiResult<TemplateAccountFundInfo> result = QuantizationStatic.GetApi().TemplateQueryAccountFund();
            if (result.ErrorNo == 0 && result.Result != null)
            {
                TotalFundValue = result.Result.total_asset;
                CashFundValue = result.Result.enable_balance;
                return;
            }
            TotalFundValue = 0;
            CashFundValue = 0;
        }
        /// <summary>
        /// 刷新当前持仓
        /// </summary>
        private void RefreshAccountHold()
        {
            // Runs only on the refresh timer's thread; when another operation holds IsIdle, this
            // tick skips the holdings reload but RefreshMonitorState still runs.
            if (!IsIdle)
                return;
            IsIdle = false;
            QuantizationApiResult<TemplateAccountHoldInfos> result = QuantizationStatic.GetApi().TemplateQueryAccountHold(true);
            // A failed query or missing hold list leaves the rows exactly as they were and
            // releases the busy flag.
            if (result.ErrorNo != 0 || result.Result.ma_hold_list == null)
            {
                IsIdle = true;
                return;
            }
            List<TemplateAccountHoldInfo> temps = result.Result.ma_hold_list;
            int tempsCount = result.Result.ma_hold_list.Count;
            // Rows are rebuilt only when the number of holdings changes; with the same count, row
            // i is updated in place from hold i, so the rows stay matched by position and keep
            // their IsChecked state.
            bool isRefreshAsync = tempsCount != this.QuareLioMonitorSellDataInfos.Count;
            if (isRefreshAsync)
            {
                this.IsSelectedAll = false;
                Execute.OnUIThread(() => this.QuareLioMonitorSellDataInfos.Clear());
            }
            double totalProfit = 0, totalAssetRatio = 0;
            for (int i = 0; i < tempsCount; i++)
            {
                TemplateAccountHoldInfo tai = temps[i];
                // Rebuilt rows start with no cached prices, so the K-line lookup below runs for
                // each of them.
                QuareLioMonitorSellData quareLioMonitorSellData = isRefreshAsync ? new QuareLioMonitorSellData() : this.QuareLioMonitorSellDataInfos[i];
                #region 获取昨日收盘价和最低价
                if (tai.stock_code != null)
                {
                    string[] strArray4 = tai.stock_code.Split('.');
                    if (strArray4.Length == 2)
                    {
                        string codeOrName = strArray4[0];
                        string market = "";
                        // Only the SS and SZ suffixes map to a market; any other suffix leaves
                        // market as an empty string for the quote calls.
                        if (strArray4[1] == "SS")
                        {
                            market = MarketType.SHA;
                        }
                        else if (strArray4[1] == "SZ")
                        {
                            market = MarketType.SZA;
                        }
                        try
                        {
                            // Close and low prices are fetched once per row and cached; they are
                            // refetched only when missing or when the tick lands in the minute
                            // 00:10. The value used is element 0 of the daily K-line query.
                            if (!quareLioMonitorSellData.ClosePrice.HasValue || !quareLioMonitorSellData.LowPrice.HasValue || (DateTime.Now.Hour == 0 && DateTime.Now.Minute == 10))
                            {
                                IList<KLineInfo> Kline = QuoteHelper.GetKLineByOffset(codeOrName, market, KLinePeriod.Daily, 0, -1, 2);
                                quareLioMonitorSellData.ClosePrice = (double)Kline[0].ClosePrice;
                                quareLioMonitorSellData.LowPrice = (double)Kline[0].LowPrice;
                            }
                        }
                        catch
                        {
                            // Any quote failure, including an empty K-line list, clears both
                            // cached prices, so the next tick tries again and the threshold prices
                            // based on LowPrice are not computed.
                            quareLioMonitorSellData.ClosePrice = null;
                            quareLioMonitorSellData.LowPrice = null;
                        }
                    }
                }
                #endregion

                #region 获取持仓数据
                // Day change in percent against the cached close: last 10.5 with close 10.0 gives
                // (10.5 - 10.0) / 10.0 * 100 = 5. A missing price or one at or below zero yields
                // 0.
                quareLioMonitorSellData.CurrentProfit = tai.last_price > 0 && quareLioMonitorSellData.ClosePrice > 0 ? (tai.last_price - quareLioMonitorSellData.ClosePrice) / quareLioMonitorSellData.ClosePrice * 100 : 0;
                // Share of total assets in percent: market value 20 000 against total assets 100
                // 000 gives 20. Without total assets or market value the ratio is null and is left
                // out of the total.
                quareLioMonitorSellData.AssetRatio = this.TotalFundValue > 0 && tai.market_value != null ? tai.market_value / this.TotalFundValue * 100 : null;
                quareLioMonitorSellData.MarketValue = tai.market_value;
                quareLioMonitorSellData.CostPrice = tai.cost_price;
                quareLioMonitorSellData.EnableAmount = tai.enable_amount;
                // Null profit fields are stored as 0 so the sum below and the grid never handle a
                // null profit.
                quareLioMonitorSellData.FloatProfit = tai.income_balance == null ? 0 : tai.income_balance;
                quareLioMonitorSellData.HoldAmount = tai.hold_amount;
                quareLioMonitorSellData.LastPrice = tai.last_price;
                quareLioMonitorSellData.ProfitRatio = tai.profit_ratio == null ? 0 : tai.profit_ratio;
                quareLioMonitorSellData.StockCode = tai.stock_code;
                quareLioMonitorSellData.StockName = tai.stock_name;
                // The footer totals are recomputed from scratch on each tick: floating profit of
                // all holdings, and asset ratio of the holdings that have one.
                totalProfit += (double)quareLioMonitorSellData.FloatProfit;
                if (quareLioMonitorSellData.AssetRatio != null)
                    totalAssetRatio += (double)quareLioMonitorSellData.AssetRatio;
                // New rows start unchecked, not monitorable and editable; the parameter pass below
                // may then make them monitorable or lock them.
                if (isRefreshAsync)
                {
                    quareLioMonitorSellData.IsChecked = false;
                    quareLioMonitorSellData.IsCanMonitor = false;
                    quareLioMonitorSellData.IsCanModify = true;
                    Execute.OnUIThread(() => this.QuareLioMonitorSellDataInfos.Add(quareLioMonitorSellData));
                }
                #endregion
            }
            this.TotalAssetRatio = totalAssetRatio;
            this.TotalProfit = totalProfit;
            #region 刷新策略
            QuantizationApiResult<QuareLioMonitorInfo> result1 = QuantizationStatic.GetApi().TemplateParamsQuery("码表交易模版", "华安交易策略");
            // With no sell parameters on the server, every row loses its thresholds and status and
            // cannot be monitored, but it stays editable so the user can set parameters.
            if (result1.ErrorNo != 0 || result1.Result.ma_sell_params_list == null || result1.Result.ma_sell_params_list.Count <= 0)
            {
                for (int i = 0; i < tempsCount; i++)
                {
                    QuareLioMonitorSellData quareLioMonitorSellData = this.QuareLioMonitorSellDataInfos[i];
                    quareLioMonitorSellData.IsCanMonitor = false;
                    quareLioMonitorSellData.IsCanModify = true;
                    quareLioMonitorSellData.BelowAverage = null;
                    quareLioMonitorSellData.LossCostPrice = null;
                    quareLioMonitorSellData.LossLowPrice = null;
                    quareLioMonitorSellData.ProfitCostPrice = null;
                    quareLioMonitorSellData.ProfitLowPrice = null;
                    quareLioMonitorSellData.Status = null;
                }
                IsIdle = true;
                return;
            }
            List<QuareLioMonitorMASellParams> sellparamss = result1.Result.ma_sell_params_list;
            int sellparamssCount = result1.Result.ma_sell_params_list.Count;
            // Each holding is matched to the first sell-parameter entry whose stock equals its
            // code, so a duplicate entry for the same stock is ignored.
            for (int i = 0; i < tempsCount; i++)
            {
                TemplateAccountHoldInfo tai = temps[i];
                QuareLioMonitorSellData quareLioMonitorSellData = this.QuareLioMonitorSellDataInfos[i];
                bool quareLioMonitorSellDataExisted = false;
                for (int j = 0; j < sellparamssCount; j++)
                {
                    QuareLioMonitorMASellParams quareLioMonitorMASellParams = sellparamss[j];
                    if (quareLioMonitorMASellParams.stock == tai.stock_code)
                    {
                        quareLioMonitorSellDataExisted = true;
                        quareLioMonitorSellData.IsCanMonitor = false;
                        // For each rate, -1 disables the rule and null skips it; a row becomes
                        // monitorable as soon as any single threshold is computed.
                        if (quareLioMonitorMASellParams.loss_rate_by_cost != -1)
                        {
                            if (tai.cost_price != null && quareLioMonitorMASellParams.loss_rate_by_cost != null)
                            {
                                quareLioMonitorSellData.IsCanMonitor = true;
                                // Stop-loss price below cost: cost 10.00 with loss_rate_by_cost 5
                                // gives 10.00 * (100 - 5) * 0.01 = 9.50. The low-based rule works
                                // the same way with the cached LowPrice.
                                quareLioMonitorSellData.LossCostPrice = tai.cost_price * ((100 - quareLioMonitorMASellParams.loss_rate_by_cost)) * 0.01;
                            }
                        }
                        if (quareLioMonitorMASellParams.loss_rate_by_low != -1)
                        {
                            if (quareLioMonitorSellData.LowPrice != null && quareLioMonitorMASellParams.loss_rate_by_low != null)
                            {
                                quareLioMonitorSellData.IsCanMonitor = true;
                                quareLioMonitorSellData.LossLowPrice = quareLioMonitorSellData.LowPrice * (100 - quareLioMonitorMASellParams.loss_rate_by_low) * 0.01;
                            }
                        }
                        if (quareLioMonitorMASellParams.gain_rate_by_cost != -1)
                        {
                            if (tai.cost_price != null && quareLioMonitorMASellParams.gain_rate_by_cost != null)
                            {
                                quareLioMonitorSellData.IsCanMonitor = true;
                                // Take-profit price above cost: cost 10.00 with gain_rate_by_cost
                                // 8 gives 10.00 * 108 * 0.01 = 10.80.
                                quareLioMonitorSellData.ProfitCostPrice = tai.cost_price * (100 + quareLioMonitorMASellParams.gain_rate_by_cost) * 0.01;
                            }
                        }
                        if (quareLioMonitorMASellParams.gain_rate_by_low != -1)
                        {
                            if (quareLioMonitorSellData.LowPrice != null && quareLioMonitorMASellParams.gain_rate_by_low != null)
                            {
                                quareLioMonitorSellData.IsCanMonitor = true;
                                quareLioMonitorSellData.ProfitLowPrice = quareLioMonitorSellData.LowPrice * (100 + quareLioMonitorMASellParams.gain_rate_by_low) * 0.01;
                            }
                        }
                        // The mean rule counts as a monitorable condition only when
                        // gain_rate_by_mean is 0 and a premium is set; in every other case the row
                        // is just labelled "高于均值" without becoming monitorable.
                        if (quareLioMonitorMASellParams.gain_rate_by_mean == 0 && quareLioMonitorMASellParams.premium_price_by_mean != null)
                        {
                            quareLioMonitorSellData.IsCanMonitor = true;
                            quareLioMonitorSellData.BelowAverage = "低于均值";
                        }
                        else
                            quareLioMonitorSellData.BelowAverage = "高于均值";
                        // A stock whose parameters are already "启动" or "监控中" is unchecked and
                        // locked, so select-all and StartMonitor cannot include it again;
                        // otherwise its status text comes from ob_status.
                        if (quareLioMonitorMASellParams.status == "启动" || quareLioMonitorMASellParams.status == "监控中")
                        {
                            quareLioMonitorSellData.IsChecked = false;
                            quareLioMonitorSellData.IsCanModify = false;
                            quareLioMonitorSellData.IsCanMonitor = false;
                            quareLioMonitorSellData.Status = quareLioMonitorMASellParams.status;
                        }
                        else
                        {
                            quareLioMonitorSellData.IsCanModify = true;
                            quareLioMonitorSellData.Status = quareLioMonitorMASellParams.ob_status;
                        }
                        break;
                    }
                }
                // A holding with no parameter entry is reset to an editable, unmonitorable row
                // with no thresholds.
                if (!quareLioMonitorSellDataExisted)
                {
                    quareLioMonitorSellData.IsCanModify = true;
                    quareLioMonitorSellData.IsCanMonitor = false;
                    quareLioMonitorSellData.BelowAverage = null;
                    quareLioMonitorSellData.LossCostPrice = null;
                    quareLioMonitorSellData.LossLowPrice = null;
                    quareLioMonitorSellData.ProfitCostPrice = null;
                    quareLioMonitorSellData.ProfitLowPrice = null;
                    quareLioMonitorSellData.Status = null;
                }
            }
            #endregion
            IsIdle = true;
        }
        /// <summary>
        /// 刷新监控
        /// </summary>
        private void OnRefreshTimer(object obj)
        {
            // Holdings are reloaded before the monitor state, so rows already carry their current
            // Status when RefreshMonitorState checks for rows still "运行中".
            lock (tickLock)
            {
                RefreshAccountHold();
                RefreshMonitorState();
                // Re-arming last, inside the lock, starts the 30 s wait only after this tick's
                // work has finished.
                Set();
            }
        }

        /// <summary>
        /// 时间卖出持仓
        /// </summary>
        private void OnSellDataTimer(object obj)
        {
            try
            {
                // The HH:mm comparison matches for the whole minute, so the one-second timer needs
                // no exact alignment; for example, sellTime "14:50" matches at any second from
                // 14:50:00 to 14:50:59.
                if (DateTime.Now.ToString("HH:mm") == this.sellTime && timerChecked)
                {
                    // The timer is disarmed and the flag cleared and saved before any parsing or
                    // order, so the sell runs at most once per arming even if a later step throws
                    // into the catch below.
                    StartMonitorSellSellDataTimer(-1);
                    timerChecked = false;
                    ConfigItem ci = QuantizationStatic.UserConfig?.SetItem("SellDataTimerChecked", "False");
                    // The order settings are read from the config item returned by SetItem; a
                    // missing config, a missing attribute or non-numeric text throws, and the
                    // catch logs it with no order sent.
                    string stockCodes = ci.GetAttribute("StockCodes");
                    int holdProportion = int.Parse(ci.GetAttribute("HoldProportion"));
                    int differPrice = int.Parse(ci.GetAttribute("DifferPrice"));
                    int priceInterval = int.Parse(ci.GetAttribute("PriceInterval"));
                    QuantizationStatic.UserConfigSave();
                    LogHelper.LogInfo("定时卖出持仓已启动，用户" + QuantizationStatic.UserName + "，当前执行卖出时间：" + sellTime + "，卖出百分比" + differPrice + "，报价" + priceInterval + "，卖出持仓" + holdProportion, "量化交易");
                    // An empty or missing stock list only writes a log entry; the prompt and the
                    // refresh below still run.
                    if (stockCodes != null && stockCodes != "")
                    {
                        foreach (QuareLioMonitorSellData quareLioMonitorSellData in QuareLioMonitorSellDataInfos.ToList())
                        {
                            // Rows are matched by substring test against the stored ";"-joined
                            // code list, and rows without sellable shares are skipped. Iterating a
                            // ToList snapshot protects the loop from row changes made by a
                            // refresh.
                            if (stockCodes.Contains(quareLioMonitorSellData.StockCode) && quareLioMonitorSellData.EnableAmount > 0)
                            {
                                string[] strArray4 = quareLioMonitorSellData.StockCode.Split('.');
                                if (strArray4.Length == 2)
                                {
                                    string codeOrName = strArray4[0];
                                    string market = "";
                                    if (strArray4[1] == "SS")
                                    {
                                        market = MarketType.SHA;
                                    }
                                    else if (strArray4[1] == "SZ")
                                    {
                                        market = MarketType.SZA;
                                    }
                                    string info = "";
                                    QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(codeOrName, market);
                                    if (snapshot != null)
                                    {
                                        //以均价价格的差异计算
                                        if (this.timerMA5)
                                        {
                                            // With the MA5 switch on, the first bid price is
                                            // compared with the plain average of the last five
                                            // daily closes, for example closes 10, 11, 12, 11, 11
                                            // average to 11.
                                            double nowHandicapPrice = QuoteHelper.GetHandicapPrice(snapshot, Core.Handicap.BidPrice1);
                                            var dd = QuoteHelper.GetKLineByOffset(codeOrName, market, KLinePeriod.Daily, 0, -1, 5).ToList();
                                            // Fewer than five K-lines means the average cannot be
                                            // formed, so the stock is logged and skipped without
                                            // an order.
                                            if (dd.Count == 5)
                                            {
                                                decimal ss = 0;
                                                foreach (var d5 in dd)
                                                {
                                                    ss += d5.ClosePrice;
                                                }
                                                ss /= 5;
                                                // A bid at or above the five-day average writes a
                                                // log entry and skips this stock; only a bid below
                                                // the average falls through to the order below.
                                                if ((decimal)nowHandicapPrice >= ss)
                                                {
                                                    info = "股票：" + quareLioMonitorSellData.StockCode + "，当前买一价格" + nowHandicapPrice + "，均价" + ss + "，按均价卖出";
                                                    LogHelper.LogInfo(info,"量化交易");
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                info = "股票：" + quareLioMonitorSellData.StockCode + "没有均价数据";
                                                LogHelper.LogInfo(info, "量化交易");
                                                continue;
                                            }
                                        }
                                       
                                        // The saved DifferPrice integer is cast straight to
                                        // Core.Handicap to pick which quote level sets the base
                                        // order price.
                                        double entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, (Core.Handicap)differPrice);
                                        int entrustAmount = 0;
                                        // 100 sells all enabled shares; other values are
                                        // hundredths of a percent rounded down to 100-share lots
                                        // by integer division: 1550 shares at 5000 give 1550 *
                                        // 5000 / 10000 * 100 = 700.
                                        if (holdProportion == 100)
                                            entrustAmount = (int)quareLioMonitorSellData.EnableAmount;
                                        else
                                            entrustAmount = (int)quareLioMonitorSellData.EnableAmount * holdProportion / 10000 * 100;
                                        // PriceInterval is an offset in hundredths of the price
                                        // unit: 3 adds 0.03 to the chosen quote price and -2
                                        // lowers it by 0.02.
                                        entrustPrice += priceInterval * 0.01;
                                        bool islimitup = QuoteHelper.IsLimitUp(snapshot, true);
                                        // An order is sent only with a positive price and amount
                                        // and when IsLimitUp reports false; otherwise the reason
                                        // is logged so the position can be sold by hand.
                                        if (entrustPrice > 0 && entrustAmount > 0 && !islimitup)
                                        {
                                            QuantizationApiResult result = QuantizationStatic.GetApi().QuickTradeEntrust("码表交易模版", quareLioMonitorSellData.StockCode, entrustPrice.ToString(), entrustAmount.ToString());
                                            if (result.ErrorNo == 0)
                                            {
                                                info = "股票：" + quareLioMonitorSellData.StockCode + "以" + entrustPrice + "，股票数量" + entrustAmount + "，全部卖出。";
                                            }
                                            else
                                            {
                                                info = "股票：" + quareLioMonitorSellData.StockCode + "以" + entrustPrice + "，股票数量" + entrustAmount + "卖出失败。" + result.ErrorInfo;
                                            }
                                        }
                                        else
                                        {
                                            if (entrustPrice <= 0 || entrustAmount <= 0)
                                                info = "股票：" + quareLioMonitorSellData.StockCode + "以" + entrustPrice + "，股票数量" + entrustAmount + ",委派价格或股票数量为0不执行卖出，进入手动卖出。";
                                            else if (islimitup)
                                                info = "股票：" + quareLioMonitorSellData.StockCode + "以" + entrustPrice + "，股票涨跌停不能卖出。";
                                        }
                                    }
                                    else
                                    {
                                        info = "股票：" + quareLioMonitorSellData.StockCode + "调用QuoteHelper.GetSnapshot(股票代码,交易平台)返回数据为空。";
                                    }
                                    LogHelper.LogInfo(info, "量化交易");
                                }
                            }
                        }
                    }
                    else
                        LogHelper.LogInfo("没有设置要卖出的股票。", "量化交易");
                    this.SellTimerPrompt = "策略卖出已执行，策略监控启动时间" + this.sellTime;
                    // An immediate refresh follows the sell so the holdings reflect any orders
                    // just placed.
                    Set(0);
                }
            }
            catch (Exception ex)
            {
                TORREBEX.WPF.Core.UcfContext.LogException(ex);
                LogHelper.LogError("时间卖出持仓出错" + ex.Message, "量化交易");
            }
        }

        /// <summary>
        /// 选择命令处理
        /// </summary>
        /// <param name="isChecked"></param>
        private void is_checked_command(bool isChecked)
        {
            // Unchecking any row clears select-all right away, without scanning the rows.
            if (!isChecked && this.IsSelectedAll != isChecked)
                this.IsSelectedAll = isChecked;
            // Checking a row sets select-all only when every row is now checked; for example, with
            // 3 rows of which 2 are checked the scan returns early and select-all stays off.
            if (isChecked && this.IsSelectedAll != isChecked)
            {
                foreach (QuareLioMonitorSellData quareLioMonitorSellData in this.QuareLioMonitorSellDataInfos)
                {
                    if (quareLioMonitorSellData.IsChecked != isChecked)
                        return;
                }
                this.IsSelectedAll = isChecked;
            }
        }
        /// <summary>
        /// 设置命令处理
        /// </summary>
        public void OnSettingCommand()
        {
            // Settings can change only while RefreshMonitorState reports no running trade and the
            // status query succeeded.
            if (!this.IsCanModify)
            {
                MessageBox.Error("当前策略监控状态不能修改，请先停止策略监控", "量化交易");
                return;
            }
            // Codes are joined with ";" here, not the comma used by StartMonitor; this is the form
            // the timed sell later searches with its substring test, for example
            // "600000.SS;000001.SZ".
            string stockCodes = "";
            foreach (QuareLioMonitorSellData quareLioMonitorSellData in QuareLioMonitorSellDataInfos)
            {
                if (quareLioMonitorSellData.IsChecked)
                {
                    stockCodes += (quareLioMonitorSellData.StockCode + ";");
                }
            }
            if (stockCodes != "")
                stockCodes = stockCodes.Substring(0, stockCodes.Length - 1);
            else
            {
                MessageBox.Error("清先选择要设置的股票", "量化交易");
                return;
            }
            // The dialog is fetched from the IoC container by contract name, and a dialog result
            // of true is the only case that triggers a refresh.
            AddQuantizationQuareLioSellViewModel quareLioMASell = IoC.Get<IPlugin>("AddQuantizationQuareLioSellViewModel") as AddQuantizationQuareLioSellViewModel;
            quareLioMASell.StockCodes = stockCodes;
            bool? dialogResult = this.WindowManager.ShowDialog(quareLioMASell, null);
            if (dialogResult == true)
                this.RefreshNow();
        }
        /// <summary>
        /// 卖出
        /// </summary>
        public void OnSellCommand()
        {
            // Unlike the refresh path, a busy state here is reported to the user instead of being
            // skipped silently.
            if (!IsIdle)
            {
                MessageBox.Info("请先等待当前操作完成，然后再操作？", "提示");
                return;
            }
            IsIdle = false;
            QuantizationQuareLioQuickSellViewModel quareLioQuickSellViewModel = IoC.Get<IPlugin>("QuantizationQuareLioQuickSellViewModel") as QuantizationQuareLioQuickSellViewModel;
            // The quick-sell dialog is refilled from scratch each time, so rows from an earlier
            // opening do not linger.
            if (quareLioQuickSellViewModel.HoldSellDataInfos.Count != 0)
            {
                quareLioQuickSellViewModel.HoldSellDataInfos.Clear();
            }
            // Every holding is copied, not only the checked ones, and each copy starts checked,
            // with the dialog's current price key, offset and hold proportion as defaults.
            foreach (QuareLioMonitorSellData quareLioMonitorSellData in QuareLioMonitorSellDataInfos)
            {
                HoldSellData holdSellData = new HoldSellData();
                holdSellData.EnableAmount = quareLioMonitorSellData.EnableAmount;
                holdSellData.HoldAmount = quareLioMonitorSellData.HoldAmount;
                holdSellData.IsChecked = true;
                holdSellData.StockCode = quareLioMonitorSellData.StockCode;
                holdSellData.StockName = quareLioMonitorSellData.StockName;
                holdSellData.EntrustPrice = 0;
                holdSellData.EntrustPriceStr = quareLioQuickSellViewModel.EntrustPriceKeyValue.Key;
                holdSellData.EntrustPriceOffset = quareLioQuickSellViewModel.PriceOffset;
                // A null EnableAmount leaves EntrustAmount unset; the amount follows the same rule
                // as the timed sell, for example 2300 shares at proportion 2500 give 2300 * 2500 /
                // 10000 * 100 = 500.
                if (holdSellData.EnableAmount != null)
                {
                    if (quareLioQuickSellViewModel.HoldProportion == 100)
                        holdSellData.EntrustAmount = (int?)holdSellData.EnableAmount;
                    else
                        holdSellData.EntrustAmount = (int)holdSellData.EnableAmount * quareLioQuickSellViewModel.HoldProportion / 10000 * 100;
                }
                quareLioQuickSellViewModel.HoldSellDataInfos.Add(holdSellData);
            }
            // ShowDialog is modal, so the busy flag stays set until the dialog closes, which keeps
            // the refresh tick from touching the rows meanwhile.
            bool? dialogResult = this.WindowManager.ShowDialog(quareLioQuickSellViewModel, null);
            IsIdle = true;
            if (dialogResult == true)
                this.RefreshNow();
        }
        /// <summary>
        /// 全选命令处理
        /// </summary>
        /// <param name="isChecked"></param>
        private void is_all_checked_command(bool isChecked)
        {
            // Locked rows (IsCanModify false, such as stocks already under monitoring) keep their
            // check state when select-all changes.
            foreach (QuareLioMonitorSellData quareLioMonitorSellData in this.QuareLioMonitorSellDataInfos)
            {
                if (quareLioMonitorSellData.IsCanModify)
                {
                    quareLioMonitorSellData.IsChecked = isChecked;
                }
            }
        }
        /// <summary>
        /// 资金通知
        /// </summary>
        /// <param name="message"></param>
        private void OnTradeFund(QuantizationTradeFundMessage message)
        {
            // Fund pushes overwrite the values from GetFundInfo and take effect on the next
            // holdings refresh, where TotalFundValue drives AssetRatio.
            TotalFundValue = message.TotalValue;
            CashFundValue = message.Cash;
        }
        /// <summary>
        ///自动卖出时间通知
        /// </summary>
        /// <param name="message"></param>
        private void OnTimerChecked(TimeToSellMessage message)
        {
            // Turning the timed sell on replaces the sell time and MA5 switch and restarts the
            // one-second check; turning it off only disarms the timer and keeps the old time and
            // switch.
            timerChecked = message.IsChecked;
            if (timerChecked)
            {
                this.sellTime = message.SellTime;
                this.timerMA5 = message.IsMA5;
                this.SellTimerPrompt = "策略监控启动时间" + this.sellTime + "，程序运行中。。。。。。";
                StartMonitorSellSellDataTimer(1000);
            }
            else
            {
                this.SellTimerPrompt = "";
                StartMonitorSellSellDataTimer(-1);
            }
        }
    }
}
