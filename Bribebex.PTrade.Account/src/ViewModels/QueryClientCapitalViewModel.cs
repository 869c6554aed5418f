/*
 * Loads and shows client capital records for the selected account. Setting CurrAccount also looks
 * up that account's node type through MultiAccountService. Opening the view runs Refresh, which
 * queries only when an account is set and has client capital enabled. The query picks the user
 * object and API by account type. An error reply shows a message box, while a successful reply
 * replaces the bound list.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.BaseUI;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Account.ViewModels
{
    public class QueryClientCapitalViewModel : QueryPlugin
    {
        [WPFBind]
        public AccountInfo CurrAccount
        {
            get { return GetValue(() => CurrAccount); }
            set
            {
                SetValue(() => CurrAccount, value, delegate ()
                {
                    // Runs as the change callback, so CurrAccount here already holds the newly
                    // assigned account.
                    CurrNodeType = MultiAccountService.GetUser(CurrAccount.AccountType, CurrAccount.Account).NodeType;
                });
            }
        }
       
        [WPFBind]
        public NodeType CurrNodeType
        {
            get { return GetValue(() => CurrNodeType); }
            set { SetValue(() => CurrNodeType, value); }
        }

        /// <summary>
        /// 客户资金数据列表
        /// </summary>
        [WPFBind]
        public ObservableCollection<ClientCapitalQryResponse> ClientCapitalInfos
        {
            get { return GetValue(() => ClientCapitalInfos); }
            set { SetValue(() => ClientCapitalInfos, value); }
        }
      
        [WPFBind]
        public QueryClientCapitalViewModel()
        {
            // Starts with an empty collection so the binding has a list before the first refresh
            // completes.
            ClientCapitalInfos = new ObservableCollection<ClientCapitalQryResponse>();
        }

        /// <summary>
        /// Because this is async void, the caller cannot await the refresh or observe its
        /// exceptions.
        /// </summary>
        public override async void OnOpened()
        {
            await Refresh();
        }
        /// <summary>
        /// 刷新
        /// </summary>
        protected override async Task Refresh()
        {
            if (this.CurrAccount != null)
            {
                if (CurrAccount.EnableClientCapital)
                {
                    var reply = await QueryClientCapital();
                    if (reply.HasError)
                    {
                        // Returning here keeps the previously shown list unchanged.
                        MessageBox.Error(reply.ErrorInfo, "查询客户资金数据");
                        return;
                    }
                    // Assigns a new collection instead of clearing the old one, so the change is
                    // raised through SetValue.
                    ClientCapitalInfos = new ObservableCollection<ClientCapitalQryResponse>(reply.Result);
                }
            }
        }
        private async Task<Reply<ClientCapitalQryResponse>> QueryClientCapital()
        {
            // Each case casts the looked-up user to its account-specific type before building the
            // request from it.
            switch (CurrAccount.AccountType)
            {
                case UserType.Secu:
                    var user = MultiAccountService.GetUser(UserType.Secu, this.CurrAccount.Account) as SecuUser;
                    var request = new ClientCapitalQryRequest(user);
                    return await user.Api.QueryClientCapital(request);
                case UserType.Credit:
                    var user_Sp = MultiAccountService.GetUser(UserType.Credit, this.CurrAccount.Account) as CreUser;
                    return await user_Sp.Api.QueryClientCapital(new ClientCapitalQryRequest(user_Sp));
                case UserType.Option:
                    var user_option = MultiAccountService.GetUser(UserType.Option, this.CurrAccount.Account) as OptionUser;
                    // The option user's Api is cast to OptionPTradeApi before QueryClientCapital
                    // is called on it.
                    return await (user_option.Api as OptionPTradeApi).QueryClientCapital(new ClientCapitalQryRequest(user_option));
            }
            // Any other account type gets an empty result with no error, so Refresh shows an empty
            // list.
            return new Reply<ClientCapitalQryResponse>() { Result = new List<ClientCapitalQryResponse>() };
        }
    }
    
}
