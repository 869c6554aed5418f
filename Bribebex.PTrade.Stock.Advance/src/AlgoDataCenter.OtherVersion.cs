// Left out: pieces of another version of AlgoDataCenter (named in the README's Left out list).
namespace Bribebex.PTrade.Stock.Advance
{
    using System;
    using System.Threading.Tasks;
    using Bribebex.TradeApi;
    using TORREBEX.Log;

    public partial class AlgoDataCenter
    {
        // From AlgoDataCenter.Quote.cs: another version's query layer (TSRC requests with SysinfoReq and the
        // user's LoginCredential, IUser.TradeApi.Algo); this version's queries are AlgoDataCenter.Queries.cs's, and
        // the Quote piece's refresh methods call those.
        /// <summary>
        /// Every private query helper follows the same pattern: build the request with fresh system
        /// info and the account's login credential, await the server call, and on any exception log
        /// it and return null. Callers must handle a null reply.
        /// </summary>
        private async Task<Reply<QuerySchemeInfoResponse>> QuerySchemeInfos(IUser user, long schemecode = 0)
        {
            try
            {
                // schemecode is not passed to the request, so this always asks for all schemes of
                // the account.
                var tsrcRequest = new QuerySchemeInfoRequest
                {
                    SysinfoReq = TSRCRequestHelper.NewSysinfo(user),
                    LoginCredential = user.LoginCredential
                };

                // Algo /策略/ 查询策略
                return await user.TradeApi.Algo.QuerySchemeInfo(tsrcRequest);
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }

            return null;
        }

        private async Task<Reply<QuerySchemeInsInfoResponse>> QuerySchemeDetailInfos(IUser user, long schemeCode)
        {
            try
            {
                var tsrcRequest = new QuerySchemeInsInfoRequest
                {
                    SysinfoReq = TSRCRequestHelper.NewSysinfo(user),
                    LoginCredential = user.LoginCredential,
                    SchemeCode = schemeCode
                };

                // Algo /策略/ 查询策略
                return await user.TradeApi.Algo.QuerySchemeInsInfo(tsrcRequest);
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }

            return null;
        }

        /// <summary>
        /// A scheme code of 0 with empty filter strings is how the callers in this file request all
        /// entrusts of the account.
        /// </summary>
        private async Task<Reply<QueryAlgoEntrustResponse>> QueryAlgoEntrusts(IUser user, long schemeCode,
            string entrustNo = "", string stockCode = "", string marketNo = "")
        {
            try
            {
                var tsrcRequest = new QueryAlgoEntrustRequest
                {
                    SysinfoReq = TSRCRequestHelper.NewSysinfo(user),
                    LoginCredential = user.LoginCredential,
                    SchemeCode = schemeCode,
                    EntrustNo = entrustNo,
                    StockCode = stockCode,
                    MarketNo = marketNo
                };

                // Algo /策略/ 查询策略
                return await user.TradeApi.Algo.QueryAlgoEntrust(tsrcRequest);
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }

            return null;
        }

        private async Task<Reply<QueryAlgoDealResponse>> QueryAlgoDealInfos(IUser user,
            long schemeCode, string entrustNo = "", string dealNo = "", string stockCode = "", string marketNo = "")
        {
            try
            {
                var tsrcRequest = new QueryAlgoDealRequest
                {
                    SysinfoReq = TSRCRequestHelper.NewSysinfo(user),
                    LoginCredential = user.LoginCredential,
                    SchemeCode = schemeCode,
                    EntrustNo = entrustNo,
                    DealNo = dealNo,
                    StockCode = stockCode,
                    MarketNo = marketNo
                };

                // Algo /策略/ 查询策略
                return await user.TradeApi.Algo.QueryAlgoDeal(tsrcRequest);
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }

            return null;
        }

        /// <summary>
        ///     查询历史算法交易概要信息
        /// </summary>
        /// <param name="beginDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns>策略列表</returns>
        private async Task<Reply<QueryHisSchemeInfoResponse>> QueryHisSchemeInfo(IUser user,
            int beginDate, int endDate, string schemeCode)
        {
            try
            {
                var tsrcRequest = new QueryHisSchemeInfoRequest
                {
                    SysinfoReq = TSRCRequestHelper.NewSysinfo(user),
                    LoginCredential = user.LoginCredential,
                    BeginDate = beginDate,
                    EndDate = endDate,
                    SchemeCode = schemeCode
                };

                // Algo /策略/ 查询策略
                return await user.TradeApi.Algo.QueryHisSchemeInfo(tsrcRequest);
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }

            return null;
        }

        /// <summary>
        ///     查询历史算法交易明细信息
        /// </summary>
        /// <param name="beginDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="schemeCode">策略编号</param>
        /// <returns>策略明细列表</returns>
        private async Task<Reply<QueryHisSchemeDetailInfoResponse>> QueryHisSchemeDetailInfo(IUser user,
            int beginDate, int endDate, string schemeCode, string schemeInsCode)
        {
            try
            {
                var tsrcRequest = new QueryHisSchemeDetailInfoRequest
                {
                    SysinfoReq = TSRCRequestHelper.NewSysinfo(user),
                    LoginCredential = user.LoginCredential,
                    BeginDate = beginDate,
                    EndDate = endDate,
                    SchemeCode = schemeCode,
                    SchemeInsCode = schemeInsCode
                };

                // Algo /策略/ 查询策略
                return await user.TradeApi.Algo.QueryHisSchemeDetailInfo(tsrcRequest);
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }

            return null;
        }

        /// <summary>
        ///     查询资金账户收益
        /// </summary>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="fundAccount">资金账户</param>
        /// <param name="strategyId">策略ID</param>
        /// <returns>策略明细列表</returns>
        private async Task<Reply<QueryAccountProfitResponse>> QueryAccountProfitFromServer(IUser user,
            int startDate, int endDate, string fundAccount, string strategyId)
        {
            try
            {
                var tsrcRequest = new QueryAccountProfitRequest
                {
                    SysinfoReq = TSRCRequestHelper.NewSysinfo(user),
                    LoginCredential = user.LoginCredential,
                    StartDate = startDate,
                    EndDate = endDate,
                    FundAccount = fundAccount,
                    StrategyId = strategyId
                };

                // Algo /策略/ 查询策略
                return await user.TradeApi.Algo.QueryAccountProfit(tsrcRequest);
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }

            return null;
        }

        private async Task<Reply<QueryStrategyInfoResponse>> QueryStrategyInfo(IUser user)
        {
            try
            {
                var tsrcRequest = new QueryStrategyInfoRequest
                {
                    SysinfoReq = TSRCRequestHelper.NewSysinfo(user),
                    LoginCredential = user.LoginCredential
                };

                // Algo /策略/ 查询策略
                return await user.TradeApi.Algo.QueryStrategyInfo(tsrcRequest);
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }

            return null;
        }

        public async Task<Reply<QueryStrategyStockCodeResponse>> QueryStrategyStockCode(IUser user, int strategyProviderId, int strategyId)
        {
            try
            {
                var tsrcRequest = new QueryStrategyStockCodeRequest
                {
                    SysinfoReq = TSRCRequestHelper.NewSysinfo(user),
                    LoginCredential = user.LoginCredential,
                    StrategyProviderId = strategyProviderId,
                    StrategyId = strategyId
                };

                // Algo /策略/ 查询策略标的
                return await user.TradeApi.Algo.QueryStrategyStockCode(tsrcRequest);
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }

            return null;
        }

    }
}
