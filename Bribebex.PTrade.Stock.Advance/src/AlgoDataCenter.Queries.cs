/*
 * Builds typed query requests for algorithmic trading schemes, their entrusts and deals, scheme
 * history, account profit and strategy lists, then sends each one to the API object that GetApi
 * returns for the given user. Every method follows the same steps: create the request from the
 * user, stamp OpStation from TradeHelper using ToolMenuId and the user, copy the instance's
 * ExchangeType, set the method's own filters, then await the API call. The Reply is returned
 * unchanged. Instance state is only read (ToolMenuId, ExchangeType) and never written, so the
 * calls do not depend on each other's order.
 */
using System;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance
{
    public partial class AlgoDataCenter : BindableBase
    {
        #region 实现刷新方法
        /// <summary>
        /// Queries scheme instance information filtered by scheme code alone. Its two overloads
        /// below share the name but return different reply types, so the parameter count decides
        /// which query runs.
        /// </summary>
        public async Task<Reply<QuerySchemeInsInfoResponse>> RefreshSchemeEntrustInfos(IUser user, long schemeCode)
        {
            QuerySchemeInsInfoRequest request = new QuerySchemeInsInfoRequest(user);
            // The cast with "as" yields null when the IUser is not a User, and that null is passed
            // to TradeHelper as it is.
            request.OpStation = Bribebex.PTrade.Core.TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, user as User);
            request.ExchangeType = ExchangeType;
            request.SchemeCode = schemeCode;
            return await GetApi(user).QuerySchemeInsInfos(request);
        }

        /// <summary>
        /// Adds entrust number, stock code and market to the scheme filter and calls
        /// QueryAlgoEntrusts instead of the scheme-instance query.
        /// </summary>
        public async Task<Reply<QueryAlgoEntrustResponse>> RefreshSchemeEntrustInfos(IUser user, long schemeCode, string entrustNo,
            string stockCode, string marketNo)
        {
            QueryAlgoEntrustRequest request = new QueryAlgoEntrustRequest(user);
            request.OpStation = Bribebex.PTrade.Core.TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, user as User);
            request.ExchangeType = ExchangeType;
            request.SchemeCode = schemeCode;

            request.StockCode = stockCode;
            request.MarketNo = marketNo;
            request.EntrustNo = entrustNo;
            return await GetApi(user).QueryAlgoEntrusts(request);
        }

        /// <summary>
        /// Takes the same filters as the entrust overload plus a deal number, and calls
        /// QueryAlgoDeals.
        /// </summary>
        public async Task<Reply<QueryAlgoDealResponse>> RefreshSchemeEntrustInfos(IUser user, long schemeCode, string entrustNo,
            string stockCode, string marketNo,string dealNo)
        {
            QueryAlgoDealRequest request = new QueryAlgoDealRequest(user);
            request.OpStation = Bribebex.PTrade.Core.TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, user as User);
            request.ExchangeType = ExchangeType;
            request.SchemeCode = schemeCode;

            request.StockCode = stockCode;
            request.MarketNo = marketNo;
            request.EntrustNo = entrustNo;
            request.DealNo = dealNo;
            return await GetApi(user).QueryAlgoDeals(request);
        }
        #endregion

        #region 请求数据方法
        /// <summary>
        /// 算法监控-历史方案信息采集
        /// </summary>
        public async Task<Reply<QueryHisSchemeInfoResponse>> QueryHisSchemeInfos(IUser user, int beginDate, int endDate, string schemeCode)
        {
            QueryHisSchemeInfoRequest request = new QueryHisSchemeInfoRequest(user);
            request.OpStation = Bribebex.PTrade.Core.TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, user as User);
            request.ExchangeType = ExchangeType;
            request.BeginDate = beginDate;
            request.EndDate = endDate;
            // The scheme code is a string in this query, while the refresh overloads take a long.
            request.SchemeCode = schemeCode;
            return await GetApi(user).QueryHisSchemeInfos(request);
        }
        /// <summary>
        /// 算法监控-历史方案详细信息采集
        /// </summary>
        public async Task<Reply<QueryHisSchemeDetailInfoResponse>> QueryHisSchemeDetailInfos(IUser user, int beginDate, int endDate, string schemeCode, string schemeInsCode)
        {
            QueryHisSchemeDetailInfoRequest request = new QueryHisSchemeDetailInfoRequest(user);
            request.OpStation = Bribebex.PTrade.Core.TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, user as User);
            request.ExchangeType = ExchangeType;
            request.BeginDate = beginDate;
            request.EndDate = endDate;
            request.SchemeCode = schemeCode;
            request.SchemeInsCode = schemeInsCode;
            return await GetApi(user).QueryHisSchemeDetailInfos(request);
        }
        /// <summary>
        /// Here the request uses StartDate rather than BeginDate.
        /// </summary>
        public async Task<Reply<QueryAccountProfitResponse>> QueryAccountProfit(IUser user, int startDate, int endDate, string fundAccount, string strategyId)
        {
            QueryAccountProfitRequest request = new QueryAccountProfitRequest(user);

            request.OpStation = Bribebex.PTrade.Core.TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, user as User);
            request.ExchangeType = ExchangeType;
            request.StartDate = startDate;
            request.EndDate = endDate;
            // The fundAccount argument is placed in OperatorNo, and the next line puts strategyId
            // into ParamList, so callers must pass values in the form those request fields expect.
            request.OperatorNo = fundAccount;
            request.ParamList = strategyId;

            return await GetApi(user).QueryAccountProfit(request);
        }
        /// <summary>
        /// Sends no filters beyond OpStation and ExchangeType, so the reply covers whatever the API
        /// returns for this user and exchange type.
        /// </summary>
        public async Task<Reply<QueryStrategyInfoResponse>> QueryStrategyInfos(IUser user)
        {
            QueryStrategyInfoRequest request = new QueryStrategyInfoRequest(user);
            request.OpStation = Bribebex.PTrade.Core.TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, user as User);
            request.ExchangeType = ExchangeType;
            return await GetApi(user).QueryStrategyInfos(request);
        }
        /// <summary>
        /// Both identifiers are ints here, unlike the string strategyId taken by
        /// QueryAccountProfit.
        /// </summary>
        public async Task<Reply<QueryStrategyStockCodeResponse>> QueryStrategyStockCodes(IUser user, int strategyProviderId, int strategyId)
        {
            QueryStrategyStockCodeRequest request = new QueryStrategyStockCodeRequest(user);
            request.OpStation = Bribebex.PTrade.Core.TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, user as User);
            request.ExchangeType = ExchangeType;
            request.StrategyProviderId = strategyProviderId;
            request.StrategyId = strategyId;
            // The API method name is singular (QueryStrategyStockCode), unlike this wrapper's
            // plural name.
            return await GetApi(user).QueryStrategyStockCode(request);
        }
        #endregion
    }
}
