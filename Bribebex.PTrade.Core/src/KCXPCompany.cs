/*
 * Adapts the HSCompany trading operations for one logged-in user. Most overrides pass work to
 * base-class queries such as QueryStockInfo, CheckStockCode and EnableBuyQuery, or to the user's
 * TradeData cache and Api. Many methods cast the stored user to SecuUser, CreUser or OptionUser,
 * so each of those calls works only when the instance was built for that user type; otherwise the
 * cast throws. Methods that read cached entrusts or deals first await the matching TradeData query
 * and then filter, so the filter sees refreshed rows. The Comb variants skip that refresh, and a
 * few overrides return fixed values or empty replies.
 */
using System;
using System.Collections.Generic;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using System.Threading.Tasks;
using System.Windows;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Adapter.Quote;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using QUABERIX.QuoteDataProcess;

namespace Bribebex.PTrade.Core
{
    public class KCXPCompany : HSCompany
    {
        /// <summary>
        /// Kept alongside the copy given to the base constructor, so the overrides can cast it to
        /// the concrete user type they need.
        /// </summary>
        private User user;
        public KCXPCompany(User user):base(user)
        {
            this.user = user;
        }

        public override async Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            // QueryStockInfo is called without await and returns its reply directly, so the basic
            // stock info is in hand before the asynchronous code check starts.
            var qryInfoResult = QueryStockInfo(request.StockCode, request.ExchangeType);
            if (!qryInfoResult.HasError)
            {
                // The code check runs only when the basic lookup succeeded. If the check fails,
                // that error is not returned: the caller gets the stock info with the six delist,
                // prompt and signing fields left as QueryStockInfo set them.
                var result = await CheckStockCode(request);
                if (!result.HasError)
                {
                    qryInfoResult.Response.DelistFlag = result.Response.DelistFlag;
                    qryInfoResult.Response.DelistDate = result.Response.DelistDate;
                    qryInfoResult.Response.PtradePromptType = result.Response.PtradePromptType;
                    qryInfoResult.Response.RiskSignFlag = result.Response.RiskSignFlag;
                    qryInfoResult.Response.FundSignFlag = result.Response.FundSignFlag;
                    qryInfoResult.Response.FundSignBusiness = result.Response.FundSignBusiness;
                }
            }
            return qryInfoResult;
        }

        /// <summary>
        /// Returns null when inputConfirmResult is null or the amount query fails; otherwise it
        /// returns the larger of the two sellable figures in the reply.
        /// </summary>
        public override async Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            int? enableSellAmount = null;
            if (inputConfirmResult != null)
            {
                var request = new EnableBuyQryRequest(this.user)
                {
                    StockCode = inputConfirmResult.StockCode,
                    ExchangeType = inputConfirmResult.ExchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustProp = entrustProp,
                    EntrustBs = '2',
                    StockAccount = inputConfirmResult.StockAccount,
                    ReductionType = inputConfirmResult.ReductionType
                };
                // Exchange types "G" and "S" are sent to the Api's HK enable-buy query, and every
                // other exchange type goes to the base EnableBuyQuery.
                var enableBuyAmount = request.ExchangeType == "G" || request.ExchangeType == "S"
                                                   ? await ((SecuUser)user).Api.QueryHKEnableBuy(request)
                                                   : await EnableBuyQuery(request);
                if (!enableBuyAmount.HasError)
                {
                    // Takes the larger figure. For example, EnableSellAmount 300 and EnableAmount
                    // 500 give 500.
                    enableSellAmount = enableBuyAmount.Response.EnableSellAmount > enableBuyAmount.Response.EnableAmount ? enableBuyAmount.Response.EnableSellAmount : enableBuyAmount.Response.EnableAmount;
                }
            }
            return enableSellAmount;
        }

        /// <summary>
        /// Hands back the direction it was given, so the reverse-amount query uses the same
        /// buy/sell flag as the order itself.
        /// </summary>
        public override char GetReverseAmountQueryBs(char entrustBs)
        {
            return entrustBs;
        }

        public override async Task<int?> GetImpawnEnableAmount(InputConfirmResponse inputConfirmResult, EnableBuyQryRequest enableBuyQryRequest)
        {
            int? enableAmount = null;
            var result = await EnableBuyQuery(enableBuyQryRequest);
            if (!result.HasError)
            {
                // Direction '1' selects the buy amount; any other value, '2' included, selects the
                // sell amount. Any query error gives null.
                enableAmount = enableBuyQryRequest.EntrustBs == '1' ? result.Response.EnableBuyAmount : result.Response.EnableSellAmount;
            }
            return enableAmount;
        }

        public override string GetETFRedemptionEntrustProp(EntrustMode entrustMode)
        {
            // Subscribe maps to "P02", and every other mode maps to "N". Both values are among
            // those accepted by the two filters below.
            return entrustMode == EntrustMode.Subscribe ? "P02" : "N";
        }

        public override Predicate<object> GetETFRedemptionEntrustQueryFilter()
        {
            // Every object passed to this predicate must be an EntrustQryResponse. For any other
            // type `as` yields null, and reading EntrustProp then throws a NullReferenceException.
            return (o) => (o as EntrustQryResponse).EntrustProp == "P02" ||
                          (o as EntrustQryResponse).EntrustProp == "N" ||
                          (o as EntrustQryResponse).EntrustProp == "OFS" ||
                          (o as EntrustQryResponse).EntrustProp == "OFC" ||
                          (o as EntrustQryResponse).EntrustProp == "OFR";

        }

        public override Predicate<object> GetETFRedemptionDealQueryFilter()
        {
            // Accepts the same five EntrustProp values as the entrust filter above. The object
            // must be a DealQryResponse, or the property access throws.
            return (o) => (o as DealQryResponse).EntrustProp == "P02" ||
                          (o as DealQryResponse).EntrustProp == "N" ||
                          (o as DealQryResponse).EntrustProp == "OFS" ||
                          (o as DealQryResponse).EntrustProp == "OFC" ||
                          (o as DealQryResponse).EntrustProp == "OFR";
        }

        public override async Task<double?> GetSHLOFEnableBalance(EnableBuyQryRequest request)
        {
            double? enableAmount = null;
            var result = await EnableBuyQuery(request);
            if (!result.HasError)
            {
                // The buy amount is returned as a nullable double and stays null when the query
                // reports an error.
                enableAmount = result.Response.EnableBuyAmount;
            }
            return enableAmount;
        }

        public override async Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest)
        {   
            int? enableAmount = null;
            var result = await EnableBuyQuery(enableBuyQryRequest);
            if (!result.HasError)
            {
                // Only the sellable amount is used, whatever direction the request carries. An
                // error gives null.
                enableAmount = result.Response.EnableSellAmount;
            }
            return enableAmount;
        }

        public override async Task<List<FundSplitMergeEntrustInfo>> GetAHFundEntrustInfos(Predicate<object> filter)
        {
            var entrustInfos = new List<FundSplitMergeEntrustInfo>();
            // The cached entrusts are refreshed first, so the filter below runs over the latest
            // query result.
            await ((SecuUser)user).TradeData.QueryEntrustInfo();
            ((SecuUser)user).TradeData.GetEntrustInfos(filter).ForEach(e => entrustInfos.Add(new FundSplitMergeEntrustInfo()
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
            }));
            return entrustInfos;
        }

        public override async Task<Reply<SecuprtHisEntrustQryResponse>> GetLOFFundHisEntrustInfos(SecuprtHisEntrustQryRequest request)
        {
            // Returns a new reply with default contents after a one-millisecond delay, without
            // contacting the trade API.
            await Task.Delay(1);
            return new Reply<SecuprtHisEntrustQryResponse>();
        }

        public override async Task<Reply> MoneyMarketFundWithdraw(string entrustNo, string stockCode, string exchangeType, string entrustProp)
        {
            var request = new SecuprtWithdrawRequest(user)
            {
                EntrustNo = entrustNo,
                EntrustProp = entrustProp,
                ExchangeType = exchangeType,
            };
            // Only the entrust number, property and exchange type are set on the withdraw request
            // before it goes to the Api.
            return await ((SecuUser)user).Api.SecuprtWithdraw(request);
        }

        /// <summary> 查询港股股票信息 目前是默认返回结果 </summary>
        public override async Task<Reply<InputConfirmResponse>> GetHKStockInfo(string stockCode, string exchangeType, string entrustProp)
        {
            await Task.Delay(1);
            // `Response = { ... }` is a nested object initializer without `new`. It assigns the
            // four properties on the Response object that the Reply constructor already created,
            // so it depends on that object being non-null.
            return new Reply<InputConfirmResponse>()
            {
                Response = 
                {
                    StockCode = stockCode,
                    ExchangeType = exchangeType,
                    StockType = "0",
                    StockName = MarketExchangeTypeHelper.GetStockName(stockCode,exchangeType)
                }
            };
        }

        public override int GetHKEntrustAmountInterval(InputConfirmResponse inputConfirm, char entrustBs)
        {
            // 500 is the lot size returned when the snapshot callback has not run by the time
            // GetSnapshot returns.
            int interval = 500;
            var code = inputConfirm.StockCode;
            var market = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(inputConfirm.ExchangeType);
            // The callback overwrites the interval with the quote's shares per hand. Only a
            // callback that runs before GetSnapshot returns can change the value this method
            // reports.
            QuoteHelper.GetSnapshot(code, market, (p) =>
            {
                interval = p.SharesPerHand;
            }, null);
            return interval;
        }

        public override async Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust( Predicate<EntrustQryResponse> entrustFilter ,SecuprtEntrustQryRequest secuprtEntrustRequest)
        {
            // Reads the cached entrusts without first awaiting QueryEntrustInfo, so rows added
            // since the last refresh are not seen.
            await Task.Delay( 1 );
            return ( user as SecuUser ).TradeData.GetEntrustInfos( entrustFilter );
        }

        public override async Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal( Predicate<DealQryResponse> dealFilter ,SecuprtDealQryRequest secuprtDealRequest)
        {
            await Task.Delay( 1 );
            // Like the entrust variant, this filters the cached deals without refreshing them
            // first.
            return (user as SecuUser).TradeData.GetDealInfos(dealFilter);
        }

        public override async Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(Predicate<object> filter,SecuprtEntrustQryRequest secuprtRequest)
        {
            Reply<SecuprtEntrustQryResponse> ret = new Reply<SecuprtEntrustQryResponse>();
            // Refreshing before filtering means the copied rows reflect the latest server state.
            await ((SecuUser)user).TradeData.QueryEntrustInfo();
            var entrustInfos= ((SecuUser)user).TradeData.GetEntrustInfos(filter);
            // Copies each field by hand into the Secuprt response type. When the filter matches
            // nothing, Result stays empty and the reply carries no error.
            for (int i = 0; i < entrustInfos.Count; i++)
            {
                SecuprtEntrustQryResponse secuprtResult = new SecuprtEntrustQryResponse();
                secuprtResult.InitDate = entrustInfos[i].InitDate;
                secuprtResult.FundAccount = entrustInfos[i].FundAccount;
                secuprtResult.StockAccount = entrustInfos[i].StockAccount;
                secuprtResult.EntrustNo = entrustInfos[i].EntrustNo;
                secuprtResult.EntrustTime = entrustInfos[i].EntrustTime;
                secuprtResult.EntrustStatus = entrustInfos[i].EntrustStatus;
                secuprtResult.BusinessAmount = entrustInfos[i].BusinessAmount;
                secuprtResult.BusinessPrice = entrustInfos[i].BusinessPrice;
                secuprtResult.EntrustPrice = entrustInfos[i].EntrustPrice;
                secuprtResult.EntrustProp = entrustInfos[i].EntrustProp;
                secuprtResult.StockCode = entrustInfos[i].StockCode;
                secuprtResult.StockName = entrustInfos[i].StockName;
                secuprtResult.ExchangeType = entrustInfos[i].ExchangeType;
                secuprtResult.BusinessBalance = entrustInfos[i].BusinessBalance;
                secuprtResult.CancelInfo = entrustInfos[i].CancelInfo;
                secuprtResult.EntrustType = entrustInfos[i].EntrustType;
                secuprtResult.EntrustBS = entrustInfos[i].EntrustBS;
                secuprtResult.EntrustAmount = entrustInfos[i].EntrustAmount;
                secuprtResult.WithdrawAmount = entrustInfos[i].WithdrawAmount;
                secuprtResult.AccountCode = entrustInfos[i].AccountCode;
                secuprtResult.AssetProp = entrustInfos[i].AssetProp;
                ret.Result.Add(secuprtResult);
            }
           
            return ret;
        }

        public override async Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(Predicate<object> filter, SecuprtDealQryRequest secuprtRequest)
        {
            Reply<SecuprtDealQryResponse> ret = new Reply<SecuprtDealQryResponse>();
            // The deals are refreshed first, for the same reason as the entrust query above.
            await ((SecuUser)user).TradeData.QueryDealInfo();
            var dealInfos = ((SecuUser)user).TradeData.GetDealInfos(filter);
            // Each matching deal becomes a SecuprtDealQryResponse holding the deal's identity,
            // price, amount, status and account fields.
            for (int i = 0; i < dealInfos.Count; i++)
            {
                SecuprtDealQryResponse secuprtResult = new SecuprtDealQryResponse();
                secuprtResult.InitDate = dealInfos[i].InitDate;
                secuprtResult.EntrustNo = dealInfos[i].EntrustNo;
                secuprtResult.BusinessId = dealInfos[i].BusinessId;
                secuprtResult.StockCode = dealInfos[i].StockCode;
                secuprtResult.StockName = dealInfos[i].StockName;
                secuprtResult.EntrustBS = dealInfos[i].EntrustBS;
                secuprtResult.FundAccount = dealInfos[i].FundAccount;
                secuprtResult.StockAccount = dealInfos[i].StockAccount;
                secuprtResult.BusinessPrice = dealInfos[i].BusinessPrice;
                secuprtResult.BusinessAmount = dealInfos[i].BusinessAmount;
                secuprtResult.BusinessBalance = dealInfos[i].BusinessBalance;
                secuprtResult.BusinessTime = dealInfos[i].BusinessTime;
                secuprtResult.ExchangeType = dealInfos[i].ExchangeType;
                secuprtResult.RealStatus = dealInfos[i].RealStatus;
                secuprtResult.RealType = dealInfos[i].RealType;
                secuprtResult.EntrustProp = dealInfos[i].EntrustProp;
                secuprtResult.EntrustType = dealInfos[i].EntrustType;
                secuprtResult.AccountCode = dealInfos[i].AccountCode;
                ret.Result.Add(secuprtResult);
            }

            return ret;
        }

        public override async Task<List<SecuprtEntrustQryResponse>> GetMarginAHStockEntrustInfos(Predicate<object> filter, string enEntrustProp)
        {
            var entrustInfos = new List<SecuprtEntrustQryResponse>();
            // Uses the credit user's TradeData, so the instance must hold a CreUser. The entrusts
            // are refreshed before filtering.
            await ((CreUser)user).TradeData.QueryEntrustInfo();
            ((CreUser)user).TradeData.GetEntrustInfos(filter).ForEach(e => entrustInfos.Add(new SecuprtEntrustQryResponse()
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
            }));
            return entrustInfos;
        }

        public override async Task<List<SecuprtDealQryResponse>> GetMarginAHStockDealInfos(Predicate<object> filter)
        {
            var dealInfos = new List<SecuprtDealQryResponse>();
            // Credit-account deals are refreshed first. Only the fields listed below are copied
            // into each response.
            await ((CreUser)user).TradeData.QueryDealInfo();
            ((CreUser)user).TradeData.GetDealInfos(filter).ForEach(d => dealInfos.Add(new SecuprtDealQryResponse()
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
            }));
            return dealInfos;
        }

        public override async Task<Reply<InputConfirmResponse>> GetMarglorneVexInfo(SecuCodeEnterRequest request)
        {
            // Follows the same steps as GetStockInfo but uses the margin code check. A failed
            // check again leaves the base stock info unchanged and does not surface as an error.
            var qryInfoResult = QueryStockInfo(request.StockCode, request.ExchangeType);
            if (!qryInfoResult.HasError)
            {
                var result = await MarginCheckStockCode(request);
                if (!result.HasError)
                {
                    qryInfoResult.Response.DelistFlag = result.Response.DelistFlag;
                    qryInfoResult.Response.DelistDate = result.Response.DelistDate;
                    qryInfoResult.Response.PtradePromptType = result.Response.PtradePromptType;
                    qryInfoResult.Response.RiskSignFlag = result.Response.RiskSignFlag;
                    qryInfoResult.Response.FundSignFlag = result.Response.FundSignFlag;
                    qryInfoResult.Response.FundSignBusiness = result.Response.FundSignBusiness;
                }
            }
            return qryInfoResult;
        }

        public override async Task<Reply<MarginCollateralFrozeResponse>> SetCollateralFroze(MarginCollateralFrozeRequest request)
        {
            await Task.Delay(1);
            // Returns a new reply with default contents after a short delay; no freeze request is
            // sent.
            return new Reply<MarginCollateralFrozeResponse>();
        }

        public override async Task<Reply<MarginCollateralUnfrozeResponse>> SetCollateralUnfroze(MarginCollateralUnfrozeRequest request)
        {
            await Task.Delay(1);
            // Returns a new reply with default contents after a short delay; no unfreeze request
            // is sent.
            return new Reply<MarginCollateralUnfrozeResponse>();
        }

        public override async Task<int?> GetCrdtAssureEnable(CrdtAssureEnableRequest request, SecuUser secuUser, string secuStockAccount)
        {
            int? enableAmount = null;
            var assureRatioResult = await CrdtAssureEnableQuery(request);
            if (assureRatioResult.HasError)
            {
                // The error is logged and the method returns null rather than throwing.
                LogHelper.LogInfo(assureRatioResult.ErrorInfo, "GetCrdtAssureEnable");
            }
            else
            {
                enableAmount = assureRatioResult.Response.EnableAmount;
                // A negative amount is reported as null. For example, -1 becomes null, while 0 and
                // 200 pass through unchanged.
                enableAmount = enableAmount < 0 ? null : enableAmount;
            }
            return enableAmount;
        }

        public override List<MarginEnSloSecuResponse> GetMarginEnSloSecuInfos(List<MarginEnSloSecuResponse> marginEnSloSecuInfos)
        {
            var slosecInfos = new List<MarginEnSloSecuResponse>();
            // Keeps only entries whose EnableAmount is above zero, in their original order;
            // entries at zero are dropped. The input list is not modified, and a null list throws.
            foreach (var slosec in marginEnSloSecuInfos)
            {
                if(slosec.EnableAmount > 0)
                {
                    slosecInfos.Add(slosec);
                }
            }
            return slosecInfos;
        }

        public override async Task<double?> GetBankTransferFetchBalance(User user)
        {
            // Starts at 0 rather than null, so a user of any type not listed below yields 0.
            var totalBalance = (double?)0;
            if (user is SecuUser secuUser)
            {
                await secuUser.TradeData.QueryCapitalInfo();
                totalBalance = secuUser.TradeData.CapitalInfo.FetchBalance;
            }
            else if (user is CreUser creUser)
            {
                await creUser.TradeData.QueryCapitalInfo();
                totalBalance = creUser.TradeData.CapitalInfo.FetchBalance;
            }
            else if (user is OptionUser optionUser)
            {
                await optionUser.TradeData.QueryAsset();
                // For option users the first asset row's fetch balance is used. An empty Asset
                // list throws.
                totalBalance = optionUser.TradeData.Asset[0].FetchBalance;
            }
            else if (user is FutuUser futuUser)
            {
                await futuUser.TradeData.QueryBalanceInfo();
                // For futures users the first row's withdrawable funds are used, not its total
                // asset. An empty BalanceInfos list throws.
                totalBalance = futuUser.TradeData.BalanceInfos[0].EnableBalance;
            }

            return totalBalance;
        }

        public override double GetExercisePrice(OptionQryPositionResponse positionItem)
        {
            double price = 0;
            // Looks the position's option code up in the cached code dictionary; a code that is
            // not found gives a price of 0.
            if (((OptionUser)user).TradeData.AllOptionCodeDic.TryGetValue(positionItem.OptionCode, out OptionQryOptionCodeResponse optCode))
            {
                price = optCode.ExercisePrice;
            }
            return price;
        }

        public override string GetOptionFundAccount()
        {
            // Always returns an empty string for this account.
            return string.Empty;
        }

        public override string GetOptionFundAccountOpt()
        {
            // Returns the option user's own fund account; the cast throws unless the user is an
            // OptionUser.
            return ((OptionUser)user).FundAccount;
        }

        public override List<IPlugin> GetMulAccountPlugins(Dictionary<string, IPlugin> dics)
        {
            // The dictionary indexer throws KeyNotFoundException if any of these four keys is
            // missing. The plugins are returned in this fixed order.
            return new List<IPlugin>()
            {
                dics["MulAccountTrade"],
                dics["MulAccountOpenedFundTrade"],
                dics["MulAccountSecuptTrade"],
                dics["MulOnlineVoteInfo"],
            };
        }

        /// <summary>
        /// Unlike GetEnableSellAmount, this always uses EnableBuyQuery with no HK routing, sets no
        /// stock account or reduction type, and returns 0 rather than null on error.
        /// </summary>
        public override async Task<int> GetMulAccountEnableSellAmount(InputConfirmRequest request, double entrustPrice)
        {
            int enableSellAmount = 0;
            var enableBuyRequest = new EnableBuyQryRequest(this.user)
            {
                StockCode = request.StockCode,
                ExchangeType = request.ExchangeType,
                EntrustPrice = entrustPrice,
                EntrustProp = request.EntrustProp,
                EntrustBs = '2'
            };
            var result = await EnableBuyQuery(enableBuyRequest);
            if (!result.HasError)
            {
                // Picks the larger of the sell and general amounts, as in GetEnableSellAmount.
                enableSellAmount = result.Response.EnableSellAmount > result.Response.EnableAmount ?
                                        result.Response.EnableSellAmount :
                                        result.Response.EnableAmount;
            }
            return enableSellAmount;
        }

        public override Predicate<object> GetMulAccountOpenFundEntrustQueryFilter()
        {
            // Matches four EntrustProp values. The object must be an EntrustQryResponse, or the
            // `as` cast gives null and the property access throws.
            return (o) => (o as EntrustQryResponse).EntrustProp == "L" ||
                          (o as EntrustQryResponse).EntrustProp == "LFS" ||
                          (o as EntrustQryResponse).EntrustProp == "LFC" ||
                          (o as EntrustQryResponse).EntrustProp == "LFR";
        }

        public override Predicate<object> GetMulAccountOpenFundDealQueryFilter()
        {
            // Accepts "3" in addition to the four values used by the entrust filter above.
            return (o) => (o as DealQryResponse).EntrustProp == "L" ||
                          (o as DealQryResponse).EntrustProp == "3" ||
                          (o as DealQryResponse).EntrustProp == "LFS" ||
                          (o as DealQryResponse).EntrustProp == "LFC" ||
                          (o as DealQryResponse).EntrustProp == "LFR";
        }
    }
}
