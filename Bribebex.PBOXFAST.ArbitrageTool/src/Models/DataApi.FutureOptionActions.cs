/*
 * Bridges the app's futures and options request objects to the underlying trading APIs through
 * FutuUser, OptionUser and, for one calendar source, the CTP futures singleton. Each public method
 * returns at once after starting a private async task. That task builds a library request from the
 * caller's object, awaits the API call and copies the reply into the caller's response object in
 * place. It then signals the caller's AutoResetEvent, so a caller waits on that event before
 * reading the response. Futures entrust and withdraw look up the exchange type of a contract in
 * the shared ContractCodes list, and position mapping reads it too.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SELLAFEN;
using TORREBEX.WPF.Core;
using Bribebex.CTPApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.ArbitrageTool.Models
{
    public partial class DataApi : IDataApi
    {
        #region Implementation of IDataApi

        /// <summary>
        /// Places a futures order without blocking; the caller waits on the event. The contract's
        /// exchange type comes from ContractCodes, so the contract must already be in that list.
        /// </summary>
        public void FutureEntrustActionAsync(FutureEntrustRequest entrust, FutureEntrustResponse response, AutoResetEvent are)
        {
            // The lookup is an exact ContractCode match, and the first match in list order wins.
            FutuQryContractCodeResponse forQry = this.ContractCodes.Find(c => c.ContractCode == entrust.ContractCode);

            // The continuation runs only when the order task faults. It still fills the response
            // and sets the event, so a caller waiting on the event is released even if the API
            // call throws.
            this._entrustAsync(entrust, response, forQry.ExchangeType, are).ContinueWith(t =>
            {
                // GetBaseException unwraps the AggregateException that a faulted task carries, so
                // ErrorInfo holds the innermost exception's message rather than the wrapper's.
                response.HasError = true;
                response.ErrorInfo = t.Exception.GetBaseException().Message;
                are.Set();
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Builds a FutuEntrustRequest, converting the app's buy/sell and direction values with
        /// MarketEntrustTypeHelper. It then awaits Entrust, logs the order and fills the response.
        /// FrontId and SessionId come from the logged-in FutuUser, and together with OrderRef they
        /// identify the order in later withdraw and query calls.
        /// </summary>
        private async Task _entrustAsync(FutureEntrustRequest entrust, FutureEntrustResponse response, string exchangeType, AutoResetEvent are)
        {
            var request = new FutuEntrustRequest(this.FutuUser);
            request.ExchangeType = exchangeType;
            request.ContractCode = entrust.ContractCode;
            request.EntrustBS = MarketEntrustTypeHelper.FutureActionToEntrustBS(entrust.EntrustBS);
            request.FuturesDirection = MarketEntrustTypeHelper.FutureDirToFuturesDirection(entrust.FuturesDirection);
            request.EntrustPrice = entrust.EntrustPrice;
            request.EntrustAmount = entrust.EntrustAmount;
            request.FrontId = FutuUser.FrontId;
            request.SessionId = FutuUser.SessionId;

            // The hedge flag depends on the API type: '0' for MINISXM and '1' for every other
            // ApiType.
            if (FutuUser.Api.ApiType == ApiType.MINISXM)
            {
                request.HedgeType = '0';
            }
            else
            {
                request.HedgeType = '1';
            }

            // The log line is written before HasError is checked. It reads reply.Response.OrderRef
            // on both the success and the error path.
            var reply = await this.FutuUser.Api.Entrust(request);
            UcfContext.LogInfo(string.Format("下单，合约：{0}，委托编号：{1}，（前置编号 {2} , 会话编号 {3}），委托价格：{4}",
                request.ContractCode,
                reply.Response.OrderRef, 
                FutuUser.FrontId, 
                FutuUser.SessionId,
                request.EntrustPrice));

            // On error only HasError and ErrorInfo are set, and FrontId, SessionId and OrderRef
            // keep their previous values.
            if (reply.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = reply.ErrorInfo;
            }
            else
            {
                response.FrontId = FutuUser.FrontId;
                response.SessionId = FutuUser.SessionId;
                response.AccountID = FutuUser.FundAccount;
                // For MINISXM the order reference handed back is the exchange's EntrustNo, while
                // other APIs give OrderRef. _withdrawAsync sends the caller's OrderRef in both its
                // OrderRef and EntrustNo fields, so either form is accepted there.
                if (FutuUser.Api.ApiType == ApiType.MINISXM)
                {
                    response.OrderRef = reply.Response.EntrustNo;
                }
                else
                {
                    response.OrderRef = reply.Response.OrderRef;
                }
                // HandleFutuEntrustStatus combines the status and the submit status into the app's
                // status, while the raw submit status is kept alongside it for later checks.
                response.EntrustStatus = HandleFutuEntrustStatus(reply.Response.EntrustStatus, reply.Response.EntrustSubmitStatus);
                response.EntrustSubmitStatus = reply.Response.EntrustSubmitStatus;
                response.CancleInfo = reply.Response.CancleInfo;
            }

            // Set only after every response field is written, so a waiter never reads a
            // half-filled response.
            are.Set();
        }



        /// <summary>
        /// Cancels a futures order. The exchange type comes from ContractCodes in the same way as
        /// for entrust.
        /// </summary>
        public void FutureWithdrawActionAsync(FutureWithdrawRequset withdraw, FutureWithdrawResponse response, AutoResetEvent are)
        {
            FutuQryContractCodeResponse forQry = this.ContractCodes.Find(c => c.ContractCode == withdraw.ContractCode);

            // No fault continuation is attached here, unlike FutureEntrustActionAsync.
            this._withdrawAsync(withdraw, response, forQry.ExchangeType, are);

        }


        /// <summary>
        /// Forwards the identifiers from the original order reply and awaits Withdraw. On success
        /// the response is left unchanged, so a false HasError is the only sign that the cancel
        /// request went through.
        /// </summary>
        private async Task _withdrawAsync(FutureWithdrawRequset withdraw, FutureWithdrawResponse response, string exchangeType, AutoResetEvent are)
        {
            // EntrustNo and OrderRef both receive withdraw.OrderRef, which matches the entrust
            // path where OrderRef holds EntrustNo under MINISXM.
            var request = new FutuWithdrawRequest(this.FutuUser)
                {
                    ExchangeType = exchangeType,
                    ContractCode = withdraw.ContractCode,
                    FrontId = withdraw.FrontId,
                    SessionId = withdraw.SessionId,
                    OrderRef = withdraw.OrderRef,
                    EntrustNo = withdraw.OrderRef
                };

            var reply = await FutuUser.Api.Withdraw(request);
            if (reply.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = reply.ErrorInfo;
            }
            are.Set();
        }



        /// <summary>
        /// Queries one futures order and fills the response from the first record returned.
        /// </summary>
        public void FutureEntrustQueryActionAsync(FutureEntrustQueryRequest query, FutureEntrustResponse response,
                                                  AutoResetEvent are)
        {
            _entrustQueryAsync(query, response, are);
        }


        private async Task _entrustQueryAsync(FutureEntrustQueryRequest query, FutureEntrustResponse response,
                                                 AutoResetEvent are)
        {
            var request = new FutuQryEntrustRequest(FutuUser);
            request.ContractCode = query.ContractCode;
            request.OrderSysId = query.EntrustNo;
            // The exchange value is converted with EntrustBSToFutuEntrustBS before it is sent. The
            // reverse helper FutuEntrustBSToEntrustBS maps it back when the response is filled.
            request.ExchangeType = MarketEntrustTypeHelper.EntrustBSToFutuEntrustBS(query.ExchangeType);

            var reply = await FutuUser.Api.QueryEntrust(request);
            if (reply.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = reply.ErrorInfo;
            }
            else
            {
                // An empty result counts as an error with a fixed message, so callers can tell a
                // missing order apart from an API failure only by the ErrorInfo text.
                if (reply.Result.Count <= 0)
                {
                    response.HasError = true;
                    response.ErrorInfo = "无委托";
                }
                else
                {
                    // Only Result[0] is read; any further records the API returns are ignored.
                    response.ExchangeType = MarketEntrustTypeHelper.FutuEntrustBSToEntrustBS(reply.Result[0].ExchangeType);
                    response.AccountID = FutuUser.FundAccount;
                    response.ContractCode = reply.Result[0].ContractCode;
                    response.EntrustNo = reply.Result[0].EntrustNo;
                    response.EntrustBS = MarketEntrustTypeHelper.FutuEntrustBSToFuturesAction(reply.Result[0].EntrustBS);
                    response.FuturesDirection = MarketEntrustTypeHelper.FuturesDirectionToFutureDir(reply.Result[0].FuturesDirection);
                    response.EntrustAmount = reply.Result[0].EntrustAmount;
                    response.EntrustPrice = reply.Result[0].EntrustPrice;
                    response.EntrustStatus = HandleFutuEntrustStatus(reply.Result[0].EntrustStatus, reply.Result[0].EntrustSubmitStatus);
                    response.EntrustSubmitStatus = reply.Result[0].EntrustSubmitStatus;
                    response.BusinessAmount = reply.Result[0].BusinessAmount;
                    response.BusinessPrice = reply.Result[0].BusinessPrice;
                    response.BusinessBalance = reply.Result[0].BusinessBalance;
                    response.EntrustTime = reply.Result[0].EntrustTime;
                    response.FrontId = reply.Result[0].FrontId;
                    response.SessionId = reply.Result[0].SessionId;
                    response.OrderRef = reply.Result[0].OrderRef;
                    response.CancleInfo = reply.Result[0].CancleInfo;
                }
            }
            are.Set();
        }


        /// <summary>
        /// Fetches the fills for one contract and appends one FutureBusinessItem per fill to
        /// response.ResponseList.
        /// </summary>
        public void FutureRealBusinessActionAsync(FutureRealBusinessRequest query, FutureRealBusinessResponse response, AutoResetEvent are)
        {
            _realBussinessAsync(query, response, are);
        }


        private async Task _realBussinessAsync(FutureRealBusinessRequest query, FutureRealBusinessResponse response, AutoResetEvent are)
        {
            var request = new FutuQryRealBusinessRequest(FutuUser);
            request.ContractCode = query.ContractCode;
            var reply = await FutuUser.Api.QueryRealBusiness(request);
            if (reply.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = reply.ErrorInfo;
            }
            else
            {
                // Items are appended to the caller's existing list, which is not cleared first.
                // Reusing a response object adds new fills after the old ones.
                foreach (var item in reply.Result)
                {
                    var dataItem = new FutureBusinessItem();
                    // The exchange type goes through FutuUserDefinedTypeToExchangeTpe here, while
                    // buy/sell, direction and offset flag each use their own helper.
                    dataItem.ExchangeType = MarketEntrustTypeHelper.FutuUserDefinedTypeToExchangeTpe(item.ExchangeType); ;
                    dataItem.AccountID = FutuUser.FundAccount;
                    dataItem.ContractCode = item.ContractCode;
                    dataItem.TransacNo = item.TransacNo;
                    dataItem.EntrustBS = MarketEntrustTypeHelper.FutuEntrustBSToFuturesAction(item.EntrustBS);
                    dataItem.FuturesDirection = MarketEntrustTypeHelper.FuturesDirectionToFutureDir(item.FuturesDirection);
                    dataItem.OffsetFlag = MarketEntrustTypeHelper.FutuOffsetFlagToOffsetFlag(item.OffsetFlag);
                    dataItem.BusinessAmount = item.BusinessAmount;
                    dataItem.BusinessPrice = item.BusinessPrice;
                    dataItem.BusinessBalance = item.BusinessBalance;
                    dataItem.BusinessTime = item.BusinessTime;
                    dataItem.PoundageBalance = item.PoundageBalance;
                    dataItem.CloseIncomeBalance = item.CloseIncomeBalance;
                    dataItem.TotalBalance = item.TotalBalance;
                    response.ResponseList.Add(dataItem);
                }
            }
            are.Set();
        }



        /// <summary>
        /// Reads the futures fund account and copies the first record into the response.
        /// </summary>
        public void FutureAssetQueryActionAsync(FutureAssetQueryRequset query, FutureAssetResponse response,
                                                AutoResetEvent are)
        {
            _assetQueryAsync(query, response, are);
        }



        private async Task _assetQueryAsync(FutureAssetQueryRequset query, FutureAssetResponse response,
                                               AutoResetEvent are)
        {
            var request = new FutuQryFundRequest(this.FutuUser);
            var reply = await this.FutuUser.Api.QueryFund(request);
            if (reply.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = reply.ErrorInfo;
            }
            else
            {
                // A reply with no records is reported as an error with a fixed message rather than
                // as a zero balance.
                if (reply.Result.Count <= 0)
                {
                    response.HasError = true;
                    response.ErrorInfo = "无资金账号资产信息";
                }
                else
                {
                    // The account type is always the constant for a self futures account, whatever
                    // the reply holds.
                    response.AccountType = SELLAFEN.ConstValue.FUTURE_ACCOUNT_TYPE_SELF;
                    // BeginAsset takes the reply's TradeAsset, and TodayBalance below takes
                    // CurrentBalance. The field names differ between the two types, so changes
                    // need both sides checked.
                    response.BeginAsset = reply.Result[0].TradeAsset;
                    response.OptionPremium = reply.Result[0].OptionPremium;
                    response.EnableBalance = reply.Result[0].EnableBalance;
                    response.FetchBalance = reply.Result[0].FetchBalance;
                    response.InBalance = reply.Result[0].InBalance;
                    response.OutBalance = reply.Result[0].OutBalance;
                    response.Poundage = reply.Result[0].Poundage;
                    response.DynamicBalance = reply.Result[0].DynamicBalance;
                    response.StaticBalance = reply.Result[0].StaticBalance;
                    response.CloseIncome = reply.Result[0].CloseIncome;
                    response.FloatIncome = reply.Result[0].FloatIncome;
                    response.OptionMarketValue = reply.Result[0].OptionMarketValue;
                    response.RiskDegree = reply.Result[0].RiskDegree;
                    response.TodayBalance = reply.Result[0].CurrentBalance;
                }
            }
            are.Set();
        }


        /// <summary>
        /// Lists futures positions and appends one FutureHoldItem per position to
        /// response.ResponseList.
        /// </summary>
        public void FutureHoldQueryActionAsync(FutureHoldQueryRequest query, FutureHoldResponse response,
                                               AutoResetEvent are)
        {
            this._holdQueryAsync(query, response, are);
        }

        private async Task _holdQueryAsync(FutureHoldQueryRequest query, FutureHoldResponse response,
                                              AutoResetEvent are)
        {
            var request = new FutuQryFuturesPositionRequest(this.FutuUser);
            var reply = await FutuUser.Api.QueryFuturesPosition(request);
            if (reply.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = reply.ErrorInfo;
            }
            else
            {
                // An empty result is not an error here; the list just gains no items.
                foreach (var item in reply.Result)
                {
                    var dataItem = new FutureHoldItem();
                    dataItem.ExchangeType = item.ExchangeType;
                    // Links each position to ContractCodes to get the market code. A position
                    // whose contract is not in that list keeps the default Exchanggeocde.
                    FutuQryContractCodeResponse forQry = this.ContractCodes.Find(c => c.ContractCode == item.ContractCode);
                    if (forQry != null)
                    {
                        dataItem.Exchanggeocde = MarketEntrustTypeHelper.ExchangeTypeToMarketCode(forQry.ExchangeType);//相关的文档上面有->市场代码
                    }
                    dataItem.FuturesDirection = MarketEntrustTypeHelper.FuturesDirectionToFutureDir(item.FuturesDirection);
                    dataItem.ContractCode = item.ContractCode;
                    dataItem.CurrentAmount = item.CurrentAmount;
                    dataItem.ContractCodeName = item.ContractCodeName;
                    dataItem.HoldAmount = item.HoldAmount;
                    dataItem.EnableAmount = item.EnableAmount;
                    dataItem.CostPrice = item.CostPrice;
                    dataItem.MarketValue = item.MarketValue;
                    dataItem.CostBalance = item.CostBalance;
                    dataItem.IncomeBalance = item.IncomeBalance;
                    dataItem.AccountID = FutuUser.FundAccount;
                    dataItem.RealHoldMargin = item.RealHoldMargin;
                    dataItem.StaticHoldMargin = item.StaticHoldMargin;

                    response.ResponseList.Add(dataItem);
                }
            }
            are.Set();
        }




        /// <summary>
        /// Loads the contract list for one market and adds the matching contracts to
        /// response.ResponseList.
        /// </summary>
        public void FutureContractCodeActionAsync(FutureContractCodeQueryRequest query,
                                                            FutureContractCodeResponse response,
                                                            AutoResetEvent are)
        {
            this._contractCodeAsync(query, response, are);
        }



        private async Task _contractCodeAsync(FutureContractCodeQueryRequest query,
                                                 FutureContractCodeResponse response,
                                                 AutoResetEvent are)
        {
            var request = new FutuQryContractCodeRequest(this.FutuUser);
            // The caller's ExchangeType is sent as the request's MarketCode field without
            // conversion.
            request.MarketCode = query.ExchangeType;
            var reply = await this.FutuUser.Api.QueryContractCode(request);
            if (reply.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = reply.ErrorInfo;
            }
            else
            {
                foreach (var item in reply.Result)
                {
                    // Only records whose ProductClass is the character '1' are kept; every other
                    // class is skipped.
                    if ('1' == item.ProductClass)
                    {
                        var dataItem = new FutureContractCodeResponseItem();
                        dataItem.ContractCode = item.ContractCode;
                        dataItem.ContractCodeName = item.ContractCodeName;
                        dataItem.ExchangeType = item.ExchangeType;
                        // DeliveryDate is turned into a string with ToString, so its format
                        // follows the source type's default formatting.
                        dataItem.DeliveryDate = item.DeliveryDate.ToString();
                        dataItem.DeliveryPrice = item.DeliveryPrice;
                        dataItem.DeliveryMode = item.DeliveryMode;
                        dataItem.PriceUnit = item.PriceUnit;
                        dataItem.MinChangePrice = item.MinChangePrice;
                        dataItem.MinEntrustAmount = item.MinEntrustAmount;
                        dataItem.ThreeMark = item.ThreeMark;
                        dataItem.ProductCode = item.ProductCode;
                        dataItem.ContractMultiplier = item.ContractMultiplier;
                        dataItem.LongMarginRate = item.LongMarginRate;
                        dataItem.ShortMarginRate = item.ShortMarginRate;
                        dataItem.OneBuyOpenLimit = item.OneBuyOpenLimit;
                        dataItem.OneSellOpenLimit = item.OneSellOpenLimit;
                        dataItem.OneBuyPositionLimit = item.OneBuyPositionLimit;
                        dataItem.OneSellPositionLimit = item.OneSellPositionLimit;
                        response.ResponseList.Add(dataItem);
                    }
                }
            }
            are.Set();
        }



        /// <summary>
        /// Builds a trading calendar that combines two sources into response.ResponseList.
        /// </summary>
        public void FutureTradeDateActionAsync(FutureTradeDateRequset query, FutureTradeDateResponse response, AutoResetEvent are)
        {
            this._tradeDateAsync(query, response, are);
        }


        /// <summary>
        /// Queries the FutuUser API for market index 1 and then the CTP singleton for index 3,
        /// appending both sets of dates to one list. An error from the first call sets HasError but
        /// does not stop the second call, so the list can hold CTP dates even when HasError is
        /// true.
        /// </summary>
        private async Task _tradeDateAsync(FutureTradeDateRequset query, FutureTradeDateResponse response, AutoResetEvent are)
        {
            //一次请求国内、上期、期权的交易日历
            int qryMarketIndex = 1;
            // The index is converted to a market code with TradeDateIndexToEntrustType. Each
            // item's ExchangeType is then set with the reverse helper,
            // EntrustTypeToTradeDateIndex, on the same index.
            var requestSh = new FutuQueryTradeDateRequest(FutuUser);
            requestSh.MarketCode = MarketEntrustTypeHelper.TradeDateIndexToEntrustType(qryMarketIndex);

            var replySh = await FutuUser.Api.QueryTradeDate(requestSh);
            if (replySh.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = replySh.ErrorInfo;
            }
            else
            {
                foreach (var item in replySh.Result)
                {
                    var dataItem = new FutureTradeDateItem();
                    dataItem.ExchangeType = MarketEntrustTypeHelper.EntrustTypeToTradeDateIndex(qryMarketIndex);
                    dataItem.AccountID = item.AccountID;
                    dataItem.TradeDate = item.TradeDate;
                    response.ResponseList.Add(dataItem);
                }
            }

            // Reassigned before the lambda below is created. The lambda captures the variable, so
            // it reads 3 when it runs.
            qryMarketIndex = 3;
            //以下为使用单独的CTP交易的情况
            if (true)
            {
                #region CTP交易日历
                // StartNew runs the CTP query on a thread-pool thread. The .Result inside blocks
                // that worker thread rather than the thread that called this method, and the outer
                // await waits for the list.
                var qryResult = await Task<List<TradeApi.FutuQryTradeDateResponse>>.Factory.StartNew(() =>
                {
                    return Bribebex.CTPApi.CTPFuture.Instance.QueryTradeDateAsync(MarketEntrustTypeHelper.EntrustTypeToTradeDateIndex(qryMarketIndex)).Result;
                });

                // The CTP dates get EntrustTypeToTradeDateIndex(3) as ExchangeType, which keeps
                // them apart from the first source's index 1 entries.
                foreach (var item in qryResult)
                {
                    var dataItem = new FutureTradeDateItem();
                    dataItem.ExchangeType = MarketEntrustTypeHelper.EntrustTypeToTradeDateIndex(qryMarketIndex);
                    dataItem.AccountID = item.AccountID;
                    dataItem.TradeDate = item.TradeDate;
                    response.ResponseList.Add(dataItem);
                }

                #endregion
            }

            // Set once both sources have been appended.
            are.Set();
        }



        /// <summary>
        /// Sends an options order through OptionUser; the caller waits on the event.
        /// </summary>
        public void OptionOrderActionAsync(SELLAFEN.OptionOrderRequest order, OptionOrderResponse response, AutoResetEvent are)
        {
            this._optionOrderAsyn(order, response, are);
        }




        private async Task _optionOrderAsyn(SELLAFEN.OptionOrderRequest order, OptionOrderResponse response, AutoResetEvent are)
        {
            // AddQueryNum is called on OptionUser before the request is built.
            OptionUser.AddQueryNum();

            var request = new Bribebex.TradeApi.OptionOrderRequest(OptionUser);
            request.AccountId = order.AccountId;
            request.EntrustPrice = order.EntrustPrice;
            request.EntrustAmount = order.EntrustAmount;

            request.OptionEntrustBs = MarketEntrustTypeHelper.OptionActionToEntrustBS(order.OptionEntrustBs);

            request.ExchangeType = order.ExchangeType;

            request.ContractCode = order.ContractCode;
            // The hedge type is fixed at '1' for every option order.
            request.HedgeType = '1';
            

            // Unlike the futures path, no ApiType branch applies here, and the order reference
            // comes from the reply's EntrustReference field.
            var result = await OptionUser.Api.OptionOrderAsync(request);
            if (result.HasError)
            {
                // Response fields are written through Dispatcher.Invoke, which runs the delegate
                // on the WPF UI thread and returns only after it finishes. The event below is
                // therefore set after the write. Only ErrorInfo is set here and HasError is not,
                // so callers detect failure through ErrorInfo.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    response.ErrorInfo = result.ErrorInfo;
                });
            }
            else
            {
                // LocalOrderNo takes the reply's EntrustNo, and ContractCode is copied from the
                // request rather than from the reply.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    response.AccountId = OptionUser.FundAccount;
                    response.EntrustReference = result.Response.EntrustReference;
                    response.LocalOrderNo = result.Response.EntrustNo;
                    response.ContractCode = order.ContractCode;
                    response.EntrustPrice = result.Response.EntrustPrice;
                    response.EntrustAmount = result.Response.EntrustAmount;
                });
            }
            // Reached after the dispatcher call completes, so the response is fully written when
            // the waiter wakes.
            are.Set();
        }


        /// <summary>
        /// Cancels an options order by its order reference.
        /// </summary>
        public void OptionWithdrawActionAsync(OptionWithdrawRequest withdraw, OptionWithdrawResponse response, AutoResetEvent are)
        {
            this._optionWithdrawAsyn(withdraw, response, are);
        }

        private async Task _optionWithdrawAsyn(OptionWithdrawRequest withdraw, OptionWithdrawResponse response, AutoResetEvent are)
        {
            var request = new OptionOrderWithdrawRequest(OptionUser);
            // The account id comes from OptionUser.OptionAccountNo, not from the withdraw request.
            request.OptionAccountId = OptionUser.OptionAccountNo;
            // The same reference fills both OrderReferece and EntrustNo, as in the futures
            // withdraw.
            request.OrderReferece = withdraw.OrderReferece;
            request.EntrustNo = withdraw.OrderReferece;
            var result = await OptionUser.Api.OptionOrderWithdrawAsync(request);
            if (result.HasError)
            {
                // A failure is reported only through ErrorInfo, set on the UI thread, and a
                // success leaves the response unchanged.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    response.ErrorInfo = result.ErrorInfo;
                });
            }
            are.Set();
        }



        /// <summary>
        /// Looks up one options order by account and reference and fills the response on the UI
        /// thread.
        /// </summary>
        public void OptionDelegateActionAsync(OptionEntrustQueryRequest delegateQuery, OptionEntrustQueryResponse response, AutoResetEvent are)
        {
            this._optionDelegateAsyn(delegateQuery, response, are);
        }





        /// <summary>
        /// Shares its request type and API call with _optionEntrustQueryAsync. The two methods
        /// differ in how they map fields and in writing through the dispatcher rather than
        /// directly.
        /// </summary>
        private async Task _optionDelegateAsyn(OptionEntrustQueryRequest delegateQuery, OptionEntrustQueryResponse response, AutoResetEvent are)
        {
            var request = new OptionOrderDetailRequest(OptionUser);
            request.OptionAccountId = delegateQuery.OptionAccountId;

            request.OrderReferece = delegateQuery.EntrustReference;

            var result = await OptionUser.Api.OptionOrderDetailAsync(request);
            if (result.HasError)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    response.ErrorInfo = result.ErrorInfo;
                });
            }
            else
            {
                // An empty result is reported through ErrorInfo only, with the same fixed text as
                // the futures query; HasError stays untouched.
                if (result.Result.Count <= 0)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        response.ErrorInfo = "无委托";
                    });
                }
                else
                {
                    // The first record is captured in a local before the dispatcher call, so the
                    // lambda reads that one fixed item.
                    var optionResult = result.Result[0];
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        response.AccountId = request.OptionAccountId;
                        // Amounts are turned into int with Convert.ToInt32 to fit the response's
                        // int fields.
                        response.BussinessAmount = Convert.ToInt32(optionResult.BussinessAmount);
                        response.ContractCode = optionResult.OptionCode;
                        response.EntrustAmount = Convert.ToInt32(optionResult.EntrustAmount);
                        response.EntrustNo = optionResult.EntrustNo;

                        response.EntrustPrice = optionResult.EntrustPrice;

                        //2018-12-01修改保存原始委托状态，以帮助判断撤单结果
                        response.EntrustSubmitStatus = optionResult.EntrustStatus;
                        // EntrustSubmitStatus keeps the raw EntrustStatus, while the derived
                        // status here goes through the futures mapper HandleFutuEntrustStatus.
                        // _optionEntrustQueryAsync uses HandleOptionEntrustStatus for the same
                        // job.
                        response.EntrustStatus = HandleFutuEntrustStatus(optionResult.EntrustStatus, optionResult.EntrustSubmitStatus);


                        response.EntrustTime = optionResult.EntrustTime;
                        response.EntrustType = optionResult.OptionEntrustBs;
                        response.ExchangeType = optionResult.ExchangeType;
                        response.FrontId = optionResult.FrontId;
                        response.OrderRef = optionResult.OrderReferece;
                        response.RecalledAmount = Convert.ToInt32(optionResult.RecalledAmount);
                        response.SessionId = optionResult.SessionId;
                        response.TransacNo = optionResult.TransacNo;
                        response.StockAccount = optionResult.StockAccountID;
                    });
                }
            }
            are.Set();
        }



        /// <summary>
        /// Lists the fills for one options order reference and appends one item per fill.
        /// </summary>
        public void OptionRealBussinessActionAsync(OptionRealBussinessRequest query, OptionRealBussinessResponse response, AutoResetEvent are)
        {
            this._optionRealBussinessAsyn(query, response, are);
        }


        private async Task _optionRealBussinessAsyn(OptionRealBussinessRequest query, OptionRealBussinessResponse response, AutoResetEvent are)
        {
            var request = new Bribebex.TradeApi.OptionActionDetailQueryRequest(OptionUser);
            request.OptionAccountId = query.OptionAccountId;
            request.OrderReference = query.OrderReferece;
            var result = await OptionUser.Api.OptionActionDetailQueryAsync(request);
            if (result.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = result.ErrorInfo;
            }
            else
            {
                // The same mapping appears in _optionActionDetailQueryAsync with
                // OptionActionDetailItem, so a change to one mapping usually belongs in both.
                foreach (var item in result.Result)
                {
                    var data = new OptionRealBussinessItem();
                    data.OptionActionBS = MarketEntrustTypeHelper.OptionEntrustBSToOptionActionBS(item.OptionActionBs);
                    data.OptionCoveredFlag = MarketEntrustTypeHelper.OptionCoveredFlagToOptionCoveredFlag(item.OptionCoveredFlag);
                    data.OptionHedgeFlag = MarketEntrustTypeHelper.OptionHedgeFlagToOptionHedgeFlag(item.OptionHedgeFlag);
                    // AccountId is copied from the outgoing request, so it echoes what the caller
                    // asked for.
                    data.AccountId = request.OptionAccountId;
                    data.OptionAmount = item.BussnessAmount;
                    data.OptionCode = item.OptionCode;
                    data.OptionName = item.OptionName;
                    data.StockAccount = item.StockAccountID;
                    data.OrderReference = item.OrderReferece;
                    data.OptionPrice = item.OptionPrice;
                    data.OptionTransacNo = item.OptionTransacNo;
                    data.StockPrice = item.StockPrice;
                    data.TradeTime = item.TradeTime;
                    data.ExchangeType = item.ExchangeType;
                    response.ResponseList.Add(data);
                }
            }
            are.Set();
        }


        /// <summary>
        /// Submits an options exercise or action request; only failures are written back.
        /// </summary>
        public void OptionActionActionAsync(SELLAFEN.OptionActionRequest action, OptionActionResponse response, AutoResetEvent are)
        {
            this._optionActionAsync(action, response, are);
        }


        private async Task _optionActionAsync(SELLAFEN.OptionActionRequest action, OptionActionResponse response, AutoResetEvent are)
        {
            var request = new Bribebex.TradeApi.OptionActionRequest(OptionUser);
            request.AccountId = action.AccountId;
            request.StockAccountId = action.StockAccountId;
            request.OrderReference = action.OrderReference;
            request.DerivationCode = action.DerivationCode;
            // The exchange, covered flag and action type are each converted to the library's codes
            // with their MarketEntrustTypeHelper helpers before sending.
            request.ExchangeType = MarketEntrustTypeHelper.EntrustTypeToExchangeTypeCode(action.ExchangeType);
            request.OptionCoveredFlag = MarketEntrustTypeHelper.OptionCoveredFlagToOptionCoveredFlag(action.OptionCoveredFlag);
            request.OptionActionType = MarketEntrustTypeHelper.OptionActionTypeToOptionActionType(action.OptionActionType);
            request.ActionAmount = action.ActionAmount;
            var result = await OptionUser.Api.OptionActionAsync(request);
            if (result.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = result.ErrorInfo;
            }
            are.Set();
        }


        /// <summary>
        /// Lists covered positions for OptionUser and appends one OptionCoveredQueryItem per
        /// record.
        /// </summary>
        public void OptionCoveredQueryActionAsync(SELLAFEN.OptionCoveredQueryRequest query, OptionCoveredQueryResponse response, AutoResetEvent are)
        {
            this._optionCoveredQueryAsync(query, response, are);
        }

        private async Task _optionCoveredQueryAsync(SELLAFEN.OptionCoveredQueryRequest query, OptionCoveredQueryResponse response, AutoResetEvent are)
        {
            var request = new Bribebex.TradeApi.OptionCoveredQueryRequest(OptionUser);

            var result = await OptionUser.Api.OptionCoveredQueryAsync(request);
            if (result.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = result.ErrorInfo;
            }
            else
            {
                foreach (var item in result.Result)
                {
                    var data = new OptionCoveredQueryItem();
                    // Every item's AccountId is OptionUser.OptionAccountNo, since the request
                    // carries no account filter from the caller.
                    data.AccountId = OptionUser.OptionAccountNo;
                    data.CanUsedAmount = item.CanUsedAmount;
                    data.ChargeType = item.ChargeType;
                    data.ContractCode = item.ContractCodeNo;
                    data.OptionCode = item.OptionCode;
                    data.OptionName = item.OptionName;
                    data.ExchangeType = item.ExchangeType;
                    data.FrozenAmount = item.FrozenAmount;
                    data.HoldAmount = item.HoldAmount;
                    data.StockAccount = item.StockAccountID;
                    data.TotalAmount = item.TotalAmount;
                    data.EntrustLockBalance = item.EntrustLockBalance;
                    data.TransLockBalance = item.TransLockBalance;
                    data.PositionLockBalance = item.PositionLockBalance;
                    data.SellHedgeFrozenAmount = item.SellHedgeFrozenAmount;
                    data.SellHedgeRedeemAmount = item.SellHedgeRedeemAmount;
                    data.SellHedgeReleaseAmount = item.SellHedgeReleaseAmount;
                    data.SellHedgeTotalAmount = item.SellHedgeTotalAmount;
                    response.ResponseList.Add(data);
                }
            }
            are.Set();
        }


        /// <summary>
        /// Fills an OptionAssetItem in place with the option account's asset figures.
        /// </summary>
        public void OptionAssetQueryActionAsync(OptionAssetQueryRequest query, OptionAssetItem response, AutoResetEvent are)
        {
            this._optionAssetQueryAsync(query, response, are);
        }

        private async Task _optionAssetQueryAsync(OptionAssetQueryRequest query, OptionAssetItem response, AutoResetEvent are)
        {
            var request = new OptionQryAssetRequest(OptionUser);

            var result = await OptionUser.Api.QueryAsset(request);
            // Neither an error nor an empty result is reported. In both cases the item keeps its
            // previous values and the event is still set, so the caller cannot tell a failure from
            // unchanged figures.
            if (!result.HasError && result.Result.Count > 0)
            {
                var item = result.Result[0];
                response.TotalAsset = item.TotalAsset;
                response.FundAsset = item.FundAsset;
                response.EnableBalance = item.EnableBalance;
                response.EnableBailBalance = item.EnableBailBalance;
                response.UsedBailBalance = item.UsedBailBalance;
                response.IncomeBalance = item.IncomeBalance;
                response.RiskDegree = item.RiskDegree;
                response.RealRiskDegree = item.RealRiskDegree;
                response.RealUsedBail = item.RealUsedBail;
                response.FetchBalance = item.FetchBalance;
            }
            are.Set();
        }



        /// <summary>
        /// Appends option positions straight into the caller's list instead of a response object.
        /// </summary>
        public void OptionHoldQueryActionAsync(OptionHoldQueryRequest query, List<OptionHoldItem> list, AutoResetEvent are)
        {
            this._optionHoldQueryAsync(query, list, are);
        }

        
        private async Task _optionHoldQueryAsync(OptionHoldQueryRequest query, List<OptionHoldItem> list, AutoResetEvent are)
        {
            var request = new OptionQryPositionRequest(OptionUser);

            var result = await OptionUser.Api.QueryPosition(request);
            if (!result.HasError)
            {
                // On error the list is left as it was, with no error text available to the caller.
                foreach (var item in result.Result)
                {
                    var data = new OptionHoldItem();
                    // ExchangeTypeToMarketCode is called as an extension method on the item's
                    // exchange type.
                    data.ExchangeType = item.ExchangeType.ExchangeTypeToMarketCode();
                    // ConvertHoldType turns the library's hold type into the app's value.
                    data.HoldType = ConvertHoldType(item.HoldType);
                    data.OptionCode = item.OptionCode;
                    data.StockCode = item.StockCode;
                    data.ContractCode = item.ContractCode;
                    data.OptionName = item.OptionName;
                    data.CurrentAmount = item.CurrentAmount;
                    data.HoldAmount = item.HoldAmount;
                    data.EnableAmount = item.EnableAmount;
                    data.CostPrice = item.CostPrice;
                    data.MarketValue = item.MarketValue;
                    data.CostBalance = item.CostBalance;
                    data.IncomeBalance = item.IncomeBalance;
                    data.AccountID = OptionUser.FundAccount;
                    data.RealHoldMargin = item.RealHoldMargin;
                    data.StaticHoldMargin = item.StaticHoldMargin;
                    list.Add(data);
                }
            }
            are.Set();
        }



        /// <summary>
        /// Looks up one options order and writes the response directly, without the dispatcher.
        /// </summary>
        public void OptionEntrustQueryActionAsync(OptionEntrustQueryRequest query, OptionEntrustQueryResponse response, AutoResetEvent are)
        {
            this._optionEntrustQueryAsync(query, response, are);
        }


        
        private async Task _optionEntrustQueryAsync(OptionEntrustQueryRequest query, OptionEntrustQueryResponse response, AutoResetEvent are)
        {
            var request = new OptionOrderDetailRequest(OptionUser);
            request.OptionAccountId = query.OptionAccountId;
            request.OrderReferece = query.EntrustReference;

            var result = await OptionUser.Api.OptionOrderDetailAsync(request);
            if (result.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = result.ErrorInfo;
            }
            else
            {
                // An empty result is an error with the same fixed message used by the futures
                // order query.
                if (result.Result.Count <= 0)
                {
                    response.HasError = true;
                    response.ErrorInfo = "无委托";
                }
                else
                {
                    var item = result.Result[0];
                    // The mapped value is assigned again further down with the raw
                    // item.ExchangeType, so the response ends up holding the raw value.
                    response.ExchangeType = MarketEntrustTypeHelper.ExchangeTpeToOptionExchangeTpe(item.ExchangeType);
                    response.AccountId = OptionUser.FundAccount;
                    response.BussinessAmount = Convert.ToInt32(item.BussinessAmount);
                    response.ContractCode = item.OptionCode;
                    response.EntrustAmount = Convert.ToInt32(item.EntrustAmount);
                    response.EntrustNo = item.EntrustNo;
                    response.EntrustPrice = item.EntrustPrice;

                    //2018-12-01修改保存原始委托状态，以帮助判断撤单结果
                    response.EntrustSubmitStatus = item.EntrustStatus;
                    // The raw EntrustStatus is saved in EntrustSubmitStatus above, and the
                    // combined status here goes through the option-specific
                    // HandleOptionEntrustStatus.
                    response.EntrustStatus = HandleOptionEntrustStatus(item.EntrustStatus, item.EntrustSubmitStatus);

                    response.EntrustTime = item.EntrustTime;
                    // The interface's buy/sell code is converted with
                    // OptionInterfaceEntrustBSToEntrustBS. _optionDelegateAsyn copies the same
                    // field without conversion.
                    response.EntrustType = MarketEntrustTypeHelper.OptionInterfaceEntrustBSToEntrustBS(item.OptionEntrustBs);
                    response.ExchangeType = item.ExchangeType;
                    response.FrontId = item.FrontId;
                    response.OrderRef = item.OrderReferece;
                    response.RecalledAmount = Convert.ToInt32(item.RecalledAmount);
                    response.SessionId = item.SessionId;
                    response.TransacNo = item.TransacNo;
                    response.StockAccount = item.StockAccountID;
                }
            }
            are.Set();
        }



        /// <summary>
        /// Lists batch exercise records for OptionUser and appends one OptionActionOrderItem each.
        /// </summary>
        public void OptionActionBatchQueryActionAsync(SELLAFEN.OptionActionBatchQueryRequest query, OptionActionOrderResponse response, AutoResetEvent are)
        {
            this._optionActionBatchQueryAsync(query, response, are);
        }



        private async Task _optionActionBatchQueryAsync(SELLAFEN.OptionActionBatchQueryRequest query, OptionActionOrderResponse response, AutoResetEvent are)
        {
            var request = new Bribebex.TradeApi.OptionActionBatchQueryRequest(OptionUser);

            var result = await OptionUser.Api.OptionActionBatchQueryAsync(request);
            if (result.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = result.ErrorInfo;
            }
            else
            {
                foreach (var item in result.Result)
                {
                    var data = new OptionActionOrderItem();
                    // AccountId uses OptionAccountNo while StockAccount below uses FundAccount.
                    // Both come from OptionUser, not from the reply.
                    data.AccountId = OptionUser.OptionAccountNo;
                    data.ActionNo = item.ActionNo;
                    data.BillNo = item.BillNo;
                    data.CanceledNum = item.CanceledNum;
                    data.ContractCode = item.ContractCode;
                    data.CoverStatus = item.CoverStatus;
                    data.EntrustNum = item.EntrustNum;
                    data.ExchangeType = item.ExchangeType;
                    data.FailedNum = item.FailedNum;
                    data.RiskDegree = item.RiskDegree;
                    data.StockAccount = OptionUser.FundAccount;
                    response.ResponseList.Add(data);
                }
            }
            are.Set();
        }



        /// <summary>
        /// Lists the exercise details for one order reference. It uses the same API call and
        /// mapping as _optionRealBussinessAsyn, with a different item type.
        /// </summary>
        public void OptionActionDetailQueryActionAsync(SELLAFEN.OptionActionDetailQueryRequest query, OptionActionDetailResponse response, AutoResetEvent are)
        {
            this._optionActionDetailQueryAsync(query, response, are);
        }

        private async Task _optionActionDetailQueryAsync(SELLAFEN.OptionActionDetailQueryRequest query, OptionActionDetailResponse response, AutoResetEvent are)
        {
            var request = new Bribebex.TradeApi.OptionActionDetailQueryRequest(OptionUser);
            request.OptionAccountId = query.OptionAccountId;
            request.OrderReference = query.OrderReference;

            var result = await OptionUser.Api.OptionActionDetailQueryAsync(request);
            if (result.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = result.ErrorInfo;
            }
            else
            {
                // Each record is appended to the response's existing list, and an empty result
                // simply adds nothing.
                foreach (var item in result.Result)
                {
                    var data = new OptionActionDetailItem();
                    data.OptionActionBS = MarketEntrustTypeHelper.OptionEntrustBSToOptionActionBS(item.OptionActionBs);
                    data.OptionCoveredFlag = MarketEntrustTypeHelper.OptionCoveredFlagToOptionCoveredFlag(item.OptionCoveredFlag);
                    data.OptionHedgeFlag = MarketEntrustTypeHelper.OptionHedgeFlagToOptionHedgeFlag(item.OptionHedgeFlag);
                    data.AccountId = request.OptionAccountId;
                    data.OptionAmount = item.BussnessAmount;
                    data.OptionCode = item.OptionCode;
                    data.OptionName = item.OptionName;
                    data.StockAccount = item.StockAccountID;
                    data.OrderReference = item.OrderReferece;
                    data.OptionPrice = item.OptionPrice;
                    data.OptionTransacNo = item.OptionTransacNo;
                    data.StockPrice = item.StockPrice;
                    data.TradeTime = item.TradeTime;
                    data.ExchangeType = item.ExchangeType;
                    data.OptionName = item.OptionName;
                    response.ResponseList.Add(data);
                }
            }
            are.Set();
        }



        /// <summary>
        /// Releases a locked amount by lock business number; only a failure changes the response.
        /// </summary>
        public void OptionUnlockLockAmountActionAsync(OptionUnlockLockAmountRequset unlock, OptionUnlockLockAmountResponse response, AutoResetEvent are)
        {
            this._optionUnlockLockAmountAsync(unlock, response, are);
        }



        private async Task _optionUnlockLockAmountAsync(OptionUnlockLockAmountRequset unlock, OptionUnlockLockAmountResponse response, AutoResetEvent are)
        {
            var request = new OptionUnlockLockAmountRequest(OptionUser);
            request.LockBussinessNo = unlock.LockBussinessNo;
            request.OptionAccountId = unlock.OptionAccountId;
            request.UnlockAmount = unlock.UnlockAmount;

            var result = await OptionUser.Api.OptionUnlockLockAmountAsync(request);
            if (result.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = result.ErrorInfo;
            }
            are.Set();
        }



        /// <summary>
        /// The position variant of the unlock call; it uses the same three fields and a different
        /// API method.
        /// </summary>
        public void OptionUnlockLockAmountPositionActionAsync(OptionUnlockLockAmountPositionRequset unlock, OptionUnlockLockAmountPositionResponse response, AutoResetEvent are)
        {
            this._optionUnlockLockAmountPositionAsync(unlock, response, are);
        }



        private async Task _optionUnlockLockAmountPositionAsync(OptionUnlockLockAmountPositionRequset unlock, OptionUnlockLockAmountPositionResponse response, AutoResetEvent are)
        {
            var request = new OptionActionUnlockLockPositionRequset(OptionUser);
            request.LockBussinessNo = unlock.LockBussinessNo;
            request.OptionAccountId = unlock.OptionAccountId;
            request.UnlockAmount = unlock.UnlockAmount;

            var result = await OptionUser.Api.OptionActionUnlockLockPositionAsync(request);
            if (result.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = result.ErrorInfo;
            }
            are.Set();
        }



        /// <summary>
        /// Withdraws funds from the option account; only a failure changes the response.
        /// </summary>
        public void OptionFetchBalanceActionAsync(OptionFetchBalanceRequset fetch, OptionFetchBalanceResponse response, AutoResetEvent are)
        {
            this._optionFetchBalanceAsync(fetch, response, are);
        }


        private async Task _optionFetchBalanceAsync(OptionFetchBalanceRequset fetch, OptionFetchBalanceResponse response, AutoResetEvent are)
        {
            var request = new OptionFetchBalanceRequest(OptionUser);
            request.FetchBalance = fetch.FetchBalance;
            request.FundPassword = fetch.FundPassword;
            // The fund password fills both FundPassword and AssetPass.
            request.AssetPass = fetch.FundPassword;

            var result = await OptionUser.Api.OptionFetchBalance(request);
            if (result.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = result.ErrorInfo;
            }
            are.Set();
        }



        /// <summary>
        /// Fetches covered-call quotes for the option stock account into response.ResponseList.
        /// </summary>
        public void QuoteQueryActionAsync(QuoteQueryRequest query, QuoteQueryResponse response, AutoResetEvent are)
        {
            _quoteQueryAsync(query, response, are);
        }




        private async Task _quoteQueryAsync(QuoteQueryRequest query, QuoteQueryResponse response, AutoResetEvent are)
        {
            try
            {
                // The whole body sits in try/finally, so the event is set even when building the
                // request or awaiting the API throws.
                var request = new OptGetCoveredQuoteRequest(OptionUser);
                request.StockAccount = this.OptionUser.StockAccount;
                var result = await this.OptionUser.Api.OptGetCoveredQuote(request);
                if (result.HasError)
                {
                    response.HasError = true;
                    response.ErrorInfo = result.ErrorInfo;
                }
                else
                {
                    // Each quote keeps only the option code to sell and the security code to buy.
                    foreach (var item in result.Result)
                    {
                        var data = new QuoteItem();
                        data.OptionCodeSell = item.OptionCodeSell;
                        data.SecurityCodeBuy = item.SecurityCodeBuy;
                        response.ResponseList.Add(data);
                    }
                }
            }
            catch(Exception ex)
            {
                // An exception is reported through HasError and ErrorInfo.
                response.HasError = true;
                response.ErrorInfo = ex.Message;
            }
            finally
            {
                // Runs on the success, error and exception paths alike, so the waiter is always
                // released exactly once.
                are.Set();
            }
        }
        #endregion
    }
}
