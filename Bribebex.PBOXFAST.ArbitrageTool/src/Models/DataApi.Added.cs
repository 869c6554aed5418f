using SELLAFEN;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using EntrustBS = SELLAFEN.EntrustBS;
using EntrustStatus = SELLAFEN.EntrustStatus;
using FuturesDirection = SELLAFEN.FuturesDirection;

namespace Bribebex.PBOXFAST.ArbitrageTool.Models
{
    /// <summary>
    /// This version's bodies of the IDataApi members whose first-commit bodies belong to another
    /// version's trade API (DataApi.OtherVersion.cs), over SecuUser.Api / FutuUser.Api.
    /// </summary>
    public partial class DataApi
    {
        private OptionUser optionUser;
        private SecuUser secuUser;
        private OptionEntrustReturnEventHandler optionEntrustReturn;

        private sealed partial class EntrustQueryClosure
        {
            public DataApi owner;
            public List<StockEntrustQueryResponse> list;
            public AutoResetEvent are;
        }

        private sealed partial class OptionEntrustQueryContext
        {
            public DataApi api;
            public List<OptionEntrustItem> list;
            public AutoResetEvent are;
        }

        private sealed partial class DealQueryClosure
        {
            public DataApi owner;
            public Func<DealQryResponse, bool> filter;
            public List<StockEntrustQueryResponse> list;
            public AutoResetEvent are;
            public string entrustNo;
        }

        /// <summary>Runs one counter call on a pool thread and waits for its reply.</summary>
        private static Reply<T> Wait<T>(Func<Task<Reply<T>>> call) where T : IResponse, new()
        {
            return Task.Run(call).Result;
        }

        public bool CheckAccount(OptionGroupAccountType type, bool needLogin = true)
        {
            var userType = UserType.None;
            if (type == OptionGroupAccountType.Secu && SecuUser == null)
            {
                userType = UserType.Secu;
            }
            else if (type == OptionGroupAccountType.Futu && FutuUser == null)
            {
                userType = UserType.Futu;
            }
            else if (type == OptionGroupAccountType.Option && OptionUser == null)
            {
                userType = UserType.Option;
            }
            if (!needLogin)
            {
                return userType == UserType.None;
            }
            if (userType != UserType.None)
            {
                userType = LoginHelper.CheckUser(userType);
                if (userType != UserType.None)
                {
                    var needUserMessage = new NeedUserMessage() { UserType = userType };
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<NeedUserMessage>>().Publish(needUserMessage);
                    if (needUserMessage.IsSuccess)
                    {
                        UserUpdateAction?.Invoke(needUserMessage.UserType);
                    }
                    return needUserMessage.IsSuccess;
                }
                UserUpdateAction?.Invoke(userType);
            }
            return true;
        }

        #region 股票
        public List<StockEntrustQueryResponse> QueryStockEntrust(string account)
        {
            var query = new EntrustQueryClosure { owner = this, list = new List<StockEntrustQueryResponse>(), are = new AutoResetEvent(false) };
            Task.Run(query.QueryAsync);
            query.are.WaitOne();
            return query.list;
        }

        public List<StockEntrustQueryResponse> QueryStockEntrustByBatchNo(int? batchNo = null, string entrustNo = null)
        {
            var query = new LocateEntrustQueryClosure { owner = this, batchNo = batchNo, entrustNo = entrustNo, list = new List<StockEntrustQueryResponse>(), are = new AutoResetEvent(false) };
            Task.Run(query.QueryAsync);
            query.are.WaitOne();
            return query.list;
        }

        public List<StockHistEntrustQueryResponse> QueryHistStockEntrust(int start, int end, string account)
        {
            var query = new HisDealQueryClosure { owner = this, start = start, end = end, list = new List<StockHistEntrustQueryResponse>(), are = new AutoResetEvent(false) };
            Task.Run(query.QueryAsync);
            query.are.WaitOne();
            return query.list;
        }

        public List<StockHoldInfoQueryResponse> QueryStockHold(string account)
        {
            var query = new PositionQueryClosure { owner = this, list = new List<StockHoldInfoQueryResponse>(), are = new AutoResetEvent(false) };
            Task.Run(query.QueryAsync);
            query.are.WaitOne();
            return query.list;
        }

        public StockQryBalanceResponse QueryStockBalance(string account)
        {
            var response = new StockQryBalanceResponse();
            var reply = Wait(() => SecuUser.Api.QueryCapital(new CapitalQryRequest(SecuUser)));
            if (reply.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = reply.ErrorInfo;
            }
            else if (reply.Response != null)
            {
                response.FundBalance = reply.Response.FundBalance;
                response.EnableBalance = reply.Response.EnableBalance;
                response.TotalBalance = reply.Response.AssetBalance;
                response.HoldBanlance = reply.Response.MarketValue;
            }
            return response;
        }

        public List<StockEntrustQueryResponse> QueryStockDeal(string entrustNo)
        {
            var query = new DealQueryClosure { owner = this, entrustNo = entrustNo, list = new List<StockEntrustQueryResponse>(), are = new AutoResetEvent(false) };
            Task.Run(query.QueryAsync);
            query.are.WaitOne();
            return query.list;
        }

        public StockEntrustResponse StockEntrust(StockEntrustRequest entrust)
        {
            var order = new EntrustClosure { owner = this, entrust = entrust, response = new StockEntrustResponse { AccountID = SecuUser.FundAccount }, are = new AutoResetEvent(false) };
            Task.Run(order.EntrustAsync);
            order.are.WaitOne();
            return order.response;
        }

        public ComStockEntrustResponse ComStockBatchEntrust(List<StockEntrustRequest> entrusts, int batchNo)
        {
            var response = new ComStockEntrustResponse() { stockEntrustResponses = new List<StockEntrustResponse>() };
            foreach (var entrust in entrusts)
            {
                entrust.BatchNo = batchNo;
                var one = StockEntrust(entrust);
                response.stockEntrustResponses.Add(one);
                if (one.HasError)
                {
                    response.FailNum++;
                    response.HasError = true;
                    response.ErrorInfo = one.ErrorInfo;
                }
                else
                {
                    response.SuccessNum++;
                }
            }
            return response;
        }

        public StockWithdrawResponse StockWithdrawEntrust(StockWithdrawEntrustRequest withdraw)
        {
            var request = new WithdrawRequest(SecuUser)
            {
                EntrustNo = withdraw.EntrustNo,
                ExchangeType = withdraw.ExchangeType?.MarketCodeToExchangeType(),
            };
            var reply = Wait(() => SecuUser.SecuApiService.Withdraw(request));
            return new StockWithdrawResponse()
            {
                AccountID = SecuUser.FundAccount,
                BatchNo = withdraw.BatchNo,
                EntrustNo = withdraw.EntrustNo,
                HasError = reply.HasError,
                ErrorInfo = reply.ErrorInfo
            };
        }

        public ComStockWithdrawResponse ComStockWithdrawEntrust(List<StockWithdrawEntrustRequest> withdraws)
        {
            var response = new ComStockWithdrawResponse();
            foreach (var one in withdraws.Select(StockWithdrawEntrust).Where(r => r.HasError))
            {
                response.HasError = true;
                response.ErrorInfo = one.ErrorInfo;
            }
            return response;
        }

        public List<ETFCodeQueryResponse> QueryETFCode()
        {
            var list = new List<ETFCodeQueryResponse>();
            var are = new AutoResetEvent(false);
            Task.Run(() => GetETFCodeQueryListResponse(list, are));
            are.WaitOne();
            return list;
        }

        public List<ETFDetailInfoResponse> QueryEtfDetail(ETFDetailInfoRequest etf)
        {
            var list = new List<ETFDetailInfoResponse>();
            var are = new AutoResetEvent(false);
            // GetETFDetailsListResponse sets the event only once it has added an entry; on any other
            // return, or if it throws, the task's handle ends the wait.
            RunAndWait(() => GetETFDetailsListResponse(etf, list, are), are);
            return list;
        }

        /// <summary>
        /// Runs the call on a pool thread and waits until it sets the event or ends without
        /// setting it (it threw, or returned without an answer).
        /// </summary>
        private static void RunAndWait(Func<Task> run, AutoResetEvent are)
        {
            var task = Task.Run(run);
            WaitHandle.WaitAny(new[] { are, ((IAsyncResult)task).AsyncWaitHandle });
        }

        public ETFApplyResonse ETFApply(SELLAFEN.ETFApplyRequest apply)
        {
            var request = new Bribebex.TradeApi.ETFApplyRequest(SecuUser) { StockCode = apply.StockCode, ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(apply.Market), EntrustAmount = apply.EntrustAmount, EntrustPrice = apply.EntrustPrice, EntrustBs = '1', EntrustProp = "0", BatchNo = apply.BatchNo };
            return ToETFResponse(Wait(() => SecuUser.SecuApiService.ETFApply(request)), new ETFApplyResonse() { ApplyCode = apply.StockCode, BatchNo = apply.BatchNo });
        }

        public SELLAFEN.ETFRedeemResponse ETFRedeem(SELLAFEN.ETFRedeemRequest redeem)
        {
            var request = new Bribebex.TradeApi.ETFRedeemRequest(SecuUser) { StockCode = redeem.StockCode, ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(redeem.Market), EntrustAmount = redeem.EntrustAmount, EntrustPrice = redeem.EntrustPrice, EntrustBs = '2', EntrustProp = "0", BatchNo = redeem.BatchNo };
            return ToETFResponse(Wait(() => SecuUser.SecuApiService.ETFRedeem(request)), new SELLAFEN.ETFRedeemResponse() { RedeemCode = redeem.StockCode, BatchNo = redeem.BatchNo });
        }

        private static T ToETFResponse<T>(Reply<EntrustResponse> reply, T response) where T : ETFApplyResonse
        {
            response.IsError = response.HasError = reply.HasError;
            response.ErrorInfo = reply.ErrorInfo;
            if (!reply.HasError && reply.Response != null)
            {
                // The number as the reply carries it: PTradeApi's "number&exchange type", UFTApi's
                // plain number; 0 when the counter gives none.
                int entrustNo;
                int.TryParse(reply.Response.EntrustNo?.Split('&')[0], out entrustNo);
                response.EntrustNo = entrustNo;
                response.EntrustTime = reply.Response.EntrustTime;
            }
            return response;
        }
        #endregion

        #region 期货
        /// <summary>
        /// 更新期货委托(注：只处理状态、成交、成交均价信息)
        /// </summary>
        public void UpdateFutuEntrust(FutuQryEntrustResponse entrust)
        {
            if (FutuUser == null || entrust == null)
            {
                return;
            }
            FutureEntrustReturn(ToFutureEntrustQuery(entrust));
        }

        private void FutureEntrustReturn(FutureEntrustQueryResponse model)
        {
            FutuEntrustReturn?.Invoke(model);
        }

        private FutureEntrustQueryResponse ToFutureEntrustQuery(FutuQryEntrustResponse entrust)
        {
            return new FutureEntrustQueryResponse()
            {
                AccountID = FutuUser.FundAccount,
                ExchangeType = GetMarketCode(entrust.ExchangeType),
                EntrustStatus = GetEntrustState(entrust.EntrustStatus),
                EntrustSubmitStatus = entrust.EntrustSubmitStatus,
                FrontId = entrust.FrontId,
                SessionId = entrust.SessionId,
                OrderRef = entrust.OrderRef,
                ContractCode = entrust.ContractCode,
                EntrustNo = entrust.EntrustNo,
                EntrustBS = UfxEntrustBSTranslate(entrust.EntrustBS),
                // '1' opens and '2' closes (Constant.DICT_FUTURES_DIRECTION_1/_2).
                FuturesDirection = entrust.FuturesDirection == Constant.DICT_FUTURES_DIRECTION_1 ? FuturesDirection.FuturesDirection_nt_opening
                    : entrust.FuturesDirection == Constant.DICT_FUTURES_DIRECTION_2 ? FuturesDirection.FuturesDirection_nt_closing : FuturesDirection.FuturesDirection_nt_other,
                EntrustAmount = entrust.EntrustAmount,
                EntrustPrice = entrust.EntrustPrice,
                BusinessAmount = entrust.BusinessAmount,
                BusinessPrice = entrust.BusinessPrice,
                BusinessBalance = entrust.BusinessBalance,
                EntrustTime = entrust.EntrustTime,
                EntrustDate = entrust.InitDate,
                CancleInfo = entrust.CancleInfo
            };
        }

        public List<FutureEntrustQueryResponse> QueryFutureEntrust(string account)
        {
            var reply = Wait(() => FutuUser.Api.QueryEntrust(new FutuQryEntrustRequest(FutuUser)));
            return reply.HasError ? new List<FutureEntrustQueryResponse>() : reply.Result.Select(ToFutureEntrustQuery).ToList();
        }

        public FutureQryBalanceResponse QueryFutureBalance(string account)
        {
            var response = new FutureQryBalanceResponse();
            var reply = Wait(() => FutuUser.Api.QueryBalance(new FutuQryBalanceRequest(FutuUser)));
            if (reply.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = reply.ErrorInfo;
            }
            else if (reply.Response != null)
            {
                response.TotalBalance = reply.Response.TotalAsset;
                response.EnableBalance = reply.Response.EnableBalance;
                response.HoldBanlance = reply.Response.HoldBanlance;
                response.FrozenBalance = reply.Response.FrozenBalance;
            }
            return response;
        }

        public List<FutureHoldInfoQueryResponse> QueryFutureHold(string account)
        {
            var reply = Wait(() => FutuUser.Api.QueryHold(new FutuQryHoldRequest(FutuUser)));
            if (reply.HasError)
            {
                return new List<FutureHoldInfoQueryResponse>();
            }
            return reply.Result.Select(h => new FutureHoldInfoQueryResponse()
            {
                ContractCode = h.ContractCode,
                ExchangeType = GetMarketCode(h.ExchangeType),
                EntrustBS = UfxEntrustBSTranslate(h.EntrustBS),
                HoldAmount = h.HoldAmount,
                EnableAmount = h.EnableAmount,
                TodayEnableAmount = h.TodayEnableAmount,
                OldEnableAmount = h.OldEnableAmount,
                OpenPrice = h.OpenPrice,
                HoldMargin = h.Margin,
                FloatProfit = h.HoldProfit
            }).ToList();
        }

        public FutureEntrustResponse FutureEntrust(FutureEntrustRequest entrust)
        {
            var request = new FutuEntrustRequest(FutuUser)
            {
                ExchangeType = GetErlyExchangeType(entrust.ExchangeType),
                ContractCode = entrust.ContractCode,
                EntrustBS = StructToEntrustBSTranslate(entrust.EntrustBS),
                FuturesDirection = entrust.FuturesDirection == FuturesDirection.FuturesDirection_nt_opening ? Constant.DICT_FUTURES_DIRECTION_1 : Constant.DICT_FUTURES_DIRECTION_2,
                EntrustAmount = entrust.EntrustAmount,
                EntrustPrice = entrust.EntrustPrice
            };
            var reply = Wait(() => FutuUser.Api.Entrust(request));
            var response = new FutureEntrustResponse()
            {
                AccountID = FutuUser.FundAccount,
                ExchangeType = entrust.ExchangeType,
                ContractCode = entrust.ContractCode,
                EntrustBS = entrust.EntrustBS,
                FuturesDirection = entrust.FuturesDirection,
                EntrustAmount = entrust.EntrustAmount,
                EntrustPrice = entrust.EntrustPrice
            };
            if (reply.HasError)
            {
                response.HasError = true;
                response.ErrorInfo = reply.ErrorInfo;
            }
            else
            {
                response.EntrustNo = reply.Response.EntrustNo;
                response.OrderRef = reply.Response.OrderRef;
                response.EntrustStatus = GetEntrustState(reply.Response.EntrustStatus);
                response.EntrustSubmitStatus = reply.Response.EntrustSubmitStatus;
                response.CancleInfo = reply.Response.CancleInfo;
            }
            return response;
        }

        public FutureWithdrawResponse FutureWithdrawEntrust(FutureWithdrawRequset withdraw)
        {
            var request = new FutuWithdrawRequest(FutuUser) { EntrustNo = withdraw.EntrustNo, ContractCode = withdraw.ContractCode, OrderRef = withdraw.OrderRef, SessionId = withdraw.SessionId, FrontId = withdraw.FrontId };
            var reply = Wait(() => FutuUser.Api.Withdraw(request));
            return new FutureWithdrawResponse() { HasError = reply.HasError, ErrorInfo = reply.ErrorInfo };
        }

        public FutureEntrustQueryResponse QueryFutureEntrustByEntrustNo(FutureQryEntrustRequest query)
        {
            return QueryFutureEntrust(null).FirstOrDefault(e => e.EntrustNo == query.EntrustNo) ?? new FutureEntrustQueryResponse();
        }
        #endregion

        /// <summary>
        /// The futures contracts the futures login loaded (FutuTradeData.ContractCodes), expired ones
        /// left out; it waits until that login has loaded them. Codes of exchange, product and option
        /// type go as the counter gives them (no translation table is in this version).
        /// </summary>
        public List<ContractCodeQueryResponse> QueryAllContractCode()
        {
            while (FutuTradeData.ContractCodes == null)
            {
                Thread.Sleep(50);
            }
            long today = DateTimeHelper.DateTimeToLongDate(DateTime.Now);
            var result = new List<ContractCodeQueryResponse>();
            foreach (var item in FutuTradeData.ContractCodes.ToList())
            {
                int expireDate;
                if (!int.TryParse(item.ExpireDate, out expireDate) || expireDate < today)
                    continue;
                int openDate;
                int.TryParse(item.OpenDate, out openDate);
                result.Add(new ContractCodeQueryResponse
                {
                    ContractCode = item.ContractCode,
                    ContractCodeName = item.ContractCodeName,
                    OpenDate = openDate,
                    ExpireDate = expireDate,
                    Multiplier = item.Multiplier,
                    PriceTick = item.PriceTick,
                    DeliverYear = item.DeliverYear,
                    DeliverMonth = item.DeliverMonth,
                    StrikePrice = item.StrikePrice.ToString(),
                    UnderlyingContractCode = item.UnderlyingContractCode,
                    ProductClass = item.ProductClass,
                    OptionsType = item.OptionsType.ToString(),
                    ExchangeType = item.ExchangeType,
                    ContractType = item.ContractType,
                });
            }
            return result;
        }

        #region 此版本尚无实现
        // No body in this version yet: the option and index contract tables (the other version's
        // bodies translate codes through tables no file holds) and the enable-amount query
        // (EnableAmountQueryContext has no body).
        public List<ContractCodeQueryResponse> QueryContractCode() { throw new NotSupportedException(); }
        public List<ContractTypeQueryResponse> QueryIndexType() { throw new NotSupportedException(); }
        public List<ContractCodeQueryResponse> QueryCommodityFuturesContract() { throw new NotSupportedException(); }
        public OptionEnableAmountResponse OptionEnableAmountQuery(OptionEnableAmountRequest query) { throw new NotSupportedException(); }
        #endregion

        #region 期权
        public OptionAssetItem QueryOptionAsset(string account)
        {
            var response = new OptionAssetItem();
            var reply = Wait(() => OptionUser.Api.QueryAsset(new OptionQryAssetRequest(OptionUser)));
            if (!reply.HasError && reply.Result.Count > 0)
            {
                var asset = reply.Result[0];
                response.TotalAsset = asset.TotalAsset;
                response.FundAsset = asset.FundAsset;
                response.EnableBalance = asset.EnableBalance;
                response.EnableBailBalance = asset.EnableBailBalance;
                response.UsedBailBalance = asset.UsedBailBalance;
                response.IncomeBalance = asset.IncomeBalance;
                response.RiskDegree = asset.RiskDegree;
                response.RealRiskDegree = asset.RealRiskDegree;
                response.RealUsedBail = asset.RealUsedBail;
                response.FetchBalance = asset.FetchBalance;
            }
            return response;
        }

        public List<OptionHoldItem> QueryOptionHolds(string account)
        {
            var reply = Wait(() => OptionUser.Api.QueryPosition(new OptionQryPositionRequest(OptionUser)));
            if (reply.HasError)
            {
                return new List<OptionHoldItem>();
            }
            return reply.Result.Select(h => new OptionHoldItem()
            {
                AccountID = OptionUser.FundAccount,
                ExchangeType = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(h.ExchangeType),
                HoldType = GetOptionHoldDirection(h.HoldType),
                OptionCode = h.OptionCode,
                StockCode = h.StockCode,
                ContractCode = h.ContractCode,
                OptionName = h.OptionName,
                OptionType = GetOptionType(h.OptionType),
                CurrentAmount = h.CurrentAmount,
                HoldAmount = h.HoldAmount,
                EnableAmount = h.EnableAmount,
                CostPrice = h.CostPrice,
                MarketValue = h.MarketValue,
                CostBalance = h.CostBalance,
                IncomeBalance = h.IncomeBalance,
                RealHoldMargin = h.RealHoldMargin,
                StaticHoldMargin = h.StaticHoldMargin
            }).ToList();
        }

        public List<OptionEntrustItem> QueryOptionEntrusts(string account)
        {
            var query = new OptionEntrustQueryContext { api = this, list = new List<OptionEntrustItem>(), are = new AutoResetEvent(false) };
            RunAndWait(query.RunAsync, query.are);
            return query.list;
        }

        public StockOptionEntrustResponse StockOptionEntrust(StockOptionEntrustRequest entrust)
        {
            var order = new OptionEntrustContext { api = this, entrust = entrust, response = new StockOptionEntrustResponse(), are = new AutoResetEvent(false) };
            RunAndWait(order.RunAsync, order.are);
            return order.response;
        }

        public StockCoveredLockResponse StockCoveredLock(StockCoveredLockRequest cover)
        {
            var order = new CoveredTransContext { api = this, cover = cover, response = new StockCoveredLockResponse(), are = new AutoResetEvent(false) };
            RunAndWait(order.RunAsync, order.are);
            return order.response;
        }

        public StockCoveredAvalibleAmountQueryResponse StockCoveredAvalibleAmountQuery(StockCoveredAvalibleAmountQueryRequest query)
        {
            var context = new CoveredQueryContext { api = this, query = query, response = new StockCoveredAvalibleAmountQueryResponse(), are = new AutoResetEvent(false) };
            Task.Run(context.RunAsync);
            context.are.WaitOne();
            return context.response;
        }

        // The covered calls take the option user's fund account of asset property '0', as the
        // option company's GetOptionFundAccount picks it (028 HSCompany).
        private static bool SelectCoveredTransFundAccount(AccountQryResponse account)
        {
            return account.AssetProp == '0';
        }

        private static bool SelectCoveredQueryFundAccount(AccountQryResponse account)
        {
            return SelectCoveredTransFundAccount(account);
        }

        public StockOptionWithDrawResponse StockOptionWithdrawEntrust(StockOptionWithdrawRequest withdraw)
        {
            var order = new OptionWithdrawContext { api = this, withdraw = withdraw, response = new StockOptionWithDrawResponse(), are = new AutoResetEvent(false) };
            RunAndWait(order.RunAsync, order.are);
            return order.response;
        }

        public List<OptionExeassignResponse> QueryOptionExeassigns(string account)
        {
            var list = new List<OptionExeassignResponse>();
            var are = new AutoResetEvent(false);
            Task.Run(() => QueryOptionExeassignRequest(list, are));
            are.WaitOne();
            return list;
        }

        public StockOptionEntrustResponse QueryOptioneEntrustByEntrustNo(int entrustNo)
        {
            var response = new StockOptionEntrustResponse();
            var are = new AutoResetEvent(false);
            Task.Run(() => GetEntrustStatusResponse(entrustNo, response, are));
            are.WaitOne();
            return response;
        }
        #endregion
    }
}
