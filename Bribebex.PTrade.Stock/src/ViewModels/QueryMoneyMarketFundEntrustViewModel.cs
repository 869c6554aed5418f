/*
 * Lists a user's money market fund orders in a grid and lets the user cancel them. Refresh queries
 * the orders, keeps the raw result, and rebuilds the bound collection sorted by entrust number in
 * descending order. When OnlyShowCanCancel is on, rows with a final status are left out. Opening
 * the view loads the list once, then subscribes to timing and init-data messages that reload it on
 * a background thread. Cancelling checks the row, may ask for confirmation, sends the withdrawal,
 * then plays a sound and reports the result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Stock.ViewModels
{
    [Export("QueryMoneyMarketFundEntrustViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryMoneyMarketFundEntrustViewModel : QueryPlugin, IQueryEntrustPlugin
    {
        /// <summary>
        /// Guards each grid rebuild, which can start from the property setter or from a refresh
        /// triggered by a background message.
        /// </summary>
        private readonly object _lock;
        /// <summary>Statuses that end an order (the trade API's list of statuses that can no longer be cancelled).</summary>
        private static readonly List<string> SpecialStatus = EntrustStatusConfig.CannotCancelStatus;
        /// <summary>
        /// Raw query result; EntrustInfos is always rebuilt from this list, so toggling the filter
        /// needs no new query.
        /// </summary>
        public List<SecuprtEntrustQryResponse> entrustInfos;
        public ObservableCollection<SecuprtEntrustQryResponse> EntrustInfos
        {
            get => GetValue(() => EntrustInfos);
            set => SetValue(() => EntrustInfos, value);
        }
        public SecuprtEntrustQryResponse EntrustInfo
        {
            get => GetValue(() => EntrustInfo);
            set => SetValue(() => EntrustInfo, value);
        }
        public bool OnlyShowCanCancel
        {
            get => GetValue(() => OnlyShowCanCancel);
            // The callback rebuilds the grid using the newly set value.
            set => SetValue(() => OnlyShowCanCancel, value, () => UpdateEntrustInfoGrid(value));
        }

        public QueryMoneyMarketFundEntrustViewModel()
        {
            _lock = new object();
            entrustInfos = new List<SecuprtEntrustQryResponse>();
            EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>();
        }

        public override async void OnOpened()
        {
            await OnRefresh();
            // Timing messages are handled only when their fund account matches the current user's.
            SubscribeMessage<TimingUpdateMessage>(OnTimingUpdateMessage, m => m.FundAccount == SecuUser.FundAccount, ThreadOption.BackgroundThread);
            SubscribeMessage<InitDataMessage>(OnInitDataMessageReceived, null, ThreadOption.BackgroundThread);
        }

        protected override async Task Refresh()
        {
            // Reset first so that a failed or empty query binds an empty grid instead of stale
            // rows.
            entrustInfos = new List<SecuprtEntrustQryResponse>();
            // Restricts the query to two entrust props, joined from their enum character values
            // into one string.
            var qry = new SecuprtEntrustQryRequest(SecuUser)
            {
                EnEntrustProp = $"{(char)EntrustProp.IPO}{(char)EntrustProp.APO}"
            };
            var result = await CompanyService.Instance.GetCompany(SecuUser).QuerySecuprtEntrust(Filter, qry);
            if (!result.HasError && result.Result.Count > 0)
            {
                entrustInfos = result.Result;
                UpdateEntrustInfoGrid(OnlyShowCanCancel);
            }
            else
            {
                // Reached on an error or zero rows; entrustInfos is still the empty list, so the
                // grid is cleared.
                EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>(entrustInfos);
            }
        }

        /// <summary>
        /// A new command object is created on each read of this property.
        /// </summary>
        public AsyncCommand<SecuprtEntrustQryResponse> WithdrawCommand => new AsyncCommand<SecuprtEntrustQryResponse>(WithDraw);

        /// <summary>
        /// The checks run in order: null is ignored, a non-cancellable order is reported, optional
        /// confirmation, then the withdrawal.
        /// </summary>
        private async Task WithDraw(SecuprtEntrustQryResponse entrustInfo)
        {
            if (entrustInfo == null)
                return;
            if (!entrustInfo.CanCancel)
            {
                MessageBox.Info($"委托号: {GetEntrustNoView(entrustInfo.EntrustNo)} 状态不可撤单", "提示");
                return;
            }
            if (SettingService.Read<bool>("ENABLE_PRE_CANCEL_ENTRUST"))
            {
                // Any answer other than Yes aborts the cancel.
                if (MessageBox.Confirm($"是否提交对 委托号: {GetEntrustNoView(entrustInfo.EntrustNo)} 的撤单申请", "撤单确认")
                    != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            var result = await MoneyMarketFundWithdraw(entrustInfo);
            if (result.HasError)
            {
                SettingService.LoadEntrustFailSound(true);
                MessageBox.Error(result.ErrorInfo, "撤单失败");
                return;
            }
            // On success the sound always plays, but the pop-up appears only if its setting is
            // enabled; the grid is not refreshed here.
            SettingService.LoadEntrustSuccessSound(true);
            if (SettingService.Read<bool>("ENABLE_ALERT_WHEN_CANCEL_ENTRUST_SUCCESSED"))
            {
                MessageBox.Success("撤单成功", "提示");
            }
        }

        private void UpdateEntrustInfoGrid(bool isOnlyShowCanCancel = false)
        {
            lock (_lock)
            {
                // Keeps rows whose status, as a string, is not in SpecialStatus; both branches
                // sort by EntrustNo using IntComparer.
                if (isOnlyShowCanCancel)
                    EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>(
                        entrustInfos.Where(s => !SpecialStatus.Contains(s.EntrustStatus.ToString()))
                            .OrderByDescending(s => s.EntrustNo, new IntComparer()));
                else
                    EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>(
                        entrustInfos.OrderByDescending(s => s.EntrustNo, new IntComparer()));
            }
        }

        private async Task<Reply> MoneyMarketFundWithdraw(SecuprtEntrustQryResponse entrustInfo)
        {
            // Sends the order's number, stock code, exchange type and prop for the current user.
            return await CompanyService.Instance.GetCompany(SecuUser).MoneyMarketFundWithdraw(entrustInfo.EntrustNo, entrustInfo.StockCode, entrustInfo.ExchangeType, entrustInfo.EntrustProp);
        }

        /// <summary>
        /// Each incoming message reloads the whole list.
        /// </summary>
        private async void OnTimingUpdateMessage(TimingUpdateMessage m)
        {
            await OnRefresh();
        }

        async void OnInitDataMessageReceived(InitDataMessage m)
        {
            await OnRefresh();
        }

    }
}
