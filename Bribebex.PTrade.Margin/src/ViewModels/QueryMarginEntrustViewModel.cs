/*
 * Lists margin orders for the current account and cancels them one at a time, in batches, by stock
 * code, by EntrustBS value or as the newest order, and opens a dialog for editing a limit order.
 * Refresh and HandleInit query the server and then rebuild EntrustInfos through FilterEntrustInfo.
 * Order-update messages start a one-second timer, so a burst of updates leads to one rebuild.
 * Every batch path builds a list under entrustLocker, clears IsChecked on it and passes it to
 * WithdrawBatch. Successful cancels are announced as a WithdrawSuccessMessage tagged with GroupId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Timers;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 查询融资委托
    /// </summary>
    [Export("QueryMarginEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryMarginEntrustViewModel : QueryPlugin, IQueryEntrustPlugin
    {
        /// <summary>
        /// Guards replacing EntrustInfos and reading it to build cancel lists, because the timer's
        /// Elapsed handler rebuilds the collection on a thread-pool thread.
        /// </summary>
        protected readonly object entrustLocker = new object();
        /// <summary>
        /// 用来储存撤单符合的单子
        /// </summary>
        protected List<MarginEntrustQryResponse> filteredEntrustInfos;
        /// <summary>
        /// 委托回报后延迟刷新的计时器
        /// </summary>
        private Timer queryTimer;
        /// <summary>
        /// 委托信息集合
        /// </summary>
        public ObservableCollection<MarginEntrustQryResponse> EntrustInfos { get => GetValue<ObservableCollection<MarginEntrustQryResponse>>(() => EntrustInfos); set => SetValue(() => EntrustInfos, value); }
        /// <summary>
        /// 当前选中的委托
        /// </summary>
        public MarginEntrustQryResponse EntrustInfo { get => GetValue<MarginEntrustQryResponse>(() => EntrustInfo); set => SetValue(() => EntrustInfo, value); }
        /// <summary>
        /// 初始化构造
        /// </summary>
        public QueryMarginEntrustViewModel()
        {
            // Starts with an empty collection so the IsSelectedAll setter and the cancel filters
            // have something to enumerate before the first query returns.
            EntrustInfos = new ObservableCollection<MarginEntrustQryResponse>();
            IsShowChangeEntrust = true;
            // A 1000 ms timer; QueryTimer_Elapsed stops it after each tick, so in practice it
            // fires once per Start.
            queryTimer = new Timer(1000);
            queryTimer.Elapsed += QueryTimer_Elapsed;
        }
        /// <summary>
        /// 重写刷新函数
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {
            // With no user bound, nothing is queried and the current list stays as it is.
            if (CreUser != null)
            {
                // Fetches orders from the server; the grid is then rebuilt from
                // CreUser.TradeData.GetEntrustInfos, not from this response.
                var tradeResponse = await CreUser.TradeData.QueryEntrustInfo();
                if (tradeResponse.HasError)
                {
                    MessageBox.Error(tradeResponse.ErrorInfo, "错误");
                }
                else
                {
                    // Honours the current "only cancellable" switch so a refresh doesn't undo the
                    // user's filter.
                    FilterEntrustInfo(OnlyShowCanCancel);
                }
            }
        }
        /// <summary>
        /// 重写窗口Load事件
        /// </summary>
        public override async void OnOpened()
        {
            // Subscriptions must exist before the first refresh so that updates arriving during
            // the query still start the timer.
            Subscribe();
            await OnRefresh();
        }
        /// <summary>
        /// 重写处理输入查询参数的初始化功能
        /// </summary>
        /// <returns></returns>
        protected override async Task HandleInit()
        {
            if (CreUser != null)
            {
                var tradeResponse = await CreUser.TradeData.QueryEntrustInfo();
                if (tradeResponse.HasError)
                {
                    // Unlike Refresh, a failed initial query shows no dialog and just leaves an
                    // empty grid.
                    EntrustInfos = new ObservableCollection<MarginEntrustQryResponse>();
                }
                else
                {
                    FilterEntrustInfo(OnlyShowCanCancel);
                }
            }
        }
        /// <summary>
        /// [显示撤单]
        /// </summary>
        public bool OnlyShowCanCancel { get => GetValue<bool>(() => OnlyShowCanCancel); set => SetValue(() => OnlyShowCanCancel, value, () => FilterEntrustInfo(value)); }

        /// <summary>
        /// [全选]
        /// </summary>
        public bool IsSelectedAll { get => GetValue<bool>(() => IsSelectedAll); set => SetValue(() => IsSelectedAll, value, () => { foreach (var i in EntrustInfos) { if (i.CanCancel) i.IsChecked = value; } }); }

        /// <summary>
        /// 修改委托事件参数
        /// </summary>
        public override void UpdateParam(object param)
        {
            // Only a bool changes whether editing is offered; any other parameter type is ignored.
            if (param is bool) IsShowChangeEntrust = (bool)param;
        }

        /// <summary>
        /// 撤单委托
        /// </summary>
        public AsyncCommand<MarginEntrustQryResponse> WithdrawEntrustCommand
        {
            // Each read of a command property returns a new command instance.
            get { return new AsyncCommand<MarginEntrustQryResponse>(WithdrawEntrust); }
        }
        /// <summary>
        /// 代码撤单委托
        /// </summary>
        public ICommand WithdrawCodeCommand
        {
            get { return new AsyncCommand<MarginEntrustQryResponse>(WithdrawCode); }
        }
        /// <summary>
        /// 撤买委托
        /// </summary>
        public ICommand WithdrawBuyCommand
        {
            get { return new AsyncCommand(WithdrawBuy); }
        }
        /// <summary>
        /// 撤卖委托
        /// </summary>
        public AsyncCommand WithdrawSellCommand
        {
            get { return new AsyncCommand(WithdrawSell); }
        }
        /// <summary>
        /// 撤最近委托
        /// </summary>
        public AsyncCommand WithdrawLastCommand
        {
            get { return new AsyncCommand(OnWithdrawLast); }
        }
        /// <summary>
        /// 全部撤单委托
        /// </summary>
        public AsyncCommand WithdrawAllCommand
        {
            get { return new AsyncCommand(OnWithdrawAll); }
        }
        /// <summary>
        /// 撤选中委托
        /// </summary>
        public AsyncCommand WithdrawCheckedCommand
        {
            get { return new AsyncCommand(OnWithdrawChecked); }
        }
        /// <summary>
        /// 改单委托
        /// </summary>
        public DelegateCommand<MarginEntrustQryResponse> ChangeEntrustCommand
        {
            get { return new DelegateCommand<MarginEntrustQryResponse>(ChangeEntrust); }
        }
        /// <summary>
        /// [是否显示改单]
        /// </summary>
        public bool IsShowChangeEntrust { get => GetValue<bool>(() => IsShowChangeEntrust); set => SetValue(() => IsShowChangeEntrust, value); }
        /// <summary>
        /// 撤全部
        /// </summary>
        /// <returns></returns>
        protected async Task OnWithdrawAll()
        {
            // When the confirm setting is on, anything but Yes cancels the whole action.
            if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM) && Bribebex.WPF.Core.MessageBox.Confirm("确认撤全部吗?", "确认") !=
                MessageBoxResult.Yes)
            {
                return;
            }
            // The same pattern is used by every batch path: select targets under the lock, then
            // clear their check marks so they don't stay ticked after the request.
            lock (entrustLocker)
            {
                filteredEntrustInfos = EntrustInfos.Where(e => e.CanCancel).ToList();
                filteredEntrustInfos.ForEach(x => x.IsChecked = false);
            }
            // The list is built only from cancellable orders, so an empty result means nothing
            // needs a request and the server is never called.
            if (filteredEntrustInfos.Count == 0)
            {
                Bribebex.WPF.Core.MessageBox.Info("没有可撤的委托", "成功");
                return;
            }
            await WithdrawBatch(filteredEntrustInfos);
        }
        /// <summary>
        /// 撤最近委托
        /// </summary>
        /// <returns></returns>
        protected async Task OnWithdrawLast()
        {
            MarginEntrustQryResponse entrustInfo;
            lock (entrustLocker)
            {
                // Takes the newest order by EntrustTime among all rows, cancellable or not. For
                // rows at 09:31 (filled) and 09:30 (open), it picks 09:31 and reports it as not
                // cancellable; it does not fall back to the 09:30 row.
                entrustInfo = EntrustInfos.OrderByDescending(e => e.EntrustTime).FirstOrDefault();
                // Unchecks the currently selected row, not the order being cancelled.
                if (this.EntrustInfo != null)
                {
                    this.EntrustInfo.IsChecked = false;
                }
            }
            if (entrustInfo == null)
            {
                Bribebex.WPF.Core.MessageBox.Info("没有可撤委托", "成功");
                return;
            }
            if (!entrustInfo.CanCancel)
            {
                Bribebex.WPF.Core.MessageBox.Info($"委托号{GetEntrustNoView(entrustInfo.EntrustNo)}不可撤", "成功");
                return;
            }
            if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM) && Bribebex.WPF.Core.MessageBox.Confirm($"确认撤单委托号{GetEntrustNoView(entrustInfo.EntrustNo)}吗?", "确认撤单") !=
                MessageBoxResult.Yes)
            {
                return;
            }
            // A single order still goes through WithdrawBatch, so it gets the batch success count
            // and the same success message.
            var filterInfo = new List<MarginEntrustQryResponse>();
            filterInfo.Add(entrustInfo);
            await WithdrawBatch(filterInfo);
        }
        /// <summary>
        /// 批量撤选中
        /// </summary>
        /// <returns></returns>
        protected async Task OnWithdrawChecked()
        {
            if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM) && Bribebex.WPF.Core.MessageBox.Confirm("确认撤单么?", "确认") !=
                MessageBoxResult.Yes)
            {
                return;
            }
            lock (entrustLocker)
            {
                // Only rows that are both checked and cancellable are sent; checked rows that can
                // no longer be cancelled are dropped.
                filteredEntrustInfos = EntrustInfos.Where(e => e.CanCancel && e.IsChecked).ToList();
                filteredEntrustInfos.ForEach(x => x.IsChecked = false);
            }
            if (filteredEntrustInfos.Count == 0)
            {
                Bribebex.WPF.Core.MessageBox.Info("没有可撤的委托", "成功");
                return;
            }
            await WithdrawBatch(filteredEntrustInfos);
        }

        /// <summary>
        /// 撤买委托
        /// </summary>
        /// <returns></returns>
        private async Task WithdrawBuy()
        {
            if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM) && Bribebex.WPF.Core.MessageBox.Confirm("确认撤买么?", "确认") !=
                MessageBoxResult.Yes)
            {
                return;
            }
            lock (entrustLocker)
            {
                // Keeps cancellable orders whose EntrustBS is the char '1'.
                filteredEntrustInfos = EntrustInfos.Where(e => e.CanCancel && e.EntrustBS == '1').ToList();
                filteredEntrustInfos.ForEach(x => x.IsChecked = false);
            }
            if (filteredEntrustInfos.Count == 0)
            {
                Bribebex.WPF.Core.MessageBox.Info("没有可撤的委托", "成功");
                return;
            }
            await WithdrawBatch(filteredEntrustInfos);
        }
        /// <summary>
        /// 撤卖委托
        /// </summary>
        /// <returns></returns>
        private async Task WithdrawSell()
        {
            if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM) && Bribebex.WPF.Core.MessageBox.Confirm("确认撤卖么?", "确认") !=
                MessageBoxResult.Yes)
            {
                return;
            }
            lock (entrustLocker)
            {
                // Keeps cancellable orders whose EntrustBS is the char '2'.
                filteredEntrustInfos = EntrustInfos.Where(e => e.CanCancel && e.EntrustBS == '2').ToList();
                filteredEntrustInfos.ForEach(x => x.IsChecked = false);
            }
            if (filteredEntrustInfos.Count == 0)
            {
                Bribebex.WPF.Core.MessageBox.Info("没有可撤的委托", "成功");
                return;
            }
            await WithdrawBatch(filteredEntrustInfos);
        }
        /// <summary>
        /// 撤单单个委托
        /// </summary>
        /// <param name="entrustInfo"></param>
        private async Task<Reply> WithdrawCompany(MarginEntrustQryResponse entrustInfo)
        {
            // Copies the fields the cancel request needs from the order and takes AssetProp from
            // the user; BatchWithdrawEntrust builds the same request for batches.
            var request = new MarginWithdrawRequest(CreUser)
            {
                EntrustNo = entrustInfo.EntrustNo,
                AssetProp = CreUser.AssetProp,
                ExchangeType = entrustInfo.ExchangeType,
                EntrustProp = entrustInfo.EntrustProp,
                EntrustType = entrustInfo.EntrustType,
                EntrustBS = entrustInfo.EntrustBS
            };
            // Sends one cancel through the company service resolved for this user instead of the
            // user's batch call.
            return await CompanyService.Instance.GetCompany(CreUser).MarginWithdraw(request);
        }
        /// <summary>
        /// 改单
        /// </summary>
        /// <param name="entrustInfo"></param>
        private void ChangeEntrust(MarginEntrustQryResponse entrustInfo)
        {
            if (entrustInfo == null)
            {
                return;
            }
            // Editing is allowed only on orders that could still be cancelled.
            if (!entrustInfo.CanCancel)
            {
                Bribebex.WPF.Core.MessageBox.Info($"委托号{GetEntrustNoView(entrustInfo.EntrustNo)}不可改", "成功");
                return;
            }
            // Editing is also limited to orders whose EntrustProp equals
            // Constant.DEAL_ENTRUST_PROP; other order types get an info message instead.
            if (entrustInfo.EntrustProp != Constant.DEAL_ENTRUST_PROP)
            {
                Bribebex.WPF.Core.MessageBox.Info($"委托号{GetEntrustNoView(entrustInfo.EntrustNo)}不是限价委托,不可改!", "成功");
                return;
            }

            var viewMode = new MarginChangeEntrustViewModel(entrustInfo);
            // The dialog is modal, so this method returns only after the edit window closes.
            WindowManager.ShowDialog(viewMode);
        }

        /// <summary>
        /// 筛选数据
        /// </summary>
        private void FilterEntrustInfo(bool isCanCancel)
        {
            // Reads the locally held orders through the inherited Filter; the list is rebuilt from
            // scratch each time.
            var entrustInfo = CreUser.TradeData.GetEntrustInfos(Filter);
            if (isCanCancel)
            {
                // FindAll returns a new list, so the cache returned by GetEntrustInfos is left
                // untouched.
                entrustInfo = entrustInfo.FindAll(e => e.CanCancel);
            }
            lock (entrustLocker)
            {
                // Assigns a new collection instead of changing the existing one, so bound views
                // get one property change rather than many item events.
                this.EntrustInfos = new ObservableCollection<MarginEntrustQryResponse>(entrustInfo);
            }
        }

        /// <summary>
        /// Routes shortcut keys from this window's group to the matching cancel action; unknown
        /// keys are ignored.
        /// </summary>
        private async void BatchWithdrawSuccess(string shortcut)
        {
            switch (shortcut)
            {
                case Constant.SHORTCUT_WITHDRAW_LAST:
                    await OnWithdrawLast();
                    break;
                case Constant.SHORTCUT_WITHDRAW_CODE:
                    // Code-based cancel uses the currently selected row's stock code; with no
                    // selection WithdrawCode does nothing.
                    await WithdrawCode(EntrustInfo);
                    break;
                case Constant.SHORTCUT_WITHDRAW_BUY:
                    await WithdrawBuy();
                    break;
                case Constant.SHORTCUT_WITHDRAW_SELL:
                    await WithdrawSell();
                    break;
                case Constant.SHORTCUT_WITHDRAW_ALL:
                    await OnWithdrawAll();
                    break;
                case Constant.SHORTCUT_WITHDRAW_CHECKED:
                    await OnWithdrawChecked();
                    break;
                case Constant.SHORTCUT_CHECKED_ENTRUST:
                    // Toggling goes through the IsSelectedAll setter, which checks or unchecks
                    // only cancellable rows.
                    IsSelectedAll = !IsSelectedAll;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 订阅事件注册
        /// </summary>
        private void Subscribe()
        {
            // Shortcuts are taken only when the message's GroupId matches this panel's GroupId, so
            // linked windows in other groups don't react.
            SubscribeMessage<ShortcutsMessage>(e => BatchWithdrawSuccess(e.ShortcutKey), e => e.GroupId == GroupId);
            // Order updates for this fund account don't refresh right away; they start the delay
            // timer.
            SubscribeMessage<MarginEntrustUpdateMessage>(e =>
            {
                // If the timer is already running, more updates within the same second are
                // absorbed into the pending refresh.
                if (!queryTimer.Enabled)
                {
                    queryTimer.Start();//触发委托回报时延迟刷新
                }
            }, e => CreUser != null && e.FundAccount == CreUser.FundAccount, ThreadOption.BackgroundThread);
            // Re-runs the initial query when an InitDataMessage arrives; the handler is invoked on
            // a background thread.
            SubscribeMessage<InitDataMessage>(async e => await OnHandleInit(), null, ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// Used as a Select projection, so it turns each order into a request without sending
        /// anything.
        /// </summary>
        private MarginWithdrawRequest BatchWithdrawEntrust(MarginEntrustQryResponse entrustInfo)
        {
            var request = new MarginWithdrawRequest(CreUser)
            {
                EntrustNo = entrustInfo.EntrustNo,
                AssetProp = CreUser.AssetProp,
                ExchangeType = entrustInfo.ExchangeType,
                EntrustProp = entrustInfo.EntrustProp,
                EntrustType = entrustInfo.EntrustType,
                EntrustBS = entrustInfo.EntrustBS
            };
            return request;
        }

        /// <summary>
        /// 批量撤单
        /// </summary>
        /// <param name="withdrawEntrustInfos"></param>
        /// <returns></returns>
        private async Task WithdrawBatch(List<MarginEntrustQryResponse> withdrawEntrustInfos)
        {
            // Builds one request per order in list order; an empty list is not sent here because
            // callers return early.
            var withdrawRequests = withdrawEntrustInfos.Select(BatchWithdrawEntrust).ToList();
            var response = await CreUser.BatchWithdraw(withdrawRequests);
            if (response.HasError)
            {
                Bribebex.WPF.Core.MessageBox.Error(response.ErrorInfo, "错误");
            }
            else
            {
                // Shows the server's SuccessNum, which can be lower than the number of orders
                // sent.
                Bribebex.WPF.Core.MessageBox.Success($"成功批量撤单{response.Response.SuccessNum}笔!", "成功");

                // The message carries every order that was submitted, not only those the server
                // reports as cancelled.
                var message = new WithdrawSuccessMessage()
                {
                    MarginWithdrawInfos = withdrawEntrustInfos,
                    GroupId = GroupId
                };
                EventAggregator.GetEvent<PubSubEvent<WithdrawSuccessMessage>>().Publish(message);
            }
        }
        /// <summary>
        /// 撤单委托
        /// </summary>
        /// <param name="entrustInfo"></param>
        /// <returns></returns>
        private async Task WithdrawEntrust(MarginEntrustQryResponse entrustInfo)
        {
            // A null or non-cancellable row is ignored silently, with no message.
            if (entrustInfo != null && entrustInfo.CanCancel)
            {
                if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM) && Bribebex.WPF.Core.MessageBox.Confirm($"确认撤单委托号{GetEntrustNoView(entrustInfo.EntrustNo)}吗?", "确认撤单") !=
                MessageBoxResult.Yes)
                {
                    return;
                }
                var withdrawResponse = await WithdrawCompany(entrustInfo);
                if (withdrawResponse.HasError)
                {
                    // Plays the failure or success sound before the dialog so the sound isn't held
                    // up by the modal box.
                    SettingService.LoadEntrustFailSound(true);
                    Bribebex.WPF.Core.MessageBox.Error(withdrawResponse.ErrorInfo, "错误");
                }
                else
                {
                    SettingService.LoadEntrustSuccessSound(true);
                    // The success dialog depends on its own setting; the sound and the published
                    // message happen regardless.
                    if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_SUCCESS))
                    {
                        Bribebex.WPF.Core.MessageBox.Success("撤销成功!", "成功");
                    }
                    // Wraps the single order in a list so subscribers handle single and batch
                    // cancels with the same message shape.
                    var message = new WithdrawSuccessMessage()
                    {
                        MarginWithdrawInfos = new List<MarginEntrustQryResponse>() { entrustInfo },
                        GroupId = this.GroupId
                    };
                    EventAggregator.GetEvent<PubSubEvent<WithdrawSuccessMessage>>().Publish(message);
                }
            }
        }
        /// <summary>
        /// 代码撤单
        /// </summary>
        /// <returns></returns>
        private async Task WithdrawCode(MarginEntrustQryResponse entrustInfo)
        {
            if (entrustInfo != null)
            {
                var code = entrustInfo.StockCode;
                if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM) && Bribebex.WPF.Core.MessageBox.Confirm($"确认撤单{code}吗?", "确认") !=
                MessageBoxResult.Yes)
                {
                    return;
                }
                lock (entrustLocker)
                {
                    // Matches every cancellable order with the same StockCode, not just the
                    // selected one.
                    filteredEntrustInfos = EntrustInfos.Where(e => e.StockCode == code && e.CanCancel).ToList();
                    filteredEntrustInfos.ForEach(x => x.IsChecked = false);
                }
                if (filteredEntrustInfos.Count == 0)
                {
                    Bribebex.WPF.Core.MessageBox.Info("没有可撤的委托", "成功");
                    return;
                }
                await WithdrawBatch(filteredEntrustInfos);
            }
        }

        /// <summary>
        /// 计时器器到期
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void QueryTimer_Elapsed(object source, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread; exceptions are logged here because otherwise they
            // would be lost.
            try
            {
                FilterEntrustInfo(OnlyShowCanCancel);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
            finally
            {
                // Stopping in finally makes the timer one-shot even after a failure, so the next
                // order update can start it again.
                queryTimer.Stop();
            }
        }
    }
}
