/*
 * Carries out the stock and ETF trading side of the data interface for the logged-in SecuUser. It
 * turns the tool's request objects into trade API requests and maps the replies back. Order,
 * withdraw, ETF and capital calls start an async API call through WPFExecutor.Execute, then block
 * the caller on an AutoResetEvent until the delegate signals it, so callers see them as
 * synchronous. Entrust, position, capital and trade queries mostly read the cached lists in
 * SecuUser.TradeData instead of calling the API. StockQueryEntrustOtherSocket turns cached
 * entrusts into TrustModel rows and restarts a DispatcherTimer when it sees buy or subscription
 * entrusts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using SELLAFEN;
using TORREBEX.WPF;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.ArbitrageTool.Models
{
    public partial class DataApi : IDataApi
    {
        #region IDataApi 成员

        /// <summary>
        /// Sends a list of stock orders as one batch and returns a result for each order. An order
        /// whose market maps to exchange type "2" makes the whole batch be refused here, without
        /// any API call.
        /// </summary>
        public StockEntrustResponsePack StockBatchEntrust(List<StockEntrustRequest> entrusts)
        {
            StockEntrustResponsePack response = new StockEntrustResponsePack();

            List<TradeApi.EntrustRequest> requests = new List<TradeApi.EntrustRequest>();
            foreach (var e in entrusts)
            {
                // The market code is converted once, and the same value drives both the refusal
                // check and the request.
                string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(e.Market);
                if (exchangeType == "2")  // 不支持深市股份报价回购
                {
                    // Example: with 3 orders where the second maps to "2", SuccessNum is 0,
                    // FailNum is 3, and three placeholder results with EntrustNo -1 and BatchNo
                    // "-1" are returned. Requests already built for earlier orders are dropped.
                    response.SuccessNum = 0;
                    response.FailNum = entrusts.Count;
                    foreach (var en in entrusts)
                    {
                        StockEntrustResponse esre = new StockEntrustResponse();
                        esre.StockCode = en.StockCode;
                        esre.EntrustNo = -1;
                        esre.BatchNo = "-1";
                        esre.EntrustAmount = en.EntrustAmount;
                        esre.EntrustBS = en.EntrustBS;
                        response.stockEntrustResponses.Add(esre);
                    }
                    return response;
                }
                // Each request is bound to the current SecuUser. A buy/sell flag of "1" maps to
                // '1'; any other value, null included, maps to '2'.
                TradeApi.EntrustRequest entrust = new TradeApi.EntrustRequest(this.SecuUser)
                {
                    ExchangeType = exchangeType,
                    StockCode = e.StockCode,
                    EntrustPrice = e.EntrustPrice,
                    EntrustAmount = e.EntrustAmount,
                    EntrustProp = e.EntrustProp,
                    EntrustBs = e.EntrustBS == "1" ? '1' : '2'
                };
                requests.Add(entrust);
            }

            // 显式调用异步API，阻塞等待结果返回。
            AutoResetEvent are = new AutoResetEvent(false);
            // The event starts unsignaled. The delegate sets it once the reply has been mapped, so
            // the response is complete when WaitOne returns below.
            WPFExecutor.Execute(async () =>
            {
                Bribebex.TradeApi.Reply<Bribebex.TradeApi.BatchEntrustResponse> reply = await SecuUser.BatchEntrust(requests);

                // 解析接口返回的结果到WPF通用格式的response
                if (!reply.HasError)
                {
                    List<StockEntrustResponse> stockEntrustResponses = new List<StockEntrustResponse>();
                    // Results are paired with input orders by index. This relies on the reply
                    // listing them in request order and holding no more entries than entrusts.
                    // Code, amount, side and batch number come from the input; entrust number and
                    // time come from the reply.
                    for (int i = 0; i < reply.Response.Responses.Count; i++)
                    {
                        StockEntrustResponse stockEntrustResponse = new StockEntrustResponse();
                        stockEntrustResponse.StockCode = entrusts[i].StockCode;
                        stockEntrustResponse.EntrustAmount = entrusts[i].EntrustAmount;
                        stockEntrustResponse.EntrustBS = entrusts[i].EntrustBS;
                        stockEntrustResponse.EntrustNo = reply.Response.Responses[i].EntrustNo;
                        stockEntrustResponse.EntrustTime = reply.Response.Responses[i].EntrustTime;
                        stockEntrustResponse.BatchNo = entrusts[i].batchNo;
                        stockEntrustResponses.Add(stockEntrustResponse);
                    }
                    // The counts are copied from the reply rather than counted from the mapped
                    // list.
                    response.SuccessNum = reply.Response.SuccessNum;
                    response.FailNum = reply.Response.FailNum;
                    response.stockEntrustResponses = stockEntrustResponses;
                }
                else
                {
                    // On error only the error flag and text are set, and the result list is left
                    // as the response created it.
                    response.HasError = true;
                    response.ErrorInfo = reply.ErrorInfo;
                }
                are.Set();
            });
            // Blocks until are.Set runs in the delegate; the event is disposed only after the wait
            // returns.
            are.WaitOne();
            are.Dispose();

            return response;
        }

        /// <summary>
        /// Withdraws one order by entrust number. The response carries only error information and
        /// keeps its defaults on success.
        /// </summary>
        public StockWithdrawResponse StockWithdraw(StockWithdrawEntrustRequest withdraw)
        {
            StockWithdrawResponse response = new StockWithdrawResponse();
            AutoResetEvent are = new AutoResetEvent(false);

            WPFExecutor.Execute(async() =>
            {
                // 调用文华撤单接口进行撤单操作
                WithdrawRequest request = new WithdrawRequest(this.SecuUser);

                request.EntrustNo = withdraw.EntrustNo.ToString();
                // 撤单前查询委托交易市场，撤单需要交易市场
                EntrustQryResponse entrust;
                // The exchange type comes from the cached entrust dictionary, keyed by the entrust
                // number as a string. If the entrust is not cached, this code leaves ExchangeType
                // unset on the request.
                if (this.SecuUser.TradeData.EntrustDictionary.TryGetValue(withdraw.EntrustNo.ToString(), out entrust))
                {
                    request.ExchangeType = entrust.ExchangeType;
                }
                // The single withdraw goes through SecuApiService.Withdraw, while the batch
                // version below calls SecuUser.BatchWithdraw.
                var reply = await this.SecuUser.SecuApiService.Withdraw(request);
                if (reply.HasError)
                {
                    response.HasError = true;
                    response.ErrorInfo = reply.ErrorInfo;
                }
                are.Set();
            });
            are.WaitOne();
            are.Dispose();

            return response;
        }

        /// <summary>
        /// Builds one WithdrawRequest per input and sends them all in one call. Only error
        /// information is returned.
        /// </summary>
        public ComStockWithdrawResponse StockBatchWithdraw(List<StockWithdrawEntrustRequest> withdraws)
        {
            ComStockWithdrawResponse response = new ComStockWithdrawResponse();
            AutoResetEvent are = new AutoResetEvent(false);

            WPFExecutor.Execute(async() =>
            {

                List<WithdrawRequest> withdrawRequests = new List<WithdrawRequest>();
                foreach (var withdraw in withdraws)
                {
                    // 调用文华撤单接口进行撤单操作
                    WithdrawRequest request = new WithdrawRequest(this.SecuUser);
                    request.EntrustNo = withdraw.EntrustNo.ToString();
                    // EntrustProp "0" is set on each batch request; the single withdraw above does
                    // not set it.
                    request.EntrustProp = "0";
                    // 撤单前查询委托交易市场，撤单需要交易市场
                    EntrustQryResponse entrust;
                    if (this.SecuUser.TradeData.EntrustDictionary.TryGetValue(withdraw.EntrustNo.ToString(), out entrust))
                    {
                        request.ExchangeType = entrust.ExchangeType;
                    }
                    withdrawRequests.Add(request);
                }

                // An empty input list still reaches BatchWithdraw, with an empty request list.
                var reply = await this.SecuUser.BatchWithdraw(withdrawRequests);
                if (reply.HasError)
                {
                    response.HasError = true;
                    response.ErrorInfo = reply.ErrorInfo;
                }
                are.Set();
            });
            are.WaitOne();
            are.Dispose();

            return response;
        }

        /// <summary>
        /// Submits an ETF subscription with side fixed to '1' and EntrustProp "0", placing the
        /// caller's BatchNo in BranchNo. Only IsError and ErrorInfo are filled; no entrust number
        /// is copied back on success.
        /// </summary>
        public ETFApplyResonse ETFApply(ETFApplyRequest apply)
        {
            ETFApplyResonse Response = new ETFApplyResonse();
            AutoResetEvent are = new AutoResetEvent(false);

            WPFExecutor.Execute(async() =>
            {
                Bribebex.TradeApi.ETFApplyRequest request = new Bribebex.TradeApi.ETFApplyRequest(this.SecuUser)
                {
                    ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(apply.Market),
                    StockCode = apply.StockCode,
                    EntrustAmount = apply.EntrustAmount,
                    EntrustPrice = apply.EntrustPrice,
                    EntrustBs = '1',
                    EntrustProp = "0",
                    BranchNo = apply.BatchNo,
                    PtEntrustSrc = 1
                };

                var reply = await this.SecuUser.SecuApiService.ETFApply(request);

                if (reply.HasError)
                {
                    Response.IsError = true;
                    Response.ErrorInfo = reply.ErrorInfo;
                }
                are.Set();
            });
            are.WaitOne();
            are.Dispose();

            return Response;
        }

        /// <summary>
        /// Submits an ETF redemption like ETFApply but with side '2'. On success it also copies
        /// back the entrust number, entrust time and batch number.
        /// </summary>
        public ETFRedeemResponse ETFRedeem(ETFRedeemRequest redeem)
        {
            ETFRedeemResponse Response = new ETFRedeemResponse();
            AutoResetEvent are = new AutoResetEvent(false);

            WPFExecutor.Execute(async() =>
            {
                // The finally makes are.Set run even if building the request, the call or
                // int.Parse throws, so the WaitOne below can return.
                try
                {
                    Bribebex.TradeApi.ETFRedeemRequest request = new Bribebex.TradeApi.ETFRedeemRequest(this.SecuUser)
                    {
                        ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(redeem.Market),
                        StockCode = redeem.StockCode,
                        EntrustAmount = redeem.EntrustAmount,
                        EntrustPrice = redeem.EntrustPrice,
                        EntrustBs = '2',
                        EntrustProp = "0",
                        BranchNo = redeem.BatchNo,
                        PtEntrustSrc = 1
                    };

                    var reply = await this.SecuUser.SecuApiService.ETFRedeem(request);
                    if (reply.HasError)
                    {
                        Response.IsError = true;
                        Response.ErrorInfo = reply.ErrorInfo;
                    }
                    else
                    {
                        // The reply's EntrustNo is a string and is parsed to int here; a
                        // non-numeric value throws FormatException, which still reaches the
                        // finally.
                        Response.EntrustNo = int.Parse(reply.Response.EntrustNo);
                        Response.EntrustTime = reply.Response.EntrustTime;
                        // BatchNo echoes the value sent in BranchNo, which is the caller's
                        // BatchNo.
                        Response.BatchNo = request.BranchNo;
                    }
                }
                finally
                {
                    are.Set();
                }
            });
            are.WaitOne();
            are.Dispose();

            return Response;
        }

        /// <summary>
        /// Queries capital through the API, not the cache, and reads only the first record. If the
        /// query errors or returns nothing, both balances stay at their defaults.
        /// </summary>
        public StockQryBalanceResponse StockQryBalance()
        {
            StockQryBalanceResponse response = new StockQryBalanceResponse();
            AutoResetEvent are = new AutoResetEvent(false);

            WPFExecutor.Execute(async() =>
            {
                var request = new CapitalQryRequest(this.SecuUser);
                var reply = await this.SecuUser.Api.QueryCapital(request);
                if (!reply.HasError && reply.Result.Count > 0)
                {
                    response.EnableBalance = reply.Result[0].EnableBalance;
                    // FundBalance is taken from AssetBalance.
                    response.FundBalance = reply.Result[0].AssetBalance;
                }
                are.Set();
            });
            are.WaitOne();
            are.Dispose();


            return response;
        }

        /// <summary>
        /// Looks for a cached entrust whose trimmed EntrustNo equals entrustNo. The argument itself
        /// is not trimmed, so " 123" never matches "123". QueryResponse stays null when nothing
        /// matches. No event wait is used; the lambda fills the response inside Execute.
        /// </summary>
        public StockEntrustQueryResponse StockQueryEntrust(string entrustNo)
        {
            StockEntrustQueryResponse response = new StockEntrustQueryResponse();
            WPFExecutor.Execute(() =>
            {
                response.QueryResponse = SecuUser.TradeData.EntrustLinkList.FirstOrDefault(
                    i => i.EntrustNo.Trim() == entrustNo);
            });
            return response;
        }

        /// <summary>
        /// Wraps each cached entrust in its own response object. It returns null when no user is
        /// logged in, and an empty list when a user is logged in but no entrusts are cached.
        /// </summary>
        public List<StockEntrustQueryResponse> StockQueryEntrust()
        {
            List<StockEntrustQueryResponse> list = new List<StockEntrustQueryResponse>();
            if (this.SecuUser == null)
            {
                WPFTrace.Trace(WPFMessageType.Debug, "请切换账户，当前账户未登录");
                return null;
            }
            WPFExecutor.Execute(() =>
            {
                foreach (var item in this.SecuUser.TradeData.EntrustLinkList)
                {
                    StockEntrustQueryResponse response = new StockEntrustQueryResponse();
                    response.QueryResponse = item;
                    list.Add(response);
                }
            });
            return list;
        }

        /// <summary>
        /// Returns the code of the first shareholder, across all trading rooms in order, whose
        /// market code equals exchangeType, or null if none matches. The loop returns on its first
        /// element, so it acts as FirstOrDefault.
        /// </summary>
        public string GetShareHolder(string exchangeType)
        {
            //返回股东编码
            var shareHolders = from holder in
                                   from room in this.SecuUser.TradeData.TradingRoomList
                                   from holder in room.ShareHolderList
                                   where holder.TradeMarket.TradeMarketCode == exchangeType
                                   select holder
                               where holder.TradeMarket.TradeMarketCode == exchangeType
                               select holder;
            foreach (var holder in shareHolders)
            {
                return holder.ShareHolderCode;
            }
            return null;
        }

        #endregion


        /// <summary>
        /// Builds TrustModel rows from cached quote repurchase entrusts that are still pending. It
        /// returns null, not an empty collection, when no user is logged in or no entrust
        /// qualifies, so callers must check for null.
        /// </summary>
        public ObservableCollection<ArbitrageTool.Models.TrustModel> StockQueryEntrustOtherSocket(
            DispatcherTimer doubleTradeTimer,
            object ENQING_OBJECTdata = null,
            string WAITING_REPORT_CORE_LOCK = "")
        {
            ObservableCollection<ArbitrageTool.Models.TrustModel> WAITING_REPORT_CORE_QUEUE = null;
            if (this.SecuUser == null)
            {
                WPFTrace.Trace(WPFMessageType.Debug, "请切换账户，当前账户未登录");
                return WAITING_REPORT_CORE_QUEUE;
            }
            // The cached entrusts are first copied into a local list of wrappers, and the
            // filtering runs over that copy.
            List<StockEntrustQueryResponse> list = new List<StockEntrustQueryResponse>();
            WPFExecutor.Execute(() =>
            {
                foreach (var item in this.SecuUser.TradeData.EntrustLinkList)
                {
                    StockEntrustQueryResponse response = new StockEntrustQueryResponse();
                    response.QueryResponse = item;
                    list.Add(response);
                }
            });
            if (list == null)
            {
                return WAITING_REPORT_CORE_QUEUE;
            }
            if (list.Count > 0)
            {
                // Any quote repurchase entrust in state "0" or "8" qualifies. State "5" qualifies
                // only when DealAmount > 0, so a state-5 entrust with nothing dealt is skipped.
                foreach (var item in list)
                {
                    //只有报价回购，并且委托状态为已申报的报价（已查完成调整位已申报）。或者委托状态为部成部撤的报价回购
                    if ((item.QueryResponse.BusinessName == "报价回购" && (item.QueryResponse.EntrustState == "0" || item.QueryResponse.EntrustState == "8"))
                        || (item.QueryResponse.BusinessName == "报价回购" && item.QueryResponse.EntrustState == "5" && item.QueryResponse.DealAmount > 0))
                    {
                        // StockAmount is the remaining amount: 1000 entrusted and 300 dealt gives
                        // 700, both truncated to int. WithdrawAmount is a string parsed with
                        // int.Parse. EntrustTime is the time of this query, not of the order.
                        // Money is the stock name plus "SH" when the exchange type name is "沪市",
                        // and "SZ" otherwise.
                        TrustModel trust = new TrustModel()
                        {
                            AssetId = item.QueryResponse.AssetId,
                            EntrustTime = DateTime.Now.ToString(),
                            StockId = item.QueryResponse.StockCode,
                            EntrustId = item.QueryResponse.EntrustNo,
                            EntrustStatus = item.QueryResponse.EntrustState,
                            EntrustAmount = (int)item.QueryResponse.EntrustAmount,
                            StockAmount = (int)(item.QueryResponse.EntrustAmount - item.QueryResponse.DealAmount),
                            EntrustRevokeAmount = int.Parse(item.QueryResponse.WithdrawAmount),
                            EntrustPrice = item.QueryResponse.EntrustPrice,
                            Money = item.QueryResponse.StockName + ("沪市" == item.QueryResponse.ExchangeTypeName ? "SH" : "SZ"),
                            EntrustBs = "0B",
                            Operation = "正常",
                            OperationMode = "交易所回购公告价格",
                            ReturnTime = item.QueryResponse.ReportTime,
                            ReturnPrice = item.QueryResponse.ReportPrice,
                            OwnedFlow = item.QueryResponse.ShareHolder,
                            FlowStrategyType = item.QueryResponse.FlowStrategyType,
                        };
                        // For state "8" the row shows PreEntrustNo in place of the entrust number.
                        if (trust.EntrustStatus == "8")
                        {
                            trust.EntrustId = item.QueryResponse.PreEntrustNo;
                        }
                        // The collection is created only on the first qualifying entrust, which is
                        // why the method returns null when none qualifies.
                        if (WAITING_REPORT_CORE_QUEUE == null)
                        {
                            WAITING_REPORT_CORE_QUEUE = new ObservableCollection<ArbitrageTool.Models.TrustModel>();
                        }
                        WAITING_REPORT_CORE_QUEUE.Add(trust);
                    }
                    else
                    {
                        // For buy, ETF, cross-market ETF and fund subscription entrusts, the timer
                        // is restarted once per such entrust. Several matching entrusts therefore
                        // restart it several times in one call.
                        if (item.QueryResponse.BusinessName == "证券买入" || item.QueryResponse.BusinessName == "ETF申购"
                        || item.QueryResponse.BusinessName == "跨市场ETF申购" || item.QueryResponse.BusinessName == "基金申购")
                        {
                            MainThreadDispatcherAction(doubleTradeTimer);
                        }
                    }
                }
            }
            return WAITING_REPORT_CORE_QUEUE;
        }

        /// <summary>
        /// Restarts the given timer through the application dispatcher's synchronous Invoke, so the
        /// caller waits until it is done. Stop followed by Start begins a fresh full interval
        /// before the next Tick.
        /// </summary>
        private void MainThreadDispatcherAction(DispatcherTimer doubleTradeTimer)
        {
            // 刷成交 主动刷一次，
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                doubleTradeTimer.Stop(); // 停止再启用
                doubleTradeTimer.Start();
            }));
        }

        /// <summary>
        /// Returns true for every input; feeStockId is not examined.
        /// </summary>
        public bool CheckStockBelongsStockechange(string feeStockId)
        {
            return true;
        }

        /// <summary>
        /// Returns EnableBalance from the first capital record of an API query, or 0 when the query
        /// errors or returns nothing.
        /// </summary>
        public decimal StocktQueryUsabale()
        {
            decimal end = 0.0m;
            AutoResetEvent are = new AutoResetEvent(false);
            WPFExecutor.Execute(async () =>
              {
                  var request = new CapitalQryRequest(this.SecuUser);
                  var reply = await this.SecuUser.Api.QueryCapital(request);
                  if (!reply.HasError && reply.Result.Count > 0)
                  {
                      end = reply.Result[0].EnableBalance;
                  }
                  are.Set();
              });
            are.WaitOne();
            are.Dispose();
            return end;
        }

        /// <summary>
        /// Returns false only when no user is logged in. Otherwise it returns true once the cached
        /// capital list is non-empty.
        /// </summary>
        public bool StockQueryBalance(string Account, decimal PriceNow, decimal CostNow, decimal FloatBalance, decimal CapitalBalance, decimal UseCapitalBalance, decimal EnableBalance, decimal FetchBalance)
        {
            if (this.SecuUser == null)
            {
                WPFTrace.Trace(WPFMessageType.Debug, "返回不存在。请切换账户，当前账户未登录");
                return false;
            }
            bool empty;
            empty = this.SecuUser.TradeData.CapitalList.Count == 0;
            // Polls every 2 ms with a blocking wait and no timeout. The calling thread stays here
            // until the cache holds at least one capital record.
            while (empty)
            {
                Task.Delay(2).Wait();
                empty = this.SecuUser.TradeData.CapitalList.Count == 0;
            }
            if (this.SecuUser.TradeData.CapitalList != null)
            {
                // Only the first capital record is read. Any exception while reading it is caught
                // and discarded, and the method still returns true.
                try
                {
                    PriceNow = this.SecuUser.TradeData.CapitalList[0].PriceDifferBalance;
                    CostNow = this.SecuUser.TradeData.CapitalList[0].OtherFee;
                    FloatBalance = this.SecuUser.TradeData.CapitalList[0].AssetBalance;
                    CapitalBalance = this.SecuUser.TradeData.CapitalList[0].AssetBalance;
                    UseCapitalBalance = this.SecuUser.TradeData.CapitalList[0].AssetBalance;
                    EnableBalance = this.SecuUser.TradeData.CapitalList[0].EnableBalance;
                    FetchBalance = this.SecuUser.TradeData.CapitalList[0].FetchBalance;
                }
                catch (Exception exc)
                {

                }
            }
            return true;
        }

        /// <summary>
        /// Follows the same flow as StockQueryBalance for positions and returns false only when no
        /// user is logged in.
        /// </summary>
        public bool StockQueryPosition(string stockId, int StockBalance, int EnableBalance, decimal LastPrice, decimal CostPrice, decimal FloatBalance, decimal CostBalance, decimal StockBalanceNow)
        {
            if (this.SecuUser == null)
            {
                WPFTrace.Trace(WPFMessageType.Debug, "返回不存在。请切换账户，当前账户未登录");
                return false;
            }
            bool empty;
            empty = this.SecuUser.TradeData.PositionList.Count == 0;
            // Blocks in 2 ms steps with no timeout until the position cache has at least one
            // entry, even if stockId is not among them.
            while (empty)
            {
                Task.Delay(2).Wait();
                empty = this.SecuUser.TradeData.PositionList.Count == 0;
            }
            if (this.SecuUser.TradeData.PositionList != null)
            {
                try
                {
                    // Every position is scanned without breaking, so when several share stockId,
                    // the values of the last one are kept.
                    foreach (var item in this.SecuUser.TradeData.PositionList)
                    {
                        if (item.StockCode == stockId)
                        {
                            StockBalanceNow = item.CurrentAmount;
                            StockBalance = (int)item.CurrentAmount;
                            EnableBalance = (int)item.EnableAmount;
                            LastPrice = item.MarketPrice;
                            CostPrice = item.HoldCost;
                            FloatBalance = item.Income;
                            CostBalance = item.MarketValue;
                        }
                    }
                }
                catch (Exception exc)
                {

                }
            }
            return true;
        }

        /// <summary>
        /// 1：查询是否回款
        /// </summary>
        /// <param name="recordObj">回款记录2</param>
        /// <param name="HasResult">1的结果</param>
        /// <param name="EnableTime">这个没有了 </param>
        /// <returns></returns>
        public bool StockQueryCue(dynamic recordObj, bool HasResult = false, dynamic EnableTime = null)
        {
            // recordObj is used only as a type check. Anything other than a
            // TradeTransactionQueryResponse, null included, returns false before the cache is
            // read.
            bool haveMatchedOrder = false;
            if (recordObj is Bribebex.TradeApi.TradeTransactionQueryResponse)
            {
                haveMatchedOrder = true;
            }
            if (!haveMatchedOrder)
            {
                return false;
            }

            // The cached trade list is read; a null or empty list gives false.
            var data = this.SecuUser.TradeData.TradeList;
            if (data == null || data.Count == 0)
            {
                return false;
            }
            // The HasResult argument is reset here, so the result depends only on the trade list
            // and not on what the caller passed.
            HasResult = false;
            for (int i = 0; i < data.Count; i++)
            {
                Bribebex.TradeApi.TradeTransactionQueryResponse trade = data[i];
                // Trades with buy-side business names, compared after trimming, are skipped: they
                // are neither checked nor logged.
                if (trade.BusinessName.Trim() == "买入回购" || trade.BusinessName.Trim() == "证券买入"
                    || trade.BusinessName.Trim() == "ETF申购" || trade.BusinessName.Trim() == "跨市场ETF申购"
                    || trade.BusinessName.Trim() == "基金申购")
                {
                    continue;
                }

                // Sides are compared by their enum name strings. Once HasResult is true it stays
                // true: for [buy repurchase, sell, other], the first is skipped and the second
                // sets the result.
                if (!HasResult
                    && string.Equals(trade.Bs.ToString(), Bribebex.TradeApi.BsFlag.Sell.ToString())
                    )   // 当日
                {
                    HasResult = true;
                }

                // Every trade that is not skipped is logged at debug level, sell or not, with
                // entrust number, trade number, fund account, business name, price and amount.
                WPFTrace.Trace(WPFMessageType.Debug,
                    "entrustNo:" + trade.EntrustNo + ";"
                    + "tradeTeID:" + trade.TradeNo + ";"
                    + "逆回购_" + "客户信息:" + trade.FundAccount + "_报价序号:" + trade.TradeNo + "_状态:"
                    + trade.BusinessName.Trim() + "_成交回报并成交:"
                    + "_报价价格:" + trade.TradePrice.ToDouble().ToString() + "_报价数量" + trade.TradeAmount.ToString());

            }
            // Returns true only when a sell trade was found in the trade list.
            return HasResult;
        }
    }

#pragma warning restore 612
}
