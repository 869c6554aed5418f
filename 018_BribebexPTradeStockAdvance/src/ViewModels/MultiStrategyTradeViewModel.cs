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
        private int sequenceId;
        private object syncRoot = new object();
        private Timer timer = new Timer(1000);
        private IEventAggregator eventAggregator = IoC.Get<IEventAggregator>(null);
        private Dictionary<string, MultiStrategyTradeInfo> tradeInfoMap = new Dictionary<string, MultiStrategyTradeInfo>();
        private BlockingCollection<QuoteSnapshot> snapshotQueue = new BlockingCollection<QuoteSnapshot>();
        private ConcurrentDictionary<int, string> requestIdMap = new ConcurrentDictionary<int, string>();
        private BlockingCollection<IEntrustQryResponse> entrustQueue = new BlockingCollection<IEntrustQryResponse>();
        private Dictionary<string, MultiStrategyTradeEntrustInfo> entrustInfoMap = new Dictionary<string, MultiStrategyTradeEntrustInfo>();

        public MultiStrategyTradeViewModel()
        {
            TradeInfos = new ObservableCollection<MultiStrategyTradeInfo>();
            StrategyInfos = new ObservableCollection<IStrategy>();
            EntrustInfos = new ObservableCollection<MultiStrategyTradeEntrustInfo>();
            SignList = new ObservableCollection<APSign>();
            APList = new ObservableCollection<PowerLineData>();
        }
        public override void OnOpened()
        {
            MultiStrategyTradeService.SetStrategyTypeList();
            UfxCallback.OnErrorResponse += UfxCallback_OnErrorResponse;
            UfxCallback.OnEntrustResponse += UfxCallback_OnEntrustResponse;
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            InitAPChart();
            // The queue consumers are started after the quote handler is attached, so any snapshot
            // that arrives first waits in the queue and is not lost.
            StartProcessing();
            timer.Elapsed += Timer_Elapsed; ;
            timer.Start();
            base.OnOpened();
        }
        public override void OnClosed()
        {
            // The quote handler is detached first, so no new snapshots reach strategies that are
            // being stopped below.
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            foreach (var tInfo in TradeInfos)
            {
                // The status is set to Stopped before the strategies are stopped, so the item
                // already reads as stopped while they shut down.
                tInfo.ConditionSheetStatus = ConditionSheetStatus.Stopped;
                tInfo.StrategyList.ForEach(x => { x.Stop(); });
                UnSubscribe(tInfo.StockCode, tInfo.ExchangeType);
            }
            timer?.Stop();
            timer?.Dispose();
            base.OnClosed();
        }
        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            // Quote callbacks only enqueue the snapshot; the consumer started in StartProcessing
            // takes it off the queue, so the publishing thread is never held up by strategy work.
            snapshotQueue.Add(snapshot);
        }

        /// <summary>
        /// 数据保存
        /// </summary>
        /// <param name="isTimeSave"></param>
        protected override void SaveData(bool isTimeSave = false)
        {
            SaveTradeInfoList();
            SaveStrategyList();
            base.SaveData(false);
        }
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // With no selected item, no shortcut is handled. Otherwise the item gets the shortcut
            // first, and fast buy and sell are handled here only when the item does not take it.
            if (TradeInfo == null)
            {
                return await Task.FromResult(false);
            }
            if (await TradeInfo.HandleShortcut(shortcut) == true)
            {
                return true;
            }
            switch (shortcut.Behavior)
            {
                case Bribebex.PTrade.Core.Behavior.FastBuy:
                    {
                        return await BusinessExtensions.HandleFastBuy(TradeInfo ,shortcut);
                    }
                case Bribebex.PTrade.Core.Behavior.FastSell:
                    {
                        return await BusinessExtensions.HandleFastSell(TradeInfo ,shortcut);
                    }
            }
            return await Task.FromResult(false);
        }
        protected override void InitParameter() => LoadParameters();
        protected override async Task InitData()
        {
            IsReady = false;
            LogPlugin.AddLog("开始初始化数据...");

            await RequestSubscriptionsAsync();

            await MultiStrategyTradeService.GetConditionSheetListAsync(eventAggregator);
            // Loading the condition sheet list gives a new set of items; each one is stopped,
            // reset and unsubscribed so that no strategy from the earlier session keeps running on
            // stale state.
            foreach (var tInfo in TradeInfos)
            {
                tInfo.StrategyList.ForEach(x => { x.Stop(); });
                tInfo.InitTradeInfo();
                UnSubscribe(tInfo.StockCode, tInfo.ExchangeType);
            }
            // The order sequence and the order maps are reset together, so later order records
            // cannot match entries from before the reload.
            sequenceId = 0;
            entrustInfoMap.Clear();
            EntrustInfos.Clear();

            // A new timer is created and started here; the earlier instance is not stopped in this
            // method.
            timer = new Timer(1000);
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
            LogPlugin.AddLog("数据初始化完成。");
            IsReady = true;
            await base.InitData();
        }
        /// <summary>
        /// This repeats the reset done in InitData, but synchronously, and it wires the timer to
        /// ResetTimer_Elapsed instead of Timer_Elapsed.
        /// </summary>
        private void ResetData()
        {
            IsReady = false;
            LogPlugin.AddLog("开始初始化数据...");
            foreach (var tInfo in TradeInfos)
            {
                tInfo.StrategyList.ForEach(x => { x.Stop(); });
                tInfo.InitTradeInfo();
                UnSubscribe(tInfo.StockCode, tInfo.ExchangeType);
            }
            sequenceId = 0;
            entrustInfoMap.Clear();
            EntrustInfos.Clear();
            timer = new Timer(1000);
            timer.Elapsed += ResetTimer_Elapsed;
            timer.Start();
            LogPlugin.AddLog("数据初始化完成。");
            IsReady = true;
            HandleInitData();
        }
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
        }
        /// <summary>
        /// 订阅合约代码
        /// </summary>
        /// <returns></returns>
        private async Task RequestSubscriptionsAsync()
        {
            // Only items that have no subscription yet are collected, so starting the quote feed
            // again does not subscribe the same stock twice.
            BlockingCollection<Subscription> subs = new BlockingCollection<Subscription>();
            foreach (var tInfo in TradeInfos)
            {
                if (tInfo.Subscription == null)
                {
                    string code = tInfo.StockCode;
                    // The exchange is taken from the first known exchange whose name is a suffix
                    // of the stock code; a code with no known suffix falls back to SHSE.
                    ExchangeType exchangeType = QuaberixContext.ExchangeTypes.FirstOrDefault(x => code.EndsWith(x.Name) == true) ?? ExchangeType.SHSE;
                    subs.Add(new Subscription { Code = tInfo.StockCode, ExchangeType = exchangeType });
                }
            }
            await QuaberixContext.QuoteAdapter.SubscribeAsync(subs.ToList());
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
            set { SetValue(() => TradeInfo, value, OnTradeInfoChanged); }
        }
        public ObservableCollection<IStrategy> StrategyInfos
        {
            get { return GetValue(() => StrategyInfos); }
            set { SetValue(() => StrategyInfos, value); }
        }
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                SetValue(() => IsSelectedAll, value, () =>
                {
                    // Selection changes made while data is loading are ignored, so a reload cannot
                    // select items that are only partly set up.
                    if (IsReady == false)
                    {
                        return;
                    }
                    if (value == false)
                    {
                        foreach (var tInfo in TradeInfos)
                        {
                            tInfo.IsSelected = false;
                        }
                    }
                    else
                    {
                        foreach (var tInfo in TradeInfos)
                        {
                            // Select-all only selects items whose trimmed code passes
                            // CheckStockCode; items with invalid codes stay unselected.
                            tInfo.StockCode = tInfo.StockCode.Trim();
                            if (EntrustTool.CheckStockCode(tInfo.StockCode))
                            {
                                tInfo.IsSelected = true;
                            }
                        }
                    }
                });
            }
        }
        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            set
            {
                SetValue(() => OnlyShowCanCancel, value, () => { CollectionViewSource.GetDefaultView(EntrustInfos).Refresh(); });
            }
        }
        public ObservableCollection<MultiStrategyTradeEntrustInfo> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }
        /// <summary>
        /// This filter keeps only orders whose status is CanCancel; setting OnlyShowCanCancel
        /// refreshes the default view so the filter is applied again.
        /// </summary>
        public Predicate<object> Filter
        {
            get;
            set;
        } = new Predicate<object>(x =>
         {
             if (((MultiStrategyTradeEntrustInfo)x).Status == EntrustStatus.CanCancel)
             {
                 return true;
             }
             else
             {
                 return false;
             }
         });
        public ICommand ParamTemplateSetCommand => new DelegateCommand(async () =>
        {
            // Loads the parameter template bundled as a resource, decoded as UTF-8, into the
            // selected item; TradeInfo must not be null here.
            await TradeInfo.InitParams(Encoding.UTF8.GetString(Files.条件模板));
        });
        public ICommand ConditionSheetCreateCommand => new DelegateCommand(() =>
        {
            CreateConditionSheetWindow _win = new CreateConditionSheetWindow
            {
            };
            _win.OnHandled = async (r) =>
            {
                BlockingCollection<Subscription> subs = new BlockingCollection<Subscription>();
                foreach (var tInfo in r)
                {
                    TradeInfos.Add(tInfo);
                    if (tInfo.Subscription == null)
                    {
                        string code = tInfo.StockCode;
                        ExchangeType exchangeType = QuaberixContext.ExchangeTypes.FirstOrDefault(x => code.EndsWith(x.Name) == true) ?? ExchangeType.SHSE;
                        subs.Add(new Subscription { Code = tInfo.StockCode, ExchangeType = exchangeType });
                    }
                }
                // The list is saved before the subscription await, so new items are kept even if
                // subscribing fails.
                SaveTradeInfoList();
                await QuaberixContext.QuoteAdapter.SubscribeAsync(subs.ToList());
                LogPlugin.AddLog($"新增条件单{r.Count}条");
            };
            _win.InitData();
            _win.ShowDialog();
        });
        public ICommand ConditionSheetModCommand => new DelegateCommand<MultiStrategyTradeInfo>(x =>
        {
            CreateConditionSheetWindow _win = new CreateConditionSheetWindow(x)
            {
            };
            _win.OnHandled = async (r) =>
            {

            };
            _win.InitData();
            _win.ShowDialog();
        });
        public ICommand ShowStrategyCommand => new DelegateCommand<MultiStrategyTradeInfo>(x =>
        {
            StrategyList _win = new StrategyList(x)
            {
            };
            _win.InitData();
            _win.ShowDialog();
        });
        public ICommand StartCommand => new DelegateCommand(async () =>
        {
            if (IsReady == false)
            {
                return;
            }
            foreach (var tInfo in TradeInfos)
            {
                if (tInfo.IsSelected == false)
                {
                    continue;
                }
                // The code is trimmed before the permission check so that stray spaces typed into
                // the grid do not make a valid code fail the check.
                tInfo.StockCode = tInfo.StockCode.Trim();
                if ((EntrustTool.CheckCodePermissions(tInfo.StockCode) == false))
                {
                    await tInfo.Log($"函数：StartCommand,消息：当前股票代码无权限或有误，请检查！");
                    continue;
                }
                if (tInfo.Subscription == null)
                {
                    string code = tInfo.StockCode;
                    ExchangeType exchangeType = QuaberixContext.ExchangeTypes.FirstOrDefault(x => code.EndsWith(x.Name) == true) ?? ExchangeType.SHSE;
                    // Subscribing only requests quotes; the subscription is expected to be
                    // attached to the item asynchronously, so the start waits one second and
                    // checks again instead of starting strategies with no quote feed.
                    await QuaberixContext.QuoteAdapter.SubscribeAsync(new Subscription { Code = tInfo.StockCode, ExchangeType = exchangeType });
                    await Task.Delay(1000);
                    // If the subscription still has not arrived after the wait, this stock is
                    // skipped and the loop goes on with the other selected items.
                    if (tInfo.Subscription == null)
                    {
                        await tInfo.Log($"函数：StartCommand,消息： 当前订阅消息不存在，策略无法启动！");
                        continue;
                    }
                }
                tInfo.StrategyList.ForEach(x => { x.Start(); });
                tInfo.ConditionSheetStatus = ConditionSheetStatus.Startting;
            }
        });
        public ICommand StopCommand => new DelegateCommand(() =>
        {
            foreach (var tInfo in TradeInfos)
            {
                if (tInfo.IsSelected == false)
                {
                    continue;
                }
                tInfo.ConditionSheetStatus = ConditionSheetStatus.Stopped;
                tInfo.StrategyList.ForEach(x => { x.Stop(); });
            }
        });
        public ICommand DeleteCommand => new DelegateCommand(async () =>
        {
            var win = new MessageBoxWindow(new MessageBoxStyle() { AffirmativeText = "是", NegativeText = "否", EscapeEnabled = false });
            string message = "是否删除选中的条件单？";
            string caption = "提示";
            // The delete runs only when the user confirms. Each strategy is stopped and hidden
            // before its item is removed and unsubscribed, and the list is saved once at the end.
            win.Show(message, caption, MessageBoxIcon.Question, () =>
            {
                // The selection is copied into a list first because items are removed from
                // TradeInfos inside the loop.
                var r = TradeInfos.Where(x => x.IsSelected).ToList();
                r.ForEach((x) =>
                {
                    x.ConditionSheetStatus = ConditionSheetStatus.Stopped;
                    x.StrategyList.ForEach(y =>
                    {
                        y.Stop();
                        y.IsShowBusiness = false;
                    });
                    TradeInfos.Remove(x);
                    UnSubscribe(x.StockCode, x.ExchangeType);
                });
                SaveTradeInfoList();
            });
        });
        public ICommand WithdrawCheckedCommand => new AsyncCommand<MultiStrategyTradeEntrustInfo>(async x =>
        {
            // A single order is withdrawn only if its row is selected; otherwise the command does
            // nothing.
            if (x.IsSelected)
            {
                await MultiStrategyTradeService.WithdrawEntrus(new List<MultiStrategyTradeEntrustInfo>() { x });
            }
        });
        public ICommand WithdrawAllCommand => new AsyncCommand(async () =>
        {
            // Only orders that are both selected and still cancellable are sent for withdrawal.
            var selectEntrust = EntrustInfos.Where(m => m.Status == EntrustStatus.CanCancel && m.IsSelected).ToList();
            await MultiStrategyTradeService.WithdrawEntrus(selectEntrust);
        });
        public ICommand RefreshCommand => new AsyncCommand(async () =>
        {
            MultiStrategyTradeService.TGWQuery();
            await MarketOpenDataSouce();
        });
        public ICommand StrategyPauseCommand => new DelegateCommand<IStrategy>(x =>
        {
            if (x == null)
            {
                return;
            }
            // Pause toggles IsStop on one strategy and leaves the item's status alone; Start and
            // Stop work on whole items.
            x.IsStop = !x.IsStop;
        });
        public ICommand ExportAPDataCommand => new DelegateCommand(() =>
        {
            // Export needs a selected item with a non-empty Remark, which is used in the export
            // call.
            if (TradeInfo == null || string.IsNullOrEmpty(TradeInfo.Remark))
            {
                ShowToast("请先选择标的", ToastType.Warn);
                return;
            }
            ExcelExportManager.ExportStockSign(TradeInfo.Remark, SignList, APList);
            ShowToast("导出成功", ToastType.Success);
        });

    }
}
