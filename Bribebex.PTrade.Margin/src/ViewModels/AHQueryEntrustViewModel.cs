/*
 * Loads the current user's margin A/H stock entrust records and shows them sorted descending by
 * entrust number, with a command to cancel one of them. Refresh fetches the records into the
 * entrustInfos list, then InitQueryResult rebuilds the bound EntrustInfos collection from that
 * list, keeping only cancellable rows when OnlyShowCanCancel is set. OnOpened subscribes to timing
 * updates for this fund account and to InitDataMessage, and each of these triggers OnRefresh on
 * the UI thread; it then runs one refresh. Toggling OnlyShowCanCancel re-filters the cached list
 * without querying again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [Export("AHQueryEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AHQueryEntrustViewModel : QueryPlugin, IQueryEntrustPlugin
    {
        /// <summary>
        /// Serializes InitQueryResult, so a filter toggle and a refresh cannot both rebuild
        /// EntrustInfos at the same moment.
        /// </summary>
        private object thisLock = new object();

        /// <summary>
        /// Holds the unfiltered result of the last fetch; EntrustInfos is a filtered, sorted copy
        /// rebuilt from it.
        /// </summary>
        public List<SecuprtEntrustQryResponse> entrustInfos;

        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            // The change callback re-filters the cached list with the new value and makes no
            // server query.
            set { SetValue(() => OnlyShowCanCancel, value, () => { InitQueryResult(value); }); }
        }

        public AHQueryEntrustViewModel() : base()
        {
            // Both lists start empty so that InitQueryResult and the bindings work before the
            // first fetch.
            entrustInfos = new List<SecuprtEntrustQryResponse>();
            this.EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>();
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

        public AsyncCommand QueryCommand
        {
            get
            {
                // A new command object is created each time this property is read.
                return new AsyncCommand(async () =>
                {
                    await Refresh();
                });
            }
        }

        public AsyncCommand<SecuprtEntrustQryResponse> WithdrawCommand
        {
            get
            {
                return new AsyncCommand<SecuprtEntrustQryResponse>(async a =>
                {
                    // Checks run in this order: a null selection warns, a non-cancellable record
                    // only shows a notice, and, when IsConfirmWhenCancelOrder is set, any answer
                    // other than Yes aborts before a request is sent.
                    if (a == null)
                    {
                        MessageBox.Warn("请选择撤单记录", "提示");
                        return;
                    }
                    if (!a.CanCancel)
                    {
                        MessageBox.Info(string.Format("合同编号：{0}，不可撤", GetEntrustNoView(a.EntrustNo)), "撤单");
                        return;
                    }
                    if (SettingService.Read<bool>("IsConfirmWhenCancelOrder") &&
                        MessageBox.Confirm(string.Format(@"合同编号：{0}，是否确认撤单？", GetEntrustNoView(a.EntrustNo)), "撤单确认") != MessageBoxResult.Yes)
                    {
                        return;
                    }
                    // A failed withdrawal plays the failure sound and shows ErrorInfo. A
                    // successful one plays the success sound and shows a message only if
                    // IsShowCancelSuccessWindow is set. The list is not reloaded here.
                    var result = await WithdrawAsync(a);
                    if (result.HasError)
                    {
                        SettingService.LoadEntrustFailSound(true);
                        MessageBox.Error(result.ErrorInfo, "撤单失败");
                        return;
                    }
                    SettingService.LoadEntrustSuccessSound(true);
                    if (SettingService.Read<bool>("IsShowCancelSuccessWindow"))
                    {
                        MessageBox.Success(@"撤单成功", "提示");
                    }
                });
            }
        }

        private async Task<Reply<SecuprtWithdrawResponse>> WithdrawAsync(SecuprtEntrustQryResponse entrustInfo)
        {
            // The withdraw request copies the entrust number, entrust property and exchange type
            // from the selected record.
            var req = new SecuprtWithdrawRequest(CreUser)
            {
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = entrustInfo.EntrustProp,
                ExchangeType = entrustInfo.ExchangeType
            };
            return await CreUser.Api.SecuprtWithdraw(req);
        }

        public override async void OnOpened()
        {
            SubMessage();
            // Because the method is async void, exceptions from OnRefresh do not reach the caller.
            await OnRefresh();
        }

        void SubMessage()
        {
            this.EventAggregator
                .GetEvent<PubSubEvent<TimingUpdateMessage>>()
                .Subscribe(async a => { await OnRefresh(); }, p => p.FundAccount == CreUser.FundAccount, ThreadOption.UIThread);
            this.SubscribeMessage<InitDataMessage>(async a =>
            {
                await OnRefresh();
            }, null, ThreadOption.UIThread);
        }

        protected override async Task Refresh()
        {
            // Replaces the cached list with the fresh result, then reapplies the current
            // OnlyShowCanCancel filter.
            entrustInfos = await CompanyService.Instance.GetCompany(CreUser).GetMarginAHStockEntrustInfos(Filter, "1");
            InitQueryResult(OnlyShowCanCancel);
        }

        /// <summary>
        /// 设定考虑撤单
        /// </summary>
        private void InitQueryResult(bool a = false)
        {
            lock (thisLock)
            {

                // For example, from the records 5 (cancellable), 7 (not cancellable) and 9
                // (cancellable), true keeps 5 and 9, while false keeps all three; both branches
                // then sort by EntrustNo descending using IntComparer.
                if (a)
                {
                    // Assigns a new collection instead of editing the existing one, so a single
                    // property change replaces the whole list.
                    this.EntrustInfos = new System.Collections.ObjectModel.ObservableCollection<SecuprtEntrustQryResponse>(
                        entrustInfos.Where(s => s.CanCancel).OrderByDescending(s => s.EntrustNo, new IntComparer()));
                }
                else
                {
                    this.EntrustInfos = new System.Collections.ObjectModel.ObservableCollection<SecuprtEntrustQryResponse>
                        (entrustInfos.OrderByDescending(s => s.EntrustNo, new IntComparer()));
                }
            }            
        }
    }
}
