using System;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Bribebex.PTrade.Core
{
    public class ATPCompany : HSCompany
    {
        private User user = null;

        public ATPCompany(User user)
            : base(user)
        {
            this.user = user;
        }


        public override async Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            await Task.Delay(1);
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }

        /// <summary>
        /// Returns null when the input is null or the query reports an error, so callers can tell
        /// "unknown" apart from a real zero.
        /// </summary>
        public override async Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            int? enableSellAmount = null;
            if (inputConfirmResult != null)
            {
                EnableBuyQryRequest EnableSellQryRequest = new EnableBuyQryRequest(user)
                {
                    StockCode = inputConfirmResult.StockCode,
                    ExchangeType = inputConfirmResult.ExchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustProp = entrustProp,
                    EntrustBs = '2',
                    StockAccount = inputConfirmResult.StockAccount
                };
                // 港股通
                Reply<EnableBuyQryResponse> EnableSellQryReply;
                // Exchange types "G" and "S" are Hong Kong Connect and go through the dedicated HK
                // query on the SecuUser API; every other market uses the common EnableBuyQuery
                // path.
                if (EnableSellQryRequest.ExchangeType == "G" || EnableSellQryRequest.ExchangeType == "S")
                {
                    EnableSellQryReply = await (user as SecuUser).Api.QueryHKEnableBuy(EnableSellQryRequest);
                }
                else
                {
                    EnableSellQryReply = await EnableBuyQuery(EnableSellQryRequest);
                }
                if (!EnableSellQryReply.HasError)
                {
                    // The reply is a buy-style query sent with EntrustBs '2', so the sellable
                    // quantity may come back in either EnableSellAmount or EnableAmount; the
                    // larger of the two is taken. For example, 0 and 1200 yield 1200.
                    enableSellAmount = EnableSellQryReply.Response.EnableSellAmount > EnableSellQryReply.Response.EnableAmount ? EnableSellQryReply.Response.EnableSellAmount : EnableSellQryReply.Response.EnableAmount;
                }
            }
            return enableSellAmount;
        }

        /// <summary>
        /// The reverse quantity query keeps the same direction rather than flipping buy and sell.
        /// </summary>
        public override char GetReverseAmountQueryBs(char entrustBs)
        {
            return entrustBs;
        }

        /// <summary>
        /// The subscribable amount is the smaller of the per-account cap (HighAmount) and
        /// the account's quota for that board. For example, a cap of 10000 against a quota of 6500
        /// yields 6500. Equal values return the quota.
        /// </summary>
        public override int GetNewStockSubscribeAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            // STAR board shares are exchange type "1" with codes starting 688 or 689; they draw on
            // StibEnableQuota, while all other new shares draw on the general EnableAmount.
            var isKC = (newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) && newStockInfo.ExchangeType == "1";
            //如果新股可申购数量(万)<账户上海限额（万）则：可申购数量=新股申购上限（万）
            if (!isKC)
            {
                if (newStockInfo.HighAmount < newStockQuotaInfo.EnableAmount)
                {
                    return newStockInfo.HighAmount;
                }
                return newStockQuotaInfo.EnableAmount;
            }
            else
            {
                if (newStockInfo.HighAmount < newStockQuotaInfo.StibEnableQuota)
                {
                    return newStockInfo.HighAmount;
                }
                return newStockQuotaInfo.StibEnableQuota;
            }
        }

        /// <summary>
        /// Unlike the subscribe amount, this ignores the issue cap and reports only the account
        /// quota for the board, using the same STAR test.
        /// </summary>
        public override int GetNewStockUseableAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            var isKC = (newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) && newStockInfo.ExchangeType == "1";
            if (!isKC)
            {
                return newStockQuotaInfo.EnableAmount;

            }
            else
            {
                return newStockQuotaInfo.StibEnableQuota;
            }
        }

        public override async Task<int?> GetImpawnEnableAmount(InputConfirmResponse inputConfirmResult, EnableBuyQryRequest enableBuyQryRequest)
        {
            int? enableAmount = null;
            Reply<EnableBuyQryResponse> enableBalanceReply = await EnableBuyQuery(enableBuyQryRequest);
            if (!enableBalanceReply.HasError)
            {
                // EntrustBs '1' reads the buyable quantity; any other value reads the sellable
                // one.
                enableAmount = enableBuyQryRequest.EntrustBs == '1' ? enableBalanceReply.Response.EnableBuyAmount : enableBalanceReply.Response.EnableSellAmount;
            }
            return enableAmount;
        }

        public override string GetETFRedemptionEntrustProp(EntrustMode entrustMode)
        {
            // Only subscription maps to "P02"; every other mode, including redemption, falls back
            // to "N".
            string entrust = "N";
            switch (entrustMode)
            {
                case EntrustMode.Subscribe:
                    entrust = "P02";
                    break;
                default:
                    entrust = "N";
                    break;
            }
            return entrust;
        }

        public override Predicate<object> GetETFRedemptionEntrustQueryFilter()
        {
            Predicate<object> filter = o =>
            {
                EntrustQryResponse info = o as EntrustQryResponse;
                // Matches the props used for ETF entries, P02 and N, plus OFS/OFC/OFR. A record
                // that is not an EntrustQryResponse makes the cast yield null and throws here.
                return info.EntrustProp == "P02" || info.EntrustProp == "N" || info.EntrustProp == "OFS" || info.EntrustProp == "OFC" || info.EntrustProp == "OFR";
            };
            return filter;
        }

        public override Predicate<object> GetETFRedemptionDealQueryFilter()
        {
            Predicate<object> filter = o =>
            {
                DealQryResponse info = o as DealQryResponse;
                // Same prop set as the entrust filter, applied to deal records; a
                // non-DealQryResponse input throws.
                return info.EntrustProp == "P02" || info.EntrustProp == "N" || info.EntrustProp == "OFS" || info.EntrustProp == "OFC" || info.EntrustProp == "OFR";
            };
            return filter;
        }

        public override async Task<double?> GetSHLOFEnableBalance(EnableBuyQryRequest request)
        {
            double? enableAmount = null;
            Reply<EnableBuyQryResponse> enableBalanceReply = await EnableBuyQuery(request);
            if (!enableBalanceReply.HasError)
            {
                // The SH LOF figure is read from EnableBuyAmount and returned as a double; null
                // means the query failed.
                enableAmount = enableBalanceReply.Response.EnableBuyAmount;
            }
            return enableAmount;
        }

        public override Predicate<object> GetSHLOFEntrustQueryFilter()
        {
            Predicate<object> filter = o =>
            {
                EntrustQryResponse info = o as EntrustQryResponse;
                // SH LOF and open fund filters share this same five-prop set: L, LFS, LFC, LFR,
                // LFT.
                return info.EntrustProp == "LFS" || info.EntrustProp == "LFC" || info.EntrustProp == "LFR" || info.EntrustProp == "LFT" || info.EntrustProp == "L";
            };
            return filter;
        }

        public override Predicate<object> GetSHLOFDealQueryFilter()
        {
            Predicate<object> filter = o =>
            {
                DealQryResponse info = o as DealQryResponse;
                return info.EntrustProp == "LFS" || info.EntrustProp == "LFC" || info.EntrustProp == "LFR" || info.EntrustProp == "LFT" || info.EntrustProp == "L";
            };
            return filter;
        }

        /// <summary>
        /// 获取份额赎回可用数量
        /// </summary>
        /// <param name="enableBuyQryRequest"></param>
        /// <returns></returns>
        public override async Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest)
        {
            int? enableAmount = null;
            Reply<EnableBuyQryResponse> enableBalanceReply = await EnableBuyQuery(enableBuyQryRequest);
            if (!enableBalanceReply.HasError)
            {
                // Redeemable fund shares are reported in the sellable field of the buy/sell
                // quantity reply.
                enableAmount = enableBalanceReply.Response.EnableSellAmount;
            }
            return enableAmount;
        }

        public override Predicate<object> GetOpenFundEntrustQueryFilter()
        {
            Predicate<object> filter = o =>
            {
                EntrustQryResponse info = o as EntrustQryResponse;
                return info.EntrustProp == "LFS" || info.EntrustProp == "LFC" || info.EntrustProp == "LFR" || info.EntrustProp == "LFT" || info.EntrustProp == "L";
            };
            return filter;
        }

        public override Predicate<object> GetOpenFundDealQueryFilter()
        {
            Predicate<object> filter = o =>
            {
                DealQryResponse info = o as DealQryResponse;
                return info.EntrustProp == "LFS" || info.EntrustProp == "LFC" || info.EntrustProp == "LFR" || info.EntrustProp == "LFT" || info.EntrustProp == "L";
            };
            return filter;
        }

        #region 港股通
        public override async Task<Reply<InputConfirmResponse>> GetHKStockInfo(string stockCode, string exchangeType, string entrustProp)
        {
            // Nothing is sent to the counter; the reply is built locally with stock type "0" and
            // the name resolved from the code and exchange type.
            await Task.Delay(1);
            var info = new Reply<InputConfirmResponse>();
            info.Response.StockCode = stockCode;
            info.Response.ExchangeType = exchangeType;
            info.Response.StockType = "0";
            info.Response.StockName = MarketExchangeTypeHelper.GetStockName(stockCode, exchangeType);

            return info;
        }
        /// <summary>
        /// 根据行情快照返回港股委托数量的最小单位（每手股数），行情未返回时默认500。
        /// </summary>
        /// <param name="inputConfirm"></param>
        /// <param name="entrustBs"></param>
        /// <returns></returns>
        public override int GetHKEntrustAmountInterval(InputConfirmResponse inputConfirm, char entrustBs)
        {
            var interval = 500;
            var stockCode = inputConfirm.StockCode;
            var marketId = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(inputConfirm.ExchangeType);
            // The snapshot callback overwrites the default lot size of 500; if it is not invoked
            // before this method returns, the caller gets 500. Whatever SharesPerHand holds,
            // including zero, replaces the default unchecked.
            QuoteHelper.GetSnapshot(stockCode, marketId,
                snapshot =>
                {
                    interval = snapshot.SharesPerHand;
                });
            return interval;
        }

        public override double GetHKEntrustPriceInterval(List<HKPriceQryResponse> hkPriceInfos, double entrustPrice)
        {
            //因无最小价位变动单位信息，固定返回0.001。
            return 0.001;
        }

        public override async Task<Reply<CapitalQryResponse>> QueryHKCapital()
        {
            var request = new CapitalQryRequest(user);
            // Hong Kong capital uses the same general capital query as other markets.
            return await (user as SecuUser).Api.QueryCapital(request);
        }

        public override async Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust(Predicate<EntrustQryResponse> entrustFilter, SecuprtEntrustQryRequest secuprtEntrustRequest)
        {
            await Task.Delay(1);
            // Served from the locally cached trade data; the request argument is not used.
            return (user as SecuUser).TradeData.GetEntrustInfos(entrustFilter);
        }

        public override async Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal(Predicate<DealQryResponse> dealFilter, SecuprtDealQryRequest secuprtDealRequest)
        {
            await Task.Delay(1);
            return (user as SecuUser).TradeData.GetDealInfos(dealFilter);
        }

        public override async Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(Predicate<object> filter, SecuprtEntrustQryRequest secuprtRequest)
        {
            var reply = new Reply<SecuprtEntrustQryResponse>();
            // Refreshes the cached entrusts first so the filter below runs on current data; the
            // reply value itself is not inspected, so a failed refresh still returns the cached
            // rows.
            var entrustReply = await (user as SecuUser).TradeData.QueryEntrustInfo();
            var ret_values = (user as SecuUser).TradeData.GetEntrustInfos(filter);
            int count = ret_values.Count;
            for (int i = 0; i < count; i++)
            {
                SecuprtEntrustQryResponse row = new SecuprtEntrustQryResponse()
                {
                    InitDate = ret_values[i].InitDate,
                    FundAccount = ret_values[i].FundAccount,
                    StockAccount = ret_values[i].StockAccount,
                    EntrustNo = ret_values[i].EntrustNo,
                    EntrustTime = ret_values[i].EntrustTime,
                    EntrustStatus = ret_values[i].EntrustStatus,
                    BusinessAmount = ret_values[i].BusinessAmount,
                    BusinessPrice = ret_values[i].BusinessPrice,
                    EntrustPrice = ret_values[i].EntrustPrice,
                    EntrustProp = ret_values[i].EntrustProp,
                    StockCode = ret_values[i].StockCode,
                    StockName = ret_values[i].StockName,
                    ExchangeType = ret_values[i].ExchangeType,
                    BusinessBalance = ret_values[i].BusinessBalance,
                    CancelInfo = ret_values[i].CancelInfo,
                    EntrustType = ret_values[i].EntrustType,
                    EntrustBS = ret_values[i].EntrustBS,
                    EntrustAmount = ret_values[i].EntrustAmount,
                    WithdrawAmount = ret_values[i].WithdrawAmount,
                    AccountCode = ret_values[i].AccountCode,
                    AssetProp = ret_values[i].AssetProp
                };
                reply.Result.Add(row);
            }

            return reply;
        }

        public async override Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(Predicate<object> filter, SecuprtDealQryRequest secuprtRequest)
        {
            var reply = new Reply<SecuprtDealQryResponse>();
            // Same refresh-then-filter order as the entrust query; a failed refresh still returns
            // the cached deals.
            var dealReply = await (user as SecuUser).TradeData.QueryDealInfo();
            var ret_values = (user as SecuUser).TradeData.GetDealInfos(filter);
            int count = ret_values.Count;
            for (int i = 0; i < count; i++)
            {
                SecuprtDealQryResponse row = new SecuprtDealQryResponse()
                {
                    InitDate = ret_values[i].InitDate,
                    EntrustNo = ret_values[i].EntrustNo,
                    BusinessId = ret_values[i].BusinessId,
                    StockCode = ret_values[i].StockCode,
                    StockName = ret_values[i].StockName,
                    EntrustBS = ret_values[i].EntrustBS,
                    FundAccount = ret_values[i].FundAccount,
                    StockAccount = ret_values[i].StockAccount,
                    BusinessPrice = ret_values[i].BusinessPrice,
                    BusinessAmount = ret_values[i].BusinessAmount,
                    BusinessBalance = ret_values[i].BusinessBalance,
                    BusinessTime = ret_values[i].BusinessTime,
                    ExchangeType = ret_values[i].ExchangeType,
                    RealStatus = ret_values[i].RealStatus,
                    RealType = ret_values[i].RealType,
                    EntrustProp = ret_values[i].EntrustProp,
                    EntrustType = ret_values[i].EntrustType,
                    AccountCode = ret_values[i].AccountCode,
                };
                reply.Result.Add(row);
            }

            return reply;
        }
        #endregion

        #region 多账户新股申购

        /// <summary>
        /// 多账户新股申购交互额度处理插件(不查股份申购中账户)
        /// </summary>
        /// <returns></returns>
        public override List<IQueryPlugin> GetMulAccountNewStockQueryPlugins(IQueryPlugin QueryUsableNum, IQueryPlugin QuerySignNumber, IQueryPlugin QueryNewShareGet)
        {
            // Only the usable-quota plugin is returned; the sign-number and allotment plugins are
            // dropped for this broker.
            return new List<IQueryPlugin>() { QueryUsableNum };
        }


        /// <summary>
        /// 多账户场内基金委托查询
        /// </summary>
        /// <returns></returns>
        public override Predicate<object> GetMulAccountOpenFundEntrustQueryFilter()
        {
            Predicate<object> filter = o =>
            {
                EntrustQryResponse info = o as EntrustQryResponse;
                // This multi-account entrust filter omits LFT, unlike the single-account open fund
                // filter.
                return info.EntrustProp == "L" || info.EntrustProp == "LFS" || info.EntrustProp == "LFC"
                    || info.EntrustProp == "LFR";
            };
            return filter;
        }

        /// <summary>
        /// 多账户场内基金成交查询
        /// </summary>
        /// <returns></returns>
        public override Predicate<object> GetMulAccountOpenFundDealQueryFilter()
        {
            Predicate<object> filter = o =>
            {
                DealQryResponse info = o as DealQryResponse;
                // This deal filter also accepts "3", which the entrust-side multi-account filter
                // does not.
                return info.EntrustProp == "L" || info.EntrustProp == "3" || info.EntrustProp == "LFS" || info.EntrustProp == "LFC"
                    || info.EntrustProp == "LFR";
            };
            return filter;
        }
        #endregion
    }
}
