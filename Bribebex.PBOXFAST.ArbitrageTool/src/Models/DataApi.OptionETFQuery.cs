/*
 * Runs option and ETF queries against the broker API and copies each reply into a response object
 * or list that the caller supplies. Each method builds a request from an account object
 * (OptionUser or SecuUser), awaits the API, and converts codes between the caller's market codes
 * and broker exchange types with MarketExchangeTypeHelper and the translate helpers. Because each
 * method returns a Task with no value, a waiting caller reads the results from the filled objects
 * after the AutoResetEvent is set. The first four methods set the event whether or not the reply
 * has an error. The ETF detail method chains two queries and sets the event only after it adds a
 * complete entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.ArbitrageTool.Models
{
    public partial class DataApi : SELLAFEN.IDataApi
    {

        /// <summary>
        /// 查询期权现金头寸可用
        /// </summary>
        private async Task QueryStockOptionEnAmount(SELLAFEN.OptionToCashRequest query, SELLAFEN.OptionToCashResponse response, AutoResetEvent are)
        {
            // The request is built on OptionUser, and the caller's codes for market, buy/sell,
            // open/close and covered flag are each converted to broker values before sending.
            var request = new OptionQryEnAmountRequest(OptionUser);
            request.ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(query.ExchangeType);
            request.OptionCode = query.OptionCode;
            request.EntrustPrice = query.EntrustPrice;
            request.EntrustBS = StructToEntrustBSTranslate(query.EntrustBS);
            request.EntrustOC = GetErlyDirection(query.EntrustOC);
            request.CoveredFlag = GetCoveredFlag(query.CoveredFlag);
            var reply = await OptionUser.OptionApiService.QueryEnAmount(request);
            // On error neither amount is written, so the response keeps the values the caller gave
            // it; unlike GetEntrustStatusResponse, this method sets no error flag.
            if (!reply.HasError)
            {
                response.EnableAmount = reply.Response.EnableAmount;
                response.MaxEntrustAmount = reply.Response.MaxEntrustAmount;
            }
            // Set comes after the await so the waiting caller sees the filled fields; an exception
            // thrown by the await skips it.
            are.Set();
        }

        /// <summary>
        /// 期权行权信息查询
        /// </summary>
        private async Task QueryOptionExeassignRequest(System.Collections.Generic.List<SELLAFEN.OptionExeassignResponse> list, AutoResetEvent are)
        {
            var request = new OptionQryAssignRequest(OptionUser);
            var reply = await OptionUser.Api.QueryOpitonAssign(request);
            // On error the list is left unchanged; otherwise rows are appended after anything the
            // list already holds.
            if (!reply.HasError)
            {
                foreach (var obj in reply.Result)
                {
                    SELLAFEN.OptionExeassignResponse itm = new SELLAFEN.OptionExeassignResponse();
                    // This runs the opposite way to the request side: a broker exchange type is
                    // converted back to the caller's market code.
                    itm.ExchangeType = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(obj.ExchangeType);
                    itm.OptionHoldType = GetOptionHoldDirection(obj.HoldType);
                    itm.OptionCode = obj.OptionCode;
                    itm.StockCode = obj.StockCode;
                    itm.OptionName = obj.OptionName;
                    itm.OptionType = GetOptionType(obj.OptionType);
                    itm.StockType = obj.OptionType.ToString();
                    itm.ExercisePrice = obj.ExercisePrice;
                    itm.ExerciseAmount = obj.ExerciseAmount;
                    itm.ExefrozenBalance = obj.ExefrozenBalance;
                    itm.SettleAmount = obj.SettleAmount;
                    itm.SettleBalance = obj.SettleBalance;
                    list.Add(itm);
                }
            }
            are.Set();
        }

        /// <summary>
        /// 根据委托合同号查询委托状态
        /// </summary>
        private async Task GetEntrustStatusResponse(int entrustNo, SELLAFEN.StockOptionEntrustResponse response, AutoResetEvent are)
        {
            var request = new OptionQryEntrustRequest(OptionUser);
            // The number is sent as its decimal text, and the same text is compared with each row,
            // so entrustNo 1234 becomes "1234" and matches a row keyed "1234&1", because
            // Split('&')[0] gives "1234".
            request.EntrustNo = entrustNo.ToString();
            var reply = await OptionUser.Api.QueryEntrust(request);
            // The counter lists the orders in Result, each keyed "number&exchange type": the answer
            // is the row of this number.
            reply.Response = reply.Result.FirstOrDefault(e => e.EntrustNo.Split('&')[0] == request.EntrustNo);
            // On error, or with no row of this number, only HasError and ErrorInfo are filled;
            // every other field keeps the value the caller gave it.
            if (reply.HasError || reply.Response == null)
            {
                response.HasError = true;
                response.ErrorInfo = reply.ErrorInfo;
            }
            else
            {
                response.InitDate = reply.Response.InitDate;
                response.EntrustTime = reply.Response.EntrustTime;
                // The number comes from the argument, not the row, because the row's number
                // carries the "&" suffix.
                response.EntrustNo = entrustNo;
                response.BatchNo = reply.Response.BatchNo;
                response.BusinessAmount = reply.Response.BusinessAmount;
                response.BusinessBalance = reply.Response.BusinessBalance;
                response.BusinessPrice = reply.Response.BusinessPrice;
                response.EntrustAmount = reply.Response.EntrustAmount;
                response.EntrustBS = UfxEntrustBSTranslate(reply.Response.EntrustBS);
                response.EntrustDate = reply.Response.EntrustDate;
                response.EntrustPrice = reply.Response.EntrustPrice;
                response.EntrustStatus = GetEntrustState(reply.Response.EntrustStatus);
                response.ReportTime = reply.Response.ReportTime;
                response.StockCode = reply.Response.StockCode;
                // The name is taken from the row's OptionName field.
                response.StockName = reply.Response.OptionName;
            }
            are.Set();
        }

        /// <summary>
        /// 查询ETF名称代码对应表
        /// </summary>
        private async Task GetETFCodeQueryListResponse(List<SELLAFEN.ETFCodeQueryResponse> list, AutoResetEvent are)
        {
            // The whole code table is requested with no filter, and each row becomes one list
            // entry.
            var request = new ETFCodeQryRequest(SecuUser);
            var reply = await SecuUser.Api.QueryETFCode(request);
            if (!reply.HasError)
            {
                foreach (var obj in reply.Result)
                {
                    // Only the two codes are copied from each row; the other columns of the table
                    // are dropped.
                    list.Add(new SELLAFEN.ETFCodeQueryResponse
                        {
                            StockCode = obj.StockCode,
                            FundCode = obj.FundCode
                        }
                    );
                }
            }
            are.Set();
        }

        /// <summary>
        /// 查询ETF详情数据
        /// </summary>
        private async Task GetETFDetailsListResponse(SELLAFEN.ETFDetailInfoRequest etf, List<SELLAFEN.ETFDetailInfoResponse> list, AutoResetEvent are)
        {
            // The full code table is fetched again here, not taken from
            // GetETFCodeQueryListResponse.
            var reply = await SecuUser.Api.QueryETFCode(new ETFCodeQryRequest(SecuUser));
            // On a broker error, a missing match or a failed component query, the method returns
            // without setting the event, so the caller's list stays empty; the caller's wait then
            // ends with the task.
            if (reply.HasError)
                return;
            var etfResponses = reply.Result;
            // The caller's StockCode is matched against the table's FundCode column, and the
            // matched row's StockCode is then sent to the component query. For example, a request
            // for fund code X picks the row whose FundCode is X and queries components by that
            // row's StockCode.
            ETFCodeQryResponse re = etfResponses.FirstOrDefault(i => i.FundCode == etf.StockCode);
            if (re == null) return;
            var msg = new ETFComponentQryRequest(SecuUser);
            msg.StockCode = re.StockCode;
            var replyresult = await SecuUser.Api.QueryETFComponent(msg);
            if (replyresult.HasError)
                return;
            // A call adds at most one entry, built from the matched table row plus its component
            // list.
            var etfDetailInfo = new SELLAFEN.ETFDetailInfoResponse();
            etfDetailInfo.ETFCode = re.FundCode;
            etfDetailInfo.ETFCode1 = re.StockCode;
            etfDetailInfo.ETFCode2 = re.CapitalCode;
            etfDetailInfo.ETFCode3 = re.SubscribeCode;
            etfDetailInfo.ETFCode4 = re.SubscriptionCode;
            etfDetailInfo.PreCashBalance = re.CashComponent;
            etfDetailInfo.Nav = re.Nav;
            etfDetailInfo.NavperCu = re.NavPercu;
            etfDetailInfo.CashBalance = re.CashBalance;
            etfDetailInfo.MaxCashRatio = re.MaxCashRatio;
            // Publish is set to true for every entry this method builds.
            etfDetailInfo.Publish = true;
            etfDetailInfo.TradingDay = re.TradingDay;
            etfDetailInfo.MintradeUnit = re.ReportUnit;
            etfDetailInfo.Complist = new System.Collections.Generic.List<SELLAFEN.EtfComponentInfo>();
            // Each component's market is converted from a broker exchange type to a market code;
            // the other fields are copied as they are.
            foreach (var obj in replyresult.Result)
            {
                SELLAFEN.EtfComponentInfo com = new SELLAFEN.EtfComponentInfo();
                com.ComponentMarket = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(obj.ComponentMarket);
                com.ComponentCode = obj.ComponentCode;
                com.ComponentAmount = obj.ComponentAmount;
                com.ComponentName = obj.ComponentName;
                com.ReplaceBalance = obj.ReplaceBalance;
                com.ReplaceFlag = obj.ReplaceFlag;
                com.ReplaceRatio = obj.ReplaceRatio;
                etfDetailInfo.Complist.Add(com);
            }
            list.Add(etfDetailInfo);
            // The event is set after list.Add, so a waiter released by it finds the entry already
            // in the list.
            are.Set();
        }
    }
}
