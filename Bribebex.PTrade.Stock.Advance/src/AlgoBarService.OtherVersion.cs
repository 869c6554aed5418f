// Left out: pieces of another version of AlgoBarService (named in the README's Left out list).
namespace Bribebex.PTrade.Stock.Advance
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.TradeApi;

    public partial class AlgoBarService
    {
        // From AlgoBarService.InfoQueries.cs BasketBatchEntrust: another version's result collection (Reply.RequestId,
        // BatchRequestModel.Request/Response, BatchEntrustResponse.Success/Failure); BasketBatchEntrust now ends
        // with the collection loop of BatchEntrustAsync below, which reads this version's BatchRequestModel.Reply.
        private Reply<BatchEntrustResponse> BasketBatchEntrustResults(List<int> list)
        {
            BatchEntrustResponse entrustResults = new BatchEntrustResponse();
            foreach (var item in list)
            {
                BatchRequestModel<SchemeOrderResponse> value;
                var reply = new Reply() { RequestId = item };
                // Every id is removed here whether it succeeded or not, so the pending-request map
                // does not keep entries from this batch.
                if (BatchEntrustModels.TryRemove(item, out value))
                {
                    if (value != null && value.Response != null)
                    {
                        reply = value.Response.Reply;
                        entrustResults.Success.Add(value.Request);
                        entrustResults.Responses.Add(value.Response);
                    }
                    else
                    {
                        // A request whose entry holds no response counts as a failure with a
                        // placeholder reply carrying its request id, so Responses keeps one entry
                        // per removed request.
                        entrustResults.Failure.Add(value.Request);
                        entrustResults.Responses.Add(new SchemeOrderResponse() { Reply = new Reply() { Success = false, RequestId = item } });
                    }
                }
                reply.RequestId = -1;
            }
            // The batch reports an error if even one order failed, while the successful ones are
            // still returned.
            bool isHasError = entrustResults.Failure.Count != 0;
            return new Reply<BatchEntrustResponse>(entrustResults, isHasError);
        }

        // From AlgoBarService.Refresh.cs RefreshStrategyInfos: another version's reply, which holds its request.
        private void CloseStrategyRequest(Reply<QueryStrategyInfoResponse> res)
        {
            // The request is closed only on success. On an error reply it is left open, and the
            // result is returned as is.
            if (res != null && res.IsError == false)
            {
                var rep = res.Request;
                rep.Close();
            }
        }

        // From AlgoBarService.HisLoad.cs: the batch order of another version (BatchRequestModel.InvokerRequest);
        // its collection loop now ends BasketBatchEntrust (AlgoBarService.InfoQueries.cs), which sends the orders.
        /// <summary>
        /// Each request is paired with BatchEntrustModels at the same index, so that collection
        /// must hold at least requests.Count entries, in the same order as requests.
        /// </summary>
        private async Task<Reply<BatchEntrustResponse>> BatchEntrustAsync(IList<SchemeOrderRequest> requests)
        {
            List<int> list = new List<int>();
            // All model requests run one after another on a background task, and every one
            // finishes before any reply is read below.
            await TaskHelper.Run(() =>
            {
                for (int i = 0; i < requests.Count; i++)
                {
                    this.BatchEntrustModels[i].InvokerRequest();
                    // Records the model index for each request position; the result loop reads
                    // replies through this mapping.
                    list.Add(i);
                }
            });
            // The collection loop and summary that followed stand in BasketBatchEntrust (AlgoBarService.InfoQueries.cs).
            return re;
        }

        // From AlgoBarService.HisLoad.cs: nothing calls it; it reads H5StrategyState and CurrentStrategyId,
        // which no strategy response of this version carries.
        private async Task<Reply<QueryStrategyInfoResponse>> LoadStrategyInfoAsync()
        {
            // The copy-strategy reply is returned whatever happens to the strategy list. A
            // strategy-list error leaves all current strategy state unchanged.
            Reply<QueryStrategyInfoResponse> copyStrategyRe = await this.QueryCopyStrategyAsync();
            Reply<List<QueryH5StrategyInfoResponse>> strategyListRe = await this.QueryStrategyListAsync();
            if (!strategyListRe.HasError)
            {
                bool flag;
                // In H5 mode a strategy counts as active when its state is 0. Otherwise it counts
                // as active when CurrentStrategyId is not 0x1e.
                if (this.IsH5Mode)
                {
                    flag = strategyListRe.Result.Any<QueryH5StrategyInfoResponse>(x => x.H5StrategyState == 0L);
                }
                else
                {
                    flag = strategyListRe.Result.Any<QueryH5StrategyInfoResponse>(x => x.CurrentStrategyId != 0x1e);
                }
                if (flag)
                {
                    IEnumerable<QueryH5StrategyInfoResponse> enumerable;
                    if (this.IsH5Mode)
                    {
                        enumerable = Enumerable.Where<QueryH5StrategyInfoResponse>(strategyListRe.Result, x => x.H5StrategyState == 0L);
                    }
                    else
                    {
                        enumerable = Enumerable.Where<QueryH5StrategyInfoResponse>(strategyListRe.Result, x => x.CurrentStrategyId != 0x1e);
                    }
                    this.CurrDayStrategyList = new List<int>(enumerable.Select<QueryH5StrategyInfoResponse, int>(x => x.StrategyId));
                    // The field and the config share the same list instance as
                    // CurrDayStrategyList, so a change through one is seen through all three.
                    this.dayStrategyList = this.CurrDayStrategyList;
                    this.AlgoConfigInfo.DayTradeStrategyList = this.CurrDayStrategyList;
                    foreach (int item in this.CurrDayStrategyList)
                    {
                        StrategyInfo info = new StrategyInfo {
                            StrategyId = item,
                            IsSingleton = false,
                            IsAutoDrop = true
                        };
                        // Existing entries are kept as they are, and only new ids get an
                        // auto-drop, non-singleton entry. Ids that have dropped out are never
                        // removed here.
                        if (!this.AlgoConfigInfo.DayTradeStrategyDic.ContainsKey(info.StrategyId))
                        {
                            this.AlgoConfigInfo.DayTradeStrategyDic.Add(info.StrategyId, info);
                        }
                    }
                }
                else
                {
                    // When no strategy qualifies, FilterCurrDayStrategy picks the list instead.
                    // Only CurrDayStrategyList is replaced, leaving dayStrategyList and the config
                    // untouched.
                    IEnumerable<QueryH5StrategyInfoResponse> source = strategyListRe.Result.Where<QueryH5StrategyInfoResponse>(new Func<QueryH5StrategyInfoResponse, bool>(this.FilterCurrDayStrategy));
                    this.CurrDayStrategyList = new List<int>(source.Select<QueryH5StrategyInfoResponse, int>(x => x.StrategyId));
                }
            }
            return copyStrategyRe;
        }

        // From AlgoBarService.HisLoad.cs LoadAccountStockProfitInfosAsync and LoadAccountProfitInfosAsync: another
        // version's grouping keys; this version's QueryAccountProfitResponse has no trade account and names
        // Market, Kind and TradeDay MarketNo, AssetProp and BusinessDate.
        private void AccountProfitKeys(Reply<List<QueryAccountProfitResponse>> accountProfit, List<QueryAccountProfitResponse> list)
        {
                list = (from x in accountProfit.Result.GroupBy(
                                p => new
                                    {
                                        p.FundAccount, 
                                        p.TradeAccount, 
                                        p.Market, 
                                        p.Kind, 
                                        p.StockCode, 
                                        p.StrategyId
                                    }
                            )
                            select x.First()).OrderBy<QueryAccountProfitResponse, int>(x => x.TradeDay).ToList<QueryAccountProfitResponse>();
                list = (from x in accountProfit.Result.GroupBy(p => new { p.FundAccount, p.TradeAccount, p.Market, p.Kind }) select x.First()).OrderBy<QueryAccountProfitResponse, int>(x => x.TradeDay).ToList<QueryAccountProfitResponse>();
        }
    }
}
