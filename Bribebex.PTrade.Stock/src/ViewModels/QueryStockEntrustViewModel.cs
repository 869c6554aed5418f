/*
 * Shows and cancels one securities account's orders, keeping a filtered and optionally grouped
 * list in step with the trade data cache. Updates arrive by several paths: a background loop
 * started in the constructor that re-filters whenever an entrust-update message has set a flag,
 * reply and init-data messages, Refresh, and ReQuery. Each path ends in FilterEntrustInfos, which
 * rebuilds EntrustInfos under entrustLocker and regroups while IsGroup is on. Cancel actions,
 * whether from commands, shortcut messages or HandleShortcut, may ask for confirmation first. They
 * then take a snapshot of the matching cancellable orders under the same lock, uncheck them and
 * pass them to BatchWithdraw.
 */
namespace Bribebex.PTrade.Stock.ViewModels
{
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;

    /// <summary>
    /// NonShared makes MEF build a new instance for each import, so each instance runs its own
    /// RefreshLoop and its own message subscriptions.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryStockEntrustViewModel", typeof(IPlugin))]
    // The order tabs that the new-share screen (NewShareShellViewModel, 中签记录) and the reverse-repo
    // screen (ReverseRepoEntrustViewModel, 委托) filter by their orders' entrust property.
    [Export("PushedIPO", typeof(IPlugin))]
    [Export("VIEW_QUERY_REVERSEREPO_ENTRUST", typeof(IPlugin))]
    public class QueryStockEntrustViewModel : QueryStockEntrustBaseViewModel
    {
        /// <summary>
        /// Set by the SecuEntrustUpdateMessage handler and cleared by RefreshLoop, so a burst of
        /// update messages arriving between two polls leads to a single re-filter.
        /// </summary>
        private bool hasLastUpdate;

        public bool IsGroup
        {
            get => GetValue(() => IsGroup);
            // Turning grouping on rebuilds GroupEntrustInfos at once. Turning it off leaves the
            // last grouped list in place. While it is on, FilterEntrustInfos regroups after every
            // refresh.
            set => SetValue(() => IsGroup, value, () =>
            {
                if (value)
                {
                    OnGroup();
                }
            });
        }

        /// <summary>
        /// One aggregated row per exchange, code, name, side and account, built by OnGroup from the
        /// current EntrustInfos.
        /// </summary>
        public List<EntrustQryResponse> GroupEntrustInfos { get => GetValue(() => GroupEntrustInfos); set => SetValue(() => GroupEntrustInfos, value); }

        public bool IsShowChangeEntrust
        {
            get => GetValue(() => IsShowChangeEntrust);
            set => SetValue(() => IsShowChangeEntrust, value);
        }

        /// <summary>
        /// These getters are expression-bodied, so each read of a command property builds a new
        /// command object around the same handler.
        /// </summary>
        public AsyncCommand<EntrustQryResponse> WithdrawCodeCommand => new AsyncCommand<EntrustQryResponse>(OnWithdrawCode);
        public AsyncCommand WithdrawBuyCommand => new AsyncCommand(OnWithdrawBuy);
        public AsyncCommand WithdrawSellCommand => new AsyncCommand(OnWithdrawSell);


        public DelegateCommand<EntrustQryResponse> ChangeEntrustCommand => new DelegateCommand<EntrustQryResponse>(OnChangeEntrust);

        public QueryStockEntrustViewModel()
        {
            // RefreshLoop has no exit condition, so this thread-pool task keeps polling for as
            // long as the process runs.
            Task.Run(() => RefreshLoop());

            // Defaults to showing the change-order action. UpdateParam can switch it off when a
            // bool is passed in.
            this.IsShowChangeEntrust = true;
        }

        public override void OnOpened()
        {
            base.OnOpened();

            StartReQueryTimer();
        }

        protected override async Task Refresh()
        {
            // The reply is used only for its error state. On success, the list is read back from
            // the TradeData cache by FilterEntrustInfos rather than taken from the reply.
            var queryReply = await SecuUser.TradeData.QueryEntrustInfo();
            if (queryReply.HasError)
            {
                MessageBox.Error(queryReply.ErrorInfo, "获取委托失败");
            }
            else
            {
                FilterEntrustInfos(OnlyShowCanCancel);
            }
        }

        /// <summary>
        /// Returning true tells the caller that the key was consumed. Unmatched keys fall through
        /// to the base handler. OnShortcut repeats the same mapping for shortcuts that arrive as
        /// messages.
        /// </summary>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            switch (shortcut.Key)
            {
                case Constant.SHORTCUT_WITHDRAW_LAST: //最后一笔
                    await OnWithdrawLast();
                    return true;
                case Constant.SHORTCUT_WITHDRAW_CODE: //撤当前选中委托
                    await OnWithdrawCode(EntrustInfo);
                    return true;
                case Constant.SHORTCUT_WITHDRAW_ALL: //全撤
                    await OnWithdrawAll();
                    return true;
                case Constant.SHORTCUT_WITHDRAW_BUY: //撤买
                    await OnWithdrawBuy();
                    return true;
                case Constant.SHORTCUT_WITHDRAW_SELL: //撤卖
                    await OnWithdrawSell();
                    return true;
                case Constant.SHORTCUT_WITHDRAW_CHECKED: //撤选中
                    await OnWithdrawChecked();
                    return true;
                case Constant.SHORTCUT_CHECKED_ENTRUST: //作业全选
                    // Toggles the select-all check state on each press, so pressing twice restores
                    // the previous state.
                    IsSelectedAll = !IsSelectedAll;
                    return true;
                default:
                    return await base.HandleShortcut(shortcut);
            }
        }

        protected override void Subscribe()
        {
            Subscribe_SecuEntrustUpdateMessage();
            Subscribe_UpdateEntrustByReplyMessage();
            Subscribe_ShortcutsMessage();
            Subscribe_InitData();
        }

        /// <summary>
        /// This method is async void, so callers neither wait for it nor see its exceptions. IsIdle
        /// stays false from the start until the list and the grouping are rebuilt.
        /// </summary>
        protected override async void FilterEntrustInfos(bool flag)
        {
            IsIdle = false;
            // An empty cache triggers a server query before filtering. An account that truly has
            // no orders therefore queries again on every call.
            if (SecuUser.TradeData.EntrustDictionary.Count == 0)
            {
                await SecuUser.TradeData.QueryEntrustInfo();
            }
            var list = SecuUser.TradeData.GetEntrustInfos(Filter);
            if (flag)
            {
                // When the flag is set, the list keeps only orders that can still be cancelled.
                list = list.FindAll(e => e.CanCancel);
            }
            lock (entrustLocker)
            {
                // A new collection replaces the old one instead of being changed in place, so any
                // readers holding the old reference still see a complete list.
                EntrustInfos = new ObservableCollection<EntrustQryResponse>(list);
                if (IsGoToLatest)
                {
                    // With IsGoToLatest set, the first row of the new list becomes the selection,
                    // or null when the list is empty.
                    EntrustInfo = EntrustInfos.FirstOrDefault();
                }
            }
            if (IsGroup)
            {
                OnGroup();
            }
            IsIdle = true;
        }

        protected override void ReQuery()
        {
            Task.Run(async () =>
            {
                // Runs on the thread pool. On error IsIdle has to be restored here, because
                // FilterEntrustInfos, which would otherwise reset it, is not called.
                IsIdle = false;
                var entrustReply = await SecuUser.TradeData.QueryEntrustInfo();
                if (entrustReply.HasError)
                {
                    LogHelper.LogError($"查询一码通撤单账户委托失败:{entrustReply.ErrorInfo}");
                    IsIdle = true;
                }
                else
                {
                    FilterEntrustInfos(OnlyShowCanCancel);
                }
            });
        }

        /// <summary>
        /// 单只撤单
        /// </summary>
        private async Task OnWithdrawCode(EntrustQryResponse entrustInfo)
        {
            // No selected row means there is nothing to cancel.
            if (entrustInfo == null)
            {
                return;
            }
            var code = entrustInfo.StockCode;
            // When the IsConfirmWithdraw setting is on, any answer other than OK aborts before an
            // order is touched.
            if (SettingService.Read<bool>("IsConfirmWithdraw"))
            {
                if (MessageBoxResult.OK != MessageBox.Confirm($"确定要撤当前代码{code}的订单吗?", ""))
                {
                    return;
                }
            }
            List<EntrustQryResponse> toWithdraw;
            lock (entrustLocker)
            {
                // Matches on stock code alone, so it cancels every open order for that code across
                // sides and accounts. For example, selecting one of three open orders for a code
                // cancels all three.
                toWithdraw = EntrustInfos.Where(e => e.StockCode == code && e.CanCancel).ToList();
                // Check marks are cleared inside the lock, so the same orders are not picked up
                // again by a later cancel-checked action.
                toWithdraw.ForEach(x => x.IsChecked = false);
            }
            await BatchWithdraw(toWithdraw);
        }

        /// <summary>
        /// 撤所有买入
        /// </summary>
        private async Task OnWithdrawBuy()
        {
            if (SettingService.Read<bool>("IsConfirmWithdraw"))
            {
                if (MessageBoxResult.OK != MessageBox.Confirm("确定要撤所有的买单吗?", ""))
                {
                    return;
                }
            }

            List<EntrustQryResponse> toWithdraw;
            lock (entrustLocker)
            {
                // '1' is matched as the buy side here, and OnWithdrawSell uses '2' for sells.
                toWithdraw = EntrustInfos.Where(e => e.CanCancel && e.EntrustBS == '1').ToList();
                toWithdraw.ForEach(x => x.IsChecked = false);
            }
            await BatchWithdraw(toWithdraw);
        }

        /// <summary>
        /// 撤所有卖出
        /// </summary>
        private async Task OnWithdrawSell()
        {
            if (SettingService.Read<bool>("IsConfirmWithdraw"))
            {
                if (MessageBoxResult.OK != MessageBox.Confirm("确定要撤所有的卖单吗?", ""))
                {
                    return;
                }
            }

            List<EntrustQryResponse> toWithdraw;
            lock (entrustLocker)
            {
                toWithdraw = EntrustInfos.Where(e => e.CanCancel && e.EntrustBS == '2').ToList();
                toWithdraw.ForEach(x => x.IsChecked = false);
            }
            await BatchWithdraw(toWithdraw);
        }

        /// <summary>
        /// 全撤
        /// </summary>
        private async Task OnWithdrawAll()
        {
            if (SettingService.Read<bool>("IsConfirmWithdraw"))
            {
                if (MessageBoxResult.OK != MessageBox.Confirm("确定要撤所有的订单吗?", ""))
                {
                    return;
                }
            }
            List<EntrustQryResponse> toWithdraw;
            lock (entrustLocker)
            {
                toWithdraw = EntrustInfos.Where(e => e.CanCancel).ToList();
                toWithdraw.ForEach(x => x.IsChecked = false);
            }
            await BatchWithdraw(toWithdraw);
        }

        /// <summary>
        /// 撤所有选中订单
        /// </summary>
        private async Task OnWithdrawChecked()
        {
            if (SettingService.Read<bool>("IsConfirmWithdraw"))
            {
                if (MessageBoxResult.OK != MessageBox.Confirm("确定要撤所有选中的订单吗?", ""))
                {
                    return;
                }
            }
            List<EntrustQryResponse> toWithdraw;
            lock (entrustLocker)
            {
                // Only rows that are both checked and still cancellable are sent. Checked rows
                // that have since filled or been cancelled are skipped but keep their check mark.
                toWithdraw = EntrustInfos.Where(e => e.CanCancel && e.IsChecked == true).ToList();
                toWithdraw.ForEach(x => x.IsChecked = false);
            }
            await BatchWithdraw(toWithdraw);
        }

        private void OnChangeEntrust(EntrustQryResponse entrust)
        {
            if (entrust == null)
            {
                return;
            }
            // Changing an order is offered only while it can still be cancelled. The dialog opens
            // modally with this order as input.
            if (entrust.CanCancel)
            {
                var vm = new StockChangeEntrustViewModel(entrust);
                WindowManager.ShowDialog(vm, null, true, false);
            }
            else
            {
                MessageBox.Info($"{GetEntrustNoView(entrust.EntrustNo)}当前状态不允许修改!", "成功");
            }
        }

        /// <summary>
        /// 响应快捷键
        /// </summary>
        private async void OnShortcut(string shortcut)
        {
            // Unlike HandleShortcut, keys that are not recognised are silently ignored here.
            switch (shortcut)
            {
                case Constant.SHORTCUT_WITHDRAW_LAST:
                    await OnWithdrawLast();
                    break;
                case Constant.SHORTCUT_WITHDRAW_CODE:
                    await OnWithdrawCode(EntrustInfo);
                    break;
                case Constant.SHORTCUT_WITHDRAW_ALL:
                    await OnWithdrawAll();
                    break;
                case Constant.SHORTCUT_WITHDRAW_BUY:
                    await OnWithdrawBuy();
                    break;
                case Constant.SHORTCUT_WITHDRAW_SELL:
                    await OnWithdrawSell();
                    break;
                case Constant.SHORTCUT_WITHDRAW_CHECKED:
                    await OnWithdrawChecked();
                    break;
                case Constant.SHORTCUT_CHECKED_ENTRUST:
                    IsSelectedAll = !IsSelectedAll;
                    break;
            }
        }

        /// <summary>
        /// 响应快捷消息
        /// </summary>
        private void Subscribe_ShortcutsMessage()
        {
            // Only shortcuts whose GroupId matches this view's group are handled, so views in
            // other groups do not react.
            SubscribeMessage<ShortcutsMessage>(a => OnShortcut(a.ShortcutKey), message => message.GroupId == this.GroupId);
        }

        /// <summary>
        /// 响应委托更新
        /// </summary>
        private void Subscribe_SecuEntrustUpdateMessage()
        {
            // The handler only raises the flag. The re-filter itself runs on the RefreshLoop
            // thread, which keeps message handling light.
            SubscribeMessage<SecuEntrustUpdateMessage>(a => this.hasLastUpdate = true, message => message.FundAccount == SecuUser.FundAccount);
        }

        /// <summary>
        /// 响应申报推送
        /// </summary>
        private void Subscribe_UpdateEntrustByReplyMessage()
        {
            // A reply to a submitted order re-filters at once on the UI thread, without waiting
            // for the polling loop.
            SubscribeMessage<UpdateEntrustByReplyMessage>(a => FilterEntrustInfos(OnlyShowCanCancel), message => message.FundAccount == SecuUser.FundAccount, ThreadOption.UIThread);
        }

        private void Subscribe_InitData()
        {
            SubscribeMessage<InitDataMessage>(async a =>
            {
                // The list is cleared first, so data from before the re-initialisation is never
                // shown. If the query fails, the list stays empty.
                this.EntrustInfos = new ObservableCollection<EntrustQryResponse>();

                var entrustReply = await SecuUser.TradeData.QueryEntrustInfo();
                if (!entrustReply.HasError)
                {
                    FilterEntrustInfos(OnlyShowCanCancel);
                }
            }, null, ThreadOption.UIThread);
        }

        public override void UpdateParam(object param)
        {
            // Only a bool parameter has an effect. Any other type, or null, leaves
            // IsShowChangeEntrust unchanged.
            if (param is bool)
            {
                this.IsShowChangeEntrust = (bool)param;
            }
        }

        private void RefreshLoop()
        {
            while (true)
            {
                // A flag raised while a pass is running stays set, which triggers one more pass on
                // the next iteration.
                if (hasLastUpdate)
                {
                    hasLastUpdate = false;
                    FilterEntrustInfos(OnlyShowCanCancel);
                    // After a pass the loop waits 10 ms before checking again. When idle it waits
                    // 30 ms between checks.
                    Thread.Sleep(10);
                }
                else
                {
                    Thread.Sleep(30);
                }
            }
        }

        void OnGroup()
        {
            // Grouping keys on a tuple, which gives value equality, so orders that agree on all
            // five fields fall into one group.
            lock (entrustLocker)
            {
                // The entrust price is weighted by amount. For example, 100 at 10.00 and 300 at
                // 10.40 give (1000 + 3120) / 400 = 10.30. The business price is weighted the same
                // way and is 0 when nothing in the group has filled. The business balance is the
                // sum of price times filled amount.
                var enumerable = EntrustInfos.GroupBy(e =>
                 new Tuple<string, string, string, char, string>(e.ExchangeType, e.StockCode, e.StockName, e.EntrustBS, e.AccountCode))
                    .Select(g => new EntrustQryResponse
                    {
                        ExchangeType = g.Key.Item1,
                        StockCode = g.Key.Item2,
                        StockName = g.Key.Item3,
                        EntrustBS = g.Key.Item4,
                        AccountCode = g.Key.Item5,
                        EntrustPrice = g.Sum(e => e.EntrustPrice * e.EntrustAmount) / g.Sum(e => e.EntrustAmount),
                        EntrustAmount = g.Sum(e => e.EntrustAmount),
                        BusinessPrice = g.Sum(e => e.BusinessAmount) == 0 ? 0 : g.Sum(e => e.BusinessPrice * e.BusinessAmount) / g.Sum(e => e.BusinessAmount),
                        BusinessAmount = g.Sum(e => e.BusinessAmount),
                        BusinessBalance = g.Sum(e => e.BusinessPrice * e.BusinessAmount),
                    });
                GroupEntrustInfos = enumerable.ToList();
            }
        }
    }
}
