/*
 * Shows the holding of one stock code for the selected account. Setting CurrAccount updates
 * CurrNodeType from the account's user in MultiAccountService. Refresh requires both an account
 * and a non-empty StockCode, then awaits QueryPositions and wraps its list in a new collection.
 * QueryPositions picks the securities or margin position query by account type and keeps only the
 * first returned row whose code matches exactly.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PluginAccountInfo = Bribebex.PTrade.Core.AccountInfo;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
namespace Bribebex.PTrade.Account.ViewModels
{
    public class QueryClientUFTStockViewModel : QueryPlugin
    {
        /// <summary>
        /// Used both as the filter in the position request and as the exact value that returned
        /// rows are compared against.
        /// </summary>
        public string StockCode
        {
            get
            {
                return base.GetValue<string>(() => StockCode);
            }
            set
            {
                base.SetValue<string>(() => StockCode, value);
            }
        }
        public PluginAccountInfo CurrAccount
        {
            get
            {
                return base.GetValue<PluginAccountInfo>(() => CurrAccount);
            }
            set
            {
                // The callback reads the new account's user to set CurrNodeType, so both
                // properties change together.
                base.SetValue<PluginAccountInfo>(() => CurrAccount, value, delegate ()
                {
                    this.CurrNodeType = MultiAccountService.GetUser(this.CurrAccount.AccountType, this.CurrAccount.Account).NodeType;
                });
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
        public ObservableCollection<PositionQryResponse> PositionInfos
        {
            get
            {
                return base.GetValue<ObservableCollection<PositionQryResponse>>(() => PositionInfos);
            }
            set
            {
                base.SetValue<ObservableCollection<PositionQryResponse>>(() => PositionInfos, value);
            }
        }
        public QueryClientUFTStockViewModel()
        {
            // Starts empty so the view has a non-null source before any query runs.
            this.PositionInfos = new ObservableCollection<PositionQryResponse>();
        }

        protected override async Task Refresh()
        {
            // When either guard returns, PositionInfos keeps whatever rows the last successful
            // refresh produced.
            if (this.CurrAccount == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(StockCode))
            {
                return;
            }
            List<PositionQryResponse> re = await this.QueryPositions();
            // The list is always replaced, even when empty, so an error or a missing match clears
            // the displayed position.
            this.PositionInfos = new ObservableCollection<PositionQryResponse>(re);
        }

        /// <summary>
        /// Returns zero or one position: the account type picks at most one branch, an error reply
        /// is ignored, and any account type other than Secu or Credit yields an empty list.
        /// </summary>
        private async Task<List<PositionQryResponse>> QueryPositions()
        {
            List<PositionQryResponse> pos = new List<PositionQryResponse>();
            if (this.CurrAccount.AccountType == Bribebex.PBOXFAST.Infrastructure.UserType.Secu)//普通交易                
            {
                SecuUser user = MultiAccountService.GetUser(Bribebex.PBOXFAST.Infrastructure.UserType.Secu, CurrAccount.Account) as SecuUser;
                var re = await user.Api.QueryPosition(new PositionQryRequest(user)
                {
                    StockCode = this.StockCode
                });
                if (!re.HasError)
                {                  
                    // Rows are rechecked with a case-sensitive string comparison; for code
                    // "600000" a reply holding "600001" and "600000" adds only the second row and
                    // then stops.
                    for(int i = 0; i < re.Result.Count; i++)
                    {
                        var result = re.Result[i];
                        if(result.StockCode==this.StockCode)
                        {
                            pos.Add(result);
                            break;
                        }
                    }
                }
            }
            if (this.CurrAccount.AccountType == Bribebex.PBOXFAST.Infrastructure.UserType.Credit)//信用交易
            {
                CreUser user = MultiAccountService.GetUser(Bribebex.PBOXFAST.Infrastructure.UserType.Credit, CurrAccount.Account) as CreUser;
                // Credit accounts use the margin position query with the same request type and the
                // same first-exact-match filtering.
                var re = await user.Api.QueryMarginPosition(new PositionQryRequest(user)
                {
                    StockCode = this.StockCode
                });
                if (!re.HasError)
                {
                    for (int i = 0; i < re.Result.Count; i++)
                    {
                        var result = re.Result[i];
                        if (result.StockCode == this.StockCode)
                        {
                            pos.Add(result);
                            break;
                        }
                    }
                }
            }
            return pos;
        }
    }
}
