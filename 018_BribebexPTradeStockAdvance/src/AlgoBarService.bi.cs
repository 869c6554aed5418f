namespace Bribebex.PTrade.Stock.Advance
{
    using TORREBEX.WPF.Core;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Stock.Advance.Models;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;

    public partial class AlgoBarService : BindableBase
    {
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
            StringBuilder builder = new StringBuilder();
            Reply<BatchEntrustResponse> re = new Reply<BatchEntrustResponse>();
            for (int i = 0; i < requests.Count; i++)
            {
                // Only the first scheme stock of each request is used, and only to word the
                // failure messages.
                AlgoSchemeStock item = requests[i].SchemeStocks.FirstOrDefault<AlgoSchemeStock>();
                try
                {
                    Reply<SchemeOrderResponse> reply = this.BatchEntrustModels[list[i]].Reply;
                    // The response is recorded even for failed requests, so SchemeResponses always
                    // has one entry per request that did not throw.
                    re.Response.SchemeResponses.Add(reply.Response);
                    if (reply.HasError)
                    {
                        re.Response.FailNum++;
                        builder.AppendLine($"{item.ReportCode}下单{item.InsAmount}股拆单失败：{reply.ErrorInfo}");
                    }
                    else if (reply.Response.SchemeCode < 1L)
                    {
                        re.Response.FailNum++;
                        builder.AppendLine($"{item.ReportCode}下单{item.InsAmount}股拆单失败");
                    }
                    else
                    {
                        re.Response.SuccessNum++;
                    }
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, null);
                    re.Response.FailNum++;
                    builder.AppendLine($"{item.ReportCode}下单{item.InsAmount}股拆单失败");
                }
            }
            // The summary and error are set only when at least one split failed. For example, 5
            // requests with 2 failures put "总共5拆单，成功3拆单,失败2" above the two per-order lines.
            if (re.Response.FailNum > 0)
            {
                builder.Insert(0, $"总共{re.Response.SuccessNum + re.Response.FailNum}拆单，成功{re.Response.SuccessNum}拆单,失败{re.Response.FailNum}");
                re.SetError(builder.ToString());
            }
            return re;
        }

        private async Task LoadHisSchemeInfosAsync(int beginDate, int endDate, string schemeCode)
        {
            List<QueryHisSchemeInfoResponse> list = new List<QueryHisSchemeInfoResponse>();
            Reply<List<QueryHisSchemeInfoResponse>> hisSchemeInfoRe = await this.QueryHisSchemeInfoAsync(beginDate, endDate, schemeCode);
            // On a query error the message is shown and the list stays empty, so the displayed
            // history is cleared rather than kept.
            if (hisSchemeInfoRe.HasError)
            {
                MessageBox.Error(hisSchemeInfoRe.ErrorInfo, "错误");
            }
            else if (this.GroupId == 0xc5)
            {
                list = hisSchemeInfoRe.Result.Where<QueryHisSchemeInfoResponse>(new Func<QueryHisSchemeInfoResponse, bool>(this.FilterHisSchemeInfo)).ToList<QueryHisSchemeInfoResponse>();
            }
            else
            {
                list = new List<QueryHisSchemeInfoResponse>(hisSchemeInfoRe.Result);
            }
            this.HisSchemeInfos = new ObservableCollection<QueryHisSchemeInfoResponse>(list);
        }

        private async Task LoadHisSchemeDetailInfosAsync(int beginDate, int endDate, string schemeCode, string schemeInsCode)
        {
            List<QueryHisSchemeDetailInfoResponse> list = new List<QueryHisSchemeDetailInfoResponse>();
            Reply<List<QueryHisSchemeDetailInfoResponse>> hisSchemeDetailInfoRe = await this.QueryHisSchemeDetailInfoAsync(beginDate, endDate, schemeCode, schemeInsCode);
            if (hisSchemeDetailInfoRe.HasError)
            {
                MessageBox.Error(hisSchemeDetailInfoRe.ErrorInfo, "错误");
            }
            else if (this.GroupId == 0xc5)
            {
                list = hisSchemeDetailInfoRe.Result.Where<QueryHisSchemeDetailInfoResponse>(new Func<QueryHisSchemeDetailInfoResponse, bool>(this.FilterHisSchemeDetailInfo)).ToList<QueryHisSchemeDetailInfoResponse>();
            }
            else
            {
                list = new List<QueryHisSchemeDetailInfoResponse>(hisSchemeDetailInfoRe.Result);
            }
            this.HisSchemeDetailInfos = new ObservableCollection<QueryHisSchemeDetailInfoResponse>(list);
        }

        private async Task LoadAccountStockProfitInfosAsync(int startDate, int endDate, string fundAccount, string strategyId)
        {
            List<QueryAccountProfitResponse> list = new List<QueryAccountProfitResponse>();
            Reply<List<QueryAccountProfitResponse>> accountProfit = await this.QueryAccountProfitAsync(startDate, endDate, fundAccount, strategyId);
            if (accountProfit.HasError)
            {
                MessageBox.Error(accountProfit.ErrorInfo, "错误");
            }
            else
            {
                // Keeps only the first row that arrives for each account, market, kind, stock and
                // strategy, so which day's figures survive depends on the order the server returns
                // them. The kept rows are then sorted by TradeDay.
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
            }
            this.AccountStockProfitInfos = new ObservableCollection<QueryAccountProfitResponse>(list);
        }

        private async Task LoadAccountProfitInfosAsync(int startDate, int endDate, string fundAccount, string strategyId)
        {
            List<QueryAccountProfitResponse> list = new List<QueryAccountProfitResponse>();
            Reply<List<QueryAccountProfitResponse>> accountProfit = await this.QueryAccountProfitAsync(startDate, endDate, fundAccount, strategyId);
            if (accountProfit.HasError)
            {
                MessageBox.Error(accountProfit.ErrorInfo, "错误");
            }
            else
            {
                // The key leaves out stock and strategy, giving one row per account, market and
                // kind. The first row returned wins, as in the per-stock load.
                list = (from x in accountProfit.Result.GroupBy(p => new { p.FundAccount, p.TradeAccount, p.Market, p.Kind }) select x.First()).OrderBy<QueryAccountProfitResponse, int>(x => x.TradeDay).ToList<QueryAccountProfitResponse>();
            }
            this.AccountProfitInfos = new ObservableCollection<QueryAccountProfitResponse>(list);
        }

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
    }
}
