/*
 * Adapts the shared HSCompany trade workflow to O32 accounts by overriding individual queries and
 * helpers. Many overrides build their Reply locally or return an empty one without calling the
 * API. The history queries send one request for each AmAssetInfo and merge the successful results.
 * The User given to the constructor is kept in a field and cast per method to SecuUser, FutuUser,
 * OptionUser or CreUser, so a call throws InvalidCastException when that instance is not of the
 * type the method expects. Entrust and deal lists come from the user's TradeData cache, refreshed
 * first. Option details are looked up in TradeData.AllOptionCodeDic.
 */
using System.Linq;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using System;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Core
{
    public class O32Company : HSCompany
    {
        /// <summary>
        /// Held as the base User type; each method casts it to the user kind its API or TradeData
        /// belongs to.
        /// </summary>
        private User user;

        public O32Company(User user) : base(user)
        {
            this.user = user;
        }

        /// <summary>
        /// Task.Delay(1) gives the method something to await; the stock lookup itself is the
        /// synchronous QueryStockInfo call, which is not defined in this class.
        /// </summary>
        public override async Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            await Task.Delay(1);
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }

        /// <summary>
        /// Returns a freshly constructed reply and sends no enable-buy request to the API.
        /// </summary>
        public override async Task<Reply<EnableBuyQryResponse>> GetEnableBuyQuery(EnableBuyQryRequest request)
        {
            await Task.Delay(1);
            var response = new Reply<EnableBuyQryResponse>();

            return response;
        }

        /// <summary>
        /// Like GetEnableBuyQuery, the Hong Kong variant answers with a new reply and makes no API
        /// call.
        /// </summary>
        public override async Task<Reply<EnableBuyQryResponse>> GetHKEnableBuyQuery(EnableBuyQryRequest request)
        {
            await Task.Delay(1);
            var response = new Reply<EnableBuyQryResponse>();

            return response;
        }

        /// <summary>
        /// The status reported for a withdrawal is the entrust status already carried on the
        /// queried item.
        /// </summary>
        public override char GetFutuWithdrawStatus(FutuQryEntrustResponse withItem, char responseEntrustStatus)
        {
            return withItem.EntrustStatus;
        }

        /// <summary>
        /// Starts from a request built only from the user. If an AmAssetInfo is flagged IsDefault,
        /// the request is rebuilt with that asset's AccountCode and AssetNo. When several are
        /// flagged, FirstOrDefault takes the first in list order.
        /// </summary>
        public override async Task<Reply<CapitalQryResponse>> QueryHKCapital()
        {
            CapitalQryRequest capitalQryRequest = new CapitalQryRequest(user);
            //增加判断港股查询使用
            var defaultAmAssetInfo = ((SecuUser)user).TradeData.AmAssetInfos.FirstOrDefault(a => a.IsDefault);

            if(defaultAmAssetInfo != null)
            {
                capitalQryRequest = new CapitalQryRequest(user) { AccountCode = defaultAmAssetInfo.AccountCode, AssetNo = defaultAmAssetInfo.AssetNo };
            }

            return await ((SecuUser)user).Api.QueryHKCapital(capitalQryRequest);
        }

        /// <summary>
        /// The nested initializer on Response assigns into the instance the Reply already holds
        /// rather than creating one, so Reply must construct Response itself or this line throws
        /// NullReferenceException. StockType is fixed to "0" and the name comes from
        /// MarketExchangeTypeHelper.
        /// </summary>
        public override async Task<Reply<InputConfirmResponse>> GetHKStockInfo(string stockCode, string exchangeType, string entrustProp)
        {
            await Task.Delay(1);

            var response = new Reply<InputConfirmResponse>()
            {
                Response = {StockCode = stockCode, ExchangeType = exchangeType, StockType = "0",
                    StockName = MarketExchangeTypeHelper.GetStockName(stockCode, exchangeType) }
            };

            return response;
        }

        /// <summary>
        /// Starts at 500 and overwrites it from the snapshot callback. The value returned is
        /// whatever the callback set before GetSnapshot returned, so if the callback has not run by
        /// then, 500 is the lot size used.
        /// </summary>
        public override int GetHKEntrustAmountInterval(InputConfirmResponse inputConfirm, char entrustBs)
        {
            var sharesPerHand = 500;
            var stockCode = inputConfirm.StockCode;
            var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(inputConfirm.ExchangeType);
            QuoteHelper.GetSnapshot(stockCode, marketCode, snapshot => { sharesPerHand = snapshot.SharesPerHand; });

            return sharesPerHand;
        }

        /// <summary>
        /// The price step is the constant 0.001, whatever prices are passed in.
        /// </summary>
        public override double GetHKEntrustPriceInterval(List<HKPriceQryResponse> hkPriceInfos, double entrustPrice)
        {
            return 0.001;
        }

        /// <summary>
        /// The same request object is reused and its AccountCode and AssetNo are overwritten per
        /// asset, so after the loop it holds the last asset's values. A failing asset is skipped
        /// silently. Results are appended in asset order, and an empty asset list yields an empty
        /// reply with no API calls.
        /// </summary>
        public override async Task<Reply<HisEntrustQryResponse>> QuerySecuHisEntrust(HisEntrustQryRequest request, SecuUser secuUser)
        {
            var reply = new Reply<HisEntrustQryResponse>();

            foreach (var assetInfo in secuUser.TradeData.AmAssetInfos)
            {
                request.AccountCode = assetInfo.AccountCode;
                request.AssetNo = assetInfo.AssetNo;
                // Asset units come from the secuUser argument, but the request goes through this
                // instance's own user cast to SecuUser.
                var result = await ((SecuUser)user).Api.QueryHisEntrust(request);

                //不为空
                if (!result.HasError)
                {
                    reply.Result.AddRange(result.Result);
                }
            }

            return reply;
        }

        /// <summary>
        /// Same per-asset fan-out as QuerySecuHisEntrust, for historical deals.
        /// </summary>
        public override async Task<Reply<HisDealQryResponse>> QuerySecuHisDeal(HisDealQryRequest request, SecuUser secuUser)
        {
            var reply = new Reply<HisDealQryResponse>();

            foreach (var assetInfo in secuUser.TradeData.AmAssetInfos)
            {
                request.AccountCode = assetInfo.AccountCode;
                request.AssetNo = assetInfo.AssetNo;
                var result = await ((SecuUser)user).Api.QueryHisDeal(request);

                //不为空
                if (!result.HasError)
                {
                    reply.Result.AddRange(result.Result);
                }
            }

            return reply;
        }

        /// <summary>
        /// Answers with an empty new-stock reply without querying.
        /// </summary>
        public override async Task<Reply<NewStockQryResponse>> QueryNewStock(NewStockQryRequest request)
        {
            await Task.Delay(1);
            return new Reply<NewStockQryResponse>();
        }

        /// <summary>
        /// The default asset comes from the secuUser argument, while the balance list comes from
        /// this instance's user as a FutuUser, matched on AccountCode. For example, a default asset
        /// with AccountCode "A1" and a balance entry for "A1" with EnableBalance 1000 returns 1000.
        /// With no default asset or no matching balance the result stays 0.
        /// </summary>
        public override double GetFutuEnableBalance(SecuUser secuUser)
        {
            double result = 0;

            var defaultAsset = secuUser.TradeData.AmAssetInfos.FirstOrDefault(a => a.IsDefault);

            if (defaultAsset != null)
            {
                var balance = ((FutuUser)user).TradeData.BalanceInfos.FirstOrDefault(b => b.AccountCode == defaultAsset.AccountCode);

                if (balance != null)
                {
                    result = balance.EnableBalance;
                }
            }

            return result;
        }

        /// <summary>
        /// Futures version of the per-asset history fan-out, calling the API of this instance's
        /// user cast to FutuUser; failing assets are skipped.
        /// </summary>
        public override async Task<Reply<FutuQryHisEntrustResponse>> QueryFutuHisEntrust(FutuQryHisEntrustRequest request, SecuUser secuUser)
        {
            Reply<FutuQryHisEntrustResponse> reply = new Reply<FutuQryHisEntrustResponse>();

            foreach (var assetInfo in secuUser.TradeData.AmAssetInfos)
            {
                request.AccountCode = assetInfo.AccountCode;
                request.AssetNo = assetInfo.AssetNo;
                var result = await ((FutuUser)user).Api.QueryHisEntrust(request);

                //不为空
                if (!result.HasError)
                {
                    reply.Result.AddRange(result.Result);
                }
            }

            return reply;
        }

        /// <summary>
        /// Same futures fan-out as QueryFutuHisEntrust, for historical deals.
        /// </summary>
        public override async Task<Reply<FutuQryHisDealResponse>> QueryFutuHisDeal(FutuQryHisDealRequest request, SecuUser secuUser)
        {
            Reply<FutuQryHisDealResponse> reply = new Reply<FutuQryHisDealResponse>();

            foreach (var assetInfo in secuUser.TradeData.AmAssetInfos)
            {
                request.AccountCode = assetInfo.AccountCode;
                request.AssetNo = assetInfo.AssetNo;
                var result = await ((FutuUser)user).Api.QueryHisDeal(request);

                //不为空
                if (!result.HasError)
                {
                    reply.Result.AddRange(result.Result);
                }
            }

            return reply;
        }

        /// <summary>
        /// The position's own ExchangeType is used directly.
        /// </summary>
        public override string GetFutuPositionExchangeType(FutuQryHoldResponse positionInfo)
        {
            return positionInfo.ExchangeType;
        }

        /// <summary>
        /// Falls back to the QuoteCode carried on the message. When the option code is in
        /// AllOptionCodeDic, the underlying StockCode's snapshot replaces it with the snapshot's
        /// ProdCode and MarketCode, but only if the callback has run before GetSnapshot returns.
        /// </summary>
        public override QuoteCode GetOptionQuoteCode(OptionPositionClickMessage optionPositionMsg)
        {
            //默认值
            var quoteCode = optionPositionMsg.QuoteCode;

            if (((OptionUser)user).TradeData.AllOptionCodeDic.TryGetValue(optionPositionMsg.OptionCode, out var optionInfo))
            {
                var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(optionInfo.ExchangeType);
                QuoteHelper.GetSnapshot(optionInfo.StockCode, marketCode, snapshot => 
                {
                    quoteCode = new QuoteCode { ProdCode = snapshot.ProdCode, MarketCode = snapshot.MarketCode };
                });
            }

            return quoteCode;
        }

        /// <summary>
        /// Uses the ContractCode from the AllOptionCodeDic entry when the position's OptionCode is
        /// found, otherwise the position's own ContractCode.
        /// </summary>
        public override string GetOptionContractCode(OptionPositionClickMessage optionPositionMsg)
        {
            var contractCode = optionPositionMsg.PositionInfo.ContractCode;

            if (((OptionUser)user).TradeData.AllOptionCodeDic.TryGetValue(optionPositionMsg.PositionInfo.OptionCode, out var optionInfo))
            {
                contractCode = optionInfo.ContractCode;
            }

            return contractCode;
        }

        /// <summary>
        /// Same dictionary-first lookup as GetOptionContractCode, applied to the option name.
        /// </summary>
        public override string GetOptionCodeName(OptionPositionClickMessage optionPositionMsg)
        {
            var codeName = optionPositionMsg.PositionInfo.OptionName;

            if (((OptionUser)user).TradeData.AllOptionCodeDic.TryGetValue(optionPositionMsg.PositionInfo.OptionCode, out var optionInfo))
            {
                codeName = optionInfo.OptionName;
            }

            return codeName;
        }

        /// <summary>
        /// The option fund account is the base user's FundAccount.
        /// </summary>
        public override string GetOptionFundAccount()
        {
            return user.FundAccount;
        }

        /// <summary>
        /// The option fund account option is the empty string.
        /// </summary>
        public override string GetOptionFundAccountOpt()
        {
            return string.Empty;
        }

        /// <summary>
        /// Exercise orders go to the API's O32Exercise call on the option user.
        /// </summary>
        public override async Task<Reply<OptionEntrustResponse>> OptionExerciseEntrust(OptionEntrustRequest request)
        {
            return await ((OptionUser)user).Api.O32Exercise(request);
        }

        /// <summary>
        /// Withdrawals with EntrustOC 'X' are routed to O32ExerciseWithdraw; every other value goes
        /// to the ordinary Withdraw call.
        /// </summary>
        public override async Task<Reply<OptionWithdrawResponse>> GetOptionWithdraw(OptionWithdrawRequest optionWithdrawRequest)
        {
            if(optionWithdrawRequest.EntrustOC == 'X')
            {
                return await ((OptionUser)user).Api.O32ExerciseWithdraw(optionWithdrawRequest);
            }
            else
            {
                return await ((OptionUser)user).Api.Withdraw(optionWithdrawRequest);
            }
        }

        /// <summary>
        /// Returns an empty typed reply as the untyped Reply the signature requires, with no query
        /// made.
        /// </summary>
        public override async Task<Reply> QueryOptionEnableAmount(OptionQryEnAmountRequest request)
        {
            await Task.Delay(1);

            return new Reply<OptionQryEnAmountResponse>();
        }

        /// <summary>
        /// Like QueryOptionEnableAmount, answers with an empty typed reply and no query.
        /// </summary>
        public override async Task<Reply> QueryOptionCoveredAmount(OptionQryCoveredRequest request)
        {
            await Task.Delay(1);

            return new Reply<OptionQryCoveredResponse>();
        }

        //获取融资融券子账户token
        public override string GetCollateraTranserUserToken(SecuUser secuUser, CreUser creUser)
        {
            // The token returned is the credit user's UserToken.
            return creUser.UserToken;
        }

        /// <summary>
        /// QueryEntrustInfo must finish before GetEntrustInfos runs, or the filter would be applied
        /// to the previous contents of the cache. Each cached entrust is then copied field by field
        /// into a new SecuprtEntrustQryResponse, in cache order.
        /// </summary>
        public override async Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(Predicate<object> filter, SecuprtEntrustQryRequest secuprtRequest)
        {
            var reply = new Reply<SecuprtEntrustQryResponse>();

            await ((SecuUser)user).TradeData.QueryEntrustInfo();

            var entrustInfos = ((SecuUser)user).TradeData.GetEntrustInfos(filter);

            for (var i = 0; i < entrustInfos.Count; i++)
            {
                var secuprtEntrustQryResp = new SecuprtEntrustQryResponse()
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

                reply.Result.Add(secuprtEntrustQryResp);
            }

            return reply;
        }

        /// <summary>
        /// Same refresh-then-filter order as QuerySecuprtEntrust, using QueryDealInfo and
        /// GetDealInfos, with each deal copied into a SecuprtDealQryResponse.
        /// </summary>
        public override async Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(Predicate<object> filter, SecuprtDealQryRequest secuprtRequest)
        {
            var reply = new Reply<SecuprtDealQryResponse>();

            await ((SecuUser)user).TradeData.QueryDealInfo();

            var dealInfos = ((SecuUser)user).TradeData.GetDealInfos(filter);

            for (var i = 0; i < dealInfos.Count; i++)
            {
                var secuprtDealQryResp = new SecuprtDealQryResponse()
                {
                    InitDate = dealInfos[i].InitDate,
                    EntrustNo = dealInfos[i].EntrustNo,
                    BusinessId = dealInfos[i].BusinessId,
                    StockCode = dealInfos[i].StockCode,
                    StockName = dealInfos[i].StockName,
                    EntrustBS = dealInfos[i].EntrustBS,
                    FundAccount = dealInfos[i].FundAccount,
                    StockAccount = dealInfos[i].StockAccount,
                    BusinessPrice = dealInfos[i].BusinessPrice,
                    BusinessAmount = dealInfos[i].BusinessAmount,
                    BusinessBalance = dealInfos[i].BusinessBalance,
                    BusinessTime = dealInfos[i].BusinessTime,
                    ExchangeType = dealInfos[i].ExchangeType,
                    RealStatus = dealInfos[i].RealStatus,
                    RealType = dealInfos[i].RealType,
                    EntrustProp = dealInfos[i].EntrustProp,
                    EntrustType = dealInfos[i].EntrustType,
                    AccountCode = dealInfos[i].AccountCode
                };

                reply.Result.Add(secuprtDealQryResp);
            }

            return reply;
        }

        /// <summary>
        /// Resolved the same way as GetStockInfo, through the synchronous QueryStockInfo.
        /// </summary>
        public override async Task<Reply<InputConfirmResponse>> GetMarglorneVexInfo(SecuCodeEnterRequest request)
        {
            await Task.Delay(1);
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }

        /// <summary>
        /// Answers with an empty enable-buy reply without querying.
        /// </summary>
        public override async Task<Reply<EnableBuyQryResponse>> QueryMarginMaxEntrustAmount(SecuMaxBuyQryRequest request)
        {
            await Task.Delay(1);

            return new Reply<EnableBuyQryResponse>();
        }

        /// <summary>
        /// Asset units come from the global stock user, not from this company's user. A failed
        /// query returns its error reply; the cached credit asset is updated only when at least one
        /// query succeeded, and it becomes null if none matches the user's account code and asset
        /// number.
        /// </summary>
        public override async Task<Reply<CreditAssetQryResponse>> GetCreditAssetInfos(string accountcode)
        {
            var reply = new Reply<CreditAssetQryResponse>();
            var secuUser = ((Global)IoC.Get<IGlobal>()).SecuUser;

            foreach (var assetInfo in secuUser.TradeData.AmAssetInfos)
            {
                var creditCapitalQryRequest = new CreditAssetQryRequest(user)
                {
                    AccountCode = assetInfo.AccountCode,
                    AssetNo = assetInfo.AssetNo,
                    MoneyType = "0"
                };

                // Each request carries this instance's user identity, cast to CreUser for the API
                // call, with the global user's account and asset numbers.
                var result = await ((CreUser)user).Api.QueryCreditAsset(creditCapitalQryRequest);

                //不为空
                if (!result.HasError)
                {
                    reply.Result.Add(result.Response);
                }
                else
                {
                    // Returning here discards the results already collected for earlier assets,
                    // and the cached CreditAssetInfo is left unchanged.
                    return result;
                }
            }

            if (reply.Result.Count > 0)
            {
                ((CreUser)user).TradeData.CreditAssetInfo = reply.Result.FirstOrDefault(c => c.AccountCode == user.AccountCode && c.AssetNo == user.AssetNo);
            }

            return reply;
        }
    }
}
