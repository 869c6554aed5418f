/*
 * Loads, filters and lists a stock account's entrust records, and withdraws one of them. Refresh
 * queries the company service into a raw list, and ApplyFilter rebuilds the bound EntrustInfos
 * collection from that list, keeping all rows or only cancellable ones. A successful withdraw, a
 * timing message for the same fund account, or an init-data message each trigger another refresh.
 * OnOpened does the first load before it subscribes to those messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// Non-shared creation policy means each import of this plugin gets its own instance and its
    /// own entrust list.
    /// </summary>
    [Export("AHStockQueryEntrustViewModel", typeof (IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AHStockQueryEntrustViewModel : QueryPlugin, IQueryEntrustPlugin
    {
        /// <summary>
        /// Serializes ApplyFilter, which can run from the UI-side property setter and from
        /// refreshes started by background-thread messages.
        /// </summary>
        private readonly object _lockObject = new object();

        /// <summary>
        /// Holds the unfiltered rows from the latest query; ApplyFilter reads only from this list.
        /// </summary>
        public List<SecuprtEntrustQryResponse> entrustInfos = new List<SecuprtEntrustQryResponse>();

        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            // Changing the flag re-filters the cached rows at once, without querying again.
            set { SetValue(() => OnlyShowCanCancel, value, () => ApplyFilter(value)); }
        }

        public ObservableCollection<SecuprtEntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        public SecuprtEntrustQryResponse EntrustInfo
        {
            get { return GetValue(() => EntrustInfo); }
            set { SetValue(() => EntrustInfo, value); }
        }

        public AHStockQueryEntrustViewModel()
        {
            EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>();
        }

        public AsyncCommand QueryCommand
        {
            get
            {
                // A new command is built on every get, so the command keeps no state between uses.
                return new AsyncCommand(async () =>
                {
                    await OnRefresh();
                });
            }
        }

        public AsyncCommand<SecuprtEntrustQryResponse> WithdrawCommand
        {
            get
            {
                return new AsyncCommand<SecuprtEntrustQryResponse>(async entrustInfo =>
                {
                    // A null row means nothing is selected; the user is warned and no request is
                    // sent.
                    if (entrustInfo == null)
                    {
                        MessageBox.Warn("请先选择一行委托信息！", "提示");
                        return;
                    }

                    if (!entrustInfo.CanCancel)
                    {
                        MessageBox.Info(string.Format("委托序号：{0}不能撤单", GetEntrustNoView(entrustInfo.EntrustNo)), "提示");
                        return;
                    }

                    // The confirmation prompt appears only when the EnquiryCancel setting is true;
                    // otherwise the withdraw is sent directly.
                    if (SettingService.Read<bool>("EnquiryCancel"))
                    {
                        if (MessageBox.Confirm(string.Format("确认要对证券委托：{0}撤单吗？", GetEntrustNoView(entrustInfo.EntrustNo)), "撤单") != MessageBoxResult.Yes)
                        {
                            return;
                        }
                    }

                    // The withdraw uses the row's EntrustNo, EntrustProp and ExchangeType as sent
                    // by the query.
                    Reply result = await CompanyService.Instance.GetCompany(SecuUser).SecuprtWithdraw(entrustInfo.EntrustNo, entrustInfo.EntrustProp, entrustInfo.ExchangeType);
                    if (result.HasError)
                    {
                        SettingService.LoadEntrustFailSound(true);
                        MessageBox.Error(result.ErrorInfo, "查询委托-查询");
                        return;
                    }

                    SettingService.LoadEntrustSuccessSound(true);
                    if (SettingService.Read<bool>("EnquiryCancelAlert"))
                    {
                        MessageBox.Success("撤单成功！", "提示");
                    }

                    // Reloads after a successful withdraw so the row's new state and CanCancel
                    // show up.
                    await OnRefresh();
                });
            }
        }

        public override async void OnOpened()
        {
            await OnRefresh();
            // Timing messages pass IsCurrentAccount first, so updates for other fund accounts are
            // ignored.
            SubscribeMessage<TimingUpdateMessage>(OnTimingUpdate, IsCurrentAccount, ThreadOption.BackgroundThread);
            SubscribeMessage<InitDataMessage>(OnInitData, null, ThreadOption.BackgroundThread);
        }

        protected override async Task Refresh()
        {
            // Resetting first means a failed or empty query leaves an empty list rather than stale
            // rows.
            this.entrustInfos = new List<SecuprtEntrustQryResponse>();
            SecuprtEntrustQryRequest request = new SecuprtEntrustQryRequest(SecuUser)
            {
                EnEntrustProp = this.QueryProp,
            };
            Reply<SecuprtEntrustQryResponse> result = await CompanyService.Instance.GetCompany(SecuUser).QuerySecuprtEntrust(Filter, request);
            // When there is an error or zero rows, the else branch binds the empty list, without
            // locking and without applying the filter.
            if (!result.HasError && result.Result.Count > 0)
            {
                this.entrustInfos = result.Result;
                ApplyFilter(OnlyShowCanCancel);
            }
            else
            {
                EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>(this.entrustInfos);
            }
        }

        private void ApplyFilter(bool onlyCanCancel = false)
        {
            lock (_lockObject)
            {
                if (onlyCanCancel)
                {
                    // Keeps only CanCancel rows and orders them descending by EntrustNo using
                    // IntComparer.
                    EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>(this.entrustInfos.Where((SecuprtEntrustQryResponse s) => s.CanCancel).OrderByDescending((SecuprtEntrustQryResponse s) => s.EntrustNo, new IntComparer()).ToList());
                    return;
                }
                // With the flag off, every cached row is shown, with the same descending EntrustNo
                // order.
                EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>(this.entrustInfos.OrderByDescending((SecuprtEntrustQryResponse s) => s.EntrustNo, new IntComparer()).ToList());
            }
        }

        private async void OnTimingUpdate(TimingUpdateMessage message)
        {
            await OnRefresh();
        }

        private bool IsCurrentAccount(TimingUpdateMessage message)
        {
            // Compares by FundAccount only, so any message for this user's fund account passes the
            // filter.
            return message.FundAccount == SecuUser.FundAccount;
        }

        /// <summary>
        /// Any init-data message causes a reload, because no filter is given when subscribing.
        /// </summary>
        private async void OnInitData(InitDataMessage message)
        {
            await OnRefresh();
        }
    }
}
