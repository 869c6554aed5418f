/*
 * Runs a trading panel that starts and stops an automated template trade on a server and keeps its
 * parameter fields in step with the server. A one-shot timer polls every 30 seconds. Each poll
 * reads the trade status into TradeState and TradePrompt, publishes a trade message when the
 * active trade id changes, and loads the saved parameters until one load succeeds. The trade
 * command either stops the current trade or, once strategies are chosen, submits the parameters,
 * registers the strategy and adds the trade. That work runs on a background task, which then
 * re-arms the timer at zero so the status refreshes at once. Strategy and backtest messages for
 * the same panel group arrive through the event aggregator, and a backtest request opens a
 * backtest window seeded with the current fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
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
    /// <summary>
    /// 交易页面
    /// </summary>
    /// 
    [Export("KSAIV1AutoTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KSAIV1AutoTradeViewModel : Plugin
    {
        /// <summary>
        /// Marks an unset amount. Unchecked fields go to the backtest as this value, and loaded
        /// server values at or below it count as unset. For example, a loaded max_position of
        /// -999999 leaves CheckHoldNumber false and HoldNumber 0.
        /// </summary>
        private static readonly decimal DEFAULT_PARAM = -999999;
        /// <summary>
        /// One-shot timer: it is created stopped and re-armed with a period of -1 after every run,
        /// so it never fires again on its own schedule.
        /// </summary>
        private Timer _timer = null;
        /// <summary>
        /// Id of the trade last seen active, or null when none; each poll compares it with the
        /// server's id to decide whether to publish.
        /// </summary>
        private string _tradeId;
        /// <summary>
        /// Set after the first successful parameter load, so later polls stop overwriting values
        /// the user has edited.
        /// </summary>
        private bool _paramsLoaded;
        private bool _subscribed;
        /// <summary>
        /// Serializes OnTimer runs, because StartTimer(0) from a finishing trade request can fire
        /// the callback while a scheduled poll is still in progress.
        /// </summary>
        private readonly object _timerLock = new object();
        /// <summary>
        /// 
        /// </summary>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public KSAIV1AutoTradeViewModel()
        {
        }
        #region ui生命周期
        /// <summary>
        /// 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            // Sets the same state value used right after a toggle and on a failed status query;
            // the first poll then replaces it with the server's status.
            this.TradeState = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(22938);
            if (_timer == null)
            {
                // A due time and period of -1 (Timeout.Infinite) create the timer stopped, and
                // StartTimer(0) then runs the first poll at once on a thread-pool thread. The null
                // check keeps a reopened panel from creating a second timer.
                _timer = new Timer(OnTimer, null, -1, -1);
                StartTimer(0);
            }
            // Both subscriptions are filtered by GroupId, so only messages from panels in the same
            // group reach this instance. They are added only on the first OnOpened call, so
            // reopening the panel does not deliver a message more than once.
            if (!_subscribed)
            {
                _subscribed = true;
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ZALBELIXBacktestControlMessage>>().Subscribe(OnBacktestControl, FilterBacktestControl);//回测开关消息
                this.EventAggregator.GetEvent<PubSubEvent<ZALBELIXStrategyMessage>>().Subscribe(OnStrategy, FilterStrategy);//接收策略选择消息
            }
        }
        #endregion

        #region binding属性

        /// <summary>
        /// stategy_ids 
        /// </summary>
        public string StrategyIds
        {
            get
            {
                // Filled from strategy messages; an empty value blocks both starting a trade and
                // opening a backtest.
                return GetValue(() => StrategyIds);
            }
            set
            {
                SetValue(() => StrategyIds, value);
            }
        }
        /// <summary>
        /// 买入参考比例
        /// </summary>
        public decimal BuyPrice
        {
            get
            {
                // Sent to the server through decimal.ToString, which formats with the current
                // culture.
                return GetValue(() => BuyPrice);
            }
            set
            {

                SetValue(() => BuyPrice, value);
            }
        }
        /// <summary>
        /// 止盈参考比例
        /// </summary>
        public decimal ProfitPrice
        {
            get
            {
                return GetValue(() => ProfitPrice);
            }
            set
            {

                SetValue(() => ProfitPrice, value);
            }
        }
        /// <summary>
        /// 止损参考比例
        /// </summary>
        public decimal LossPrice
        {
            get
            {
                return GetValue(() => LossPrice);
            }
            set
            {

                SetValue(() => LossPrice, value);
            }
        }
        /// <summary>
        /// 交易基数
        /// </summary>
        public bool CheckBasicFund
        {
            get
            {
                return GetValue(() => CheckBasicFund);
            }
            set
            {

                // The change callback keeps this checkbox exclusive with CheckSingleFund; see
                // OnCheckSingleFundChanged.
                SetValue(() => CheckBasicFund, value, () => OnCheckBasicFundChanged());
            }
        }
        /// <summary>
        /// 交易基数
        /// </summary>
        public decimal BasicFund
        {
            get
            {
                return GetValue(() => BasicFund);
            }
            set
            {

                SetValue(() => BasicFund, value);
            }
        }
        /// <summary>
        /// 可用资金百分比
        /// </summary>
        public bool CheckSinglePrecent
        {
            get
            {
                return GetValue(() => CheckSinglePrecent);
            }
            set
            {

                SetValue(() => CheckSinglePrecent, value, () => OnCheckSinglePrecentChanged());
            }
        }
        /// <summary>
        /// 可用资金百分比
        /// </summary>
        public decimal SinglePrecent
        {
            get
            {
                return GetValue(() => SinglePrecent);
            }
            set
            {

                SetValue(() => SinglePrecent, value);
            }
        }

        /// <summary>
        /// 交易金额
        /// </summary>
        public bool CheckSingleFund
        {
            get
            {
                return GetValue(() => CheckSingleFund);
            }
            set
            {

                SetValue(() => CheckSingleFund, value, () => OnCheckSingleFundChanged());
            }
        }
        /// <summary>
        /// 交易金额
        /// </summary>
        public decimal SingleFund
        {
            get
            {
                return GetValue(() => SingleFund);
            }
            set
            {

                SetValue(() => SingleFund, value);
            }
        }
        /// <summary>
        /// 单股最大持仓比
        /// </summary>
        public bool CheckHoldNumber
        {
            get
            {
                return GetValue(() => CheckHoldNumber);
            }
            set
            {

                // Unlike the three amount checkboxes, this one has no change callback and does not
                // affect the others.
                SetValue(() => CheckHoldNumber, value);
            }
        }
        /// <summary>
        /// 单股最大持仓比
        /// </summary>
        public int HoldNumber
        {
            get
            {
                return GetValue(() => HoldNumber);
            }
            set
            {

                SetValue(() => HoldNumber, value);
            }
        }
        /// <summary>
        /// 自动申购开关
        /// </summary>
        public bool CheckAutoPurchase
        {
            get
            {
                return GetValue(() => CheckAutoPurchase);
            }
            set
            {

                SetValue(() => CheckAutoPurchase, value);
            }
        }
        /// <summary>
        /// 自动逆回购开关
        /// </summary>
        public bool CheckAutoRepo
        {
            get
            {
                return GetValue(() => CheckAutoRepo);
            }
            set
            {

                SetValue(() => CheckAutoRepo, value);
            }
        }
        /// <summary>
        /// 交易开关按钮状态
        /// </summary>
        public string TradeState
        {
            get
            {
                return GetValue(() => TradeState);
            }
            set
            {

                // Compared with fixed strings in ToggleTrade to choose between stop and start, and
                // overwritten by every successful poll with the server's trade_status.
                SetValue(() => TradeState, value);
            }
        }
        /// <summary>
        /// 交易状态提示
        /// </summary>
        public string TradePrompt
        {
            get
            {
                return GetValue(() => TradePrompt);
            }
            set
            {

                SetValue(() => TradePrompt, value);
            }
        }
        #endregion
        #region Command binding
        /// <summary>
        /// 交易开关按钮命令
        /// </summary>
        public ICommand TradeCommand
        {
            get
            {
                // Returns a new DelegateCommand on every read; each instance calls ToggleTrade
                // with no can-execute check.
                return new DelegateCommand(ToggleTrade);
            }
        }

        #endregion

        #region private
        /// <summary>
        /// 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToggleTrade()
        {
            // A state equal to the one QueryTradeStatus treats as an active trade means stop, and
            // the two states tested below mean start. Any other state does nothing.
            if (this.TradeState == xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(788))
            {
                // State and prompt change before the background request so the UI updates at once.
                // StopTrade then re-arms the timer, and that poll sets the server's real status.
                this.TradeState = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(22938);
                this.TradePrompt = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(33210);
                Task.Run(StopTrade);
            }
            else if (this.TradeState == xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(378) ||
                this.TradeState == xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(23120))
            {
                // Starting with no chosen strategies only shows a message and leaves the state
                // unchanged.
                if (string.IsNullOrEmpty(this.StrategyIds))
                {
                    MessageBox.Info(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(33814), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(780));
                    return;
                }
                this.TradeState = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(22938);
                this.TradePrompt = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(33236);
                Task.Run(StartTrade);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTimer(object state)
        {
            // Status is queried first, so TradeState and the trade id are current before the
            // parameter load begins.
            lock (_timerLock)
            {
                QueryTradeStatus();
                LoadTradeParams();

                // Re-arming only after both steps finish makes the 30-second interval count from
                // the end of one poll, not from its start.
                StartTimer(30000);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartTimer(int dueTime = 30000)
        {
            // A period of -1 makes each arm a single shot; the null check covers any call made
            // before OnOpened has created the timer.
            _timer?.Change(dueTime, -1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryTradeStatus()
        {
            // A nonzero ErrorNo or a null Result goes to the else branch, which puts the error
            // text in the prompt.
            var statusResult = QuantizationStatic.GetApi().TradeTemplateStatusQuery(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24588), null);
            if (statusResult.ErrorNo == 0 && statusResult.Result != null)
            {
                this.TradeState = statusResult.Result.trade_status;
                if (this.TradeState == xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(788))
                {
                    // The trade message is published only when the trade id changes, not on every
                    // 30-second poll, so subscribers are not flooded with repeats.
                    // QuantizationStatic.ZALBELIXTradeId is kept equal to _tradeId.
                    if (_tradeId != statusResult.Result.trade_id)
                    {
                        _tradeId = statusResult.Result.trade_id;
                        // The shared static is updated before Publish, so a handler that reads it
                        // during the publish sees the new id.
                        QuantizationStatic.ZALBELIXTradeId = _tradeId;
                        var zalbeLixTradeMessage = new ZALBELIXTradeMessage { TradeId = _tradeId };
                        this.EventAggregator.GetEvent<PubSubEvent<ZALBELIXTradeMessage>>().Publish(zalbeLixTradeMessage);
                    }
                    this.TradePrompt = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(33490);
                }
                else
                {
                    // Leaving the active state clears the stored id once and publishes a message
                    // with a null TradeId, so subscribers can tell no trade is running.
                    if (_tradeId != null)
                    {
                        _tradeId = null;
                        QuantizationStatic.ZALBELIXTradeId = _tradeId;
                        var zalbeLixTradeMessage = new ZALBELIXTradeMessage { TradeId = _tradeId };
                        this.EventAggregator.GetEvent<PubSubEvent<ZALBELIXTradeMessage>>().Publish(zalbeLixTradeMessage);
                    }
                    this.TradePrompt = "";
                }
            }
            else//交易模板查询 
            {
                this.TradeState = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(22938);
                this.TradePrompt = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(28546) + statusResult.ErrorInfo;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadTradeParams()
        {
            // Returns at once while another load is running (IsIdle false) or after the parameters
            // have loaded. IsIdle is reset at the end of QueryTradeParams rather than here,
            // because the load runs on its own task.
            if (!IsIdle || _paramsLoaded)
            {
                return;
            }
            IsIdle = false;
            try
            {
                {
                    Task.Run(QueryTradeParams);
                }
            }
            catch
            {
                IsIdle = true;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCheckBasicFundChanged()
        {
            // Basic fund and single percentage may both be on, but turning either one on turns
            // single fund off. For example, with single fund checked, checking basic fund clears
            // single fund; that clearing fires OnCheckSingleFundChanged, which does nothing
            // because CheckSingleFund is now false.
            if (CheckBasicFund && CheckSingleFund)
            {
                CheckSingleFund = false;
            }
        }
        /// <summary>
        /// 
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCheckSinglePrecentChanged()
        {
            if (CheckSinglePrecent && CheckSingleFund)
            {
                CheckSingleFund = false;
            }
        }
        /// <summary>
        /// 
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCheckSingleFundChanged()
        {
            // Turning single fund on clears both other amount checkboxes. Their callbacks then run
            // with those boxes already false, so nothing cascades further.
            if (CheckSingleFund)
            {
                if (CheckBasicFund || CheckSinglePrecent)
                {
                    CheckBasicFund = false;
                    CheckSinglePrecent = false;
                }

            }
        }
        /// <summary>
        /// 
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnBacktestControl(ZALBELIXBacktestControlMessage a)
        {
            // Only a true signal acts; a false one is ignored.
            if (a.Signal)
            {
                if (string.IsNullOrEmpty(this.StrategyIds))
                {
                    MessageBox.Info(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(33814), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(780));
                    return;
                }
                // Unchecked amounts go in as DEFAULT_PARAM and HoldNumber as (int)-999999, while
                // the two switches become 1 or 0, so the backtest gets the same on/off choices a
                // trade would.
                var bt = new KSAIV1BackTestViewModel();
                bt.BackTestParamsInfo = new BackTestParamsV1()
                {
                    StrategyIds = this.StrategyIds,
                    BuyPrice = this.BuyPrice,
                    ProfitPrice = this.ProfitPrice,
                    LossPrice = this.LossPrice,
                    BasicFund = CheckBasicFund ? this.BasicFund : DEFAULT_PARAM,
                    SinglePrecent = CheckSinglePrecent ? this.SinglePrecent : DEFAULT_PARAM,
                    SingleFund = CheckSingleFund ? this.SingleFund : DEFAULT_PARAM,
                    HoldNumber = CheckHoldNumber ? this.HoldNumber : (int)DEFAULT_PARAM,
                    CheckAutoPurchase = CheckAutoPurchase ? 1 : 0,
                    CheckAutoRepo = CheckAutoRepo ? 1 : 0,
                };
                // Set on the shared static before the backtest window is shown.
                QuantizationStatic.ZALBELIXBackTestId = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(33508);//回测
                this.WindowManager.ShowWindow(bt, null, false, true);
            }
        }
        /// <summary>
        /// 
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool FilterBacktestControl(ZALBELIXBacktestControlMessage a)
        {
            // Messages from other panel groups are dropped here, before OnBacktestControl runs.
            var filter = a.GroupId == GroupId;
            return filter;
        }
        /// <summary>
        /// 
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStrategy(ZALBELIXStrategyMessage a)
        {
            // Null or empty ids are stored as they arrive; they are checked only when a trade or
            // backtest is started.
            this.StrategyIds = a.StrategyIds;
        }
        /// <summary>
        /// 
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool FilterStrategy(ZALBELIXStrategyMessage a)
        {
            return a.GroupId == GroupId;
        }
        /// <summary>
        /// 
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StopTrade()
        {
            // Runs on a thread-pool task and uses whatever id the last poll recorded as the active
            // trade.
            var result = QuantizationStatic.GetApi().StopTrade(_tradeId);
            if (result.Status != xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(23126))
            {
                MessageBox.Error(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(33542) + result.Message, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(16784));
            }
            // Re-arms the timer at zero, so a status poll refreshes TradeState right after the
            // request, whatever its result.
            StartTimer(0);
        }
        /// <summary>
        /// 
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartTrade()
        {
            // Pairs are built from the current fields. Each unchecked amount or limit is sent as
            // one fixed placeholder string instead of its value, and each switch as one of two
            // fixed strings.
            var args = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(23994), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27688)),
                new KeyValuePair<string, string>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(34864), BuyPrice.ToString()),
                new KeyValuePair<string, string>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24106), ProfitPrice.ToString()),
                new KeyValuePair<string, string>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24146), LossPrice.ToString()),
                new KeyValuePair<string, string>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24258), CheckBasicFund?BasicFund.ToString():xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(33556)),
                new KeyValuePair<string, string>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24306), CheckSinglePrecent? SinglePrecent.ToString():xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(33556)),
                new KeyValuePair<string, string>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24344), CheckSingleFund? SingleFund.ToString():xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(33556)),
                new KeyValuePair<string, string>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24388), CheckHoldNumber? HoldNumber.ToString():xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(33556)),
                new KeyValuePair<string, string>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24416), CheckAutoPurchase?xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(378):xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(788)),
                new KeyValuePair<string, string>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24436), CheckAutoRepo?xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(378):xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(788)),
                new KeyValuePair<string, string>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24454), StrategyIds),
            };
            // The three calls run in order, each only if the one before returned ErrorNo 0; the
            // strategy call also needs a non-empty strategy_id. The first failure shows an error
            // with the server's message and skips the rest.
            var paramsResult = QuantizationStatic.GetApi().TradeTemplateParamsAdd(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24588), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24600), args);
            if (paramsResult.ErrorNo == 0)
            {
                var strategyResult = QuantizationStatic.GetApi().TradeTemplateStrategyAdd(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24588));
                if (strategyResult.ErrorNo == 0 && strategyResult.Result != null && strategyResult.Result.strategy_id != null && strategyResult.Result.strategy_id != "")
                {
                    // The trade name appends DateTime.Now in the current culture's default format,
                    // so each start gets a new name.
                    var r = QuantizationStatic.GetApi().AddTrade("机会模板快速交易_" + DateTime.Now.ToString(),
                        xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24588), strategyResult.Result.strategy_id, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(23144), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(23526),
                        null, null, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(23120), null, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(788), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(788), null);
                    if (r.Status != xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(23126))
                    {
                        MessageBox.Error(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(33588) + r.Message, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(16784));
                    }
                }
                else//交易配置检查
                {
                    MessageBox.Error(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(33656) + strategyResult.ErrorInfo, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(16784));
                }
            }
            else//交易配置检查
            {
                MessageBox.Error(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(33690) + paramsResult.ErrorInfo, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(16784));
            }
            // Runs whether or not the calls succeeded, so the displayed state is replaced by the
            // server's status.
            StartTimer(0);
        }
        /// <summary>
        /// 
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryTradeParams()
        {
            // Queries the saved parameters. When the call fails or returns no parameter block,
            // _paramsLoaded stays false and the next poll tries again.
            var paramsQueryApiResult = QuantizationStatic.GetApi().TradeTemplateParamsQuery(
                xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24588), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27688), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(29458), null, null);
            if (paramsQueryApiResult.ErrorNo == 0 && paramsQueryApiResult.Result != null && paramsQueryApiResult.Result.zalbelix_bs_params != null)
            {
                _paramsLoaded = true;
                var s = paramsQueryApiResult.Result.zalbelix_bs_params;
                // Each value at or below DEFAULT_PARAM becomes 0 with its checkbox off; for
                // example, a capital_of_transaction of 5000 gives CheckBasicFund true and
                // BasicFund 5000. The checkbox setters fire their exclusivity callbacks in this
                // order. So when both capital_of_transaction and capital_of_per_share are set,
                // CheckSingleFund ends on and the basic fund and percentage boxes end off.
                this.BuyPrice = s.buy_refer_ratio <= DEFAULT_PARAM ? 0 : s.buy_refer_ratio;
                this.ProfitPrice = s.profit_refer_ratio <= DEFAULT_PARAM ? 0 : s.profit_refer_ratio;
                this.LossPrice = s.loss_refer_ratio <= DEFAULT_PARAM ? 0 : s.loss_refer_ratio;
                this.CheckBasicFund = s.capital_of_transaction <= DEFAULT_PARAM ? false : true;
                this.BasicFund = s.capital_of_transaction <= DEFAULT_PARAM ? 0 : s.capital_of_transaction;
                this.CheckSinglePrecent = s.capital_use_ratio <= DEFAULT_PARAM ? false : true;
                this.SinglePrecent = s.capital_use_ratio <= DEFAULT_PARAM ? 0 : s.capital_use_ratio;
                this.CheckSingleFund = s.capital_of_per_share <= DEFAULT_PARAM ? false : true;
                this.SingleFund = s.capital_of_per_share <= DEFAULT_PARAM ? 0 : s.capital_of_per_share;
                this.CheckHoldNumber = s.max_position <= DEFAULT_PARAM ? false : true;
                this.HoldNumber = s.max_position <= DEFAULT_PARAM ? 0 : s.max_position;
                // Each switch is on only when its flag equals 1; any other value turns it off.
                this.CheckAutoPurchase = s.IPO_flag == 1;
                this.CheckAutoRepo = s.RR_flag == 1;
            }
            // Marks the load finished whatever its outcome, so LoadTradeParams can start another
            // attempt on the next poll.
            IsIdle = true;
        }
        #endregion
    }
}
