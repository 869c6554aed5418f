/*
 * Adapts a generic trading-company base class (HSCompany) to one broker by overriding its hooks.
 * Lookups merge base stock info with a code check, and tradable quantities come from the base
 * enable-buy query or a dedicated HK call. Order-property predicates pick the ETF, LOF and
 * open-fund rows out of the account's entrust and deal caches. The constructor's User is stored
 * and cast to SecuUser or CreUser, depending on which trade data a method reads. Methods that need
 * fresh data await the TradeData query before reading the filtered list, and several others return
 * fixed defaults without contacting the server.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public class KDMIDJZCompany : HSCompany
    {
        /// <summary>
        /// Same account passed to the base constructor; methods cast it to SecuUser or CreUser for
        /// the API or TradeData cache they need, so the runtime type must match the method being
        /// called.
        /// </summary>
        private User user;

        public KDMIDJZCompany(User user) : base(user)
        {
            this.user = user;
        }

        /// <summary>
        /// 获取标的证券信息
        /// </summary>
        public override async Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            // The base stock lookup runs first and the code check only runs if it succeeded, so a
            // failed lookup is returned as is.
            var stockInfo = QueryStockInfo(request.StockCode, request.ExchangeType);
            if (!stockInfo.HasError)
            {
                // If the check fails, the six flag fields below keep whatever the lookup set and
                // the check's error is not passed on; the caller still gets the lookup reply
                // without an error.
                var chkStockCodeRpy = await CheckStockCode(request);
                if (!chkStockCodeRpy.HasError)
                {
                    stockInfo.Response.DelistFlag = chkStockCodeRpy.Response.DelistFlag;
                    stockInfo.Response.DelistDate = chkStockCodeRpy.Response.DelistDate;
                    stockInfo.Response.PtradePromptType = chkStockCodeRpy.Response.PtradePromptType;
                    stockInfo.Response.RiskSignFlag = chkStockCodeRpy.Response.RiskSignFlag;
                    stockInfo.Response.FundSignFlag = chkStockCodeRpy.Response.FundSignFlag;
                    stockInfo.Response.FundSignBusiness = chkStockCodeRpy.Response.FundSignBusiness;
                }
            }
            return stockInfo;
        }

        /// <summary>
        /// 获取可卖股
        /// </summary>
        public override async Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            // Stays null when no confirm result is given or when the query reports an error, so
            // callers can tell "unknown" apart from zero.
            int? enableSellAmount = null;
            if (inputConfirmResult != null)
            {
                // '2' is the sell side in this file; GetImpawnEnableAmount below treats '1' as buy
                // and anything else as sell.
                var request = new EnableBuyQryRequest(user)
                {
                    StockCode = inputConfirmResult.StockCode,
                    ExchangeType = inputConfirmResult.ExchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustProp = entrustProp,
                    EntrustBs = '2',
                    StockAccount = inputConfirmResult.StockAccount
                };

                Reply<EnableBuyQryResponse> reply;
                // Exchange types "G" and "S" go through the API's HK enable-buy call; every other
                // exchange type uses the base EnableBuyQuery.
                if (request.ExchangeType == "G" || request.ExchangeType == "S")
                {
                    reply = await ((SecuUser)user).Api.QueryHKEnableBuy(request);
                }
                else
                {
                    reply = await EnableBuyQuery(request);
                }

                if (!reply.HasError)
                {
                    // Takes the larger of the two amounts the query returns, e.g. EnableSellAmount
                    // 300 and EnableAmount 500 gives 500; on a tie EnableAmount is returned.
                    enableSellAmount = reply.Response.EnableSellAmount > reply.Response.EnableAmount ? reply.Response.EnableSellAmount : reply.Response.EnableAmount;
                }
            }
            
            return enableSellAmount;
        }

        /// <summary>
        /// 获取新股认购数量
        /// </summary>
        public override int GetNewStockSubscribeAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            // Codes starting with 688 or 689 on exchange type "1" are checked against
            // StibEnableQuota; everything else uses EnableAmount, so both checks must agree with
            // GetNewStockUseableAmount.
            if ((newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) &&
                newStockInfo.ExchangeType == "1")
            {
                // Returns the smaller of the per-issue HighAmount and the quota, e.g. HighAmount
                // 5000 with quota 3000 gives 3000; when they are equal the quota is returned.
                if (newStockInfo.HighAmount < newStockQuotaInfo.StibEnableQuota)
                {
                    return newStockInfo.HighAmount;
                }
                else
                {
                    return newStockQuotaInfo.StibEnableQuota;
                }
            }
            else
            {
                // Same min rule for the general quota, e.g. HighAmount 1000 with EnableAmount 4000
                // gives 1000.
                if (newStockInfo.HighAmount < newStockQuotaInfo.EnableAmount)
                {
                    return newStockInfo.HighAmount;
                }
                else
                {
                    return newStockQuotaInfo.EnableAmount;
                }
            }
        }

        /// <summary>
        /// 获取新股可申购额度
        /// </summary>
        public override int GetNewStockUseableAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            // Uses the same prefix and exchange-type test as GetNewStockSubscribeAmount but
            // returns the raw quota without capping it by HighAmount.
            if ((newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) &&
                newStockInfo.ExchangeType == "1")
            {
                return newStockQuotaInfo.StibEnableQuota;
            }
            else
            {
                return newStockQuotaInfo.EnableAmount;
            }
        }

        /// <summary>
        /// 获取查询可委量时的买卖方向
        /// </summary>
        public override char GetReverseAmountQueryBs(char entrustBs)
        {
            // The direction is passed through unchanged, so quantity queries use the same buy/sell
            // side as the order itself.
            return entrustBs;
        }
        
        public override async Task<int?> GetImpawnEnableAmount(InputConfirmResponse inputConfirmResult, EnableBuyQryRequest enableBuyQryRequest)
        {
            // Null unless the query succeeds.
            int? enableAmount = null;

            var impawnEnableAmountReply = await EnableBuyQuery(enableBuyQryRequest);
            if (!impawnEnableAmountReply.HasError)
            {
                // Only '1' reads EnableBuyAmount; every other direction character reads
                // EnableSellAmount.
                enableAmount = enableBuyQryRequest.EntrustBs == '1' ? impawnEnableAmountReply.Response.EnableBuyAmount : impawnEnableAmountReply.Response.EnableSellAmount;
            }

            return enableAmount;
        }
       
        public override string GetETFRedemptionEntrustProp(EntrustMode entrustMode)
        {
            // Subscribe maps to "P02" and every other mode to "N"; both codes are among those the
            // two cash-substitution filters below accept, so changing one requires changing the
            // filters too.
            return entrustMode == EntrustMode.Subscribe ? "P02" : "N";
        }

        /// <summary>
        /// 获取现金替代委托过滤器
        /// </summary>
        public override Predicate<object> GetETFRedemptionEntrustQueryFilter()
        {
            // The entrust filter expects EntrustQryResponse items and keeps the five
            // order-property codes listed; it must stay in step with the deal filter below.
            return new Predicate<object>(o =>
            {
                var secuprt = o as EntrustQryResponse;
                return secuprt.EntrustProp == "P02" || secuprt.EntrustProp == "N" || secuprt.EntrustProp == "OFS" || 
                       secuprt.EntrustProp == "OFC" || secuprt.EntrustProp == "OFR";
            });
        }

        /// <summary>
        /// 获取现金替代成交过滤器
        /// </summary>
        public override Predicate<object> GetETFRedemptionDealQueryFilter()
        {
            // Same five codes as the entrust filter, applied to DealQryResponse items.
            return new Predicate<object>(o =>
            {
                var secuprt = o as DealQryResponse;
                return secuprt.EntrustProp == "P02" || secuprt.EntrustProp == "N" || secuprt.EntrustProp == "OFS" ||
                       secuprt.EntrustProp == "OFC" || secuprt.EntrustProp == "OFR";
            });
        }

        /// <summary>
        /// 获取上海LOF基金可赎回数
        /// </summary>
        public override async Task<double?> GetSHLOFEnableBalance(EnableBuyQryRequest request)
        {
            // Null unless the query succeeds.
            double? enableAmount = null;

            var impawnEnableAmountReply = await EnableBuyQuery(request);
            if (!impawnEnableAmountReply.HasError)
            {
                // EnableBuyAmount is read whatever EntrustBs the caller set on the request.
                enableAmount = impawnEnableAmountReply.Response.EnableBuyAmount;
            }

            return enableAmount;
        }

        /// <summary>
        /// 获取上海LOF基金过滤器
        /// </summary>
        public override Predicate<object> GetSHLOFEntrustQueryFilter()
        {
            // The LOF entrust filter keeps five codes: "LFS", "LFC", "LFR", "LFT" and "L".
            return new Predicate<object>(o =>
            {
                var secuprt = o as EntrustQryResponse;
                return secuprt.EntrustProp == "LFS" || secuprt.EntrustProp == "LFC" || secuprt.EntrustProp == "LFR" || 
                       secuprt.EntrustProp == "LFT" || secuprt.EntrustProp == "L";
            });
        }

        /// <summary>
        /// 获取上海LOF基金过滤器
        /// </summary>
        public override Predicate<object> GetSHLOFDealQueryFilter()
        {
            // Same five LOF codes as the entrust filter, applied to deal rows.
            return new Predicate<object>(o =>
            {
                var secuprt = o as DealQryResponse;
                return secuprt.EntrustProp == "LFS" || secuprt.EntrustProp == "LFC" || secuprt.EntrustProp == "LFR" || 
                       secuprt.EntrustProp == "LFT" || secuprt.EntrustProp == "L";
            });
        }

        /// <summary>
        /// 获取基金赎回可委量
        /// </summary>
        public override async Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest)
        {
            // Null unless the query succeeds.
            int? enableAmount = null;

            var impawnEnableAmountReply = await EnableBuyQuery(enableBuyQryRequest);
            if (!impawnEnableAmountReply.HasError)
            {
                // Redemption quantity is always taken from EnableSellAmount, regardless of the
                // request's direction.
                enableAmount = impawnEnableAmountReply.Response.EnableSellAmount;
            }

            return enableAmount;
        }

        public override async Task<List<FundSplitMergeEntrustInfo>> GetAHFundEntrustInfos(Predicate<object> filter)
        {
            // Each matching cached entrust becomes a new FundSplitMergeEntrustInfo, and InfoType
            // is 0 for every item built here.
            var entrustInfos = new List<FundSplitMergeEntrustInfo>();
            // The cache is refreshed before filtering, so the list reflects the latest entrust
            // query rather than older cached rows.
            await ((SecuUser)user).TradeData.QueryEntrustInfo();
            ((SecuUser) user).TradeData.GetEntrustInfos(filter).ForEach(e =>
            {
                entrustInfos.Add(new FundSplitMergeEntrustInfo
                {
                    EntrustNo = e.EntrustNo,
                    EntrustTime = e.EntrustTime,
                    EntrustStatus = e.EntrustStatus,
                    StockCode = e.StockCode,
                    StockName = e.StockName,
                    EntrustBS = e.EntrustBS,
                    EntrustPrice = e.EntrustPrice,
                    EntrustAmount = e.EntrustAmount,
                    BusinessAmount = e.BusinessAmount,
                    BusinessBalance = e.BusinessBalance,
                    ExchangeType = e.ExchangeType,
                    EntrustProp = e.EntrustProp,
                    InfoType = 0,
                    InitDate = e.InitDate,
                    FundAccount = e.FundAccount,
                    StockAccount = e.StockAccount,
                    ReportTime = e.ReportTime
                });
            });

            return entrustInfos;
        }

        public override async Task<Reply<SecuprtHisEntrustQryResponse>> GetLOFFundHisEntrustInfos(
            SecuprtHisEntrustQryRequest request)
        {
            await Task.Delay(1);
            return new Reply<SecuprtHisEntrustQryResponse>();
        }

        public override async Task<Reply> MoneyMarketFundWithdraw(string entrustNo, string stockCode, string exchangeType, string entrustProp)
        {
            // Only the entrust number, order property and exchange type go into the withdraw
            // request; the API reply is returned to the caller unchanged.
            var request = new SecuprtWithdrawRequest(user)
            {
                EntrustNo = entrustNo,
                EntrustProp = entrustProp,
                ExchangeType = exchangeType
            };
            return await ((SecuUser)user).Api.SecuprtWithdraw(request);
        }

        /// <summary>
        /// 获取标的港股正股股份
        /// </summary>
        public override async Task<Reply<InputConfirmResponse>> GetHKStockInfo(string stockCode, string exchangeType,
            string entrustProp)
        {
            await Task.Delay(1);
            // The reply is built locally with no server query: StockType is fixed at "0" and the
            // name comes from MarketExchangeTypeHelper. The nested initializer sets properties on
            // the Response object the Reply already holds rather than assigning a new one.
            var rpy = new Reply<InputConfirmResponse>
            {
                Response =
                {
                    StockCode = stockCode,
                    ExchangeType = exchangeType,
                    StockType = "0",
                    StockName = MarketExchangeTypeHelper.GetStockName(stockCode, exchangeType)
                }
            };
            return rpy;
        }

        /// <summary>
        /// 获取港股委托量间隔（每手股数）
        /// </summary>
        public override int GetHKEntrustAmountInterval(InputConfirmResponse inputConfirm, char entrustBs)
        {
            // 500 is returned unless the snapshot callback has set SharesPerHand by the time the
            // method returns.
            int interval = 500;
            var code = inputConfirm.StockCode;
            // The quote helper is keyed by market code, so the exchange type is converted first.
            var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(inputConfirm.ExchangeType);
            QuoteHelper.GetSnapshot(code, marketCode, snapshot => { interval = snapshot.SharesPerHand; }, null);

            return interval;
        }

        /// <summary>
        /// 当前系统是否支持查询港股股价
        /// </summary>
        public override bool IsEnableHKPriceQueryFilter()
        {
            // Always false, so HK price queries are not offered for this company.
            return false;
        }

        /// <summary>
        /// 查询柜台组合委托
        /// </summary>
        public override async Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust(Predicate<EntrustQryResponse> entrustFilter, 
            SecuprtEntrustQryRequest secuprtEntrustRequest)
        {
            await Task.Delay(1);
            // Unlike QuerySecuprtEntrust, no QueryEntrustInfo call comes first, so the result is
            // whatever the entrust cache currently holds.
            return ((SecuUser)user).TradeData.GetEntrustInfos(entrustFilter);
        }
        
        /// <summary>
        /// 查询柜台组合成交
        /// </summary>
        public override async Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal(Predicate<DealQryResponse> dealFilter,
            SecuprtDealQryRequest secuprtDealRequest)
        {
            await Task.Delay(1);
            // Reads the deal cache without refreshing it first, so the result is only as current
            // as the last deal query.
            return ((SecuUser)user).TradeData.GetDealInfos(dealFilter);
        }

        /// <summary>
        /// 获取普通委托
        /// </summary>
        public override async Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(Predicate<object> filter, 
            SecuprtEntrustQryRequest secuprtRequest)
        {
            // Starts with an empty reply; if no entrust matches the filter, it is returned with an
            // empty Result and nothing else set here.
            Reply<SecuprtEntrustQryResponse> reply = new Reply<SecuprtEntrustQryResponse>();

            // The refresh must finish before GetEntrustInfos is called, or the filter would run
            // over stale rows.
            await ((SecuUser)user).TradeData.QueryEntrustInfo();
            var entrustList = ((SecuUser)user).TradeData.GetEntrustInfos(filter);
            for (int i = 0; i < entrustList.Count; i++)
            {
                // Copies each cached entrust field by field into the response type, keeping the
                // order of the filtered list.
                SecuprtEntrustQryResponse entrust = new SecuprtEntrustQryResponse
                {
                    InitDate = entrustList[i].InitDate,
                    FundAccount = entrustList[i].FundAccount,
                    StockAccount = entrustList[i].StockAccount,
                    EntrustNo = entrustList[i].EntrustNo,
                    EntrustTime = entrustList[i].EntrustTime,
                    EntrustStatus = entrustList[i].EntrustStatus,
                    BusinessAmount = entrustList[i].BusinessAmount,
                    BusinessPrice = entrustList[i].BusinessPrice,
                    EntrustPrice = entrustList[i].EntrustPrice,
                    EntrustProp = entrustList[i].EntrustProp,
                    StockCode = entrustList[i].StockCode,
                    StockName = entrustList[i].StockName,
                    ExchangeType = entrustList[i].ExchangeType,
                    BusinessBalance = entrustList[i].BusinessBalance,
                    CancelInfo = entrustList[i].CancelInfo,
                    EntrustType = entrustList[i].EntrustType,
                    EntrustBS = entrustList[i].EntrustBS,
                    EntrustAmount = entrustList[i].EntrustAmount,
                    WithdrawAmount = entrustList[i].WithdrawAmount,
                    AccountCode = entrustList[i].AccountCode,
                    AssetProp = entrustList[i].AssetProp
                };

                reply.Result.Add(entrust);
            }
            return reply;
        }

        /// <summary>
        /// 获取普通成交
        /// </summary>
        public override async Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(Predicate<object> filter, 
            SecuprtDealQryRequest secuprtRequest)
        {
            // Starts with an empty reply; if no deal matches the filter, it is returned with an
            // empty Result.
            Reply<SecuprtDealQryResponse> reply = new Reply<SecuprtDealQryResponse>();

            // Awaited before GetDealInfos so the filter sees freshly queried deals.
            await ((SecuUser)user).TradeData.QueryDealInfo();
            var dealList = ((SecuUser)user).TradeData.GetDealInfos(filter);
            for (int i = 0; i < dealList.Count; i++)
            {
                // Field-by-field copy of each matching deal, in cache order.
                SecuprtDealQryResponse deal = new SecuprtDealQryResponse
                {
                    InitDate = dealList[i].InitDate,
                    EntrustNo = dealList[i].EntrustNo,
                    BusinessId = dealList[i].BusinessId,
                    StockCode = dealList[i].StockCode,
                    StockName = dealList[i].StockName,
                    EntrustBS = dealList[i].EntrustBS,
                    FundAccount = dealList[i].FundAccount,
                    StockAccount = dealList[i].StockAccount,
                    BusinessPrice = dealList[i].BusinessPrice,
                    BusinessAmount = dealList[i].BusinessAmount,
                    BusinessBalance = dealList[i].BusinessBalance,
                    BusinessTime = dealList[i].BusinessTime,
                    ExchangeType = dealList[i].ExchangeType,
                    RealStatus = dealList[i].RealStatus,
                    RealType = dealList[i].RealType,
                    EntrustProp = dealList[i].EntrustProp,
                    EntrustType = dealList[i].EntrustType,
                    AccountCode = dealList[i].AccountCode
                };

                reply.Result.Add(deal);
            }
            return reply;
        }

        /// <summary>
        /// 获取融资融券AH股汇总委托
        /// </summary>
        public override async Task<List<SecuprtEntrustQryResponse>> GetMarginAHStockEntrustInfos(Predicate<object> filter, string enEntrustProp)
        {
            // Uses the margin account's TradeData, so the stored user must be a CreUser here.
            var entrustInfos = new List<SecuprtEntrustQryResponse>();
            // Refreshes the margin entrust cache before filtering, and copies a smaller set of
            // fields than QuerySecuprtEntrust does.
            await ((CreUser)user).TradeData.QueryEntrustInfo();
            ((CreUser)user).TradeData.GetEntrustInfos(filter).ForEach(e =>
            {
                entrustInfos.Add(new SecuprtEntrustQryResponse
                {
                    InitDate = e.InitDate,
                    FundAccount = e.FundAccount,
                    StockAccount = e.StockAccount,
                    StockCode = e.StockCode,
                    StockName = e.StockName,
                    ExchangeType = e.ExchangeType,
                    EntrustNo = e.EntrustNo,
                    EntrustTime = e.EntrustTime,
                    EntrustStatus = e.EntrustStatus,
                    EntrustBS = e.EntrustBS,
                    EntrustType = e.EntrustType,
                    EntrustProp = e.EntrustProp,
                    EntrustAmount = e.EntrustAmount,
                    EntrustPrice = e.EntrustPrice,
                    BusinessAmount = e.BusinessAmount
                });
            });

            return entrustInfos;
        }

        /// <summary>
        /// 获取融资融券AH股汇总成交
        /// </summary>
        public override async Task<List<SecuprtDealQryResponse>> GetMarginAHStockDealInfos(Predicate<object> filter)
        {
            var dealInfos = new List<SecuprtDealQryResponse>();
            // Refreshes the margin deal cache before filtering, then copies each matching deal
            // into the response type.
            await ((CreUser)user).TradeData.QueryDealInfo();
            ((CreUser)user).TradeData.GetDealInfos(filter).ForEach(d =>
            {
                dealInfos.Add(new SecuprtDealQryResponse
                {
                    InitDate = d.InitDate,
                    FundAccount = d.FundAccount,
                    StockAccount = d.StockAccount,
                    StockCode = d.StockCode,
                    StockName = d.StockName,
                    ExchangeType = d.ExchangeType,
                    EntrustNo = d.EntrustNo,
                    BusinessId = d.BusinessId,
                    EntrustProp = d.EntrustProp,
                    EntrustBS = d.EntrustBS,
                    RealStatus = d.RealStatus,
                    RealType = d.RealType,
                    BusinessPrice = d.BusinessPrice,
                    BusinessAmount = d.BusinessAmount,
                    BusinessBalance = d.BusinessBalance
                });
            });

            return dealInfos;
        }

        /// <summary>
        /// 获取融资融券配合交易的标的查询
        /// </summary>
        public override async Task<Reply<InputConfirmResponse>> GetMarglorneVexInfo(SecuCodeEnterRequest request)
        {
            // Mirrors GetStockInfo but runs MarginCheckStockCode for the check; the same six flags
            // are copied only when both calls succeed.
            var stockInfo = QueryStockInfo(request.StockCode, request.ExchangeType);
            if (!stockInfo.HasError)
            {
                var chkStockCodeRpy = await MarginCheckStockCode(request);
                if (!chkStockCodeRpy.HasError)
                {
                    stockInfo.Response.DelistFlag = chkStockCodeRpy.Response.DelistFlag;
                    stockInfo.Response.DelistDate = chkStockCodeRpy.Response.DelistDate;
                    stockInfo.Response.PtradePromptType = chkStockCodeRpy.Response.PtradePromptType;
                    stockInfo.Response.RiskSignFlag = chkStockCodeRpy.Response.RiskSignFlag;
                    stockInfo.Response.FundSignFlag = chkStockCodeRpy.Response.FundSignFlag;
                    stockInfo.Response.FundSignBusiness = chkStockCodeRpy.Response.FundSignBusiness;
                }
            }
            return stockInfo;
        }

        public override async Task<Reply<MarginCollateralFrozeResponse>> SetCollateralFroze(MarginCollateralFrozeRequest request)
        {
            await Task.Delay(1);
            return new Reply<MarginCollateralFrozeResponse>();
        }
        public override async Task<Reply<MarginCollateralUnfrozeResponse>> SetCollateralUnfroze(MarginCollateralUnfrozeRequest request)
        {
            await Task.Delay(1);
            return new Reply<MarginCollateralUnfrozeResponse>();
        }

        /// <summary>
        /// 获取融资融券标的担保证券可用数量
        /// </summary>
        public override async Task<int?> GetCrdtAssureEnable(CrdtAssureEnableRequest request, SecuUser secuUser, string secuStockAccount)
        {
            // Null when the query fails or reports a negative amount.
            int? enableAmount = null;

            var enableAmountReply = await CrdtAssureEnableQuery(request);
            if (enableAmountReply.HasError)
            {
                // The error is only logged, and the caller just sees null.
                LogHelper.LogInfo(enableAmountReply.ErrorInfo, nameof(GetCrdtAssureEnable));
            }
            else
            {
                enableAmount = enableAmountReply.Response.EnableAmount;
                // Negative amounts become null while zero is kept, e.g. -1 gives null and 0 gives
                // 0.
                enableAmount = enableAmount < 0 ? null : enableAmount;
            }

            return enableAmount;
        }

        /// <summary>
        /// 获取还券委托可用数量
        /// </summary>
        public override List<MarginEnSloSecuResponse> GetMarginEnSloSecuInfos(List<MarginEnSloSecuResponse> marginEnSloSecuInfos)
        {
            // Builds a new list, leaving the input untouched.
            var marginEnSloSecuList = new List<MarginEnSloSecuResponse>();
            foreach (MarginEnSloSecuResponse info in marginEnSloSecuInfos)
            {
                // Only entries with EnableAmount above zero are kept, in input order, so zero and
                // negative entries are left out.
                if (info.EnableAmount > 0)
                {
                    marginEnSloSecuList.Add(info);
                }
            }

            return marginEnSloSecuList;
        }

        /// <summary>
        /// 获取合约展期申请标识
        /// </summary>
        public override string GetCompactApplyIdStr(ObservableCollection<MarginCompactQryResponse> beltInfos, MarginCompactQryResponse beltInfo)
        {
            // An empty string means nothing was selected or the user declined the prompt.
            var idStr = string.Empty;
            if (beltInfo == null)
            {
                // With no contract selected, an info box is shown and the empty string is
                // returned.
                MessageBox.Info($"请选择需要进行展期提交的合约", "提示");
            }
            else
            {
                // Only a Yes answer returns the selected contract's CompactId.
                if (MessageBox.Confirm($"确定要提交所选合约的展期申请吗？", $"合约展期提示") == MessageBoxResult.Yes)
                {
                    idStr = beltInfo.CompactId;
                }
            }

            return idStr;
        }

        /// <summary>
        /// 获取银行转账可取金额
        /// </summary>
        public override async Task<double?> GetBankTransferFetchBalance(User user)
        {
            // Starts at 0 rather than null, so an account type not matched below yields 0.
            double? fetchBalance = 0;
            // The parameter shadows the field; the account type decides which TradeData query runs
            // before its FetchBalance-style value is read.
            if (user is SecuUser)
            {
                var secuUser = user as SecuUser;
                await secuUser.TradeData.QueryCapitalInfo();
                fetchBalance = secuUser.TradeData.CapitalInfo.FetchBalance;
            }
            else if (user is CreUser)
            {
                var creUser = user as CreUser;
                await creUser.TradeData.QueryCapitalInfo();
                fetchBalance = creUser.TradeData.CapitalInfo.FetchBalance;
            }
            else if (user is OptionUser)
            {
                var optionUser = user as OptionUser;
                await optionUser.TradeData.QueryAsset();
                // Option accounts read the first asset entry after the asset query.
                fetchBalance = optionUser.TradeData.Asset[0].FetchBalance;
            }
            else if (user is FutuUser)
            {
                var futuUser = user as FutuUser;
                await futuUser.TradeData.QueryBalanceInfo();
                // Futures report the withdrawable funds of the first balance entry, not its total
                // asset.
                fetchBalance = futuUser.TradeData.BalanceInfos[0].EnableBalance;
            }

            return fetchBalance;
        }

        public override List<IPlugin> GetMulAccountPlugins(Dictionary<string, IPlugin> dics)
        {
            // Three plugins are picked from the dictionary by fixed keys in this order; a missing
            // key throws KeyNotFoundException from the indexer.
            var plugins = new List<IPlugin>
            {
                dics["MulAccountTrade"],
                dics["MulAccountNewShare"],
                dics["MulAccountOpenedFundTrade"]
            };

            return plugins;
        }

        /// <summary>
        /// 获取可委量
        /// </summary>
        public override async Task<int> GetMulAccountEnableSellAmount(InputConfirmRequest request, double entrustPrice)
        {
            // Unlike GetEnableSellAmount, this returns 0 rather than null on error and always uses
            // EnableBuyQuery with no HK branch or stock account.
            int enableAmount = 0;
            var reuqest = new EnableBuyQryRequest(user)
            {
                StockCode = request.StockCode,
                ExchangeType = request.ExchangeType,
                EntrustPrice = entrustPrice,
                EntrustProp = request.EntrustProp,
                EntrustBs = '2',
            };
            var enableBuyRply = await EnableBuyQuery(reuqest);
            if (!enableBuyRply.HasError)
            {
                // Larger of EnableSellAmount and EnableAmount, e.g. 800 and 200 gives 800.
                enableAmount = enableBuyRply.Response.EnableSellAmount > enableBuyRply.Response.EnableAmount ? enableBuyRply.Response.EnableSellAmount : enableBuyRply.Response.EnableAmount;
            }

            return enableAmount;
        }

        /// <summary>
        /// 获取多账户开放基金委托过滤器
        /// </summary>
        public override Predicate<object> GetMulAccountOpenFundEntrustQueryFilter()
        {
            // The multi-account fund entrust filter keeps four codes: "L", "LFS", "LFC" and "LFR".
            return new Predicate<object>(o => 
            {
                var entrust = o as EntrustQryResponse;
                return entrust.EntrustProp == "L" || entrust.EntrustProp == "LFS" || 
                       entrust.EntrustProp == "LFC" || entrust.EntrustProp == "LFR";
            });
        }

        /// <summary>
        /// 获取多账户开放基金成交过滤器
        /// </summary>
        public override Predicate<object> GetMulAccountOpenFundDealQueryFilter()
        {
            // The deal filter also accepts "3", which the entrust filter above does not, so deal
            // rows with that property show up even though their entrusts do not.
            return new Predicate<object>(o =>
            {
                var deal = o as DealQryResponse;
                return deal.EntrustProp== "L" || deal.EntrustProp == "3" || deal.EntrustProp == "LFS" ||
                       deal.EntrustProp == "LFC" || deal.EntrustProp == "LFR";
            });
        }

        /// <summary>
        /// 获取减持
        /// </summary>
        /// <param name="plugins"></param>
        public override void GetMajorShareholderReductionPlugins(ObservableCollection<IQueryPlugin> plugins)
        {
        }
    }
}
