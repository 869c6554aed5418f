/*
 * A WPF tool plugin view model for multi-strategy stock trading. OnOpened hooks error and entrust
 * callbacks and quote publishing, starts a background task and starts a one-second timer. Quote
 * snapshots are only queued into snapshotQueue on the publisher's thread. InitData and ResetData
 * stop every trade entry, reset its strategies and drop its quote subscription, clear entrust
 * state and start a fresh timer, with IsReady false throughout. OnClosed marks every trade entry
 * stopped, resets its strategies and drops its quote subscription, then stops the timer.
 */
using TORREBEX.Log;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using Bribebex.PTrade.Stock.Advance.Views;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Timer = System.Timers.Timer;
using System.Windows.Controls;
using DevExpress.Xpf.Charts;
using TORREBEX.Plus;
using PropertyGroupDescription = System.Windows.Data.PropertyGroupDescription;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("MultiStrategyTradeViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiStrategyTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// Set back to zero by InitData and ResetData, at the same time as the entrust map and list
        /// are cleared.
        /// </summary>
        private int sequenceId;
        private object syncRoot = new object();
        /// <summary>
        /// One-second interval; System.Timers.Timer raises Elapsed on a thread-pool thread, not the
        /// UI thread. InitData and ResetData replace this instance with a new one.
        /// </summary>
        private Timer timer = new Timer(1000);
        private IEventAggregator eventAggregator = IoC.Get<IEventAggregator>(null);
        private Dictionary<string, MultiStrategyTradeInfo> tradeInfoMap = new Dictionary<string, MultiStrategyTradeInfo>();
        /// <summary>
        /// Unbounded blocking collection, so Add never waits and the quote publisher is not held up
        /// by strategy work.
        /// </summary>
        private BlockingCollection<QuoteSnapshot> snapshotQueue = new BlockingCollection<QuoteSnapshot>();
        private ConcurrentDictionary<int, string> requestIdMap = new ConcurrentDictionary<int, string>();
        private BlockingCollection<IEntrustQryResponse> entrustQueue = new BlockingCollection<IEntrustQryResponse>();
        /// <summary>
        /// Cleared together with EntrustInfos so the map and the bound list start empty at the same
        /// time.
        /// </summary>
        private Dictionary<string, MultiStrategyTradeEntrustInfo> entrustInfoMap = new Dictionary<string, MultiStrategyTradeEntrustInfo>();

        /// <summary>
        /// Creates the bound collections up front so views see non-null lists before OnOpened runs.
        /// </summary>
        public MultiStrategyTradeViewModel()
        {
            TradeInfos = new ObservableCollection<MultiStrategyTradeInfo>();
            StrategyInfos = new ObservableCollection<IStrategy>();
            EntrustInfos = new ObservableCollection<MultiStrategyTradeEntrustInfo>();
            SignList = new ObservableCollection<APSign>();
            APList = new ObservableCollection<PowerLineData>();
        }
        /// <summary>
        /// The strategy type list is set before any handler is attached. The timer starts only
        /// after the callbacks and the background task are in place.
        /// </summary>
        public override void OnOpened()
        {
            MultiStrategyTradeService.SetStrategyTypeList();
            UfxCallback.OnErrorResponse += PrepareToCancelEntrustNosLog;
            UfxCallback.OnEntrustResponse += OnResponseArrive;
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            InitAPChart();
            RunBackgroundTask();
            timer.Elapsed += ThreadTimerEvent; ;
            timer.Start();
            base.OnOpened();
        }
        /// <summary>
        /// The timer calls use ?. so a null timer field is skipped rather than throwing.
        /// </summary>
        public override void OnClosed()
        {
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            foreach (var tInfo in TradeInfos)
            {
                tInfo.ConditionSheetStatus = ConditionSheetStatus.Stopped;
                tInfo.StrategyList.ForEach(x => { x.Reset(); });
                QuoteUnSubscribe(tInfo.StockCode, tInfo.ExchangeType);
            }
            timer?.Stop();
            timer?.Dispose();
            base.OnClosed();
        }
        /// <summary>
        /// Runs on whatever thread publishes quotes; it only enqueues, leaving the processing to
        /// the queue's consumer.
        /// </summary>
        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            snapshotQueue.Add(snapshot);
        }

        /// <summary>
        /// 数据保存
        /// </summary>
        /// <param name="isTimeSave"></param>
        protected override void SaveData(bool isTimeSave = false)
        {
            SetMultiStrateData();
            _ = OnSaveAsync(SaveType.Template);
            base.SaveData(false);
        }
        protected override void InitParameter() => DeserializeStrategyData();
        /// <summary>
        /// Subscriptions are awaited before business data is deserialized. Then every trade entry's
        /// strategies are reset, the entry is re-initialised and its quote subscription is dropped.
        /// IsReady stays false until the new timer is running.
        /// </summary>
        protected override async Task InitData()
        {
            IsReady = false;
            LogPlugin.AddLog("开始初始化数据...");

            await RequestSubscriptionsAsync();

            await DeserializeBusinessData();
            foreach (var tInfo in TradeInfos)
            {
                tInfo.StrategyList.ForEach(x => { x.Reset(); });
                tInfo.InitTradeInfo();
                QuoteUnSubscribe(tInfo.StockCode, tInfo.ExchangeType);
            }
            sequenceId = 0;
            entrustInfoMap.Clear();
            EntrustInfos.Clear();

            timer = new Timer(1000);
            timer.Elapsed += ThreadTimerEvent;
            timer.Start();
            LogPlugin.AddLog("数据初始化完成。");
            IsReady = true;
            await base.InitData();
        }
        /// <summary>
        /// Synchronous counterpart of InitData without the subscription request or deserialization.
        /// It attaches OnStrategyTimerElapsed to the new timer and ends with HandleInitData instead
        /// of the base InitData.
        /// </summary>
        private void ResetData()
        {
            IsReady = false;
            LogPlugin.AddLog("开始初始化数据...");
            foreach (var tInfo in TradeInfos)
            {
                tInfo.StrategyList.ForEach(x => { x.Reset(); });
                tInfo.InitTradeInfo();
                QuoteUnSubscribe(tInfo.StockCode, tInfo.ExchangeType);
            }
            sequenceId = 0;
            entrustInfoMap.Clear();
            EntrustInfos.Clear();
            timer = new Timer(1000);
            timer.Elapsed += OnStrategyTimerElapsed;
            timer.Start();
            LogPlugin.AddLog("数据初始化完成。");
            IsReady = true;
            HandleInitData();
        }
        /// <summary>
        /// The base registration runs before Initialize.
        /// </summary>
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            Initialize();
        }
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        public ObservableCollection<APSign> SignList
        {
            get { return GetValue(() => SignList); }
            set { SetValue(() => SignList, value); }
        }
        public ObservableCollection<PowerLineData> APList
        {
            get { return GetValue(() => APList); }
            set { SetValue(() => APList, value); }
        }
        public APSign Sign
        {
            get { return GetValue(() => Sign); }
            set { SetValue(() => Sign, value); }
        }
        public ObservableCollection<MultiStrategyTradeInfo> TradeInfos
        {
            get { return GetValue(() => TradeInfos); }
            set { SetValue(() => TradeInfos, value); }
        }
        public MultiStrategyTradeInfo TradeInfo
        {
            get { return GetValue(() => TradeInfo); }
            // OnTradeInfoChanged is handed to SetValue as the change callback for the selected
            // trade entry.
            set { SetValue(() => TradeInfo, value, OnTradeInfoChanged); }
        }
        public ObservableCollection<IStrategy> StrategyInfos
        {
            get { return GetValue(() => StrategyInfos); }
            set { SetValue(() => StrategyInfos, value); }
        }
        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            set
            {
                // Refreshing the default view of EntrustInfos re-runs its filter and grouping so
                // the grid reflects the new setting.
                SetValue(() => OnlyShowCanCancel, value, () => { CollectionViewSource.GetDefaultView(EntrustInfos).Refresh(); });
            }
        }
        public ObservableCollection<MultiStrategyTradeEntrustInfo> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }
        /// <summary>
        /// Direct cast, so an item that is not a MultiStrategyTradeEntrustInfo throws
        /// InvalidCastException. For example, an entrust whose response has CanCancel true is kept
        /// and one with false is hidden.
        /// </summary>
        public Predicate<object> Filter
        {
            get;
            set;
        } = new Predicate<object>(x =>
         {
             if (((MultiStrategyTradeEntrustInfo)x).EntrustQryResponse.CanCancel)
             {
                 return true;
             }
             else
             {
                 return false;
             }
         });

    }
}
