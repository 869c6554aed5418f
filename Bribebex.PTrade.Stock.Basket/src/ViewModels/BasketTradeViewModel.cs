/*
 * Holds the state of the basket trading tool panel, a MEF-exported plugin that gets a new instance
 * per request (NonShared). Its bindable properties are stored through the base class's
 * GetValue/SetValue, and many of them pass a callback that recalculates amounts, operability or
 * logging. OnOpened runs a fixed startup order: last trade info, connection check, panel config,
 * event bindings, display controls and component binding. It then starts a 2-second buffer timer
 * and creates a 1-second auto withdraw-and-add timer. Quote snapshots from the quote adapter are
 * only queued into basketQueue, and OnClosed detaches that feed and the error handler and stops
 * both timers.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading;
using System.Timers;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.Adapter.Quote;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

using System.Windows;
using System.Windows.Threading;


using DevExpress.Xpf.Grid;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    [Export("BasketTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BasketTradeViewModel : ToolPlugin
    {
        public bool IsLoaded
        {
            get { return GetValue(() => IsLoaded); }
            set { SetValue(() => IsLoaded, value); }
        }
        public string LoadContent
        {
            get { return GetValue(() => LoadContent); }
            set { SetValue(() => LoadContent, value); }
        }

        public ObservableCollection<BasketProcessInfo> BasketProcessInfos
        { get { return GetValue(() => BasketProcessInfos); } set { SetValue(() => BasketProcessInfos, value); } }
        public BasketProcessInfo BasketProcessInfo
        { get { return GetValue(() => BasketProcessInfo); } set { SetValue(() => BasketProcessInfo, value); } }
        /// <summary>
        /// The SetValue callback recomputes IsOperable for every process row and every component. A
        /// process row is operable while the process is unfinished and its status is not the
        /// finished-execution literal. A component also needs IsComponentUnFinished, a Weight above
        /// zero and a status outside the five listed literals, so a component with Weight 0 stays
        /// locked whatever its status.
        /// </summary>
        public bool IsProcessUnFinished
        {
            get { return GetValue(() => IsProcessUnFinished); }
            set
            {
                SetValue(() => IsProcessUnFinished, value, () =>
                {
                    foreach (var item in BasketProcessInfos)
                    {
                        item.IsOperable = IsProcessUnFinished && item.Status != "执行完毕";
                    }
                    foreach (var item in BasketComponentDictionary.Values)
                    {
                        item.IsOperable = IsComponentUnFinished && item.Weight > 0 && item.Status != "已成交" && item.Status != "-" && item.Status != "-成功" && item.Status != "-失败";
                    }
                    //篮子成分初次下单之前，不允许操作
                    if (IsProcessUnFinished)
                    {
                        // The maximum basket amount is recalculated only when the flag becomes
                        // true; clearing it does not call CalculateMaxBasketAmount.
                        CalculateMaxBasketAmount();
                    }
                });
            }
        }
        /// <summary>
        /// Select-all for process rows changes only rows whose IsOperable is set, so rows made
        /// inoperable by the IsProcessUnFinished callback keep their own check state.
        /// </summary>
        public bool IsProcessCheckedAll
        {
            get { return GetValue(() => IsProcessCheckedAll); }
            set
            {
                SetValue(() => IsProcessCheckedAll, value, () =>
                {
                    foreach (var item in BasketProcessInfos)
                    {
                        if (item.IsOperable)
                            item.IsChecked = IsProcessCheckedAll;
                    }
                });
            }
        }
        public bool IsProcessError
        {
            get { return GetValue(() => IsProcessError); }
            set
            {
                SetValue(() => IsProcessError, value);
            }
        }

        /// <summary>
        /// Keyed by ComponentCodeKey, so each key holds at most one component; the
        /// IsProcessUnFinished and IsComponentCheckedAll callbacks iterate its Values.
        /// </summary>
        public Dictionary<ComponentCodeKey, BasketComponentInfo> BasketComponentDictionary
        { get { return GetValue(() => BasketComponentDictionary); } set { SetValue(() => BasketComponentDictionary, value); } }
        public BasketComponentInfo BasketComponentInfo
        { get { return GetValue(() => BasketComponentInfo); } set { SetValue(() => BasketComponentInfo, value); } }
        /// <summary>
        /// Unlike IsProcessCheckedAll, this sets IsChecked on every component, including those
        /// whose IsOperable is false.
        /// </summary>
        public bool IsComponentCheckedAll
        {
            get { return GetValue(() => IsComponentCheckedAll); }
            set
            {
                SetValue(() => IsComponentCheckedAll, value, () =>
                {
                    foreach (var item in BasketComponentDictionary.Values)
                    {
                        item.IsChecked = IsComponentCheckedAll;
                    }
                });
            }
        }
        public double EstimateBuyBalance
        {
            get { return GetValue(() => EstimateBuyBalance); }
            set
            {
                SetValue(() => EstimateBuyBalance, value);
            }
        }
        public double EstimateSellBalance
        {
            get { return GetValue(() => EstimateSellBalance); }
            set
            {
                SetValue(() => EstimateSellBalance, value);
            }
        }
        /// <summary>
        /// The callback calls ResetExceptQueue. Component IsOperable reads this flag but is only
        /// recomputed in the IsProcessUnFinished callback, so the order in which the two flags are
        /// set decides which value that recomputation sees.
        /// </summary>
        public bool IsComponentUnFinished
        {
            get { return GetValue(() => IsComponentUnFinished); }
            set { SetValue(() => IsComponentUnFinished, value, () => ResetExceptQueue()); }
        }

        /// <summary>
        /// Each of the three anomaly flags writes a fixed log line from its callback; the text
        /// names the anomaly but not the new value, so turning the flag off logs the same text as
        /// turning it on.
        /// </summary>
        public bool IsExceptHalt
        {
            get { return GetValue(() => IsExceptHalt); }
            set { SetValue(() => IsExceptHalt, value, () => OutputLog("篮子成分监控异常：异常停牌")); }
        }
        public bool IsExceptRise
        {
            get { return GetValue(() => IsExceptRise); }
            set { SetValue(() => IsExceptRise, value, () => OutputLog("篮子成分监控异常：异常涨幅")); }
        }
        public bool IsExceptDown
        {
            get { return GetValue(() => IsExceptDown); }
            set { SetValue(() => IsExceptDown, value, () => OutputLog("篮子成分监控异常：异常跌幅")); }
        }
        public string AutoWithdrawAndAddContent
        {
            get { return GetValue(() => AutoWithdrawAndAddContent); }
            set { SetValue(() => AutoWithdrawAndAddContent, value); }
        }
        public bool ParamSettingVisibility
        {
            get { return GetValue(() => ParamSettingVisibility); }
            set { SetValue(() => ParamSettingVisibility, value); }
        }
        public bool IsCrdtLogined
        {
            get { return GetValue(() => IsCrdtLogined); }
            set { SetValue(() => IsCrdtLogined, value); }
        }
        public string ProcessStatus
        {
            get { return GetValue(() => ProcessStatus); }
            set { SetValue(() => ProcessStatus, value); }
        }

        public ObservableCollection<BasketTradeNoInfo> TradeNoInfos
        { get { return GetValue(() => TradeNoInfos); } set { SetValue(() => TradeNoInfos, value); } }
        public BasketTradeNoInfo TradeNoInfo
        { get { return GetValue(() => TradeNoInfo); } set { SetValue(() => TradeNoInfo, value); } }

        public string EntrustBsType
        {
            get { return GetValue(() => EntrustBsType); }
            set { SetValue(() => EntrustBsType, value); }
        }

        public ObservableCollection<BasketInfo> BasketInfos
        { get { return GetValue(() => BasketInfos); } set { SetValue(() => BasketInfos, value); } }
        public BasketInfo BasketInfo
        { get { return GetValue(() => BasketInfo); } set { SetValue(() => BasketInfo, value); } }
        /// <summary>
        /// IsEnabledOver is recomputed from a base-dictionary lookup of the chosen price type under
        /// the given key.
        /// </summary>
        public string EntrustPriceType
        {
            get { return GetValue(() => EntrustPriceType); }
            set
            {
                SetValue(() => EntrustPriceType, value, () =>
                {
                    IsEnabledOver = IsExistOtherBaseDic("3699.ER.enTrustPriceType", EntrustPriceType);
                });
            }
        }
        public string OverPriceType
        {
            get { return GetValue(() => OverPriceType); }
            set { SetValue(() => OverPriceType, value); }
        }
        /// <summary>
        /// Nullable, so no over-price value is a valid state; each change recalculates the shown
        /// price through CalculateShowPrice.
        /// </summary>
        public double? OverPriceValue
        {
            get { return GetValue(() => OverPriceValue); }
            set { SetValue(() => OverPriceValue, value, () => CalculateShowPrice()); }
        }

        public string EntrustType
        {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }

        /// <summary>
        /// Each new amount recalculates the plan balance through CalculatePlanBalance.
        /// </summary>
        public double BasketAmount
        {
            get { return GetValue(() => BasketAmount); }
            set { SetValue(() => BasketAmount, value, () => CalculatePlanBalance()); }
        }
        /// <summary>
        /// Toggling this runs the same CalculateMaxBasketAmount as IsProcessUnFinished turning
        /// true, but does so for both true and false.
        /// </summary>
        public bool IsPosition
        {
            get { return GetValue(() => IsPosition); }
            set
            {
                SetValue(() => IsPosition, value, () =>
                {
                    CalculateMaxBasketAmount();
                });
            }
        }
        public ObservableCollection<EntrustQryResponse> EntrustNoInfos
        {
            get { return GetValue(() => EntrustNoInfos); }
            set { SetValue(() => EntrustNoInfos, value); }
        }
        public string SelectedEntrustStatus
        {
            get { return GetValue(() => SelectedEntrustStatus); }
            set { SetValue(() => SelectedEntrustStatus, value); }
        }

        /// <summary>
        /// Set as the first step of OnClosed, before event handlers are detached and timers
        /// stopped.
        /// </summary>
        private bool isClosed;
        private bool isReady;
        private bool isBusy;
        private readonly object lockAddQueue = new object();
        private readonly object lockBasketQueue = new object();

        private char entrustBsTypeChar;
        private string entrustWarrant;
        private char entrustPriceTypeChar;
        private string entrustExchangeType;
        private DevExpress.Xpf.Grid.GridControl gridComponentBasket;

        private readonly object lockBasketEntrustQueue = new object();
        private readonly object lockBasketEntrustInfoQueue = new object();
        private bool autoData;
        private System.Timers.Timer bufferTimer;
        /// <summary>
        /// Default-constructed BlockingCollection is an unbounded FIFO queue whose Add is
        /// thread-safe, so basketDirect_OnPublished can add from the quote adapter's thread.
        /// </summary>
        private BlockingCollection<QuoteSnapshot> basketQueue = new BlockingCollection<QuoteSnapshot>();
        private BlockingCollection<EntrustQryResponse> basketEntrustQueue = new BlockingCollection<EntrustQryResponse>();
        private Dictionary<string, Dictionary<ComponentCodeKey, BasketComponentInfo>> basketComponentInfoSourceCache = new Dictionary<string, Dictionary<ComponentCodeKey, BasketComponentInfo>>();
        private Dictionary<int, BasketTradeInfo> basketTradeInfoDic = new Dictionary<int, BasketTradeInfo>();
        /// <summary>
        /// Concurrent dictionaries, so entries can be added or read from timer and callback threads
        /// without a separate lock.
        /// </summary>
        private ConcurrentDictionary<int, BasketBatchEntrustInfo> basketEntrustinfoDic = new ConcurrentDictionary<int, BasketBatchEntrustInfo>();
        private ConcurrentDictionary<BasketEntrustKey, int> basketbatchEntrustinfoDic = new ConcurrentDictionary<BasketEntrustKey, int>();
        private System.Timers.Timer aoutowithdrawAndAddTimer;
        private int maxAutowitdrawandAddCount = 3;
        private bool isFirstSet = true;
        private int count = 0;
        public bool isAutoWithdrawing;

        /// <summary>
        /// Collections are created here so the property callbacks that loop over BasketProcessInfos
        /// and BasketComponentDictionary have an empty collection to iterate before any basket
        /// loads.
        /// </summary>
        public BasketTradeViewModel()
        {
            BasketProcessInfos = new ObservableCollection<BasketProcessInfo>();
            BasketComponentDictionary = new Dictionary<ComponentCodeKey, BasketComponentInfo>();
            BasketInfos = new ObservableCollection<BasketInfo>();
            basketComponentInfoSourceCache = new Dictionary<string, Dictionary<ComponentCodeKey, BasketComponentInfo>>();
            EntrustNoInfos = new ObservableCollection<EntrustQryResponse>();
            // Taken once at construction; a later CreUser change does not update it here.
            IsCrdtLogined = CreUser != null;
            // int.Parse throws FormatException if the constant is not an integer string, which
            // would fail construction.
            TradeMenuId = int.Parse(Constant.TOOL_BASKET_TRADE);
        }

        public override void OnOpened()
        {
            base.OnOpened();

            // ShowLastTradeInfo is routed through Execute.OnUIThread, while the remaining startup
            // steps are called directly.
            Execute.OnUIThread(() => ShowLastTradeInfo());

            //等待交易服务器建立连接后再加载具体的篮子
            CheckConnectted();
            //初始化面板控件
            BasketConfigInit();
            //初始化绑定事件
            InitBindingEvent();
            //初始化显示控件
            InitShowControl();
            //初始化绑定成分股对象
            InitBasketComponentObject();
            //启动定时器监控队列
            bufferTimer = new System.Timers.Timer(2000);
            // System.Timers.Timer raises Elapsed on a thread-pool thread, and AutoReset defaults
            // to true. RefreshTimer_Elapsed therefore runs off the UI thread every 2000 ms until
            // OnClosed stops it.
            bufferTimer.Elapsed += RefreshTimer_Elapsed;
            bufferTimer.Start();

            // Only the handler is attached here; the timer is not started in OnOpened, so it ticks
            // every 1000 ms only after something else starts it.
            aoutowithdrawAndAddTimer = new System.Timers.Timer(1000);
            aoutowithdrawAndAddTimer.Elapsed += OnAutoWithdrawTimerElapsed;
        }

        public override void OnClosed()
        {
            // A System.Timers.Timer can still deliver an Elapsed call that was already queued when
            // Stop runs, so this flag is raised before the timers are stopped.
            isClosed = true;
            //终止篮子的行情推送
            QuaberixContext.QuoteAdapter.OnPublished -= basketDirect_OnPublished;
            UfxCallback.OnErrorResponse -= UfxCallback_OnErrorResponse;
            //终止定时器
            if (bufferTimer != null)
            {
                // Stop comes before the handler is removed; the null checks cover OnClosed running
                // when OnOpened never created the timers.
                bufferTimer.Stop();
                bufferTimer.Elapsed -= RefreshTimer_Elapsed;
            }
            if (aoutowithdrawAndAddTimer != null)
            {
                aoutowithdrawAndAddTimer.Stop();
                aoutowithdrawAndAddTimer.Elapsed -= OnAutoWithdrawTimerElapsed;
            }
            // The base close runs last, after this panel's own events and timers are released.
            base.OnClosed();
        }

        /// <summary>
        /// isTimeSave is ignored: both timed and explicit saves call WritePageParamValue with true.
        /// </summary>
        protected override void SaveData(bool isTimeSave = false)
        {
            WritePageParamValue(true);
        }

        /// <summary>
        /// ConfigChanged and UserLogin callbacks ask for a background thread, and the other message
        /// subscriptions use the default option. The two plain events attached here,
        /// UfxCallback.OnErrorResponse and the quote adapter's OnPublished, are the ones OnClosed
        /// removes.
        /// </summary>
        private void InitBindingEvent()
        {
            SubscribeMessage<ConfigChangedMessage>(ConfigChangedCallBack, null, ThreadOption.BackgroundThread);
            SubscribeMessage<PreInitMessage>(PreInitCallBack);
            SubscribeMessage<PostInitMessage>(PostInitCallBack);
            SubscribeMessage<SecuEntrustUpdateMessage>(SecuEntrustUpdateCallBack);
            SubscribeMessage<MarginEntrustUpdateMessage>(MarginEntrustUpdateCallBack);
            // This is a plain event on a shared callback object, so it is detached when the
            // panel closes.
            UfxCallback.OnErrorResponse += UfxCallback_OnErrorResponse;
            SubscribeMessage<UserLoginMessage>(UserLoginCallBack, null, ThreadOption.BackgroundThread);
            // The quote feed is attached last, after the message subscriptions and the error
            // handler.
            QuaberixContext.QuoteAdapter.OnPublished += basketDirect_OnPublished;
        }
        #region Basket
        /// <summary>
        /// Runs on the thread the quote adapter publishes on and does no processing itself. Each
        /// snapshot is appended to basketQueue in arrival order, so the publisher's callback stays
        /// short.
        /// </summary>
        void basketDirect_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            basketQueue.Add(snapshot);
        }
        #endregion
    }
}
