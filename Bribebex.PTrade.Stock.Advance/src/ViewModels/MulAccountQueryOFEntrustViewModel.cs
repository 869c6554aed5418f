/*
 * View model for a multi-account query of off-exchange fund orders. Refresh queries either the
 * selected account or every account in AccountInfos, stores the merged rows in a locked snapshot,
 * and AdjustEntrustInfos rebuilds the bound list from that snapshot, filtered and sorted.
 * Refreshes come from account selection and from timing messages for known accounts, which run on
 * a background thread between OnOpened and OnClosed. WithdrawCommand cancels one row through the
 * session of the account that owns it, picking the fund or the securities withdraw call by the
 * row's EntrustProp.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;



namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 场外基金委托查询
    /// </summary>
    public class MulAccountQueryOFEntrustViewModel : QueryPlugin
    {
        #region 属性
        private readonly object _lock = new object();
        /// <summary>
        /// Last full query result, before the cancelable filter; AdjustEntrustInfos reads it and
        /// Refresh replaces it, both under _lock.
        /// </summary>
        private List<EntrustQryResponse> tempEntrustInfos = new List<EntrustQryResponse>();

        /// <summary>
        /// 委托数据列表
        /// </summary>
        public ObservableCollection<EntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        /// <summary>
        /// 当前委托数据
        /// </summary>
        public EntrustQryResponse EntrustInfo
        {
            get { return GetValue(() => EntrustInfo); }
            set { SetValue(() => EntrustInfo, value); }
        }

       

        /// <summary>
        /// 是否显示可撤委托
        /// </summary>
        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            // Toggling the flag re-filters the cached snapshot without sending a new query.
            set { SetValue(() => OnlyShowCanCancel, value, () => AdjustEntrustInfos(value)); }
        }

        /// <summary>
        /// Set while a query runs; a refresh asked for during that time returns at once and is not
        /// queued.
        /// </summary>
        private bool isQuery;

        /// <summary>
        /// 是否显示分组列
        /// </summary>
        public bool IsShowGroup
        {
            get { return GetValue(() => IsShowGroup); }
            set { SetValue(() => IsShowGroup, value); }
        }
        /// <summary>
        /// 资金账号列表
        /// </summary>
        public List<MulAccountInfo> AccountInfos
        {
            get { return GetValue(() => AccountInfos); }
            set { SetValue(() => AccountInfos, value); }
        }

        /// <summary>
        /// 当前选择账户
        /// </summary>
        public MulAccountInfo CurrAccount
        {
            get { return GetValue(() => CurrAccount); }
            set
            {
                SetValue(() => CurrAccount, value, async () =>
                {
                    // The "全部" entry switches to the all-accounts path in Refresh; any other
                    // account shows one account's orders.
                    if (value.Account == "全部")
                    {
                        // IsShowGroup is set before the refresh because Refresh branches on it to
                        // choose between one account and all accounts.
                        IsShowGroup = true;
                    }
                    else
                    {
                        IsShowGroup = false;
                    }
                    await OnRefresh();
                });
            }
        }

        #endregion

        #region 构造
        public MulAccountQueryOFEntrustViewModel()
        {
            EntrustInfos = new ObservableCollection<EntrustQryResponse>();
            // Grouped mode is the default, so until a single account is chosen Refresh queries
            // every entry in AccountInfos.
            this.IsShowGroup = true;
        }

        #endregion

        #region 重写
        /// <summary>
        /// 窗口打开
        /// </summary>
        public override void OnOpened()
        {
            // Each open adds the timing subscription again, and OnClosed removes it.
            SubscribeEvents();
        }

        /// <summary>
        /// 窗口关闭: the timing subscription is removed and added again by the next open.
        /// </summary>
        public override void OnClosed()
        {
            base.OnClosed();
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Unsubscribe(TimingUpdateMessageSubscriber);
        }

        /// <summary>
        /// 刷新委托
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {
            if (isQuery) return;
            if (AccountInfos == null && CurrAccount == null) return;
            // The selection is captured before any await, so changing CurrAccount during the query
            // does not switch accounts partway through it.
            var selectAccount = CurrAccount;
            isQuery = true;
            try
            {
            // Results are collected in a local buffer, so the list shown stays the previous
            // snapshot until AdjustEntrustInfos swaps in the new one.
            var buffer = new List<EntrustQryResponse>();
            if (!IsShowGroup)
            {
                var reply = await selectAccount.SecuUser.TradeData.QueryEntrustInfo();
                // Each account's company supplies its own filter, and the filter is passed
                // together with the request to the same company's QuerySecuSecuprtCombEntrust.
                Predicate<object> filter = CompanyService.Instance.GetCompany(selectAccount.SecuUser).GetMulAccountOpenFundEntrustQueryFilter();
                SecuprtEntrustQryRequest request = new SecuprtEntrustQryRequest(selectAccount.SecuUser)
                {
                    EnEntrustProp = "2",
                };
                var list = await CompanyService.Instance.GetCompany(selectAccount.SecuUser).QuerySecuSecuprtCombEntrust(filter, request);
                // The single-account path replaces the buffer with the returned list instead of
                // appending to the new one.
                buffer = list;
            }
            else
            {
                // Accounts are queried one after another; if any query throws, the loop stops
                // before the snapshot is swapped, and the previous rows stay shown.
                foreach (var selectedAccount in AccountInfos)
                {
                    var reply = await selectedAccount.SecuUser.TradeData.QueryEntrustInfo();
                    Predicate<object> filter = CompanyService.Instance.GetCompany(selectedAccount.SecuUser).GetMulAccountOpenFundEntrustQueryFilter();
                    SecuprtEntrustQryRequest request = new SecuprtEntrustQryRequest(selectedAccount.SecuUser)
                    {
                        EnEntrustProp = "2",
                    };
                    var list = await CompanyService.Instance.GetCompany(selectedAccount.SecuUser).QuerySecuSecuprtCombEntrust(filter, request);
                    // Empty results are skipped; the rows from every other account are still kept.
                    if (list.Count > 0)
                    {
                        buffer.AddRange(list);
                    }
                }
            }
            // The swap happens under the same lock AdjustEntrustInfos takes, so a filter toggle
            // reads either the whole old list or the whole new one.
            lock (_lock) tempEntrustInfos = buffer;
            // The current cancelable filter is applied again to the new snapshot.
            AdjustEntrustInfos(OnlyShowCanCancel);
            }
            finally
            {
            // Reset even when a query above throws, so later refreshes still run.
            isQuery = false;
            }
        }

        #endregion

        #region 命令
        /// <summary>
        /// The getter builds a new command on every read; the row to cancel comes in as the command
        /// parameter, and null does nothing.
        /// </summary>
        public AsyncCommand<EntrustQryResponse> WithdrawCommand
        {
            get { return new AsyncCommand<EntrustQryResponse>(async (entrustInfo) => {
                if (entrustInfo != null)
                {
                    // A row that can no longer be cancelled only shows a notice with its entrust
                    // number; no request is sent.
                    if (entrustInfo.CanCancel == false)
                    {
                        MessageBox.Info($"委托已成功,无需撤单 {GetEntrustNoView(entrustInfo.EntrustNo)}", "操作提示");
                    }
                    else
                    {
			            //询问
			            if (SettingService.Read<bool>("IS_WITHDRAW_CONFIRM"))
			            {
				            // A confirmation is asked only when the IS_WITHDRAW_CONFIRM setting is
				            // true, and any answer other than Yes stops here.
				            if(MessageBox.Confirm($"【{entrustInfo.FundAccount}】是否撤销此委托：{GetEntrustNoView(entrustInfo.EntrustNo)}", "撤单")!= MessageBoxResult.Yes) return;
			            }
			
			            //业务逻辑
                        var s = AccountInfos.Where(e => e.Account == entrustInfo.FundAccount).FirstOrDefault().SecuUser;
                        Reply reply = new Reply();
                        // The session used is the SecuUser whose Account equals the row's
                        // FundAccount; EntrustProp "h" goes to WithdrawFund, and any other value
                        // goes to WithdrawSecu.
                        if (entrustInfo.EntrustProp == "h")
                        {
                             reply = await WithdrawFund(entrustInfo,s);
                        }
                        else
                        {
                            reply = await WithdrawSecu(entrustInfo, s);
                        }
                        // Failure plays the fail sound and shows ErrorInfo. Success plays the
                        // success sound and shows a message only if IS_SHOW_ORDER_SUCCESS is set.
                        // The list itself is not refreshed here.
                        if (reply.HasError)
                        {
                            SettingService.LoadEntrustFailSound(true);
                            MessageBox.Error(reply.ErrorInfo, "操作失败");
                        }
                        else
                        {
                            SettingService.LoadEntrustSuccessSound(true);
                            if (SettingService.Read<bool>("IS_SHOW_ORDER_SUCCESS"))
                            {
                                MessageBox.Success($"委托撤单消息发送成功!", "系统提示");
                            }
                        }
                    }
                }
            }); }
        }

        #endregion

        #region 内部方法
        /// <summary>
        /// 订阅事件
        /// </summary>
        private void SubscribeEvents()
        {
            // IsFilter passes only messages whose FundAccount is one of the accounts in
            // AccountInfos, and the handler runs on a background thread.
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Subscribe(TimingUpdateMessageSubscriber, IsFilter, ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// Rebuilds EntrustInfos as a new collection from the snapshot instead of editing the bound
        /// one in place.
        /// </summary>
        private void AdjustEntrustInfos(bool isShowCancelAble = false)
        {
            lock (_lock)
            {
                if (isShowCancelAble)
                {
                    // Example: the snapshot holds row A with CanCancel true and row B with
                    // CanCancel false; only A is shown. With the flag off, both rows are shown,
                    // ordered by EntrustNo descending under IntComparer.
                    EntrustInfos = new ObservableCollection<EntrustQryResponse>(tempEntrustInfos
                        .Where(s => s.CanCancel)
                        .OrderByDescending(s => s.EntrustNo, new IntComparer()));
                    return;
                }
                else
                {
                    EntrustInfos = new ObservableCollection<EntrustQryResponse>(tempEntrustInfos.OrderByDescending(s => s.EntrustNo, new IntComparer()));
                }
            }
        }

        /// <summary>
        /// 场内基金撤单
        /// </summary>
        /// <param name="entrustInfo"></param>
        /// <returns></returns>
        private async Task<Reply> WithdrawSecu(EntrustQryResponse entrustInfo,SecuUser secuUser)
        {
            // The securities withdraw call goes through secuUser.Api and sends the row's
            // EntrustNo, EntrustProp and ExchangeType unchanged.
            var reply = await secuUser.Api.SecuprtWithdraw(new SecuprtWithdrawRequest(secuUser)
            {
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = entrustInfo.EntrustProp,
                ExchangeType = entrustInfo.ExchangeType
            });
            return reply;
        }

        /// <summary>
        /// 场外基金撤单
        /// </summary>
        /// <param name="entrustInfo"></param>
        /// <returns></returns>
        private async Task<Reply> WithdrawFund(EntrustQryResponse entrustInfo, SecuUser secuUser)
        {
            // Same three fields as WithdrawSecu, but sent through
            // secuUser.SecuApiService.Withdraw.
            var reply = await secuUser.SecuApiService.Withdraw(new WithdrawRequest(secuUser)
            {
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = entrustInfo.EntrustProp,
                ExchangeType = entrustInfo.ExchangeType
            });
            return reply;
        }

        /// <summary>
        /// 界面通知
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        private async void TimingUpdateMessageSubscriber(TimingUpdateMessage m)
         => await Refresh();


        /// <summary>
        /// 判空
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        private bool IsFilter(TimingUpdateMessage m)
       => AccountInfos.Select(s => s.Account).Contains(m.FundAccount);

        #endregion
    }
}
