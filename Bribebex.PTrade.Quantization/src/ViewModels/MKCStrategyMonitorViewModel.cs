/*
 * Runs a once-a-day, indicator-based trading strategy for one fund account, and keeps a stock pool
 * with live quote fields and a list of the orders it sent. OnOpened attaches the entrust and error
 * callbacks, loads and subscribes the pool, loads the parameters and the order list, and starts a
 * one-shot timer that re-arms itself about every second. On each tick MonitorInvoke checks the
 * trigger window and uses _isLastTraded and _lastTradingDay so that a day's run is not repeated,
 * unless MonitorConfig moves the trigger time ahead. StrategyEngine first sells positions that
 * fail the sell tests and then buys pool stocks that pass the buy tests, placing each order
 * through Invoked. Invoked adds a row keyed by RequestId, which the asynchronous entrust and error
 * callbacks later find to update its remarks. OnClosed saves the pool, the order list and the
 * parameters per fund account, detaches every handler and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using TORREBEX.Log;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.Engine.QFormula;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF;
using Bribebex.WPF.Core;
using Execute = Bribebex.WPF.Core.Execute;
using Task = System.Threading.Tasks.Task;

namespace Bribebex.PTrade.Quantization.ViewModels
{
	/// <summary>
	/// With the MEF NonShared policy, each import gets its own instance, so each opened tool has
	/// its own timer, pool and order list. The part is exported as an IPlugin under the contract
	/// name "MKCStrategyMonitorViewModel".
	/// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export("MKCStrategyMonitorViewModel", typeof(IPlugin))]
	public class MKCStrategyMonitorViewModel : ToolPlugin
    {
        /// <summary>
        /// Guards the edits and check-box passes on MKCMonitorSource. These can come from the
        /// timer's run, from background entrust and error callbacks, and from UI commands.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// These are the live strategy settings. Global_Initialize loads them or fills in defaults,
        /// MonitorConfig replaces them with the dialog's copy, and OnClosed saves them.
        /// StrategyEngine and Invoked read them during a run.
        /// </summary>
        private MKCStrategyParams StrategyParams;
        /// <summary>
        /// Created once in Global_Initialize and re-armed only at the end of MonitorInvoke. Setting
        /// it to null in OnClosed is what ends the tick chain.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// True once today's run has happened, or has been judged already past by MonitorStart.
        /// MonitorInvoke starts StrategyEngine only while this is false and clears it when the
        /// calendar day changes.
        /// </summary>
        private bool _isLastTraded;
        /// <summary>
        /// The day of the last run, or the day the instance was created. Comparing it with today is
        /// how MonitorInvoke detects midnight and re-enables the next day's run.
        /// </summary>
        private DateTime _lastTradingDay;
        public MKCStrategyMonitorViewModel()
        {
            // Starting from today means that a run MonitorStart skipped (because monitoring began
            // after the trigger time) becomes possible again on the next calendar day.
            _lastTradingDay = DateTime.Today;
            // Positions in these two exchange types are never considered for selling.
            this.PositionFilter = o =>
            {
                // GetPositionInfos hands each position to the filter as an object, hence the cast
                // back to PositionQryResponse.
                var position = o as PositionQryResponse;
                return position.ExchangeType != "EXCLUDED_EXCHANGE_TYPE_1" && position.ExchangeType != "EXCLUDED_EXCHANGE_TYPE_2";
            };
            // These are placeholders. In OnOpened, StockPriceDataQuote_Subscribe and
            // MonitorSource_Load replace both collections with the stored data.
            this.MKCStockSource = new ObservableCollection<MKCStockData>();
            this.MKCMonitorSource = new ObservableCollection<MKCMonitorData>();
            // Stays empty until OnOpened adds the four query panels, so nothing is selectable
            // before the tool opens.
            this.QueryPlugins = new ObservableCollection<IQueryPlugin>();
            // The four query panels are resolved by contract name and given display titles here.
            // They are listed in QueryPlugins only later, in OnOpened.
            this.QueryStockCapital = IoC.Get<IQueryPlugin>("QueryStockCapitalViewModel");
            this.QueryStockEntrust = IoC.Get<IQueryPlugin>("QueryStockEntrustViewModel");
            this.QueryStockDeal = IoC.Get<IQueryPlugin>("QueryStockDealViewModel");
            this.QueryStockPosition = IoC.Get<IQueryPlugin>("QueryStockPositionViewModel");
            this.QueryStockCapital.Title = "资金查询";
            this.QueryStockEntrust.Title = "委托查询";
            this.QueryStockDeal.Title = "成交查询";
            this.QueryStockPosition.Title = "持仓查询";
        }
        public override void OnOpened()
        {
            // The order matters. Callbacks are attached first and the pool is loaded and
            // subscribed next. Global_Initialize comes last because it loads StrategyParams and
            // the order list before it creates the timer whose ticks read them.
            base.OnOpened();
            this.HandleTradeMsgEvent();
            this.StockPriceData_Initialize();
            this.Global_Initialize();
            // From here the panels can be chosen in the view. The chosen one becomes QueryPlugin,
            // which is what QueryRefresh refreshes.
            this.QueryPlugins.Add(this.QueryStockCapital);
            this.QueryPlugins.Add(this.QueryStockEntrust);
            this.QueryPlugins.Add(this.QueryStockDeal);
            this.QueryPlugins.Add(this.QueryStockPosition);
            this.TradeToolTip = "MKCStrategyMonitorViewModel_TradeToolTip";
        }
        public override void OnClosed()
        {
            // The pool, the order log and the strategy parameters are saved before unsubscribing,
            // keyed by fund account.
            this.StockSource_Save();
            this.MonitorSource_Save();
            // The same path Global_Initialize loads from, so the next open for this fund account
            // restores these parameters, including edits made through MonitorConfig during the
            // session.
            DataHelper.SaveUserToolJsonData(string.Format(@"功能工具\监控参数\{0}", SecuUser.FundAccount), this.StrategyParams);
            // Every handler attached in OnOpened is detached here, so a closed instance no longer
            // receives entrust, error or snapshot callbacks.
            IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Unsubscribe(OnEntrustEvent);
            UfxCallback.OnErrorResponse -= A_UfxCallback_OnErrorResponse;
            QuaberixContext.QuoteAdapter.OnPublished -= SubscribeSnapshot_OnPublished;
            try
            {
                // Any exception from cancelling the quote subscription is swallowed. This lets the
                // timer still be stopped and base.OnClosed still run.
                QuaberixContext.QuoteAdapter.CancelSubscribe(this);
            }
            catch { }
            // Change(-1, -1) stops the timer. It is then nulled so a callback already running does
            // not re-arm it.
            _timer?.Change(-1, -1); _timer = null;
            base.OnClosed();
        }
        public IQueryPlugin QueryStockCapital
        {
            get { return this.GetValue(() => this.QueryStockCapital); }
            set { base.SetValue(() => this.QueryStockCapital, value); }
        }
        public IQueryPlugin QueryStockPosition
        {
            get { return this.GetValue(() => this.QueryStockPosition); }
            set { base.SetValue(() => this.QueryStockPosition, value); }
        }
        public IQueryPlugin QueryStockEntrust
        {
            get { return this.GetValue(() => this.QueryStockEntrust); }
            set { base.SetValue(() => this.QueryStockEntrust, value); }
        }
        public IQueryPlugin QueryStockDeal
        {
            get { return this.GetValue(() => this.QueryStockDeal); }
            set { base.SetValue(() => this.QueryStockDeal, value); }
        }
        public ObservableCollection<IQueryPlugin> QueryPlugins
        {
            get { return this.GetValue(() => this.QueryPlugins); }
            set { base.SetValue(() => this.QueryPlugins, value); }
        }
        public IQueryPlugin QueryPlugin
        {
            get { return this.GetValue(() => this.QueryPlugin); }
            set { base.SetValue(() => this.QueryPlugin, value); }
        }

        /// <summary>
        /// Each read of this property builds a new command that wraps QueryRefresh. The other
        /// command properties below follow the same pattern.
        /// </summary>
        public ICommand QueryRefreshCommand
        {
            get { return new AsyncCommand(QueryRefresh); }
        }
        private async Task QueryRefresh()
        {
            // With no panel selected, the command finishes without doing anything.
            if (this.QueryPlugin != null)
            {
                await this.QueryPlugin.OnRefresh();
            }
        }
        /// <summary>
        /// 订阅委托更新与错误回报，用于更新量化交易下单状态
        /// </summary>
        private void HandleTradeMsgEvent()
        {
            // Entrust updates are delivered on a background thread. This is why
            // responseHandlerEntrust posts its row change to the UI thread instead of editing the
            // collection directly.
            IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe(OnEntrustEvent, null, ThreadOption.BackgroundThread);
            // Trade API errors arrive through A_UfxCallback_OnErrorResponse with the requestId
            // that Invoked passed to EntrustAsync, so they can be matched to the row it created.
            UfxCallback.OnErrorResponse += A_UfxCallback_OnErrorResponse;
        }
        private void OnEntrustEvent(SecuEntrustUpdateMessage message)
        {
            // Only EntrustInfo is used. Its RequestId links the message to the order row, and its
            // number and status become the row's remarks.
            this.responseHandlerEntrust(message.EntrustInfo);
        }
        /// <summary>
        /// 查询委托返回.提交委托仅返回正确的id
        /// </summary>
        /// <param name="o"></param>
        private void responseHandlerEntrust(object o)
        {
            // Messages that are not EntrustQryResponse keep RequestId 0 and an empty number and
            // status.
            int requestId = 0;
            string entrustNo = string.Empty;
            string entrustStatus = "";
            if (o is EntrustQryResponse)
            {
                // This is the id given to EntrustAsync by Invoked, so it equals the RequestId
                // stored on the matching MKCMonitorData row.
                requestId = (o as EntrustQryResponse).RequestId;
                entrustNo = (o as EntrustQryResponse).EntrustNo;
                entrustStatus = (o as EntrustQryResponse).EntrustStatus.ToString();//0 未报，1待报，2已报待成，3部成，4已成，5部撤，6已撤，7废单，8撤废，9待确认
                // The numeric status is replaced by the configured display name when one exists;
                // otherwise the raw code is shown.
                if (_entrustStatusConfigItem != null)
                {
                    // The config item stays null until Global_Initialize looks it up, and OnOpened
                    // calls that after subscribing. An update arriving in between therefore keeps
                    // the raw numeric code.
                    if (_entrustStatusConfigItem.HasItem(entrustStatus))
                    {
                        entrustStatus = _entrustStatusConfigItem[entrustStatus].Name;
                    }
                }
            }
            // The lock only covers posting the update to the UI thread. The lookup and the write
            // run later on that thread.
            lock (_lock)
            {
                Execute.OnUIThread(() =>
                {
                    // When no row carries this id, for example because the row was deleted, the
                    // message changes nothing.
                    var stock = this.MKCMonitorSource.FirstOrDefault(t => t.RequestId == requestId);
                    if (stock != null)
                    {
                        // The remarks become the entrust number as formatted by GetEntrustNoView,
                        // a comma, and the status name. Each later update overwrites the text, so
                        // the row shows the latest status it received.
                        stock.M_ReMarks = string.Format("{0},{1}", GetEntrustNoView(entrustNo), entrustStatus);
                    }
                });
            }
        }

        /// <summary>
        /// The signature follows the error callback's delegate. Only requestId, to find the row,
        /// and errorInfo, to show, are used here.
        /// </summary>
        private void A_UfxCallback_OnErrorResponse(int seqNum, string errorInfo, int actionInfo, int requestId)
        {
            // The error callback is moved off the caller's thread before it takes the lock and
            // posts to the UI.
            Task.Run(() =>
            {
                lock (_lock)
                {
                    Execute.OnUIThread(() =>
                    {
                        // Uses the same RequestId lookup as responseHandlerEntrust, so an error
                        // and a later entrust update for one order land on the same row.
                        var stock = this.MKCMonitorSource.FirstOrDefault(t => t.RequestId == requestId);
                        if (stock != null)
                        {
                            // The error text replaces the whole remark, including the "执行中"
                            // placeholder Invoked wrote when the row was created.
                            stock.M_ReMarks = string.Format("{0}", errorInfo);
                        }
                    });
                }
            });

        }
        /// <summary>
        /// 监控策略
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MKCMonitorData> MKCMonitorSource
        {
            get { return this.GetValue(() => this.MKCMonitorSource); }
            set { base.SetValue(() => this.MKCMonitorSource, value); }
        }

        public string TradeToolTip
        {
            get { return this.GetValue(() => this.TradeToolTip); }
            set { base.SetValue(() => this.TradeToolTip, value); }
        }
        public bool M_IsSelectedAll
        {
            get { return this.GetValue(() => this.M_IsSelectedAll); }
            set { base.SetValue(() => this.M_IsSelectedAll, value); }
        }
        /// <summary>
        /// Read by MonitorInvoke on every tick. Only MonitorStart and MonitorStop toggle it, and
        /// Global_Initialize resets it to false so a reopened tool starts stopped.
        /// </summary>
        public bool IsMonitoring
        {
            get { return this.GetValue(() => this.IsMonitoring); }
            set { base.SetValue(() => this.IsMonitoring, value); }
        }
        /// <summary>
        /// 监控策略设置
        /// </summary>
        public ICommand MonitorConfigCommand
        {
            get { return new DelegateCommand(MonitorConfig); }
        }
        public ICommand MonitorStartCommand
        {
            get { return new DelegateCommand(MonitorStart); }
        }
        public ICommand MonitorStopCommand
        {
            get { return new DelegateCommand(MonitorStop); }
        }
        public ICommand MonitorDeleteCommand
        {
            get { return new DelegateCommand(MonitorDelete); }
        }
        public ICommand M_IsCheckedCommand
        {
            get { return new DelegateCommand<bool>(this.M_IsCheckedChanged); }
        }
        public ICommand M_IsAllCheckedCommand
        {
            get { return new DelegateCommand<bool>(this.M_IsAllCheckedChanged); }
        }
        /// <summary>
        /// 配置策略
        /// </summary>
        private void MonitorConfig()
        {
            // A copy is edited so that cancelling the dialog leaves the running parameters
            // untouched.
            var viewModel = IoC.Get<MKCStrategyConfigViewModel>("MKCStrategyConfigViewModel");
            // Fields are copied one at a time. A field added to MKCStrategyParams must also be
            // copied here, or the dialog will open with that field's default instead of the live
            // value.
            viewModel.StrategyParams = new MKCStrategyParams();
            viewModel.StrategyParams.PriceOffset = StrategyParams.PriceOffset;
            viewModel.StrategyParams.BuyBalance = StrategyParams.BuyBalance;
            viewModel.StrategyParams.TriggerTime = StrategyParams.TriggerTime;
            viewModel.StrategyParams.BuySHORT = StrategyParams.BuySHORT;
            viewModel.StrategyParams.BuyLONG = StrategyParams.BuyLONG;
            viewModel.StrategyParams.BuyMID = StrategyParams.BuyMID;
            viewModel.StrategyParams.SellSHORT = StrategyParams.SellSHORT;
            viewModel.StrategyParams.SellLONG = StrategyParams.SellLONG;
            viewModel.StrategyParams.SellMID = StrategyParams.SellMID;
            viewModel.StrategyParams.BuyN = StrategyParams.BuyN;
            viewModel.StrategyParams.BuyM1 = StrategyParams.BuyM1;
            viewModel.StrategyParams.BuyM2 = StrategyParams.BuyM2;
            viewModel.StrategyParams.SellN = StrategyParams.SellN;
            viewModel.StrategyParams.SellM1 = StrategyParams.SellM1;
            viewModel.StrategyParams.SellM2 = StrategyParams.SellM2;
            // The old trigger time is kept so that a change can be detected after the dialog
            // closes.
            var flag = StrategyParams.TriggerTime.ToString("yyyyMMddHHmmss");
            // ShowDialog returns a nullable bool. GetValueOrDefault treats a null result like
            // cancel, which keeps the running parameters.
            var ok = this.WindowManager.ShowDialog(viewModel).GetValueOrDefault();
            if (ok)
            {
                // The dialog's object becomes the live parameter set. The next tick and the next
                // run use it, but it is written to disk only in OnClosed.
                this.StrategyParams = viewModel.StrategyParams;
                // When not monitoring, _isLastTraded is left alone, because MonitorStart
                // recomputes it from the trigger time whenever monitoring begins.
                if (this.IsMonitoring)
                {
                    // The full date and time is compared here, although scheduling reads only
                    // TimeOfDay. Changing only the date part of TriggerTime is therefore also
                    // logged as an update.
                    var ct = StrategyParams.TriggerTime.ToString("yyyyMMddHHmmss");
                    if (ct != flag)
                    {
                        var dt = System.DateTime.Now.TimeOfDay;
                        // Only the time of day counts. A new trigger still ahead today re-arms
                        // today's run; a past one leaves the flag as it was.
                        if (dt < StrategyParams.TriggerTime.TimeOfDay)
                        {
                            // Example: today's run finished at 09:30, and at 10:00 the trigger is
                            // changed to 14:00. The flag is cleared, so the strategy runs again at
                            // 14:00 on the same day. A new time of 09:00 would leave the flag set.
                            _isLastTraded = false;
                        }
                        this.LogPlugin.AddLog("监控程序执行时间更新为" + viewModel.StrategyParams.TriggerTime.ToString("yyyy-MM-dd HH:mm:ss"));
                    }
                }
            }
        }

        /// <summary>
        /// Starts monitoring and decides whether today's run is still ahead. The timer itself is
        /// always running; this only sets the flags MonitorInvoke reads.
        /// </summary>
        private void MonitorStart()
        {
            // IsReady guards against re-entry while a start or stop is in progress.
            if (!this.IsReady || this.IsMonitoring)
            {
                return;
            }
            this.IsReady = false;
            try
            {
                // Only the time of day of TriggerTime matters here. Example: starting at 10:00
                // with a 09:30 trigger sets the flag, so the first run happens on the next day,
                // while starting at 09:00 lets today's 09:30 run happen.
                var dt = System.DateTime.Now.TimeOfDay;
                var st = StrategyParams.TriggerTime.TimeOfDay;
                var msg = string.Format("启动监控策略({0})", StrategyParams.TriggerTime.ToString("yyyy-MM-dd HH:mm:ss"));
                this.LogPlugin.AddLog(msg);
                // Starting after the trigger time marks the run as already done, so monitoring
                // does not fire late for that time.
                if (dt.CompareTo(st) >= 0)
                {
                    _isLastTraded = true;
                }
                else
                {
                    _isLastTraded = false;
                }
                // Set last, so if anything above throws, IsMonitoring stays false and only the
                // error is logged.
                this.IsMonitoring = true;
            }
            catch (Exception ex)
            {
                this.LogPlugin.AddLog(ex.Message, HSLogLevel.Error);
            }
            finally
            {
                // The finally block reopens IsReady even after a failure, so a later start is not
                // blocked.
                this.IsReady = true;
            }
        }
        /// <summary>
        /// The IsReady and IsMonitoring checks make a stop while already stopped, or while a start
        /// or stop is in progress, do nothing.
        /// </summary>
        private void MonitorStop()
        {
            if (!this.IsReady || !this.IsMonitoring)
            {
                return;
            }
            this.IsReady = false;
            this.LogPlugin.AddLog("停止监控策略");
            // Stopping only clears the flag. The timer keeps ticking, and a StrategyEngine run
            // already under way is not interrupted and still sends its orders.
            this.IsMonitoring = false;
            this.IsReady = true;
        }
        private void MonitorDelete()
        {
            // Only an answer of No cancels. Any other result goes on to delete the checked rows.
            var check = MessageBox.Confirm("确定要删除选中的数据吗？", "询问");
            if (check == MessageBoxResult.No)
            {
                return;
            }
            // Shares the lock with Invoked's insert and with the check-box passes, so rows are not
            // added or re-checked halfway through the deletion.
            lock (_lock)
            {
                // The loop iterates over a copy because removing items from the collection being
                // enumerated would throw.
                var items = new ObservableCollection<MKCMonitorData>(this.MKCMonitorSource);
                foreach (var item in items)
                {
                    if (item.M_IsChecked)
                        this.MKCMonitorSource.Remove(item);
                }
                // Rows that remain, if any, were unchecked, so "select all" cannot stay true after
                // a deletion.
                if (this.M_IsSelectedAll)
                {
                    this.M_IsSelectedAll = false;
                }
            }
        }
        /// <summary>
        /// Called by a row's check box with that row's new state. It keeps M_IsSelectedAll
        /// consistent with the rows without touching them.
        /// </summary>
        private void M_IsCheckedChanged(bool isChecked)
        {
            // Unchecking any row clears "select all". Checking a row sets it only when every row
            // is checked.
            if (!isChecked && this.M_IsSelectedAll != isChecked)
            {
                this.M_IsSelectedAll = isChecked;
                return;
            }
            if (isChecked && this.M_IsSelectedAll != isChecked)
            {
                lock (_lock)
                {
                    // Example: three rows, two already checked. Checking the third finds no
                    // unchecked row and sets M_IsSelectedAll. If any row is still unchecked, the
                    // method returns early and the flag stays false.
                    foreach (var item in this.MKCMonitorSource)
                    {
                        if (!item.M_IsChecked)
                        {
                            return;
                        }
                    }
                    this.M_IsSelectedAll = isChecked;
                }
            }
        }

        /// <summary>
        /// Called with the header box's new state and copies it to every row. Because each row is
        /// set directly, M_IsCheckedChanged does not need to run for them.
        /// </summary>
        private void M_IsAllCheckedChanged(bool isChecked)
        {
            lock (_lock)
            {
                foreach (var item in this.MKCMonitorSource)
                {
                    item.M_IsChecked = isChecked;
                }
            }
        }
        /// <summary>
        /// 平仓时筛选持仓
        /// </summary>
        private Predicate<object> PositionFilter { get; set; }
        /// <summary>
        /// Called from OnOpened after the pool is loaded. It prepares the status map, the
        /// parameters and the order list, and finally the timer that depends on all of them.
        /// </summary>
        private void Global_Initialize()
        {
            var con = Global.SystemConfig["EntrustStatus"];//下单状态
            // The entry whose Value is "EntrustStatus" supplies the code-to-name map that
            // responseHandlerEntrust uses for the remarks.
            _entrustStatusConfigItem = con.Items.FirstOrDefault(x => x.Value == "EntrustStatus");
            this.IsMonitoring = false;
            var root_path = string.Format(@"功能工具\监控参数\{0}", SecuUser.FundAccount);
            // Saved parameters are used when present. The defaults below apply only when nothing
            // is stored for this fund account.
            StrategyParams = DataHelper.LoadUserToolJsonData<MKCStrategyParams>(root_path, false, Newtonsoft.Json.TypeNameHandling.Auto);
            if (StrategyParams == null)
            {
                StrategyParams = new MKCStrategyParams();
                // The defaults are a buy balance of 10000 per order, a 09:30 trigger (scheduling
                // reads only its time of day) and a price offset of 0. The formulas get
                // SHORT/LONG/MID of 12/26/9 and N/M1/M2 of 9/3/3, the same for buy and sell.
                StrategyParams.BuyBalance = 10000;
                StrategyParams.TriggerTime = new DateTime(2022, 5, 5, 9, 30, 0);
                StrategyParams.PriceOffset = 0;
                StrategyParams.BuySHORT = 12;
                StrategyParams.BuyLONG = 26;
                StrategyParams.BuyMID = 9;
                StrategyParams.SellSHORT = 12;
                StrategyParams.SellLONG = 26;
                StrategyParams.SellMID = 9;
                StrategyParams.BuyN = 9;
                StrategyParams.BuyM1 = 3;
                StrategyParams.BuyM2 = 3;
                StrategyParams.SellN = 9;
                StrategyParams.SellM1 = 3;
                StrategyParams.SellM2 = 3;
            }
            // The order list is loaded before the timer starts, so the first tick and any run
            // already see the restored rows.
            this.MonitorSource_Load();
            // This check keeps a second tick chain from starting if initialization runs again on
            // an instance whose timer is still alive.
            if (_timer == null)
            {
                // A due time of 0 with period -1 fires once right away. Every later tick comes
                // from the re-arm at the end of MonitorInvoke.
                _timer = new Timer(MonitorInvoke, null, 0, -1);
            }
        }

        private bool MonitorSource_Save()
        {
            // The order list is stored under its own path per fund account, the same path
            // MonitorSource_Load reads from.
            return DataHelper.SaveUserToolJsonData(string.Format(@"功能工具\监控下单\{0}", SecuUser.FundAccount), this.MKCMonitorSource);
        }
        private void MonitorSource_Load()
        {
            var root_path = string.Format(@"功能工具\监控下单\{0}", SecuUser.FundAccount);
            lock (_lock)
            {
                // A null result, meaning nothing was stored, is replaced by an empty list. Later
                // lookups and inserts therefore never see null.
                this.MKCMonitorSource = DataHelper.LoadUserToolJsonData<System.Collections.ObjectModel.ObservableCollection<MKCMonitorData>>(root_path);
                if (this.MKCMonitorSource == null)
                {
                    this.MKCMonitorSource = new System.Collections.ObjectModel.ObservableCollection<MKCMonitorData>();
                }
            }
        }
        /// <summary>
        /// The timer callback runs on a thread-pool thread about once a second. It decides whether
        /// today's run is due and clears the run flag when the day changes.
        /// </summary>
        private void MonitorInvoke(object state)
        {
            try
            {
                // There are two states. While monitoring and not yet run, the trigger window is
                // tested. Otherwise, if a run is recorded, a new calendar day clears it, and this
                // holds even while monitoring is stopped.
                if (this.IsMonitoring && !_isLastTraded)
                {
                    var dt = System.DateTime.Now.TimeOfDay;
                    var st = StrategyParams.TriggerTime.TimeOfDay;
                    // The flag is set before the strategy runs, so the next one-second tick cannot
                    // start a second run while this one is still sending orders.
                    var ct = (dt - st).TotalSeconds;
                    // The window is 0 to 3 seconds after the trigger. Example: with a 09:30:00
                    // trigger, a tick at 09:30:01.4 gives ct = 1.4 and runs, and a tick at
                    // 09:29:59 gives -1 and waits. A run happens only if some tick lands inside
                    // the window.
                    if (ct >= 0 && ct <= 3)
                    {
                        _isLastTraded = true;
                        // Recording today lets the else branch clear the flag on the first tick of
                        // the next calendar day.
                        _lastTradingDay = System.DateTime.Today;
                        this.LogPlugin.AddLog("执行监控程序...");
                        // Blocks this timer thread until both the sell and the buy pass have
                        // finished, so the completion log below follows the last order.
                        StrategyEngine();
                        var msg = string.Format("监控程序执行完成({0})", StrategyParams.TriggerTime.ToString("yyyy-MM-dd HH:mm:ss"));
                        this.LogPlugin.AddLog(msg);
                    }
                }
                else if (_isLastTraded && _lastTradingDay != System.DateTime.Today)
                {
                    // Example: a run happens at 09:30 on one day. The first tick after midnight
                    // sees a different date and clears the flag, so the next day's 09:30 window
                    // can run.
                    _lastTradingDay = System.DateTime.Today;
                    _isLastTraded = false;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and the re-arm below still runs, so one failing tick
                // does not end the schedule.
                this.LogPlugin.AddLog(ex.Message);
            }
            // The timer is one-shot and is re-armed only after the callback finishes. Ticks
            // therefore never overlap, even when StrategyEngine blocks for a long time.
            _timer?.Change(1000, -1);
        }
        /// <summary>
        /// Runs one full pass. It sells available positions whose three sell tests pass, then buys
        /// pool stocks whose three buy tests pass, and logs why each skipped stock was skipped.
        /// </summary>
        private void StrategyEngine()
        {
            // The timer thread blocks on this handle until the async run finishes. The next tick
            // is therefore not scheduled while orders are still going out.
            var waitHandle = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                try
                {
                    // Buy and sell use separate parameter sets. "CROSS(K,D);DEC" takes N/M1/M2,
                    // and "README" takes SHORT/LONG/MID.
                    var param_buy = new Dictionary<string, double>()
                    {
                        {"N",StrategyParams.BuyN},
                        {"M1",StrategyParams.BuyM1},
                        {"M2",StrategyParams.BuyM2}
                    };
                    var param_sell = new Dictionary<string, double>()
                    {
                        {"N",StrategyParams.SellN},
                        {"M1",StrategyParams.SellM1},
                        {"M2",StrategyParams.SellM2}
                    };
                    // Despite the names, param_README carries the buy SHORT/LONG/MID values and
                    // param_DEA carries the sell ones.
                    var param_README = new Dictionary<string, double>()
                    {
                        {"SHORT",StrategyParams.BuySHORT},
                        {"LONG",StrategyParams.BuyLONG},
                        {"MID",StrategyParams.BuyMID}
                    };
                    var param_DEA = new Dictionary<string, double>()
                    {
                        {"SHORT",StrategyParams.SellSHORT},
                        {"LONG",StrategyParams.SellLONG},
                        {"MID",StrategyParams.SellMID}
                    };
                    // One engine instance computes every stock in both passes.
                    var formulaEngine = new QFormulaEngine();
                    string _message = "";
                    // Bars run from 300 days ago through yesterday, so today's partial bar is
                    // excluded. Each date in yyyyMMdd form is multiplied by 10000 to append a zero
                    // HHmm part, e.g. 20240105 -> 202401050000.
                    var end_time = long.Parse(DateTime.Today.AddDays(-1).ToString("yyyyMMdd")) * 10000;
                    var start_time = long.Parse(DateTime.Today.AddDays(-300).ToString("yyyyMMdd")) * 10000;
                    this.LogPlugin.AddLog("执行平仓卖出...");
                    // Positions are queried again before they are read, so the sell pass sees
                    // current available quantities. If the query fails, the whole sell pass is
                    // skipped but the buy pass still runs.
                    var check = await SecuUser.TradeData.QueryPositionInfo();
                    if (check.HasError)
                    {
                        this.LogPlugin.AddLog("平仓卖出操作失败");
                    }
                    else
                    {
                        //查询全仓
                        foreach (PositionQryResponse item in SecuUser.TradeData.GetPositionInfos(this.PositionFilter))
                        {
                            // A position with zero available quantity cannot be sold and is
                            // skipped with a log line.
                            if (item.EnableAmount <= 0)
                            {
                                _message = string.Format("{0} {1} 没有可用数量,不满足平仓要求", item.StockCode, item.StockName);
                                this.LogPlugin.AddLog(_message);
                                continue;
                            }
                            _message = "";
                            //获取k线数据
                            var klines = QuoteHelper.GetKlineByRange(item.StockCode, item.ExchangeType == "SH" ? ExternalMicConstants.MIC_XSHG : ExternalMicConstants.MIC_XSHE, start_time, end_time, KLinePeriod.Day);
                            // A missing series or one with fewer than 10 bars skips only this
                            // position. The loop continues with the next one.
                            if (klines == null)
                            {
                                _message = string.Format("{0} {1} 获取K线数据为null", item.StockCode, item.StockName);
                                this.LogPlugin.AddLog(_message);
                                continue;
                            }
                            // At least 10 bars are required because the AS sum below reads the
                            // last 10 bars.
                            if (klines.Count < 10)
                            {
                                _message = string.Format("{0} {1} 获取K线数据为{2}",
                               item.StockCode, item.StockName, klines.Count);
                                this.LogPlugin.AddLog(_message);
                                continue;
                            }
                            // The CLOSE, HIGH and LOW arrays are built in bar order, oldest first,
                            // for the formula engine.
                            var datas = new Dictionary<string, double[]>()
                            {
                                {"CLOSE",klines.Select(x=>(double)x.ClosePrice).ToArray() },
                                {"HIGH",klines.Select(x=>(double)x.HighPrice).ToArray() },
                                {"LOW",klines.Select(x=>(double)x.LowPrice).ToArray() },
                            };
                            // Sell signal, part 1: the latest K must be below the latest D. Any
                            // other case skips the position.
                            var calc_results = formulaEngine.CalcFormula("CROSS(K,D);DEC", param_sell, datas);
                            if (calc_results == null)
                            {
                                _message = string.Format("{0} {1} 参数计算返回null",
                                  item.StockCode, item.StockName);
                                this.LogPlugin.AddLog(_message);
                                continue;
                            }
                            // Ties fail: when the latest K equals D, the position is not sold.
                            if (Enumerable.Last<double>(calc_results["K"]) >= Enumerable.Last<double>(calc_results["D"]))
                            {
                                _message = string.Format("{0} {1} 平仓参数CROSS(K,D)={2} D={3},不满足条件",
                                            item.StockCode, item.StockName, Enumerable.Last<double>(calc_results["K"]).ToString("F2"), Enumerable.Last<double>(calc_results["D"]).ToString("F2"));
                                this.LogPlugin.AddLog(_message);
                                continue;
                            }
                            var datas_DEA = new Dictionary<string, double[]>()
                            {
                                {"CLOSE",klines.Select(x=>(double)x.ClosePrice).ToArray() },
                            };
                            // Sell signal, part 2: this uses the Sell SHORT/LONG/MID parameters,
                            // and the latest DIF must be below DEA.
                            var calc_results_DEA = formulaEngine.CalcFormula("README", param_DEA, datas_DEA);
                            if (calc_results_DEA == null)
                            {
                                _message = string.Format("{0} {1} DEA参数计算返回null",
                                  item.StockCode, item.StockName);
                                this.LogPlugin.AddLog(_message);
                                continue;
                            }
                            // Equal DIF and DEA also fail the sell test.
                            if (Enumerable.Last<double>(calc_results_DEA["DIF"]) >= Enumerable.Last<double>(calc_results_DEA["DEA"]))
                            {
                                _message = string.Format("{0} {1} 平仓参数DIF = {2} > DEA = {3},不满足条件",
                                            item.StockCode, item.StockName, Enumerable.Last<double>(calc_results_DEA["DIF"]).ToString("F2"), Enumerable.Last<double>(calc_results_DEA["DEA"]).ToString("F2"));
                                this.LogPlugin.AddLog(_message);
                                continue;
                            }
                            // These are the last 10 bars, still in oldest-to-newest order. Order
                            // does not affect the sum.
                            var klines_10th = Enumerable.ToList<KLineInfo>(Enumerable.Reverse<KLineInfo>(Enumerable.Take<KLineInfo>(Enumerable.Reverse<KLineInfo>(klines), 10)));
                            var as_sum = 0m;
                            foreach (var k in klines_10th)
                            {
                                var a1 = k.ClosePrice - k.LowPrice;
                                var a2 = k.HighPrice - k.LowPrice;
                                var a3 = k.ClosePrice - k.HighPrice;
                                var aresult = 0m;
                                if (k.HighPrice > k.LowPrice)
                                {
                                    // (C-L)/(H-L) + (C-H)/(H-L) equals (2C-H-L)/(H-L), which lies
                                    // between -1 and 1, and this is weighted by the bar's amount.
                                    // Example: H=11, L=9, C=10.5 gives (1.5-0.5)/2 = 0.5 times the
                                    // amount. Bars with H equal to L add 0, which avoids dividing
                                    // by zero.
                                    aresult = (a1 / a2 + a3 / a2) * k.Amount;
                                }
                                as_sum += aresult;
                            }
                            // Dividing by 10000 only rescales the sum for the log. The sign tested
                            // below is unchanged.
                            as_sum = as_sum / 10000;
                            // Sell signal, part 3: only a negative AS leads to a sell.
                            if (as_sum >= 0)
                            {
                                _message = string.Format("{0} {1} 平仓参数(买入金额)AS={2}大于等于0，不满足条件",
                                             item.StockCode, item.StockName, as_sum.ToString("N4"));
                                this.LogPlugin.AddLog(_message);
                                continue;
                            }
                            // The sell sends the whole available quantity. Price and lot handling
                            // happen in Invoked.
                            var result = Invoked(item.StockCode, item.ExchangeType == "SH" ? ExternalMicConstants.MIC_XSHG : ExternalMicConstants.MIC_XSHE, RequestId.New(), '2', item.EnableAmount);
                            // A false result means sizing or sending failed, and Invoked has
                            // already logged why, so only success is logged here.
                            if (result)
                            {
                                _message = string.Format("{0} {1} K={2} D={3} CROSS(K,D)={4} README={5} DIF={6} DEA={7} AS={8},满足平仓条件提交卖出",
                                               item.StockCode, item.StockName, Enumerable.Last<double>(calc_results["K"]).ToString("F2"), Enumerable.Last<double>(calc_results["D"]).ToString("F2"), Enumerable.Last<double>(calc_results["CROSS(K,D)"]).ToString("F2"),
                                               Enumerable.Last<double>(calc_results_DEA["README"]).ToString("F2"),
                                               Enumerable.Last<double>(calc_results_DEA["DIF"]).ToString("F2"), Enumerable.Last<double>(calc_results_DEA["DEA"]).ToString("F2"), as_sum.ToString("N4"));
                                this.LogPlugin.AddLog(_message);
                            }
                        };
                    }
                    this.LogPlugin.AddLog("执行平仓卖出完成");
                    this.LogPlugin.AddLog("执行买入...");
                    // BuyBalance is read once, and every qualifying stock gets its own order sized
                    // from the full amount. Example: a balance of 10000 with three stocks passing
                    // gives three orders of up to 10000 each, not one shared 10000.
                    var blance = StrategyParams.BuyBalance;
                    // A zero or negative buy amount skips the whole buy pass. Sells have already
                    // run.
                    if (blance <= 0)
                    {
                        this.LogPlugin.AddLog("买入余额不合法");
                    }
                    else
                    {
                        // ToList takes a copy, so pool edits made from the UI while the run is in
                        // progress do not disturb this loop.
                        foreach (var n in this.MKCStockSource.ToList())
                        {
                            _message = "";
                            // The pool's stored StockMic is passed as is, while the sell pass maps
                            // the position's exchange type to a MIC first.
                            var klines = QuoteHelper.GetKlineByRange(n.StockCode, n.StockMic, start_time, end_time, KLinePeriod.Day);
                            if (klines == null)
                            {
                                _message = string.Format("{0} {1} 获取K线数据为null", n.StockCode, n.StockName);
                                this.LogPlugin.AddLog(_message);
                                continue;
                            }
                            // The 10-bar minimum matches the AS sum over the last 10 bars, as in
                            // the sell pass.
                            if (klines.Count < 10)
                            {
                                _message = string.Format("{0} {1} 获取K线数据为{2}",
                               n.StockCode, n.StockName, klines.Count);
                                this.LogPlugin.AddLog(_message);
                                continue;
                            }
                            var datas = new Dictionary<string, double[]>()
                            {
                                {"CLOSE",klines.Select(x=>(double)x.ClosePrice).ToArray() },
                                {"HIGH",klines.Select(x=>(double)x.HighPrice).ToArray() },
                                {"LOW",klines.Select(x=>(double)x.LowPrice).ToArray() },
                            };
                            // Buy signal, part 1: the latest K must be above D, the mirror of the
                            // sell test.
                            var calc_results = formulaEngine.CalcFormula("CROSS(K,D);DEC", param_buy, datas);
                            if (calc_results == null)
                            {
                                _message = string.Format("{0} {1} 参数计算返回null",
                                  n.StockCode, n.StockName);
                                this.LogPlugin.AddLog(_message);
                                continue;
                            }
                            // K equal to D fails the buy test, mirroring the tie rule of the sell
                            // test.
                            if (Enumerable.Last<double>(calc_results["K"]) <= Enumerable.Last<double>(calc_results["D"]))
                            {
                                _message = string.Format("{0} {1} 买入参数CROSS(K,D)={2} D={3},不满足买入条件",
                                            n.StockCode, n.StockName, Enumerable.Last<double>(calc_results["K"]).ToString("F2"), Enumerable.Last<double>(calc_results["D"]).ToString("F2"));
                                this.LogPlugin.AddLog(_message);
                                continue;
                            }
                            var datas_README = new Dictionary<string, double[]>()
                            {
                                {"CLOSE",klines.Select(x=>(double)x.ClosePrice).ToArray() },
                            };
                            // Buy signal, part 2: this uses the Buy SHORT/LONG/MID parameters, and
                            // DIF must be above DEA.
                            var calc_results_README = formulaEngine.CalcFormula("README", param_README, datas_README);
                            if (calc_results_README == null)
                            {
                                _message = string.Format("{0} {1} DEA参数计算返回null",
                                  n.StockCode, n.StockName);
                                this.LogPlugin.AddLog(_message);
                                continue;
                            }
                            // Equal DIF and DEA also fail the buy test.
                            if (Enumerable.Last<double>(calc_results_README["DIF"]) <= Enumerable.Last<double>(calc_results_README["DEA"]))
                            {
                                _message = string.Format("{0} {1} 买入参数DIF={2} DEA={3},不满足买入条件",
                                            n.StockCode, n.StockName, Enumerable.Last<double>(calc_results_README["DIF"]).ToString("F2"), Enumerable.Last<double>(calc_results_README["DEA"]).ToString("F2"));
                                this.LogPlugin.AddLog(_message);
                                continue;
                            }
                            // The last 10 bars go through the same AS sum as in the sell pass.
                            // Bars with equal high and low add nothing.
                            var klines_10th = Enumerable.ToList<KLineInfo>(Enumerable.Reverse<KLineInfo>(Enumerable.Take<KLineInfo>(Enumerable.Reverse<KLineInfo>(klines), 10)));
                            var as_sum = 0m;
                            foreach (var k in klines_10th)
                            {
                                var a1 = k.ClosePrice - k.LowPrice;
                                var a2 = k.HighPrice - k.LowPrice;
                                var a3 = k.ClosePrice - k.HighPrice;
                                var aresult = 0m;
                                if (k.HighPrice > k.LowPrice)
                                {
                                    aresult = (a1 / a2 + a3 / a2) * k.Amount;
                                }
                                as_sum += aresult;
                            }
                            as_sum = as_sum / 10000;
                            // Buy signal, part 3: AS must be strictly positive.
                            if (as_sum <= 0)
                            {
                                _message = string.Format("{0} {1} 买入参数AS={2}小于等于0，不满足买入条件",
                                n.StockCode, n.StockName, as_sum.ToString("N4"));
                                this.LogPlugin.AddLog(_message);
                                continue;
                            }
                            // The amount is passed as 0 because Invoked computes the buy quantity
                            // from the balance.
                            var result = Invoked(n.StockCode, n.StockMic, RequestId.New(), '1', 0, blance);
                            if (result)
                            {
                                _message = string.Format("{0} {1} K={2} D={3} CROSS(K,D)={4} README={5} DIF={6} DEA={7} AS={8},满足买入条件提交买入",
                                    n.StockCode, n.StockName, Enumerable.Last<double>(calc_results["K"]).ToString("F2"), Enumerable.Last<double>(calc_results["D"]).ToString("F2"), Enumerable.Last<double>(calc_results["CROSS(K,D)"]).ToString("F2"),
                                    Enumerable.Last<double>(calc_results_README["README"]).ToString("F2"),
                                    Enumerable.Last<double>(calc_results_README["DIF"]).ToString("F2"),
                                    Enumerable.Last<double>(calc_results_README["DEA"]).ToString("F2"), as_sum.ToString("N4"));
                                this.LogPlugin.AddLog(_message);
                            }
                        }
                    }
                    this.LogPlugin.AddLog("执行买入完成");
                }
                finally
                {
                    // The handle is set in finally so that an exception inside the run cannot
                    // leave WaitOne blocked forever.
                    waitHandle.Set();
                }
            });
            // WaitOne has no timeout, so the timer thread waits as long as the two passes take.
            // The finally block's Set is what releases it.
            waitHandle.WaitOne();
        }

        /// <summary>
        /// Prices, sizes and sends one order. bs '1' means buy and any other character means sell.
        /// It returns true once the request is handed to EntrustAsync, and false when the buy size
        /// comes out as zero or an exception is caught.
        /// </summary>
        private bool Invoked(string stockCode, string exchangeType, int requestId, char bs, int amount, int assign_blance = 0)
        {
            try
            {
                //委托价格取当前五档行情的价格
                var snapshot = QuoteHelper.GetSnapshot(stockCode, exchangeType);
                // Despite its name, the exchangeType argument holds a market code (a MIC constant
                // or the pool's StockMic). It is converted here to the exchange type that the
                // price step and the trade request need.
                var market = MarketExchangeTypeHelper.MarketCodeToExchangeType(exchangeType);
                // The price step depends on the stock type, the market and the user's node type.
                // PriceOffset below is counted in these steps.
                var priceStep = TradeHelper.GetPriceStep(TradeHelperBase.GetStockType(stockCode, market), market, SecuUser.NodeType);
                var bsFlag = bs == '1' ? EntrustBS.Buy : EntrustBS.Sell;
                // The price is taken from the snapshot's B1 level, shifted by PriceOffset steps of
                // the stock's price step.
                var price = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice1, bsFlag, OffsetType.Value, StrategyParams.PriceOffset, priceStep);
                if (bs == '1')
                {
                    // The buy quantity is the balance divided by the price, rounded down to whole
                    // lots of 100. Example: 10000 / 12.34 = 810.37 -> 810 -> 800. If the price is
                    // above balance/100, the quantity becomes 0 and no order is sent.
                    amount = ((int)(assign_blance / price) / 100) * 100;
                    if (amount <= 0)
                    {
                        var msg = string.Format("{0} {1} 计算买入量无效", stockCode, snapshot.Name);
                        this.LogPlugin.AddLog(msg);
                        return false;
                    }
                }
                // The row is created before the order is sent. This lets entrust and error
                // callbacks find it by RequestId.
                var mKCMonitorData = new MKCMonitorData()
                {
                    M_ReMarks = "监控数据，执行中...",
                    M_EntrustBS = bs,
                    M_CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    M_EntrustPrice = price,
                    M_IsChecked = false,
                    M_EntrustAmount = amount,
                    M_StockCode = stockCode,
                    M_StockName = snapshot.Name,
                    RequestId = requestId
                };
                lock (_lock)
                {
                    // New rows go to the top. A new row is unchecked, so "select all" can no
                    // longer be true and is cleared.
                    this.MKCMonitorSource.Insert(0, mKCMonitorData);
                    if (this.M_IsSelectedAll)
                    {
                        this.M_IsSelectedAll = false;
                    }
                }
                // The account fields come from SecuUser. EntrustProp is empty and PtEntrustSrc is
                // 1 for every order sent from here.
                var eRequest = new EntrustRequest(SecuUser)
                {
                    BranchNo = SecuUser.BranchNo,
                    OpEntrustWay = SecuUser.OpEntrustWay,
                    FundAccount = SecuUser.FundAccount,
                    Password = SecuUser.Password,
                    UserToken = SecuUser.UserToken,
                    ClientId = SecuUser.ClientId,

                    ExchangeType = market,
                    StockCode = stockCode,
                    EntrustAmount = amount,
                    EntrustPrice = price,
                    EntrustBs = bs,
                    EntrustProp = "",

                    PtEntrustSrc = 1,
                    OpStation = SecuUser.OpStation,
                };
                // The result comes back asynchronously through OnEntrustEvent or the error
                // callback. A true return means only that the request was sent.
                SecuUser.Api.EntrustAsync(eRequest, requestId);
            }
            catch (Exception ex)
            {
                // When sending throws after the insert above, the row remains with its placeholder
                // remark, and the failure appears only in the log.
                this.LogPlugin.AddLog(stockCode + "委托失败，" + ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 股票池
        /// </summary>
        public ObservableCollection<MKCStockData> MKCStockSource
        {
            get { return this.GetValue(() => this.MKCStockSource); }
            set { base.SetValue(() => this.MKCStockSource, value); }
        }
        /// <summary>
        /// QuoteCode is the security chosen in the view and StockCode is the typed text. AddStock
        /// acts only when the two agree.
        /// </summary>
        public QuoteCode QuoteCode
        {
            get { return this.GetValue(() => this.QuoteCode); }
            set { base.SetValue(() => this.QuoteCode, value); }
        }
        public string StockCode
        {
            get { return this.GetValue(() => this.StockCode); }
            set { base.SetValue(() => this.StockCode, value); }
        }
        /// <summary>
        /// The pool's "select all" state, kept apart from M_IsSelectedAll, which belongs to the
        /// order list.
        /// </summary>
        public bool IsSelectedAll
        {
            get { return this.GetValue(() => this.IsSelectedAll); }
            set { base.SetValue(() => this.IsSelectedAll, value); }
        }
        public ICommand AddStockCommand
        {
            get { return new DelegateCommand(AddStock); }
        }
        public ICommand DeleteStockCommand
        {
            get { return new DelegateCommand(DeleteStock); }
        }
        public ICommand ImportStockCommand
        {
            get { return new DelegateCommand(ImportStock); }
        }
        public ICommand ExportStockCommand
        {
            get { return new DelegateCommand(ExportStock); }
        }
        public ICommand IsCheckedCommand
        {
            get { return new DelegateCommand<bool>(this.IsCheckedChanged); }
        }
        public ICommand IsAllCheckedCommand
        {
            get { return new DelegateCommand<bool>(this.IsAllCheckedChanged); }
        }
        /// <summary>
        /// 添加股票
        /// </summary>
        private void AddStock()
        {
            // A stock is added only when the typed code matches the selected quote code.
            if (this.QuoteCode != null && this.StockCode == this.QuoteCode.ProdCode)
            {
                // Duplicates are rejected by code plus market, so the same code can exist on two
                // markets.
                var _sourceStock = this.MKCStockSource.FirstOrDefault(t => t.StockCode == this.QuoteCode.ProdCode && t.StockMic == this.QuoteCode.Mic);
                if (_sourceStock != null)
                {
                    MessageBox.Error("股票池已经存在相同的标的", "");
                    return;
                }

                var newStock = new MKCStockData();
                newStock.IsChecked = false;
                newStock.StockCode = this.QuoteCode.ProdCode;
                // MarketCode is stored as StockMic, and it is what SubscribeSnapshot_OnPublished
                // later compares with snapshot.MarketCode to find this row.
                newStock.StockMic = this.QuoteCode.MarketCode;
                this.MKCStockSource.Add(newStock);
                // The subscription makes snapshots arrive for the new row, and these fill in its
                // name, price and other quote fields.
                QuoteHelper.SubscribeSnapshot(this.QuoteCode, this);//订阅快照
                if (IsSelectedAll)
                {
                    IsSelectedAll = false;
                }

            }
        }
        /// <summary>
        /// 删除股票
        /// </summary>
        private void DeleteStock()
        {
            // As in MonitorDelete, only an answer of No cancels.
            var check = MessageBox.Confirm("确定要删除选中的数据吗？", "询问");
            if (check == MessageBoxResult.No)
            {
                return;
            }
            // The loop iterates over a copy so rows can be removed, and each removed stock's
            // snapshot subscription is cancelled too.
            var items = new ObservableCollection<MKCStockData>(this.MKCStockSource);
            foreach (var item in items)
            {
                if (item.IsChecked)
                {
                    this.MKCStockSource.Remove(item);
                    // The subscription is cancelled with the same code and market the entry was
                    // subscribed with, so a removed stock no longer receives snapshots.
                    QuoteHelper.CancelSubscribeSnapshot(new QuoteCode() { ProdCode = item.StockCode, MarketCode = item.StockMic }, this);
                }
            }
            if (IsSelectedAll)
            {
                IsSelectedAll = false;
            }
        }
        /// <summary>
        /// 导出
        /// </summary>
        private void ExportStock()
        {
            // An empty pool is refused with an error before any dialog opens.
            if (this.MKCStockSource.Count <= 0)
            {
                MessageBox.Error("请至少添加一支股票", "");
                return;
            }
            var exportData = new ObservableCollection<MKCStockData>(this.MKCStockSource);
            // The suggested file name carries a timestamp to the second. RestoreDirectory restores
            // the working directory after the dialog closes.
            var dlg = new Microsoft.Win32.SaveFileDialog { Title = "选择文件", Filter = "json文件(*.json)|*.json", FileName = string.Format("股票池-{0}.json", System.DateTime.Now.ToString("yyyyMMddHHmmss")), RestoreDirectory = true };
            if (dlg.ShowDialog().GetValueOrDefault())
            {
                // The boolean result of the save decides whether the success or the failure
                // message is shown.
                if (DataHelper.SaveUserJsonData(dlg.FileName, exportData))
                {
                    MessageBox.Success("导出成功", "成功");
                }
                else
                {
                    MessageBox.Error("导出失败", "");
                }
            }
            return;
        }
        /// <summary>
        /// 导入
        /// </summary>
        private void ImportStock()
        {
            try
            {
                // A single-file picker limited to .json files.
                var openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Multiselect = false;
                openFileDialog.Title = "选择Json文件";
                openFileDialog.Filter = "json文件(*.json)|*.json";
                if (openFileDialog.ShowDialog().GetValueOrDefault())
                {
                    // Only StockCode and StockMic are taken from each loaded entry below. Names
                    // and prices are filled in later by snapshots.
                    var stocks = DataHelper.LoadUserJsonData<ObservableCollection<MKCStockData>>(openFileDialog.FileName);
                    if (stocks != null)
                    {
                        foreach (var temp in stocks)
                        {
                            // On import, entries already in the pool are skipped, so repeated
                            // imports add nothing twice.
                            var _sourceStock = this.MKCStockSource.FirstOrDefault(t => t.StockCode == temp.StockCode && t.StockMic == temp.StockMic);
                            // Example: the pool holds code A on one market, and the file holds A
                            // on the same market plus B. Only B is added.
                            if (_sourceStock == null)
                            {
                                var newStock = new MKCStockData();
                                newStock.IsChecked = false;
                                newStock.StockCode = temp.StockCode;
                                newStock.StockMic = temp.StockMic;
                                this.MKCStockSource.Add(newStock);
                                if (IsSelectedAll)
                                {
                                    IsSelectedAll = false;
                                }
                                // Each imported entry is subscribed on its own, unlike the single
                                // batch call used when the stored pool is restored.
                                QuoteHelper.SubscribeSnapshot(new QuoteCode() { ProdCode = newStock.StockCode, MarketCode = newStock.StockMic }, this);//订阅快照
                            }
                        }
                    }
                    // This success message is shown even when the file produced no stocks.
                    MessageBox.Info("导入成功", "提示");
                }
            }
            catch (Exception ex)
            {
                // Any exception while loading or adding is shown in an error box. Entries added
                // before the exception stay in the pool.
                MessageBox.Error(ex.Message, "");
            }
        }
        /// <summary>
        /// Applies the same rule as M_IsCheckedChanged to the pool rows: unchecking one clears
        /// "select all", and checking the last unchecked one sets it.
        /// </summary>
        private void IsCheckedChanged(bool isChecked)
        {
            if (!isChecked && this.IsSelectedAll != isChecked)
            {
                this.IsSelectedAll = isChecked;
                return;
            }
            if (isChecked && this.IsSelectedAll != isChecked)
            {
                foreach (var item in this.MKCStockSource)
                {
                    if (!item.IsChecked)
                    {
                        return;
                    }
                }
                this.IsSelectedAll = isChecked;
            }
        }

        /// <summary>
        /// Copies the header box state to every pool row.
        /// </summary>
        private void IsAllCheckedChanged(bool isChecked)
        {
            foreach (var item in this.MKCStockSource)
            {
                item.IsChecked = isChecked;
            }
        }
        /// <summary>
        /// 订阅股票池的快照推送
        /// </summary> 
        private void StockPriceData_Initialize()
        {
            // The handler is attached before subscribing, so snapshots pushed in answer to the
            // subscription already have a receiver.
            QuaberixContext.QuoteAdapter.OnPublished += SubscribeSnapshot_OnPublished;
            //订阅股票监控
            StockPriceDataQuote_Subscribe();
        }
        /// <summary>
        /// Saved under its own path per fund account, the same path StockPriceDataQuote_Subscribe
        /// loads on open.
        /// </summary>
        private bool StockSource_Save()
        {
            // The pool is stored per fund account, under a path separate from the order log.
            return DataHelper.SaveUserToolJsonData(string.Format(@"功能工具\股票池\{0}", SecuUser.FundAccount), this.MKCStockSource);
        }

        private void StockPriceDataQuote_Subscribe()
        {
            var root_path = string.Format(@"功能工具\股票池\{0}", SecuUser.FundAccount);
            // A null result, meaning nothing was stored, becomes an empty pool, and no
            // subscription is made.
            this.MKCStockSource = DataHelper.LoadUserToolJsonData<ObservableCollection<MKCStockData>>(root_path);
            if (this.MKCStockSource == null)
            {
                this.MKCStockSource = new ObservableCollection<MKCStockData>();
            }
            // Restored pool entries are subscribed in one batch call.
            if (this.MKCStockSource.Count > 0)
            {
                List<QuoteCode> codes = new List<QuoteCode>();
                foreach (var item in this.MKCStockSource)
                {
                    QuoteCode code = new QuoteCode()
                    {
                        ProdCode = item.StockCode,
                        MarketCode = item.StockMic
                    };
                    codes.Add(code);
                }
                // One call subscribes every restored code, each built from the entry's StockCode
                // and StockMic.
                QuoteHelper.SubscribeSnapshot(codes, this);//订阅快照
            }
        }
        /// <summary>
        /// 更新价格
        /// </summary>
        /// <param name="source"></param>
        /// <param name="snapshot"></param>
        private void SubscribeSnapshot_OnPublished(object source, QuoteSnapshot snapshot)
        {
            // Only snapshots for stocks in the pool are applied. Others are ignored.
            var _sourceStock = this.MKCStockSource.FirstOrDefault(s => s.StockCode == snapshot.ProdCode && s.StockMic == snapshot.MarketCode);
            // Code and market are both compared, so a snapshot for the same code on another market
            // leaves this row alone.
            if (_sourceStock != null)
            {
                //上交所股票实时数据存在更新延时，当前价格和今昨收都存在0的情况，此时也需要更新
                if (_sourceStock.LastPrice != snapshot.LastPrice)
                {
                    // Example: the last price goes from 0 (a delayed feed) to 10.5, and all four
                    // fields are refreshed. If the price is unchanged, ChangePct, CirculationValue
                    // and TotalBalance keep their last values.
                    _sourceStock.LastPrice = snapshot.LastPrice;
                    _sourceStock.ChangePct = snapshot.ChangePct;

                    // Circulation value is shown in units of 10^8 and turnover in units of 10^4.
                    // Both are refreshed only when the last price changes.
                    _sourceStock.CirculationValue = snapshot.CirculationValue / 100000000;
                    _sourceStock.TotalBalance = snapshot.TotalBalance / 10000;
                }
                // The name is filled once from the first snapshot, since added and imported
                // entries carry no name.
                if (string.IsNullOrEmpty(_sourceStock.StockName))
                {
                    _sourceStock.StockName = snapshot.Name;
                }
            }
        }
        /// <summary>
        /// The entrust status display map from the "EntrustStatus" system config. It is null before
        /// Global_Initialize runs or when no item matches.
        /// </summary>
        private ConfigItem _entrustStatusConfigItem;
    }
}
