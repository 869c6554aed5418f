/*
 * Loads the capital (fund balance) rows for the selected account into a bindable collection, and
 * chooses the query by account type. Setting CurrAccount looks up that account's user in
 * MultiAccountService and copies its node type into CurrNodeType. Refresh overrides the
 * QueryPlugin hook. It returns early when no account is set, otherwise awaits the securities,
 * credit or option query. On an error it shows a message box and leaves the current rows in place;
 * on success it replaces ClientUFTCapitalInfos.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PluginAccountInfo = Bribebex.PTrade.Core.AccountInfo;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
namespace Bribebex.PTrade.Account.ViewModels
{
    /// <summary>
    /// Exported to MEF under a contract name as an IQueryPlugin; NonShared gives every import its
    /// own instance, so account and result state are not shared between importers.
    /// </summary>
    [Export("QueryClientUFTCapitalViewModel", typeof(IQueryPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryClientUFTCapitalViewModel : QueryPlugin
    {
        public PluginAccountInfo CurrAccount
        {
            get
            {
                return base.GetValue<PluginAccountInfo>(() => CurrAccount);
            }
            set
            {
                // The change callback derives CurrNodeType from the user registered for the new
                // account, keeping the two properties in step whenever the account is switched.
                base.SetValue<PluginAccountInfo>(() => CurrAccount, value, delegate ()
                {
                    this.CurrNodeType = MultiAccountService.GetUser(this.CurrAccount.AccountType, this.CurrAccount.Account).NodeType;
                });
            }
        }
       /// <summary>
       /// Refresh assigns a new collection on each success rather than editing the existing one.
       /// </summary>
       public ObservableCollection<CapitalQryResponse> ClientUFTCapitalInfos
        {
            get
            {
                return base.GetValue<ObservableCollection<CapitalQryResponse>>(() => ClientUFTCapitalInfos);
            }
            set
            {
                base.SetValue<ObservableCollection<CapitalQryResponse>>(() => ClientUFTCapitalInfos, value);
            }
        }
        public NodeType CurrNodeType
        {
            get
            {
                return base.GetValue<NodeType>(() => CurrNodeType);
            }
            set
            {
                base.SetValue<NodeType>(() => CurrNodeType, value);
            }
        }
        public QueryClientUFTCapitalViewModel()
        {
            // Starts empty so bindings have a non-null collection before the first Refresh.
            this.ClientUFTCapitalInfos = new ObservableCollection<CapitalQryResponse>();
        }

        protected override async Task Refresh()
        {
            if (CurrAccount == null)
            {
                return;
            }
            // Only Secu, Credit and Option are handled; any other account type falls through every
            // branch and the rows stay unchanged.
            if (CurrAccount.AccountType == UserType.Secu)
            {
                Bribebex.PBOXFAST.Infrastructure.SecuUser secuUser = MultiAccountService.GetUser(Bribebex.PBOXFAST.Infrastructure.UserType.Secu, CurrAccount.Account) as Bribebex.PBOXFAST.Infrastructure.SecuUser;
                // The securities query's reply is checked only for errors; the rows come from the
                // user's TradeData afterwards.
                var re = await secuUser.TradeData.QueryCapitalInfo();
                if (re.HasError)
                {
                    // The error text is shown and the previous rows remain visible.
                    MessageBox.Info(re.ErrorInfo, "用户未登陆");
                }
                else
                {                   
                    // This binds the user's own CapitalInfos collection, not a copy, so the view
                    // shows that same instance.
                    this.ClientUFTCapitalInfos = secuUser.TradeData.CapitalInfos;                  
                }
            }
            else if (CurrAccount.AccountType == UserType.Credit)
            {
                Bribebex.PBOXFAST.Infrastructure.CreUser agentUser = MultiAccountService.GetUser(Bribebex.PBOXFAST.Infrastructure.UserType.Credit, CurrAccount.Account) as Bribebex.PBOXFAST.Infrastructure.CreUser;
                // Credit capital comes from the company object that CompanyService resolves for
                // this user, and its result list is copied into a fresh collection.
                var re = await CompanyService.Instance.GetCompany(agentUser).QueryMarginUFTCapital();
                if (re.HasError)
                {
                    MessageBox.Info(re.ErrorInfo, "用户未登陆");
                }
                else
                {
                    this.ClientUFTCapitalInfos = new ObservableCollection<CapitalQryResponse>(re.Result);
                }
            }
            else if (CurrAccount.AccountType == UserType.Option)
            {
                Bribebex.PBOXFAST.Infrastructure.OptionUser user = MultiAccountService.GetUser(Bribebex.PBOXFAST.Infrastructure.UserType.Option, CurrAccount.Account) as Bribebex.PBOXFAST.Infrastructure.OptionUser;
                var re = await user.Api.QueryAsset(new OptionQryAssetRequest(user));
                if (re.HasError)
                {
                    MessageBox.Info(re.ErrorInfo, "用户未登陆");
                }
                else
                {
                    var capitals = new List<CapitalQryResponse>();
                    // Each option asset record becomes one row, with both balance fields taken
                    // from EnableBalance and fixed currency text; two asset records therefore give
                    // two rows.
                    re.Result.ForEach(e => capitals.Add(new CapitalQryResponse
                    {
                        MoneyType = "人民币",
                        EnableOutBalance = e.EnableBalance,
                        EnableBalance = e.EnableBalance,
                        ExchangeType = "人民币"
                    }));
                    this.ClientUFTCapitalInfos = new ObservableCollection<CapitalQryResponse>(capitals);
                }
            }
        }
    }
}
