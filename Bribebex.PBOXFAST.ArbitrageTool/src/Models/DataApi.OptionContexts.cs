namespace Bribebex.PBOXFAST.ArbitrageTool.Models
{
    using SELLAFEN;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.TradeApi;

    public partial class DataApi : IDataApi
    {
        private sealed partial class OptionEntrustQueryContext
        {
            internal async Task RunAsync()
            {
                var request = new OptionQryEntrustRequest(api.OptionUser);
                var reply = await api.OptionUser.Api.QueryEntrust(request);
                if (!reply.HasError)
                {
                    foreach (var entrust in reply.Result)
                    {
                        var item = new OptionEntrustItem();
                        item.BatchNo = entrust.BatchNo;
                        // The reply keys an order "number&exchange type" (as the order's answer
                        // below): the number is what stands before '&'.
                        item.EntrustNo = int.Parse(entrust.EntrustNo.Split('&')[0]);
                        // Exchange codes are turned back into the screen's market codes, the
                        // reverse of the mapping used when placing orders.
                        item.ExchangeType = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(entrust.ExchangeType);
                        item.OptionCode = entrust.OptionCode;
                        item.ContractCode = entrust.ContractCode;
                        item.StockCode = entrust.StockCode;
                        item.EntrustBS = api.UfxEntrustBSTranslate(entrust.EntrustBS);
                        item.EntrustOC = api.GetFuturesDirection(entrust.EntrustOC);
                        item.CoveredFlag = api.GetCoveredFlag(entrust.CoveredFlag);
                        item.OptionName = entrust.OptionName;
                        item.EntrustAmount = entrust.EntrustAmount;
                        item.EntrustPrice = entrust.EntrustPrice;
                        item.BusinessAmount = entrust.BusinessAmount;
                        item.BusinessPrice = entrust.BusinessPrice;
                        item.BusinessBalance = entrust.BusinessBalance;
                        item.WithdrawAmount = entrust.WithdrawAmount;
                        item.EntrustStatus = api.GetEntrustState(entrust.EntrustStatus);
                        item.CancelInfo = entrust.CancelInfo;
                        item.EntrustTime = entrust.EntrustTime;
                        // Every row is stamped with the logged-in option fund account, not a value
                        // taken from the reply.
                        item.AccountID = api.OptionUser.FundAccount;
                        list.Add(item);
                    }
                }
                // The event is set whether or not the query failed. On error the list is left as
                // it was, so the waiter cannot tell a failed query from an empty day. An exception
                // from the query skips this line; the waiter then ends with the task.
                are.Set();
            }
        }

        /// <summary>
        /// Holds one order placement: the screen's request goes in, and the filled response plus
        /// the event signal come out.
        /// </summary>
        private sealed class OptionEntrustContext
        {
            public DataApi api;
            public StockOptionEntrustRequest entrust;
            public StockOptionEntrustResponse response;
            public AutoResetEvent are;

            internal async Task RunAsync()
            {
                var request = new OptionEntrustRequest(api.OptionUser);
                request.OptionCode = entrust.OptionCode;
                request.ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(entrust.ExchangeType);
                request.EntrustBS = api.StructToEntrustBSTranslate(entrust.EntrustBS);
                request.EntrustOC = api.GetErlyDirection(entrust.EntrustOC);
                request.EntrustPrice = entrust.EntrustPrice;
                request.EntrustAmount = entrust.EntrustAmount;
                request.EntrustProp = entrust.EntrustProp;
                request.FundAccount = api.OptionUser.FundAccount;
                request.CoveredFlag = api.GetCoveredFlag(entrust.CoveredFlag);
                // Orders go through OptionApiService, while cancels, covered locks and queries go
                // through Api.
                var reply = await api.OptionUser.OptionApiService.Entrust(request);
                if (reply.HasError)
                {
                    response.HasError = true;
                    response.ErrorInfo = reply.ErrorInfo;
                }
                else
                {
                    response.InitDate = reply.Response.InitDate;
                    response.EntrustTime = reply.Response.EntrustTime;
                    // OptionPTradeApi hands the number back as "number&exchange type" (as its order
                    // lists key an order), OptionApi as the plain number: the number is what stands before '&'.
                    reply.Response.EntrustNo = reply.Response.EntrustNo.Split('&')[0];
                    // Only a successful reply is parsed. An exception from the call or from this
                    // parse skips the Set below; the waiter then ends with the task.
                    response.EntrustNo = int.Parse(reply.Response.EntrustNo);
                    response.BatchNo = reply.Response.BatchNo;
                    response.ReportNo = reply.Response.ReportNo;
                }
                are.Set();
            }
        }

        /// <summary>
        /// Holds one cancel request and its response for the waiting screen.
        /// </summary>
        private sealed class OptionWithdrawContext
        {
            public DataApi api;
            public StockOptionWithdrawRequest withdraw;
            public StockOptionWithDrawResponse response;
            public AutoResetEvent are;

            internal async Task RunAsync()
            {
                var request = new OptionWithdrawRequest(api.OptionUser);
                // The API takes the order number as text, and the reply returns it as text too.
                request.EntrustNo = withdraw.EntrustNo.ToString();
                request.ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(withdraw.ExchangeType);
                var reply = await api.OptionUser.Api.Withdraw(request);
                if (reply.HasError)
                {
                    response.HasError = true;
                    response.ErrorInfo = reply.ErrorInfo;
                }
                else
                {
                    response.InitDate = reply.Response.InitDate;
                    response.EntrustNo = int.Parse(reply.Response.EntrustNo);
                    // The number of the cancelled order is kept beside the new number the cancel
                    // returns, so the screen can match the two.
                    response.EntrustNoOld = withdraw.EntrustNo;
                }
                are.Set();
            }
        }

        private sealed partial class EnableAmountQueryContext
        {
            public DataApi api;
            public OptionEnableAmountRequest query;
            public OptionEnableAmountResponse response;
            public AutoResetEvent are;
        }
    }
}
