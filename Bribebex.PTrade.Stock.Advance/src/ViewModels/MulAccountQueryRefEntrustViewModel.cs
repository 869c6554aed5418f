/*
 * Lists one account's records from QueryRefApplyEntrust and lets the user withdraw them.
 * UpdateParam rebuilds the account list from MultiAccountService and picks the account whose fund
 * account equals the parameter text. Assigning CurrAccountInfo hands OnCurrAccountInfoChanged to
 * SetValue, and that handler awaits OnRefresh. Refresh queries through the account's PTradeApi and
 * replaces EntrustInfos. Withdrawals send the record's RefpreapplyId, report the returned entrust
 * number, then call Refresh again. After OnOpened, AHStockRefreshMessage events for this GroupId
 * also call Refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PBOXFAST;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a new instance for each import, so every instance holds its own
    /// account and record list.
    /// </summary>
    [Export("MulAccountQueryRefEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulAccountQueryRefEntrustViewModel : MulAccountQueryBase, IQueryEntrustPlugin
    {
        /// <summary>
        /// Refresh and UpdateParam replace this collection as a whole and never add to or remove
        /// from it.
        /// </summary>
        public ObservableCollection<RefApplyEntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        /// <summary>
        /// Selected row; WithdrawCheckedCommand withdraws only this record.
        /// </summary>
        public RefApplyEntrustQryResponse EntrustInfo
        {
            get { return GetValue(() => EntrustInfo); }
            set { SetValue(() => EntrustInfo, value); }
        }

        public override MulAccountInfo CurrAccountInfo
        {
            get { return GetValue(() => CurrAccountInfo); }
            set { SetValue(() => CurrAccountInfo, value, OnCurrAccountInfoChanged); }
        }

        public MulAccountQueryRefEntrustViewModel()
        {
            EntrustInfos = new ObservableCollection<RefApplyEntrustQryResponse>();
        }

        /// <summary>
        /// With no current account nothing is queried and the list keeps its old contents. On a
        /// query error the message is shown and the list is also left unchanged.
        /// </summary>
        protected override async Task Refresh()
        {
            if (CurrAccountInfo != null)
            {
                // The account's Api must be a PTradeApi, or this cast throws InvalidCastException.
                var response = await ((PTradeApi)CurrAccountInfo.CreUser.Api).QueryRefApplyEntrust(new RefApplyEntrustQryRequest(CurrAccountInfo.CreUser));
                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, Msg.Error);
                    return;
                }

                EntrustInfos = new ObservableCollection<RefApplyEntrustQryResponse>(response.Result);
            }
        }

        /// <summary>
        /// Subscribes to refresh messages first, then awaits the first load. Because the method is
        /// async void, its caller cannot observe its exceptions.
        /// </summary>
        public override async void OnOpened()
        {
            SubscribeEvents();
            await OnRefresh();
        }

        /// <summary>
        /// 参数变更，刷新订单列表
        /// </summary>
        public override void UpdateParam(object param)
        {
            if (param != null)
            {
                string fundaccount = param.ToString();
                // A user that is not a CreUser gets a null CreUser here, because of the "as" cast.
                var accountInfos = MultiAccountService.Instance.MultiCreUsers.Select(i => new MulAccountInfo()
                {
                    Account = i.FundAccount,
                    CreUser = i as CreUser
                });

                AccountInfos = new List<MulAccountInfo>(accountInfos);

                // If no account matches the fund account text, the current account becomes null,
                // and the orders list is cleared.
                CurrAccountInfo = AccountInfos.Where(e => e.Account == fundaccount).FirstOrDefault();
                if (CurrAccountInfo == null)
                    EntrustInfos = new ObservableCollection<RefApplyEntrustQryResponse>();
            }
            else
            {
                // A null parameter clears the accounts, the current account and the list.
                AccountInfos = new List<MulAccountInfo>();
                CurrAccountInfo = null;
                EntrustInfos = new ObservableCollection<RefApplyEntrustQryResponse>();
            }
        }

        /// <summary>
        /// Left empty; accounts are filled only in UpdateParam.
        /// </summary>
        protected override void InitAccountInfo()
        {
        }

        /// <summary>
        /// Each read of this property builds a new command.
        /// </summary>
        public AsyncCommand<RefApplyEntrustQryResponse> WithdrawEntrustCommand
        {
            get
            {
                return new AsyncCommand<RefApplyEntrustQryResponse>(OnWithdrawEntrust);
            }
        }

        public AsyncCommand WithdrawCheckedCommand
        {
            get
            {
                return new AsyncCommand(OnWithdrawChecked);
            }
        }

        /// <summary>
        /// Does nothing unless a row is selected and an account is current. When the
        /// WithdrawDisappearTip setting is true, any answer other than Yes cancels the withdrawal.
        /// </summary>
        protected async Task OnWithdrawChecked()
        {
            if (EntrustInfo != null && CurrAccountInfo != null)
            {
                if (SettingService.Read<bool>(SettingKeys.WithdrawDisappearTip)
                    && MessageBoxResult.Yes != MessageBox.Confirm(Msg.WithdrawDisappearTip, Msg.Warning))
                    return;

                var request = new RefApplyWithdrawRequest(CurrAccountInfo.CreUser) { RefpreapplyId = EntrustInfo.RefpreapplyId };
                var response = await ((PTradeApi)CurrAccountInfo.CreUser.Api).RefApplyWithdraw(request);
                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, Msg.Error);
                    return;
                }

                // The reply's EntrustNo is shown through GetEntrustNoView before the list is
                // queried again.
                MessageBox.Success(string.Format(Msg.WithdrawEntrustSuccessTip, GetEntrustNoView(response.Response.EntrustNo)), Msg.Hint);

                //刷新
                await Refresh();
            }
        }

        /// <summary>
        /// Same steps as OnWithdrawChecked, but the record comes from the command parameter rather
        /// than the selected row.
        /// </summary>
        protected async Task OnWithdrawEntrust(RefApplyEntrustQryResponse entrustInfo)
        {
            if (entrustInfo != null && CurrAccountInfo != null)
            {
                if (SettingService.Read<bool>(SettingKeys.WithdrawDisappearTip)
                    && MessageBoxResult.Yes != MessageBox.Confirm(Msg.WithdrawDisappearTip, Msg.Warning))
                    return;

                var request = new RefApplyWithdrawRequest(CurrAccountInfo.CreUser) { RefpreapplyId = entrustInfo.RefpreapplyId };
                var response = await ((PTradeApi)CurrAccountInfo.CreUser.Api).RefApplyWithdraw(request);
                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, Msg.Error);
                    return;
                }

                MessageBox.Success(string.Format(Msg.WithdrawEntrustSuccessTip, GetEntrustNoView(response.Response.EntrustNo)), Msg.Hint);

                //刷新
                await Refresh();
            }
        }


        private void SubscribeEvents()
        {
            // The filter passes only messages whose GroupId equals this instance's GroupId.
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Subscribe(async (a) => { await Refresh(); }, a => a.GroupId == GroupId);
        }

        /// <summary>
        /// Runs as the SetValue callback for CurrAccountInfo and reloads the list for the new
        /// account.
        /// </summary>
        private async void OnCurrAccountInfoChanged()
        {
            await OnRefresh();
        }
    }
}
