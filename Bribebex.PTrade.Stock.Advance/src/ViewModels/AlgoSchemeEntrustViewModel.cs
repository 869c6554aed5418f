/*
 * Shows the algorithmic orders of one scheme, stock and market as a query tab, and lets the user
 * cancel them singly or in a batch. Two event subscriptions track the selected scheme key and mark
 * the table dirty when the selection or its data changes. A one-second timer hops onto the UI
 * dispatcher and, when the dirty flag is set, rebuilds SchemeEntrustInfos from the AlgoDataCenter
 * cache. Refresh first queries the server, then rebuilds the same way. OnOpened must run before
 * any tick, because it creates the Service, the collection and the timer that reads both.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.Core;
using System.Collections.Generic;
using Timer = System.Timers.Timer;
using System.Linq;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a separate instance for each import, so every tab keeps its own
    /// selection key and timer.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("AlgoSchemeEntrustViewModel",typeof(IPlugin))]
    // The algo trade screens (AlgoTradeViewModel, AlgoTradeT0ViewModel) ask for this tab under QueryActivePlanEntrustViewModel.
    [Export("QueryActivePlanEntrustViewModel", typeof(IPlugin))]
    public class AlgoSchemeEntrustViewModel : QueryPlugin
    {

        /// <summary>
        /// Guards SchemeEntrustInfos while it is cleared and refilled, bulk-checked, or scanned for
        /// checked rows to withdraw.
        /// </summary>
        private readonly object lockSchemeEntrustInfos = new object();
        /// <summary>
        /// The scheme code, stock code and market number form the key of the shown table; 0 and
        /// empty mean nothing is selected yet.
        /// </summary>
        private long schemeCode = 0;
        private string stockCode = string.Empty;
        private string marketNo = string.Empty;
        Timer refreshSchemeEntrust;
        /// <summary>
        /// Timer period in milliseconds, so changes are picked up at most about one second late.
        /// </summary>
        private int refreshEntrustInterval = 1000;
        /// <summary>
        /// Re-entry gate for the async void refresh; a tick that arrives while a load is still
        /// awaiting is simply skipped.
        /// </summary>
        private bool canRefreshSchemeEntrust = true;
        /// <summary>
        /// Dirty flag that the event handlers set and the timer refresh clears before it reloads.
        /// </summary>
        private bool needRefreshSchemeEntrust = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AlgoSchemeEntrustViewModel()
                : base()
        {
            // Only tabs in the same GroupId react, and the key is replaced only when it differs,
            // so a repeated identical message causes no reload.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeDetailSelectedChangedMessage>>().Subscribe(msg =>
            {
                if (GroupId == msg.GroupId && (schemeCode != msg.SchemeCode || stockCode != msg.StockCode || marketNo != msg.MarketNo))
                {
                    schemeCode = msg.SchemeCode;
                    stockCode = msg.StockCode;
                    marketNo = msg.MarketNo;
                    needRefreshSchemeEntrust = true;
                }
            });
            // A data change counts only when all three parts of the key match the current
            // selection.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeEntrustDataChangedMessage>>().Subscribe(msg =>
            {
                if (msg.SchemeCode == schemeCode && msg.StockCode == stockCode && msg.MarketNo == marketNo)
                {
                    needRefreshSchemeEntrust = true;
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            base.OnOpened();
            isWithdrawIdle = true;
            // Service and the collection are assigned before InitTimer, because the first tick
            // already reads both.
            this.Service = AlgoDataCenter.Instance;
            SchemeEntrustInfos = new ObservableCollection<QueryAlgoEntrustResponse>();
            InitTimer();
        }

        #region 属性绑定

        public AlgoDataCenter Service
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => Service); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => Service, value); }
        }

        public bool isWithdrawIdle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => isWithdrawIdle); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => isWithdrawIdle, value); }
        }

        public ObservableCollection<QueryAlgoEntrustResponse> SchemeEntrustInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => SchemeEntrustInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => SchemeEntrustInfos, value); }
        }

        public bool IsSelectedAll
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => IsSelectedAll); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The callback marks only cancellable rows; rows that cannot be cancelled keep
                // whatever check state they had.
                SetValue(() => IsSelectedAll, value, () => 
                {
                    lock (lockSchemeEntrustInfos)
                    {
                        if (SchemeEntrustInfos != null && SchemeEntrustInfos.Count > 0)
                        {
                            foreach (var info in SchemeEntrustInfos)
                            {
                                if (info.CanCancel)
                                {
                                    info.IsChecked = value;
                                }
                            }
                        }
                    }
                });
            }
        }

        public bool OnlyShowCanCancel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => OnlyShowCanCancel); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => OnlyShowCanCancel, value, () => 
            {
                if (OnlyShowCanCancel)
                {
                    // Filter is applied to the cached list below, so with this on, a cache of 5
                    // orders of which 2 can be cancelled shows 2 rows.
                    Filter = o => ((QueryAlgoEntrustResponse)o).CanCancel;
                }
                else
                {
                    Filter = (o) => { return true; };
                }

                lock (lockSchemeEntrustInfos)
                {
                    // Re-reads the Service cache rather than the server; when that list is null or
                    // empty, the rows already shown are left unchanged.
                    var list = Service.GetSchemeEntrustList(SecuUser, schemeCode, stockCode, marketNo);
                    if (list != null && list.Count>0)
                    {
                        var entrust = list.ToList().FindAll(this.Filter);
                        SchemeEntrustInfos.Clear();
                        foreach (var info in entrust)
                        {
                            SchemeEntrustInfos.Add(info);
                        }
                    }
                }

            }); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override async Task Refresh()
        {
            // Passing true makes a manual refresh query the server before the table is rebuilt
            // from the cache.
            await LoadSchemeEntrustInfos(true);
        } 
 

        #endregion

        #region 命令处理

        /// <summary>
        /// 撤销委托命令
        /// </summary>
        public ICommand WithdrawCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(async () =>
                {
                    // The checked rows are copied under the lock, so the later await works on a
                    // fixed list even if the timer rebuilds the collection meanwhile.
                    List<QueryAlgoEntrustResponse> needWithdraws = new List<QueryAlgoEntrustResponse>();
                    lock (lockSchemeEntrustInfos)
                    {
                        if (SchemeEntrustInfos != null && SchemeEntrustInfos.Count > 0)
                        {
                            needWithdraws =
                                SchemeEntrustInfos.Where(i => i.IsChecked).ToList();
                        }
                    }

                    // With no row checked, the user gets an error prompt and no request is sent.
                    if (needWithdraws.Count <= 0)
                    {
                        MessageBox.Error("请选择需要撤单的列表", "提示");
                        return;
                    }

                    if (MessageBox.Confirm("是否确定撤单操作", "提示") !=
                        MessageBoxResult.Yes)
                    {
                        return;
                    }

                    // Marks a batch withdrawal as in progress until the response arrives.
                    isWithdrawIdle = false;

                    var entrusts = new List<AlgoEntrustWithdrawInfo>();
                    foreach (var info in needWithdraws)
                    {
                        // Each checked row becomes one entry carrying its four identifiers, so 3
                        // checked rows give one request with 3 entries.
                        AlgoEntrustWithdrawInfo withdrawInfo =
                            new AlgoEntrustWithdrawInfo()
                            {
                                AlgoOrdid = info.AlgoOrdid,
                                SchemeId = info.SchemeId,
                                SchemeInsSerialNo = info.SchemeInsSerialNo,
                                OriginAlgoOrdid = info.OriginAlgoOrdid,
                            };
                        entrusts.Add(withdrawInfo);
                    }
                    var request = new AlgoEntrustWithdrawRequest(SecuUser)
                    {
                        AlgoEntrustWithdrawInfos = entrusts
                    };
                    var response =
                        await ((PTradeApi)(object)SecuUser.Api).AlgoEntrustWithdraw(request);

                    string error = string.Empty;
                    // Only a failed response shows a message; on success the table is not touched
                    // here and changes only on a later refresh.
                    if (response.HasError)
                    {
                        MessageBox.Error(response.ErrorInfo + "合同编号\r\n" +
                                         error, "提示");
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(error))
                        {
                            MessageBox.Error(error, "提示");
                        }
                    }

                    isWithdrawIdle = true;
                });
            }
        }


        public AsyncCommand<QueryAlgoEntrustResponse> WithdrawEntrustCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new AsyncCommand<QueryAlgoEntrustResponse>
                    (async info =>
                {
                    // A null parameter or a row that cannot be cancelled returns quietly, without
                    // asking for confirmation.
                    if (info != null)
                    {
                        if (!info.CanCancel)
                        {
                            return;
                        }
                        if (MessageBox.Confirm("是否确定撤单操作", "提示") !=
                        MessageBoxResult.Yes)
                        {
                            return;
                        }
                        // Builds the same single-entry request as one row of the batch command,
                        // but leaves isWithdrawIdle untouched.
                        var entrusts = new List<AlgoEntrustWithdrawInfo>();
                        AlgoEntrustWithdrawInfo withdrawInfo =
                            new AlgoEntrustWithdrawInfo()
                            {
                                AlgoOrdid = info.AlgoOrdid,
                                SchemeId = info.SchemeId,
                                SchemeInsSerialNo = info.SchemeInsSerialNo,
                                OriginAlgoOrdid = info.OriginAlgoOrdid,
                            };
                        entrusts.Add(withdrawInfo);
                        var request = new AlgoEntrustWithdrawRequest(SecuUser)
                        {
                            AlgoEntrustWithdrawInfos = entrusts
                        };
                        var response =
                            await ((PTradeApi)(object)SecuUser.Api).AlgoEntrustWithdraw(request);

                        string error = string.Empty;
                        if (response.HasError)
                        {
                            MessageBox.Error(response.ErrorInfo + "合同编号\r\n" +
                                             error, "提示");
                        }

                    }
                });
            }
        }

        #endregion

        #region 数据处理

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitTimer()
        {
            // AutoReset keeps the timer firing every refreshEntrustInterval ms; Elapsed runs on a
            // thread-pool thread, which is why the handler dispatches.
            refreshSchemeEntrust =
                new Timer(refreshEntrustInterval) { AutoReset = true };
            refreshSchemeEntrust.Elapsed += RefreshSchemeEntrust_Elapsed;
            refreshSchemeEntrust.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void RefreshSchemeEntrust()
        {
            if (canRefreshSchemeEntrust)
            {
                // The gate closes before the await and reopens in finally, so even a failing load
                // cannot block later ticks.
                canRefreshSchemeEntrust = false;
                try
                {
                    if (needRefreshSchemeEntrust)
                    {
                        // The flag is cleared before loading, so an event that arrives during the
                        // load sets it again and is handled on the next tick.
                        needRefreshSchemeEntrust = false;
                        await LoadSchemeEntrustInfos();
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged here because one escaping an async void method would
                    // be rethrown on the dispatcher.
                    TORREBEX.WPF.Core.UcfContext.LogException(ex);
                }
                finally
                {
                    canRefreshSchemeEntrust = true;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task LoadSchemeEntrustInfos(bool needQuery = false)
        {
            // The server is queried only on request and with a full key; with schemeCode 0 the
            // query is skipped, but the table is still rebuilt from the cache.
            if (needQuery && schemeCode > 0 && !stockCode.IsEmpty() && !marketNo.IsEmpty())
            {
                //查询历史
                var response = await Service.RefreshSchemeEntrustInfos(SecuUser, schemeCode, "", stockCode,
                    marketNo, true);
                // A query error is shown, but the cached rows are still loaded afterwards.
                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, "提示");
                }
            }

            lock (lockSchemeEntrustInfos)
            {
                // The table is cleared first, so it ends up empty when the stock code or market
                // number is missing.
                SchemeEntrustInfos.Clear();
                if (!stockCode.IsEmpty() && !marketNo.IsEmpty())
                {
                    // These rows are added without applying Filter, and schemeCode may still be 0
                    // at this point.
                    var list = Service.GetSchemeEntrustList(SecuUser, schemeCode, stockCode, marketNo);
                    if (list != null)
                    {

                        foreach (var algoOrder in list)
                        {
                            SchemeEntrustInfos.Add(algoOrder);
                        }
                    }
                }
            }
        }

        #endregion


        #region event process

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshSchemeEntrust_Elapsed(
            object sender, System.Timers.ElapsedEventArgs e)
        {
            // BeginInvoke queues the refresh without blocking the timer thread; when no WPF
            // Application exists, the tick does nothing.
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(RefreshSchemeEntrust));
        }

        #endregion

    }
}
