/*
 * A plugin view model that lists the trading accounts the current user may see and, on command,
 * fetches one account's historical bank transfer flow for display. Opening the plugin runs
 * LoadAccounts, which fills AccountInfos and preselects the first entry. The query command clears
 * a private buffer and awaits QueryTransferFlow, which routes by account type to the matching
 * user's API. It then copies any results into the buffer and replaces TransferFlowInfos on the UI
 * thread, with IsIdle false while the query runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.Collections.ObjectModel;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Account.ViewModels
{
    [Export("QueryHisBankTransferFlowViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryHisBankTransferFlowViewModel : Plugin
    {
        public ObservableCollection<AccountInfo> AccountInfos
        {
            get { return GetValue(() => AccountInfos); }
            set { SetValue(() => AccountInfos, value); }
        }

        public AccountInfo AccountInfo
        {
            get { return GetValue(() => AccountInfo); }
            set { SetValue(() => AccountInfo, value); }
        }

        /// <summary>
        /// Raw query results; the bound TransferFlowInfos is only rebuilt from this list in
        /// UpdateTransferFlow.
        /// </summary>
        private List<BankTransferQryResponse> _bankTransferFlowInfos;

        public ObservableCollection<BankTransferQryResponse> TransferFlowInfos
        {
            get { return GetValue(() => TransferFlowInfos); }
            set { SetValue(() => TransferFlowInfos, value); }
        }

        public QueryHisBankTransferFlowViewModel()
            : base()
        {
            AccountInfos = new ObservableCollection<AccountInfo>();
            _bankTransferFlowInfos = new List<BankTransferQryResponse>();
            TransferFlowInfos = new ObservableCollection<BankTransferQryResponse>();
        }

        public override void OnOpened()
        {
            LoadAccounts();
        }

        /// <summary>
        /// Each read of this property builds a new AsyncCommand around the same lambda.
        /// </summary>
        public AsyncCommand QueryTransferFlowCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                    {
                        // With no selected account nothing happens and IsIdle is left unchanged.
                        if (AccountInfo == null) return;
                        IsIdle = false;
                        // Clearing before the query means an error or empty reply ends with an
                        // empty table rather than the previous account's rows.
                        _bankTransferFlowInfos.Clear();
                        Reply<BankTransferQryResponse> reply = await QueryTransferFlow();
                        if (reply.HasError)
                        {
                            // On error the buffer stays empty, and the table update below still
                            // runs.
                            MessageBox.Error(reply.ErrorInfo, "查询账户历史转账流水");
                        }
                        else if (reply.Result.Count > 0)
                        {
                            var list = reply.Result;
                            _bankTransferFlowInfos.AddRange(list);
                        }
                        // Reached on every path after the await, so the displayed table always
                        // reflects the latest query.
                        Execute.OnUIThread(UpdateTransferFlow);
                        IsIdle = true;
                    }
                );
            }
        }

        private void LoadAccounts()
        {
            Config config = Global.MenuConfig;
            ConfigItem item;
            // GroupId 185 picks the spot account menu group and any other value picks the credit
            // group; First throws if the config has no such group.
            if (this.GroupId == 185)
            {
                item = config["账户"].Items.First(i => i.GetAttribute("组名") == "现货账户");
            }
            else
            {
                item = config["账户"].Items.First(i => i.GetAttribute("组名") == "信用账户");
            }
            // A new collection is assigned instead of clearing the old one, so reopening does not
            // duplicate entries.
            AccountInfos = new ObservableCollection<AccountInfo>();
            //添加pbox帐号
            foreach (User user in MultiAccountService.Instance.MultiSecuUsers)
            {
                // An account is listed only if HasRight passes for the chosen menu item; the same
                // check applies to the credit and option loops.
                if (this.HasRight(item, null, user))
                {
                    AccountInfos.Add(new AccountInfo { AccountType = UserType.Secu, AccountTypeName = "PB账号", Account = user.FundAccount });
                }
            }
            //添加公章账户
            foreach (User user in MultiAccountService.Instance.MultiCreUsers)
            {
                if (this.HasRight(item, null, user))
                {
                    AccountInfos.Add(new AccountInfo { AccountType = UserType.Credit, AccountTypeName = "公章账号", Account = user.FundAccount });
                }
            }
            //添加Option账户
            foreach (User user in MultiAccountService.Instance.MultiOptionUsers)
            {
                if (this.HasRight(item, null, user))
                {
                    AccountInfos.Add(new AccountInfo { AccountType = UserType.Option, AccountTypeName = "期权账户", Account = user.FundAccount });
                }
            }
            //添加futu账户
            if (FutuUser != null)
            {
                // The Futu account is added whenever FutuUser exists, without the HasRight check
                // used above.
                AccountInfos.Add(new AccountInfo { AccountType = UserType.Futu, AccountTypeName = "富途账戶", Account = FutuUser.FundAccount });
            }
            // With no accounts, AccountInfo stays unset, so the query command returns immediately.
            if (AccountInfos.Count > 0)
            {
                AccountInfo = AccountInfos[0];
            }
        }

        private async Task<Reply<BankTransferQryResponse>> QueryTransferFlow()
        {
            // Futu uses FutuUser directly, while the other types look the user up by fund account.
            // Credit and the default Secu path call QueryBankTransfer, whereas Futu and Option
            // call BankTransferQuery.
            switch (AccountInfo.AccountType)
            {
                case UserType.Futu:
                    BankTransferQryRequest futureReq = new BankTransferQryRequest(FutuUser);
                    return await FutuUser.Api.BankTransferQuery(futureReq);
                case UserType.Option:
                    OptionUser u = MultiAccountService.GetUser(UserType.Option, AccountInfo.Account) as OptionUser;
                    BankTransferQryRequest iOptionRequest = new BankTransferQryRequest(u);
                    return await u.Api.BankTransferQuery(iOptionRequest);
                case UserType.Credit:
                    CreUser user = MultiAccountService.GetUser(UserType.Credit, AccountInfo.Account) as CreUser;
                    BankTransferQryRequest creRequest = new BankTransferQryRequest(user);
                    return await user.Api.QueryBankTransfer(creRequest);
                // Covers Secu and any account type not matched above.
                default:
                    SecuUser secuUser = MultiAccountService.GetUser(UserType.Secu, AccountInfo.Account) as SecuUser;
                    BankTransferQryRequest secRequest = new BankTransferQryRequest(secuUser);
                    return await secuUser.Api.QueryBankTransfer(secRequest);
            }
        }

        private void UpdateTransferFlow()
        {
            // Copies the buffer into a fresh collection; assigning it through the setter replaces
            // what the view is bound to.
            TransferFlowInfos = new ObservableCollection<BankTransferQryResponse>(_bankTransferFlowInfos);
        }

    }
}
