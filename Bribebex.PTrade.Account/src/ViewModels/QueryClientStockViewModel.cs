/*
 * Queries the current account's holdings of the selected instrument and exposes them as a bindable
 * collection. Changing QuoteCode triggers a refresh, and changing CurrAccount looks up that
 * account's node type through MultiAccountService. Refresh runs a query only when an account is
 * set, the quote has a product code, and the account has EnableClientCapital. Stock names that
 * come back blank are filled in from the stock code and exchange type before the list is replaced.
 */
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Account.ViewModels
{
    public class QueryClientStockViewModel : QueryPlugin
    {
        public QuoteCode QuoteCode
        {
            get => GetValue(() => QuoteCode);
            // Each new quote re-runs OnRefresh so the list follows the selected instrument.
            set => SetValue(() => QuoteCode, value, async () => await OnRefresh());
        }

        public AccountInfo CurrAccount
        {
            get => GetValue(() => CurrAccount);
            set => SetValue(() => CurrAccount, value, () =>
            {
                // When the account is cleared, CurrNodeType keeps its previous value.
                if (CurrAccount != null)
                {
                    CurrNodeType = MultiAccountService.GetUser(CurrAccount.AccountType, CurrAccount.Account).NodeType;
                }
            });
        }

        public NodeType CurrNodeType
        {
            get => GetValue(() => CurrNodeType);
            set => SetValue(() => CurrNodeType, value);
        }

        public ObservableCollection<SecufastStockQryResponse> SecufastStockInfos
        {
            get => GetValue(() => SecufastStockInfos);
            set => SetValue(() => SecufastStockInfos, value);
        }

        public QueryClientStockViewModel() : base()
        {
            SecufastStockInfos = new ObservableCollection<SecufastStockQryResponse>();
        }

        /// <summary>
        /// Loads the list as soon as the view is opened.
        /// </summary>
        public override async void OnOpened()
        {
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            if (CurrAccount != null)
            {
                if (QuoteCode != null && !string.IsNullOrEmpty(QuoteCode.ProdCode))
                {
                    if (CurrAccount.EnableClientCapital)
                    {
                        var result = await QuerySecufastStock();
                        // Returning here leaves the previously loaded rows on screen.
                        if (result.HasError)
                        {
                            MessageBox.Error(result.ErrorInfo, "查询失败");
                            return;
                        }
                        foreach (var item in result.Result)
                        {
                            // Names that are empty or only whitespace are looked up from the code
                            // and exchange type.
                            if (string.IsNullOrEmpty(item.StockName.Trim()))
                            {
                                item.StockName = MarketExchangeTypeHelper.GetStockName(item.StockCode, item.ExchangeType);
                            }
                        }
                        // A new collection is assigned rather than the old one refilled, so
                        // bindings are notified through the property setter.
                        SecufastStockInfos = new ObservableCollection<SecufastStockQryResponse>(result.Result);
                    }
                }
            }
        }

        private async Task<Reply<SecufastStockQryResponse>> QuerySecufastStock()
        {
            // Only Secu accounts are queried; any other account type gets a default Reply without
            // calling the API.
            if (CurrAccount.AccountType == UserType.Secu)
            {
                var user = MultiAccountService.GetUser(UserType.Secu, CurrAccount.Account) as SecuUser;
                var request = new SecufastStockQryRequest(user)
                {
                    StockCode = QuoteCode.ProdCode,
                    ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode)
                };
                // The user's Api is cast through object to PTradeApi to reach QuerySecufastStock.
                return await ((PTradeApi)(object)user.Api).QuerySecufastStock(request);
            }
            else
            {
                return new Reply<SecufastStockQryResponse>();
            }
        }
    }
}
