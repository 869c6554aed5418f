using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Brokerage-specific overrides of HSCompany; most lookups reuse the base queries, and several
    /// operations are answered locally without any request.
    /// </summary>
    public class CYLENOCompany : HSCompany
    {
        private User user;

        public CYLENOCompany(User user) : base(user)
        {
            this.user = user;
        }

        #region 通用返回数据方法
        /// <summary>
        /// 获取股票信息
        /// </summary>
        public async override Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            // The delay only makes the method asynchronous; the stock lookup itself runs
            // synchronously.
            await Task.Delay(1);
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }

        public async override Task<Reply<InputConfirmResponse>> GetHKStockInfo(string stockCode, string exchangeType, string entrustProp)
        {
            await Task.Delay(1);
            // Built locally without a query: the stock type is always "0" and the name comes from
            // the local code table.
            return new Reply<InputConfirmResponse>()
            {
                Response = {
                    StockCode=stockCode,
                    ExchangeType = exchangeType,
                    StockType = "0",
                    StockName = MarketExchangeTypeHelper.GetStockName(stockCode,exchangeType)
                }
            };
        }
        /// <summary>
        /// 获取最小交易股数
        /// </summary>
        /// <param name="inputConfirm"></param>
        /// <param name="entrustBs"></param>
        /// <returns></returns>
        public override int GetHKEntrustAmountInterval(InputConfirmResponse inputConfirm, char entrustBs)
        {
            // This fallback is returned when the snapshot callback has not run by the time the
            // method returns. Otherwise the lot size comes from the quote snapshot, e.g.
            // SharesPerHand 2000 gives 2000.
            int resul = 500;
            var stockCode = inputConfirm.StockCode;
            var quoteInstrument = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(inputConfirm.ExchangeType);
            QuoteHelper.GetSnapshot(stockCode, quoteInstrument, snapshot =>
            {
                // The callback writes to the captured local, so only a callback that runs before
                // the return statement affects the result.
                resul = snapshot.SharesPerHand;
            }, null);
            return resul;
        }

        /// <summary>
        /// 两融取证券委托
        /// </summary>
        /// <param name="request">划款流水项目</param>
        public async override Task<Reply<InputConfirmResponse>> GetMarglorneVexInfo(SecuCodeEnterRequest request)
        {
            await Task.Delay(1);
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }
        /// <summary>
        /// 获取沪A当天卖出的可用额度
        /// </summary>
        /// <param name="inputConfirmResult">交易区信息</param>
        /// <param name="entrustPrice">委托价格</param>
        /// <returns>可卖出额度</returns>
        public async override Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            int? result = null;
            if (inputConfirmResult != null)
            {
                var createrequest = new EnableBuyQryRequest(user)
                {
                    StockCode = inputConfirmResult.StockCode,
                    ExchangeType = inputConfirmResult.ExchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustProp = entrustProp,
                    EntrustBs = '2',
                    StockAccount = inputConfirmResult.StockAccount
                };
                Reply<EnableBuyQryResponse> createply;
                // Exchange types "G" and "S" go through the HK enable-buy query on the SecuUser
                // API; all others use the base EnableBuyQuery.
                if (createrequest.ExchangeType == "G" || createrequest.ExchangeType == "S") {
                    createply = await (user as SecuUser).Api.QueryHKEnableBuy(createrequest);
                }
                else
                {
                    createply = await EnableBuyQuery(createrequest);
                }
                if (!createply.HasError)
                {
                    // The larger of the two returned amounts is used as the sellable quantity,
                    // e.g. EnableSellAmount 300 and EnableAmount 500 give 500. Left null when the
                    // query reports an error.
                    result = createply.Response.EnableSellAmount > createply.Response.EnableAmount
                            ? createply.Response.EnableSellAmount
                            : createply.Response.EnableAmount;
                }
            }
            return result;
        }
        /// <summary>
        /// 获取新股申购的可用
        /// </summary>
        public override int GetNewStockSubscribeAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            // Codes starting with 688 or 689 on exchange type "1" use the StibEnableQuota. Any
            // other code or exchange uses EnableAmount.
            int enableQuota = newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689") ? (newStockInfo.ExchangeType == "1" ? 1 : 0) : 0;
            // The result is capped by the HighAmount, e.g. HighAmount 5000 and quota 3500
            // give 3500, while quota 8000 gives 5000.
            return enableQuota == 1 ? (newStockInfo.HighAmount < newStockQuotaInfo.StibEnableQuota ? newStockInfo.HighAmount : newStockQuotaInfo.StibEnableQuota) : (newStockInfo.HighAmount < newStockQuotaInfo.EnableAmount ? newStockInfo.HighAmount : newStockQuotaInfo.EnableAmount);
        }
        /// <summary>
        /// 获取当前可顶格申购的数额
        /// </summary>
        public override int GetNewStockUseableAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            // Uses the same 688/689 on exchange "1" rule as GetNewStockSubscribeAmount, but
            // returns the raw quota without the HighAmount cap.
            int enableQuota = newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689") ? (newStockInfo.ExchangeType == "1" ? 1 : 0) : 0;
            return enableQuota == 1 ? newStockQuotaInfo.StibEnableQuota : newStockQuotaInfo.EnableAmount;
        }
        /// <summary>
        /// 获取ETF基金申赎的委托属性
        /// </summary>
        public override string GetETFRedemptionEntrustProp(EntrustMode entrustMode)
        {
            // Subscribe orders are sent with "P02" and every other mode with "N". Both values must
            // stay in the ETF entrust and deal filters below.
            return entrustMode == EntrustMode.Subscribe ? "P02" : "N";
        }
        /// <summary>
        /// 获取ETF基金申赎委托查询过滤方法
        /// </summary>
        public override Predicate<object> GetETFRedemptionEntrustQueryFilter()
        {
            return o =>
            {
                var result = o as EntrustQryResponse;
                // The filter expects an EntrustQryResponse; any other object becomes null under
                // "as" and the property access throws NullReferenceException.
                return result.EntrustProp == "P02" || result.EntrustProp == "N" || result.EntrustProp == "OFS" || result.EntrustProp == "OFC" || result.EntrustProp == "OFR";
            };
        }
        /// <summary>
        /// 获取ETF基金申赎成交查询过滤方法
        /// </summary>
        public override Predicate<object> GetETFRedemptionDealQueryFilter()
        {
            return o =>
            {
                var result = o as DealQryResponse;
                // Same property set as the entrust filter; the argument must be a DealQryResponse
                // or the access throws.
                return result.EntrustProp == "P02" || result.EntrustProp == "N" || result.EntrustProp == "OFS" || result.EntrustProp == "OFC" || result.EntrustProp == "OFR";
            };
        }
        /// <summary>
        /// 获取沪A场内可用
        /// </summary>
        public async override Task<double?> GetSHLOFEnableBalance(EnableBuyQryRequest request)
        {
            double? resul = null;
            var respon = await EnableBuyQuery(request);
            if (!respon.HasError)
            {
                resul = respon.Response.EnableBuyAmount;
            }
            return resul;
        }
        /// <summary>
        /// 查询担保品划转委托
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public async override Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(Predicate<object> filter, SecuprtEntrustQryRequest secuprtRequest)
        {
            Reply<SecuprtEntrustQryResponse> reply = new Reply<SecuprtEntrustQryResponse>();
            // Entrust data is refreshed first so the filtered list reflects the latest query
            // rather than stale cached rows.
            await (user as SecuUser).TradeData.QueryEntrustInfo();
            var entrustInfos = (user as SecuUser).TradeData.GetEntrustInfos(filter);
            // An empty filtered list yields a reply with an empty Result; no error is set.
            for (int i = 0; i < entrustInfos.Count; i++)
            {
                SecuprtEntrustQryResponse secuprtEntrustQryResponse = new SecuprtEntrustQryResponse()
                {
                    InitDate = entrustInfos[i].InitDate,
                    FundAccount = entrustInfos[i].FundAccount,
                    StockAccount = entrustInfos[i].StockAccount,
                    EntrustNo = entrustInfos[i].EntrustNo,
                    EntrustTime = entrustInfos[i].EntrustTime,
                    EntrustStatus = entrustInfos[i].EntrustStatus,
                    BusinessAmount = entrustInfos[i].BusinessAmount,
                    BusinessPrice = entrustInfos[i].BusinessPrice,
                    EntrustPrice = entrustInfos[i].EntrustPrice,
                    EntrustProp = entrustInfos[i].EntrustProp,
                    StockCode = entrustInfos[i].StockCode,
                    StockName = entrustInfos[i].StockName,
                    ExchangeType = entrustInfos[i].ExchangeType,
                    BusinessBalance = entrustInfos[i].BusinessBalance,
                    CancelInfo = entrustInfos[i].CancelInfo,
                    EntrustType = entrustInfos[i].EntrustType,
                    EntrustBS = entrustInfos[i].EntrustBS,
                    EntrustAmount = entrustInfos[i].EntrustAmount,
                    WithdrawAmount = entrustInfos[i].WithdrawAmount,
                    AccountCode = entrustInfos[i].AccountCode,
                    AssetProp = entrustInfos[i].AssetProp
                };
                reply.Result.Add(secuprtEntrustQryResponse);
            }
            
            return reply;
        }
        /// <summary>
                /// 查询担保品划转成交
                /// </summary>
                /// <param name="filter"></param>
                /// <returns></returns>
        public async override Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(Predicate<object> filter, SecuprtDealQryRequest secuprtRequest)
        {
            Reply<SecuprtDealQryResponse> reply = new Reply<SecuprtDealQryResponse>();
            // Deal data is refreshed before filtering, as in QuerySecuprtEntrust.
            await (user as SecuUser).TradeData.QueryDealInfo();
            var entrustInfos = (user as SecuUser).TradeData.GetDealInfos(filter);
            for (int i = 0; i < entrustInfos.Count; i++)
            {
                SecuprtDealQryResponse response = new SecuprtDealQryResponse()
                {
                    InitDate = entrustInfos[i].InitDate,
                    EntrustNo = entrustInfos[i].EntrustNo,
                    BusinessId = entrustInfos[i].BusinessId,
                    StockCode = entrustInfos[i].StockCode,
                    StockName = entrustInfos[i].StockName,
                    EntrustBS = entrustInfos[i].EntrustBS,
                    FundAccount = entrustInfos[i].FundAccount,
                    StockAccount = entrustInfos[i].StockAccount,
                    BusinessPrice = entrustInfos[i].BusinessPrice,
                    BusinessAmount = entrustInfos[i].BusinessAmount,
                    BusinessBalance = entrustInfos[i].BusinessBalance,
                    BusinessTime = entrustInfos[i].BusinessTime,
                    ExchangeType = entrustInfos[i].ExchangeType,
                    RealStatus = entrustInfos[i].RealStatus,
                    RealType = entrustInfos[i].RealType,
                    EntrustProp= entrustInfos[i].EntrustProp,
                    EntrustType=entrustInfos[i].EntrustType,
                    AccountCode=entrustInfos[i].AccountCode

                };
                reply.Result.Add(response);
            }
            return reply;
        }
        /// <summary>
        /// 获取两融A/H股委托成功
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public async override Task<List<SecuprtDealQryResponse>> GetMarginAHStockDealInfos( Predicate<object> filter )
        {
            var dealInfos = new List<SecuprtDealQryResponse>();
            // Uses the credit user's trade data, so user must be a CreUser here.
            await (user as CreUser).TradeData.QueryDealInfo();
            (user as CreUser).TradeData.GetDealInfos(filter).ForEach(t =>
            {
                dealInfos.Add(
                    new SecuprtDealQryResponse()
                    {
                        InitDate = t.InitDate,
                        FundAccount = t.FundAccount,
                        StockAccount = t.StockAccount,
                        StockCode = t.StockCode,
                        StockName = t.StockName,
                        ExchangeType = t.ExchangeType,
                        EntrustNo = t.EntrustNo,
                        BusinessId = t.BusinessId,
                        EntrustProp = t.EntrustProp,
                        EntrustBS = t.EntrustBS,
                        RealStatus = t.RealStatus,
                        RealType = t.RealType,
                        BusinessPrice = t.BusinessPrice,
                        BusinessAmount = t.BusinessAmount,
                        BusinessBalance = t.BusinessBalance,
                        EntrustType = t.EntrustType,
                        BusinessTime = t.BusinessTime});
            });
            return dealInfos;
        }
        /// <summary>
        /// 冻结担保划转可用股份
        /// </summary>
        /// <param name="request">担保品冻结请求</param>
        /// <returns></returns>
        public async override Task<Reply<MarginCollateralFrozeResponse>> SetCollateralFroze(MarginCollateralFrozeRequest request)
        {
            // No request is sent; the empty reply is what callers receive for every freeze.
            await Task.Delay(1);
            return new Reply<MarginCollateralFrozeResponse>();
        }
        /// <summary>
        /// 解冻担保划转可用股份
        /// </summary>
        /// <param name="request">担保品解冻请求</param>
        /// <returns></returns>
        public async override Task<Reply<MarginCollateralUnfrozeResponse>> SetCollateralUnfroze(MarginCollateralUnfrozeRequest request)
        {
            // No request is sent; callers always receive an empty reply.
            await Task.Delay(1);
            return new Reply<MarginCollateralUnfrozeResponse>();
        }
        /// <summary>
        /// 查询现金还款合同列表
        /// </summary>
        public async override Task<List<MarginCompactQryResponse>> GetMarginCompactInfos(List<MarginCompactQryResponse> beltInfos)
        {
            var request = new MarginCompactQryRequest(user);
            // Only compact type '1' is queried. Results are appended to the caller's list, which
            // is returned unchanged when the query fails.
            request.CompactType = '1';
            var reply = await QueryContract(request);
            if (!reply.HasError)
                beltInfos.AddRange(reply.Result);
            return beltInfos;
        }
        /// <summary>
        /// 查询信用资产
        /// </summary>
        public async override Task<Reply<CreditAssetQryResponse>> GetCreditAssetInfos(string accountcode)
        {
            var request = new CreditAssetQryRequest(user);
            // Money type "0" is fixed for every account code; the accountcode argument is not
            // used.
            request.MoneyType = "0";
            var reply = await (user as CreUser).Api.QueryCYLENOCreditAsset(request);
            if (!reply.HasError)
                reply.Result.Add(reply.Response);
            return reply;
        }

        public override List<IPlugin> GetMulAccountPlugins(Dictionary<string, IPlugin> dics)
        {
            // Both keys must exist in dics, or the indexer throws KeyNotFoundException.
            return new List<IPlugin>
            {
                dics["MulAccountTrade"],
                dics["MulAccountNewShare"]
            };
        }
       
        public override List<IQueryPlugin> GetMulAccountNewStockQueryPlugins(IQueryPlugin QueryUsableNum,IQueryPlugin QuerySignNumber,IQueryPlugin QueryNewShareGet)
        {
            // Only the usable-number query is offered; the sign-number and new-share-get plugins
            // are not returned.
            return new List<IQueryPlugin>{ QueryUsableNum };
        }
        public async override Task<int> GetMulAccountEnableSellAmount(InputConfirmRequest request, double entrustPrice)
        {
            // Returns 0 rather than null when the query fails, unlike GetEnableSellAmount.
            int enableAmount = 0;
            var enableBuyQryRequest = new EnableBuyQryRequest(this.user)
            {
                StockCode = request.StockCode,
                ExchangeType = request.ExchangeType,
                EntrustPrice = entrustPrice,
                EntrustProp = request.EntrustProp,
                EntrustBs = '2'
            };
            var reply = await this.EnableBuyQuery(enableBuyQryRequest);
            if (!reply.HasError)
            {
                // Takes the larger of the two amounts, as in GetEnableSellAmount.
                enableAmount = reply.Response.EnableSellAmount > reply.Response.EnableAmount
                               ? reply.Response.EnableSellAmount
                               : reply.Response.EnableAmount;

            }
            return enableAmount;
        }
        public override List<IQueryPlugin> GetAlgorithmQueryPlugins(IQueryPlugin QueryStockEntrust, IQueryPlugin QueryCrdtEntrust,IQueryPlugin QueryOptiEntrust,IQueryPlugin QuerySwapStockEntrust,IQueryPlugin QuerySwapStockDeal)
        {
            // Only stock and credit entrust queries are supported; option and swap plugins are
            // left out.
            return new List<IQueryPlugin> {QueryStockEntrust, QueryCrdtEntrust };
        }

        public async override Task<int?> GetMarginEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, char entrustType)
        {
            int? result = null;
            if (inputConfirmResult != null)
            {
                var request = new SecuMaxBuyQryRequest(user)
                {
                    StockCode = inputConfirmResult.StockCode,
                    ExchangeType = inputConfirmResult.ExchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustBs = '2',
                    EntrustType = entrustType,
                    AssetProp = user.AssetProp,
                    EntrustProp = "0"
                };
                var reply = await (user as CreUser).Api.QuerySecuMaxBuy(request);
                if (!reply.HasError)
                {
                    result = reply.Response.EnableSellAmount > reply.Response.EnableAmount
                        ? reply.Response.EnableSellAmount
                        : reply.Response.EnableAmount;
                }
                else
                {
                    // A failed query shows an error dialog here and returns null, so callers
                    // should not report it again.
                    MessageBox.Error(reply.ErrorInfo, "错误");
                }
            }
            return result;
        }
        /// <summary>
        /// 获取行权冻结用券数量
        /// </summary>
        public async override Task<int?> GetCrdtAssureEnable(CrdtAssureEnableRequest request, SecuUser secuUser, string secuStockAccount)
        {
            // No credit assure query is made; null is always returned.
            await Task.Delay(1);
            return null;
        }
        public async override Task<int> GetETFRedeemAmount(string etfCode, string etfExchangeType)
        {
            int etfRedeemAmount = 0;
            // A placeholder price of 1 with prop "N" and sell side is used only to obtain the
            // sellable ETF share count.
            var enableBuyQryRequest = new EnableBuyQryRequest(this.user)
            {
                StockCode = etfCode,
                ExchangeType = etfExchangeType,
                EntrustPrice = 1,
                EntrustProp = "N",
                EntrustBs = '2'
            };
            var reply = await this.EnableBuyQuery(enableBuyQryRequest);
            if (!reply.HasError)
            {
                // Only EnableSellAmount is taken here; EnableAmount is not compared. The result
                // stays 0 on error.
                etfRedeemAmount = reply.Response.EnableSellAmount;
            }
            return etfRedeemAmount;
        }
        public override Predicate<object> GetMulAccountOpenFundEntrustQueryFilter()
        {
            return o =>
            {
                var result = o as EntrustQryResponse;
                // The argument must be an EntrustQryResponse, or the property access throws.
                return result.EntrustProp == "L" || result.EntrustProp == "LFS" || result.EntrustProp == "LFC" || result.EntrustProp == "LFR";
            };
        }
        public override Predicate<object> GetMulAccountOpenFundDealQueryFilter()
        {
            return o =>
            {
                var result = o as DealQryResponse;
                // Unlike the entrust filter above, the deal filter also accepts "3".
                return result.EntrustProp == "L" || result.EntrustProp == "3" || result.EntrustProp == "LFS" || result.EntrustProp == "LFC" || result.EntrustProp == "LFR";
            };
        }
        public override string GetPositionStockType(PositionQryResponse positionInfo)
        {
            // Falls back to "0" when the stock info lookup reports an error.
            var stockType = "0";
            var result = QueryStockInfo(positionInfo.StockCode, positionInfo.ExchangeType);
            if (!result.HasError)
                stockType = result.Response.StockType;
            return stockType;
        }

        public override bool GetIsSupportRepayBelt(string repayBeltMode)
        {
            // Repay belt is reported unsupported for every mode.
            return false;
        }
        public async override Task<int?> GetImpawnEnableAmount(InputConfirmResponse inputConfirmResult, EnableBuyQryRequest enableBuyQryRequest)
        {
            int? enableAmount = null;
            var reply = await EnableBuyQuery(enableBuyQryRequest);
            if (!reply.HasError)
            {
                // Buy side '1' reads EnableBuyAmount; any other value reads EnableSellAmount.
                enableAmount = enableBuyQryRequest.EntrustBs == '1' ? reply.Response.EnableBuyAmount : reply.Response.EnableSellAmount;
            }
            return enableAmount;
        }
        public override char GetReverseAmountQueryBs(char entrustBs)
        {
            // The direction is passed through unchanged rather than reversed.
            return entrustBs;
        }
        public override string GetCollateraTranserUserToken(SecuUser secuUser, CreUser creUser)
        {
            // Collateral transfer always uses the credit user's token; secuUser is ignored.
            return creUser.UserToken;
        }

        public async override Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest)
        {
            // No query is made; the redeemable fund amount is always 0.
            await Task.Delay(1);
            return 0;
        }

        public async override Task<Reply> MoneyMarketFundWithdraw(string entrustNo, string stockCode,string exchangeType,string entrustProp)
        {
            // The stock code argument is not sent with the cancel request.
            var cancelrequest = new SecuprtWithdrawRequest(this.user)
            {
                EntrustNo = entrustNo,
                EntrustProp = entrustProp,
                ExchangeType = exchangeType
            };
            var cancelreply = await (this.user as SecuUser).Api.SecuprtWithdraw(cancelrequest);
            return cancelreply;
        }
        /// <summary>
        /// 证券端交易撤单
        /// </summary>
        /// <param name="entrustNo"></param>
        /// <returns></returns>
        public async override Task<Reply> SecuprtWithdraw(string entrustNo,string entrustProp,string exchangeType)
        {
            var request = new WithdrawRequest(this.user)
            {
                EntrustNo = entrustNo,
                EntrustProp = entrustProp,
                ExchangeType = exchangeType
            };
            // Cancels through SecuApiService rather than the Api used by MoneyMarketFundWithdraw.
            var reply = await (this.user as SecuUser).SecuApiService.Withdraw(request);
            return reply;
        }

        public async override Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust(Predicate<EntrustQryResponse> entrustFilter, SecuprtEntrustQryRequest secuprtEntrustRequest)
        {
            // No refresh is made here, so the list reflects whatever entrust data was last
            // queried.
            await Task.Delay(1);
            return (this.user as SecuUser).TradeData.GetEntrustInfos(entrustFilter);
        }

        public async override Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal(Predicate<DealQryResponse> dealFilter, SecuprtDealQryRequest secuprtDealRequest)
        {
            // Returns cached deal data without a fresh query.
            await Task.Delay(1);
            return (this.user as SecuUser).TradeData.GetDealInfos(dealFilter);
        }
        #endregion
    }
}
