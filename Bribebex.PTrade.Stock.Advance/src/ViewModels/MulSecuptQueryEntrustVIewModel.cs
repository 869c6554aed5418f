/*
 * Shows the entrust records of one selected account, limited to a fixed set of entrust property
 * kinds, and lets the user withdraw a single entrust. Refresh queries through the company service
 * for the current account and caches the raw result in entrustInfos. UpdateEntrustToView then
 * rebuilds the bound EntrustInfos collection from that cache, sorted descending by EntrustNo and,
 * when OnlyShowCanCancel is set, reduced to cancelable entries. OnRefresh runs when the view
 * opens, when UpdateParam switches account, after a successful withdraw, on timing updates for the
 * current fund account and on init-data messages. Toggling OnlyShowCanCancel only re-filters the
 * cache and does not query again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

using System.Threading.Tasks;
using System.ComponentModel.Composition;


using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("MulSecuptQueryEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulSecuptQueryEntrustViewModel : MulAccountQueryBase, IQueryEntrustPlugin
    {
        /// <summary>
        /// Serialises rebuilds of EntrustInfos from entrustInfos. It does not guard the
        /// reassignment of entrustInfos in Refresh.
        /// </summary>
        private readonly object ObjectLock = new object();
        /// <summary>
        /// Holds the full result of the last query, before the can-cancel filter is applied.
        /// Refresh resets it to an empty list first, so a failed or empty query leaves nothing
        /// cached.
        /// </summary>
        public List<SecuprtEntrustQryResponse> entrustInfos = new List<SecuprtEntrustQryResponse>();

        /// <summary>
        /// 仅显示可撤单的委托单
        /// </summary>
        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            set
            {
                // Re-filters the cached list with the new flag value, so toggling it costs no new
                // query.
                SetValue(() => OnlyShowCanCancel, value, () =>
                {
                    UpdateEntrustToView(value);
                });
            }
        }
        /// <summary>
        /// 委托列表
        /// </summary>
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

        #region 命令
        public AsyncCommand QueryCommand
        {
            get
            {
                // The getter builds a new command object on every read.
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
                    if (entrustInfo == null)
                    {
                        MessageBox.Warn(Localize.EntrustNoIsNull, Localize.Tips);
                        return;
                    }

                    if (!entrustInfo.CanCancel)
                    {
                        MessageBox.Info(String.Format(Localize.SecuprtCannelNotAllow, GetEntrustNoView(entrustInfo.EntrustNo)), Localize.Remind);
                        return;
                    }

                    // Confirmation is asked only when the PTrade_WithdrawSetting setting is true.
                    // Any answer other than Yes abandons the withdraw before anything is sent.
                    if (SettingService.Read<bool>("PTrade_WithdrawSetting") && MessageBox.Confirm(String.Format(Localize.SecuprtCannelNotify, GetEntrustNoView(entrustInfo.EntrustNo)), Localize.ConfirmOperate) != MessageBoxResult.Yes)
                        return;

                    // The withdraw goes to the company of the account currently selected, not the
                    // one that placed the order. Nothing is sent when no account is selected.
                    if (CurrAccountInfo == null)
                        return;
                    // The withdraw is identified by EntrustNo together with EntrustProp and
                    // ExchangeType, all taken from the row passed to the command.
                    var reply = await CompanyService.Instance.GetCompany(CurrAccountInfo.SecuUser)
                                                      .SecuprtWithdraw(entrustInfo.EntrustNo, entrustInfo.EntrustProp, entrustInfo.ExchangeType);
                    if (reply.HasError)
                    {
                        SettingService.LoadEntrustFailSound(true);
                        MessageBox.Error(reply.ErrorInfo, Localize.Fail);
                    }
                    else
                    {
                        SettingService.LoadEntrustSuccessSound(true);
                        if (SettingService.Read<bool>("PTrade_WithdrawSuccessSetting"))
                            MessageBox.Success(Localize.EntrustWithDrawSuccess, Localize.OperatorSuccess);
                        // Only a successful withdraw reloads the list so the row shows its new
                        // state. After a failure the list is left as it was.
                        await this.OnRefresh();
                    }
                });
            }
        }

        #endregion

        public MulSecuptQueryEntrustViewModel()
            : base()
        {
            EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>();

            // The filter is handed to QuerySecuprtEntrust in Refresh and keeps only these six
            // property kinds. Each item is cast to EntrustQryResponse, so every item the query
            // checks must be of that type.
            this.Filter = o => ((EntrustQryResponse)o).EntrustProp == EnEntrustProp.IPO
                                || ((EntrustQryResponse)o).EntrustProp == EnEntrustProp.AllotConfirm
                                || ((EntrustQryResponse)o).EntrustProp == EnEntrustProp.DingGouCancel
                                || ((EntrustQryResponse)o).EntrustProp == EnEntrustProp.PlacingShares
                                || ((EntrustQryResponse)o).EntrustProp == EnEntrustProp.RightExer
                                || ((EntrustQryResponse)o).EntrustProp == EnEntrustProp.DingGouEntrust;
        }

        public override async void UpdateParam(object param)
        {
            // FirstOrDefault yields null when no account matches the parameter. Refresh then
            // returns early and the previously shown entrusts stay visible.
            CurrAccountInfo = AccountInfos.Where(e => e.Account == param.ToString()).FirstOrDefault();
            await OnRefresh();
        }

        public override async void OnOpened()
        {
            base.OnOpened();
            await OnRefresh();


            // Timing updates pass only when IsCurrentAccountUpdate approves them. Both handlers
            // run on the publisher's thread.
            this.SubscribeMessage<TimingUpdateMessage>(OnTimingUpdate, IsCurrentAccountUpdate, ThreadOption.PublisherThread);
            this.SubscribeMessage<InitDataMessage>(OnInitData, null, ThreadOption.PublisherThread);
        }

        /// <summary>
        /// 查询方法
        /// </summary>
        protected override async Task Refresh()
        {
            if (CurrAccountInfo == null)
                return;

            entrustInfos = new List<SecuprtEntrustQryResponse>();
            // QueryProp narrows the server-side query, while Filter selects rows from the reply.
            var request = new SecuprtEntrustQryRequest(CurrAccountInfo.SecuUser) { EnEntrustProp = this.QueryProp };
            var reply = await CompanyService.Instance.GetCompany(CurrAccountInfo.SecuUser).QuerySecuprtEntrust(this.Filter, request);
            // An error and an empty result both take the else branch. That branch shows the empty
            // list created above, clearing the view.
            if (!reply.HasError && reply.Result.Count > 0)
            {
                entrustInfos = reply.Result;
                UpdateEntrustToView(OnlyShowCanCancel);
            }
            else
            {
                this.EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>(entrustInfos);
            }
        }

        private void UpdateEntrustToView(bool isOnlyShowCanCancel = false)
        {
            lock (ObjectLock)
            {
                if (isOnlyShowCanCancel)
                {
                    // Sorts with IntComparer on EntrustNo in descending order. Only entries whose
                    // CanCancel is true are kept.
                    EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>(entrustInfos.Where((s) => s.CanCancel).OrderByDescending(s => s.EntrustNo, new IntComparer()));
                    return;
                }
                EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>(entrustInfos.OrderByDescending(s => s.EntrustNo, new IntComparer()));
            }
        }

        private async void OnTimingUpdate(TimingUpdateMessage a)
        {
            await OnRefresh();

        }

        private bool IsCurrentAccountUpdate(TimingUpdateMessage a)
        {
            // When no account is selected the comparison is against null. A message then matches
            // only if its FundAccount is also null.
            return a.FundAccount == CurrAccountInfo?.SecuUser.FundAccount;
        }

        /// <summary>
        /// Init-data messages are not filtered by account. Each one triggers a refresh for whatever
        /// account is current.
        /// </summary>
        private async void OnInitData(InitDataMessage a)
        {
            await OnRefresh();
        }
    }
}
