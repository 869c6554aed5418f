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
        /// <summary>
        /// Holds one request to lock or unlock stock for covered positions, in the direction given
        /// by LockDirection.
        /// </summary>
        private sealed class CoveredTransContext
        {
            public DataApi api;
            public StockCoveredLockRequest cover;
            public StockCoveredLockResponse response;
            public AutoResetEvent are;

            internal async Task RunAsync()
            {
                var request = new OptionCoveredTransRequest(api.OptionUser);
                request.FundAccountOpt = api.OptionUser.FundAccount;
                request.ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(cover.ExchangeType);
                request.StockCode = cover.StockCode;
                request.EntrustAmount = cover.EntrustAmount;
                request.LockDirection = cover.LockDirection;
                // The fund account is set only when a matching entry is found. Otherwise the
                // request keeps its default, and a null account list is treated as no match.
                var fundAccount = api.OptionUser.TradeData.OptionFundAccountInfos?.FirstOrDefault(SelectCoveredTransFundAccount);
                if (fundAccount != null)
                {
                    request.FundAccount = fundAccount.FundAccount;
                }
                var reply = await api.OptionUser.Api.OptionCoveredTrans(request);
                if (reply.HasError)
                {
                    response.HasError = true;
                    response.ErrorInfo = reply.ErrorInfo;
                }
                else
                {
                    response.InitDate = reply.Response.InitDate;
                    response.EntrustNo = int.Parse(reply.Response.EntrustNo);
                    response.EntrustTime = reply.Response.EntrustTime;
                }
                are.Set();
            }
        }

        private sealed class CoveredQueryContext
        {
            public DataApi api;
            public StockCoveredAvalibleAmountQueryRequest query;
            public StockCoveredAvalibleAmountQueryResponse response;
            public AutoResetEvent are;

            internal async Task RunAsync()
            {
                var request = new OptionQryCoveredRequest(api.OptionUser);
                request.FundAccountOpt = api.OptionUser.FundAccount;
                request.ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(query.ExchangeType);
                request.StockCode = query.StockCode;
                request.LockDirection = query.LockDirection;
                // Same fund account rule as the covered lock: no match leaves the request's
                // default.
                var fundAccount = api.OptionUser.TradeData.OptionFundAccountInfos?.FirstOrDefault(SelectCoveredQueryFundAccount);
                if (fundAccount != null)
                {
                    request.FundAccount = fundAccount.FundAccount;
                }
                // This must come after ExchangeType is set above, because the stock account is
                // matched on the converted exchange type, not the screen's market code.
                var stockAccount = api.OptionUser.TradeData.OptionStockAccountInfos?.FirstOrDefault(x => x.ExchangeType == request.ExchangeType);
                if (stockAccount != null)
                {
                    request.OptionAccount = stockAccount.StockAccount;
                }
                var reply = await api.OptionUser.Api.QueryCovered(request);
                // On error the response is not flagged. HasError and ErrorInfo stay unset and the
                // fields stay at their defaults, yet the event is still set.
                if (!reply.HasError)
                {
                    // The screen's own market code is echoed back instead of converting the
                    // reply's exchange type.
                    response.ExchangeType = query.ExchangeType;
                    response.StockType = reply.Response.StockType.ToString();
                    response.StockCode = reply.Response.StockCode;
                    response.StockName = reply.Response.StockName;
                    response.EnableAmount = reply.Response.EnableAmount;
                }
                are.Set();
            }
        }
    }
}
