/*
 * Lists compact records for one selected account and lets the user submit a reference application
 * for a chosen record. UpdateParam builds the account list from the multi-account service and sets
 * CurrAccountInfo. Each assignment to CurrAccountInfo reloads the list through OnRefresh. Refresh
 * queries the API and replaces CompactInfos. OnApply submits the selected record's id and then
 * reloads. After OnOpened, refresh messages with a matching GroupId also reload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Properties;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared gives every import its own instance, so the collections and the event subscription
    /// belong to that one view.
    /// </summary>
    [Export("MulAccountQueryRefCompactViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulAccountQueryRefCompactViewModel : MulAccountQueryBase, IQueryEntrustPlugin
    {
        public ObservableCollection<RefApplyCompactQryResponse> CompactInfos
        {
            get { return GetValue(() => CompactInfos); }
            set { SetValue(() => CompactInfos, value); }
        }

        public RefApplyCompactQryResponse CompactInfo
        {
            get { return GetValue(() => CompactInfo); }
            set { SetValue(() => CompactInfo, value); }
        }

        public override MulAccountInfo CurrAccountInfo
        {
            get { return GetValue(() => CurrAccountInfo); }
            // The callback runs a reload each time the account is assigned; a null account makes
            // Refresh return without querying.
            set { SetValue(() => CurrAccountInfo, value, DoAfterCurAccountInfoChanged); }
        }

        public MulAccountQueryRefCompactViewModel()
        {
            CompactInfos = new ObservableCollection<RefApplyCompactQryResponse>();
        }

        protected override async Task Refresh()
        {
            if (CurrAccountInfo == null) return;

            var retResult = await ((PTradeApi)CurrAccountInfo.CreUser.Api).QueryRefApplyCompact(new RefApplyCompactQryRequest(CurrAccountInfo.CreUser));

            if (retResult.HasError)
            {
                MessageBox.Error(retResult.ErrorInfo, Properties.Resources.RefInfoQuery);
                return;
            }

            // The list is replaced whole rather than updated in place; on error the method returns
            // first, so the previous list stays shown.
            CompactInfos = new ObservableCollection<RefApplyCompactQryResponse>(retResult.Result);
        }

        public override async void OnOpened()
        {
            AddEventAggregator();
            await OnRefresh();
        }

        public override void UpdateParam(object param)
        {
            if (param != null)
            {
                var fundaccount = param.ToString();

                var accountInfos = MultiAccountService.Instance.MultiCreUsers.Select(i => new MulAccountInfo
                {
                    Account = i.FundAccount,
                    CreUser = i as CreUser
                });
                AccountInfos = new List<MulAccountInfo>(accountInfos);

                // The parameter's string form is matched against each account, e.g. param "123"
                // selects the entry whose Account is "123"; no match yields null and nothing is
                // loaded.
                CurrAccountInfo = AccountInfos.Where(e => e.Account == fundaccount).FirstOrDefault();

            }
            else
            {
                // A null parameter clears the accounts, the selection and the shown records.
                AccountInfos = new List<MulAccountInfo>();
                CurrAccountInfo = null;
                CompactInfos = new ObservableCollection<RefApplyCompactQryResponse>();
            }
        }

        protected override void InitAccountInfo()
        {

        }
        public ICommand ApplyCommand
        {
            // Each read of the property creates a new command object.
            get { return new DelegateCommand(OnApply); }
        }

        //引用申请
        public async void OnApply()
        {
            if (CurrAccountInfo == null) return;
            if (CompactInfo == null) return;

            // Any answer other than Yes cancels without sending a request.
            if (MessageBox.Confirm("确认引用该合同吗？", "确认") != MessageBoxResult.Yes) return;

            var req = new RefApplyExtRequest(CurrAccountInfo.CreUser) { CashcompactId = CompactInfo.CashcompactId };
            var result = await ((PTradeApi)CurrAccountInfo.CreUser.Api).RefRefApplyExt(req);

            if (result.HasError)
            {
                MessageBox.Error(result.ErrorInfo, Properties.Resources.RefInfoQuery);
                return;
            }

            // The id returned by the server is placed into the localized result message.
            MessageBox.Success(string.Format(Properties.Resources.RefApplyExtResult, result.Response.RefpreapplyId), Properties.Resources.Prompt);

            // Reloads so the list reflects the application just made.
            await Refresh();
        }
        private void AddEventAggregator()
        {
            // Runs on every OnOpened call; the predicate filters out messages meant for other
            // groups.
            EventAggregator
                .GetEvent<PubSubEvent<AHStockRefreshMessage>>()
                .Subscribe(m => OnAccountChanged(m), OnAccountChangedPredicate);
        }

        private async void DoAfterCurAccountInfoChanged()
        {
            await OnRefresh();
        }

        private async Task OnAccountChanged(AHStockRefreshMessage data)
        {
            await Refresh();
        }

        private bool OnAccountChangedPredicate(AHStockRefreshMessage message)
        {
            return message.GroupId == GroupId;
        }
    }
}
