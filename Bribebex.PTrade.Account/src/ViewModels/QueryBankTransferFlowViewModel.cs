/*
 * Shows the bank transfer flow records for one account as a query plugin that is created fresh for
 * each use. UpdateParam stores the account and triggers a query. Refresh, the refresh command and
 * group-matched EntrustNoMessage events all funnel into QueryTransferFlows. That method picks the
 * user and API call by account type, then replaces TransferFlowInfos on the UI thread.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;

using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure.Messages;

namespace Bribebex.PTrade.Account.ViewModels
{
    [Export("QueryBankTransferFlowViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryBankTransferFlowViewModel : QueryPlugin
    {   
        public QueryBankTransferFlowViewModel()
        {
            TransferFlowInfos = new ObservableCollection<BankTransferQryResponse>();
        }

        public ObservableCollection<BankTransferQryResponse> TransferFlowInfos
        {
            get { return GetValue(() => TransferFlowInfos); }
            set { SetValue(() => TransferFlowInfos, value); }
        }

        /// <summary>
        /// Stays null until UpdateParam supplies an AccountInfo, so the Refresh in OnOpened does
        /// nothing if it runs first.
        /// </summary>
        private AccountInfo AccountInfo;


        public override void OnOpened()
        {
            // Only messages whose GroupId matches this plugin's GroupId reach the handler, via
            // IsSameGroup.
            EventAggregator.GetEvent<PubSubEvent<EntrustNoMessage>>().Subscribe(OnEntrustNoMessage, IsSameGroup);
            Refresh();
        }

        public override void UpdateParam(object param)
        {
            AccountInfo = param as AccountInfo;
            Refresh();
        }
        #region Commands
        public ICommand RefreshCommand
        {
            get
            {
                // Each read of the property builds a new command instance.
                return new DelegateCommand(Refresh);
            }
        }

        #endregion

        private async void Refresh()
        {
            if (AccountInfo != null)
            {
                await QueryTransferFlows(AccountInfo.AccountType, AccountInfo.Account);
            }
        }

        private async Task QueryTransferFlows(UserType userType, string fundAccount)
        {
            var transferFlowInfos = new List<BankTransferQryResponse>();
            Reply<BankTransferQryResponse> reply = null;
            // The Futu branch uses the base class's FutuUser and does not use fundAccount, unlike
            // the other branches, which look the user up by account.
            if (userType == UserType.Futu)
            {
                var request = new BankTransferQryRequest(FutuUser)
                {
                    ActionIn = 0,
                };

                reply = await FutuUser.Api.BankTransferQuery(request);
            }
            else if (userType == UserType.Option)
            {
                var user = MultiAccountService.GetUser(UserType.Option, fundAccount) as OptionUser;
                var request = new BankTransferQryRequest(user)
                {
                    ActionIn = 0,
                };

                reply = await user.Api.BankTransferQuery(request);
            }
            else if (userType == UserType.Credit)
            {
                var user = MultiAccountService.GetUser(UserType.Credit, fundAccount) as CreUser;
                var request = new BankTransferQryRequest(user)
                {
                    ActionIn = 0,
                };

                // Credit and the default securities branch call QueryBankTransfer, while Futu and
                // Option call BankTransferQuery.
                reply = await user.Api.QueryBankTransfer(request);
            }
            else
            {
                var user = MultiAccountService.GetUser(UserType.Secu, fundAccount) as SecuUser;
                var request = new BankTransferQryRequest(user)
                {
                    ActionIn = 0,
                };

                reply = await user.Api.QueryBankTransfer(request);
            }
            
            // On error the list stays empty, so the assignment below clears any rows shown before.
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "资金流水");
            }
            else if (reply.Result.Count > 0)
            {
                transferFlowInfos.AddRange(reply.Result);
            }

            Execute.OnUIThread(() =>
            {
                // Swaps in a whole new collection rather than editing the existing one.
                TransferFlowInfos = new ObservableCollection<BankTransferQryResponse>(transferFlowInfos);
            });
        }

        private async void OnEntrustNoMessage(EntrustNoMessage msg)
        {
            // Queries the account named in the message without changing AccountInfo, so a later
            // Refresh goes back to the stored account.
            await QueryTransferFlows(msg.AccountType, msg.FundAccount);
        }

        private bool IsSameGroup(EntrustNoMessage e)
        {
            return e.GroupId == GroupId;
        }
    }
}
