/*
 * Builds and sends the algorithmic-trading query requests of AlgoBarService. Each query method
 * creates a request for CurrUser, stamps it with the operator station derived from ToolMenuId and
 * the user, usually adds ExchangeType and the caller's filters, then awaits the reply from
 * CurrApi. Most calls cast CurrApi to PTradeApi to reach its extra endpoints, so they rely on
 * CurrApi being a PTradeApi at run time. RefreshAsync chains the refresh steps one after another,
 * starting with the stock grades that fill the shared StockGradeInfos dictionary.
 */
using System;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance
{
    public partial class AlgoBarService : BindableBase
    {
        /// <summary>
        /// Returns the server reply unchanged, so the caller must check HasError. The filter
        /// strings are passed through as given, with no null or empty checks here.
        /// </summary>
        public async Task<Reply<QueryAlgoDealResponse>> QueryAlgoDealsAsync(long schemeCode, string stockCode, string marketNo, string entrustNo, string dealNo)
        {
            // Both branches fill the same fields in the same way. IsH5Mode only picks the
            // endpoint, either QueryH5AlgoDeals on PTradeApi or the base QueryAlgoDeals, so a new
            // filter must be added to both branches.
            if (IsH5Mode)
            {
                // A fresh request object is built on every call, so no request state carries over
                // from one query to the next.
                QueryAlgoDealRequest queryAlgoDealRequest = new QueryAlgoDealRequest(CurrUser);
                queryAlgoDealRequest.OpStation = TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, CurrUser as User);
                queryAlgoDealRequest.ExchangeType = ExchangeType;
                queryAlgoDealRequest.SchemeCode = schemeCode;
                queryAlgoDealRequest.StockCode = stockCode;
                queryAlgoDealRequest.MarketNo = marketNo;
                queryAlgoDealRequest.EntrustNo = entrustNo;
                queryAlgoDealRequest.DealNo = dealNo;
                QueryAlgoDealRequest request = queryAlgoDealRequest;
                // The explicit cast throws InvalidCastException if CurrApi is not a PTradeApi. The
                // non-H5 branch below calls the base API and needs no cast.
                return await ((PTradeApi)CurrApi).QueryH5AlgoDeals(request);
            }
            QueryAlgoDealRequest queryAlgoDealRequest2 = new QueryAlgoDealRequest(CurrUser);
            queryAlgoDealRequest2.OpStation = TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, CurrUser as User);
            queryAlgoDealRequest2.ExchangeType = ExchangeType;
            queryAlgoDealRequest2.SchemeCode = schemeCode;
            queryAlgoDealRequest2.StockCode = stockCode;
            queryAlgoDealRequest2.MarketNo = marketNo;
            queryAlgoDealRequest2.EntrustNo = entrustNo;
            queryAlgoDealRequest2.DealNo = dealNo;
            QueryAlgoDealRequest request2 = queryAlgoDealRequest2;
            return await CurrApi.QueryAlgoDeals(request2);
        }

        /// <summary>
        /// Sends the date range and scheme code as given. Nothing here checks that beginDate comes
        /// before endDate.
        /// </summary>
        public async Task<Reply<QueryHisSchemeInfoResponse>> QueryHisSchemeInfosAsync(int beginDate, int endDate, string schemeCode)
        {
            QueryHisSchemeInfoRequest queryHisSchemeInfoRequest = new QueryHisSchemeInfoRequest(CurrUser);
            queryHisSchemeInfoRequest.OpStation = TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, CurrUser as User);
            queryHisSchemeInfoRequest.ExchangeType = ExchangeType;
            queryHisSchemeInfoRequest.BeginDate = beginDate;
            queryHisSchemeInfoRequest.EndDate = endDate;
            queryHisSchemeInfoRequest.SchemeCode = schemeCode;
            QueryHisSchemeInfoRequest request = queryHisSchemeInfoRequest;
            // This history query is reached only through PTradeApi, so it has the same cast
            // requirement as the H5 deal query.
            return await ((PTradeApi)CurrApi).QueryHisSchemeInfos(request);
        }

        /// <summary>
        /// Builds the same request as QueryHisSchemeInfosAsync and adds SchemeInsCode, which
        /// narrows the history to one scheme instance.
        /// </summary>
        public async Task<Reply<QueryHisSchemeDetailInfoResponse>> QueryHisSchemeDetailInfosAsync(int beginDate, int endDate, string schemeCode, string schemeInsCode)
        {
            QueryHisSchemeDetailInfoRequest queryHisSchemeDetailInfoRequest = new QueryHisSchemeDetailInfoRequest(CurrUser);
            queryHisSchemeDetailInfoRequest.OpStation = TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, CurrUser as User);
            queryHisSchemeDetailInfoRequest.ExchangeType = ExchangeType;
            queryHisSchemeDetailInfoRequest.BeginDate = beginDate;
            queryHisSchemeDetailInfoRequest.EndDate = endDate;
            queryHisSchemeDetailInfoRequest.SchemeCode = schemeCode;
            queryHisSchemeDetailInfoRequest.SchemeInsCode = schemeInsCode;
            QueryHisSchemeDetailInfoRequest request = queryHisSchemeDetailInfoRequest;
            return await ((PTradeApi)CurrApi).QueryHisSchemeDetailInfos(request);
        }

        public async Task<Reply<QueryAccountProfitResponse>> QueryAccountProfitAsync(int startDate, int endDate, string fundAccount, string strategyId)
        {
            QueryAccountProfitRequest queryAccountProfitRequest = new QueryAccountProfitRequest(CurrUser);
            queryAccountProfitRequest.OpStation = TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, CurrUser as User);
            queryAccountProfitRequest.ExchangeType = ExchangeType;
            queryAccountProfitRequest.StartDate = startDate;
            queryAccountProfitRequest.EndDate = endDate;
            // The field names differ from the parameter names: fundAccount goes into OperatorNo
            // and strategyId goes into ParamList.
            queryAccountProfitRequest.OperatorNo = fundAccount;
            queryAccountProfitRequest.ParamList = strategyId;
            QueryAccountProfitRequest request = queryAccountProfitRequest;
            return await ((PTradeApi)CurrApi).QueryAccountProfit(request);
        }

        /// <summary>
        /// Private helper for the non-H5 strategy list, sent through the base API without a cast.
        /// </summary>
        private async Task<Reply<QueryStrategyInfoResponse>> QueryStrategyInfosAsync()
        {
            QueryStrategyInfoRequest request = new QueryStrategyInfoRequest(CurrUser)
            {
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, CurrUser as User),
                ExchangeType = ExchangeType
            };
            return await CurrApi.QueryStrategyInfos(request);
        }

        private async Task<Reply<QueryH5StrategyInfoResponse>> QueryH5StrategyInfosAsync()
        {
            // Unlike the other requests in this file, this one sets no ExchangeType, only the user
            // and operator station.
            QueryH5StrategyInfoRequest request = new QueryH5StrategyInfoRequest(CurrUser)
            {
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, CurrUser as User)
            };
            return await ((PTradeApi)CurrApi).QueryH5StrategyInfos(request);
        }

        private async Task<Reply<QueryStrategyStockCodeResponse>> QueryStrategyStockCodeAsync(int strategyProviderId, int strategyId)
        {
            // Both ids are forwarded as they are, with no validation here.
            QueryStrategyStockCodeRequest request = new QueryStrategyStockCodeRequest(CurrUser)
            {
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, CurrUser as User),
                ExchangeType = ExchangeType,
                StrategyProviderId = strategyProviderId,
                StrategyId = strategyId
            };
            return await CurrApi.QueryStrategyStockCode(request);
        }

        /// <summary>
        /// Fills StockGradeInfos from the server, keyed "{code}_{market}" as AddStockGradeInfo keys them.
        /// </summary>
        private async Task LoadStockGradesAsync()
        {
            // The request carries only CurrUser. Unlike every other query here, it sets no
            // operator station or exchange type.
            Reply<QueryAlgoStockGradeResponse> reply = await ((PTradeApi)CurrApi).QueryAlgoStockGrade(new QueryAlgoStockGradeRequest(CurrUser));
            // On an error reply the dictionary is left unchanged and the error is not reported to
            // the caller.
            if (!reply.HasError)
            {
                reply.Result.ForEach(delegate(QueryAlgoStockGradeResponse item)
                {
                    // The indexer overwrites rather than adds, so a repeated code and market keep
                    // the last grade in the reply instead of throwing. Codes missing from the
                    // reply keep any grade they already had.
                    StockGradeInfos[string.Format("{0}_{1}", item.StockCode, item.MarketNo)] = item;
                });
            }
        }

        /// <summary>
        /// The three steps run strictly in order, each one awaited. An exception thrown by any step
        /// ends the method before the steps after it run.
        /// </summary>
        public async Task RefreshAsync()
        {
            // This step is awaited to completion before the two queries run, so they see its
            // results.
            await LoadStockGradesAsync();
            await CurrUserQueryAlgoEnityAsync();
            await CurrUserQueryAlgoScheduleOfTodayAsync();
        }
    }
}
