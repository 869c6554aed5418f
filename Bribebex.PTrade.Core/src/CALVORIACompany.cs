/*
 * Adapts a base broker company class to one broker's trading back end, covering securities,
 * margin-credit and option accounts. Most methods build a request from the held user, send it
 * through the base query helpers or the user's Api, and then reshape the reply. Some methods map
 * cached entrust or deal records into other response types. The user is cast to SecuUser, CreUser
 * or OptionUser depending on the method, so a method only works when the held user is of the type
 * that method casts to. Several methods fill stock names from quote snapshots. Others return fixed
 * entrust-property codes and filters.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using QUABERIX.Common.Models;
using Bribebex.WPF.Core;
using System;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Overrides HSCompany behaviour for one broker, keeping its own reference to the user so each
    /// override can cast it to the account type it needs.
    /// </summary>
    public class CALVORIACompany : HSCompany
    {
        /// <summary>
        /// Holds the same user passed to the base constructor; methods cast it to SecuUser, CreUser
        /// or OptionUser, and the cast fails if the runtime type differs.
        /// </summary>
        User user;

        public CALVORIACompany(User user)
            : base(user)
        {
            this.user = user;
        }

        /// <summary>
        /// 金证科贷添加了获取退市标识的逻辑
        /// </summary>
        public override async Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            // The base stock lookup supplies the main InputConfirmResponse; the delisting call
            // below only adds to it, so a base error is returned without trying the second call.
            var baseReply = QueryStockInfo(request.StockCode, request.ExchangeType);
            if (!baseReply.HasError)
            {
                //添加退市处理
                var delistReply = await CheckStockCode(request);
                // If the delisting check fails, the base reply is still returned, with its
                // delisting fields left as the base lookup set them.
                if(!delistReply.HasError)
                {
                    baseReply.Response.DelistFlag = delistReply.Response.DelistFlag;
                    baseReply.Response.DelistDate = delistReply.Response.DelistDate;
                    baseReply.Response.PtradePromptType = delistReply.Response.PtradePromptType;
                }               
            }
            return baseReply;
        }

        /// <summary>
        /// 金证获取可卖数量（担保品可卖与交易可卖取最大）
        /// </summary>
        public override async Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            // Stays null when no confirm result is given or the query fails, so callers can tell
            // "unknown" from a real zero.
            int? enableSellAmount = null;
            if (inputConfirmResult != null)
            {
                // EntrustBs '2' marks this as a sell-side quantity query sent through the
                // buy-enable request type.
                var enableSellAmountRequest = new EnableBuyQryRequest(user)
                {
                    StockCode = inputConfirmResult.StockCode,
                    ExchangeType = inputConfirmResult.ExchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustProp = entrustProp,
                    EntrustBs = '2',
                    StockAccount = inputConfirmResult.StockAccount
                };

                Reply<EnableBuyQryResponse> reply;

                // Exchange types "G" and "S" go to the user's Api HK enable-buy query; every other
                // exchange type uses the base EnableBuyQuery.
                if (enableSellAmountRequest.ExchangeType == "G" ||
                    enableSellAmountRequest.ExchangeType == "S")
                {
                    reply = await ((SecuUser)user).Api.QueryHKEnableBuy(enableSellAmountRequest);
                }
                else
                {
                    reply = await EnableBuyQuery(enableSellAmountRequest);
                }

                if (!reply.HasError)
                {
                    // Takes the larger of the two sell quantities the reply carries. For example,
                    // EnableSellAmount 300 and EnableAmount 500 give 500; when they are equal,
                    // EnableAmount is returned.
                    enableSellAmount = reply.Response.EnableSellAmount > reply.Response.EnableAmount ? reply.Response.EnableSellAmount : reply.Response.EnableAmount;
                }
            }
            return enableSellAmount;
        }

        public override string GetETFRedemptionEntrustProp(EntrustMode entrustMode)
        {
            // Subscribe maps to "P02"; every other mode, including redemption, maps to "N". These
            // are two of the codes the ETF filters below accept.
            return entrustMode == EntrustMode.Subscribe ? "P02" : "N";
        }

        public override Predicate<object> GetETFRedemptionEntrustQueryFilter()
        {
            return o =>
            {
                // Expects each item to be an EntrustQryResponse. It keeps records whose
                // EntrustProp is one of the ETF codes "P02" or "N", or one of "OFS", "OFC" or
                // "OFR".
                var entrustInfo = o as EntrustQryResponse;
                return entrustInfo.EntrustProp == "P02" || entrustInfo.EntrustProp == "N" ||
                       entrustInfo.EntrustProp == "OFS" || entrustInfo.EntrustProp == "OFC" ||
                       entrustInfo.EntrustProp == "OFR";
            };
        }

        public override Predicate<object> GetETFRedemptionDealQueryFilter()
        {
            return o =>
            {
                // Applies the same five EntrustProp codes as the entrust filter above, here to
                // DealQryResponse items.
                var dealInfo = o as DealQryResponse;
                return dealInfo.EntrustProp == "P02" || dealInfo.EntrustProp == "N" ||
                       dealInfo.EntrustProp == "OFS" || dealInfo.EntrustProp == "OFC" ||
                       dealInfo.EntrustProp == "OFR";
            };
        }

        public override async Task<double?> GetSHLOFEnableBalance(EnableBuyQryRequest request)
        {
            double? enableAmount = null;
            // The LOF balance is read from EnableBuyAmount and widened to double. On error the
            // result stays null.
            var reply = await EnableBuyQuery(request);
            if (!reply.HasError)
                enableAmount = reply.Response.EnableBuyAmount;
            return enableAmount;
        }

        public override async Task<List<FundSplitMergeEntrustInfo>> GetAHFundEntrustInfos(Predicate<object> filter)
        {
            List<FundSplitMergeEntrustInfo> entrustInfos = new List<FundSplitMergeEntrustInfo>();
            // Refreshes the user's cached entrust list before the filter reads it, so the result
            // reflects the latest query rather than stale data.
            await ((SecuUser)user).TradeData.QueryEntrustInfo();
            ((SecuUser)user).TradeData.GetEntrustInfos(filter).ForEach(e =>
            {
                // Copies each filtered entrust into a FundSplitMergeEntrustInfo, with InfoType
                // always fixed at 0.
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

        public override async Task<Reply<InputConfirmResponse>> GetHKStockInfo(string stockCode, string exchangeType, string entrustProp)
        {
            // Completes no real query. It returns a locally built reply with a fixed StockType of
            // "0" and a name looked up from the code and exchange type.
            await Task.Delay(1);
            // The nested Response initializer sets properties on the Response object the Reply
            // already holds instead of assigning a new object.
            return new Reply<InputConfirmResponse>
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
            // Uses 500 as the lot size unless the snapshot callback replaces it before the method
            // returns.
            int interval = 500;
            var prodCode = inputConfirm.StockCode;
            var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(inputConfirm.ExchangeType);
            // The callback overwrites interval with the snapshot's SharesPerHand. The returned
            // value reflects it only if the callback has run by the time the return line executes.
            QuoteHelper.GetSnapshot(prodCode, marketCode, (snapshot) =>
            {
                interval = snapshot.SharesPerHand;
                return;
            }, null);
            return interval;
        }

        public override async Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust(Predicate<EntrustQryResponse> entrustFilter, SecuprtEntrustQryRequest secuprtEntrustRequest)
        {
            // Reads the entrust list already cached in TradeData without refreshing it. The delay
            // only gives the method an awaited step.
            await Task.Delay(1);
            return ((SecuUser)user).TradeData.GetEntrustInfos(entrustFilter);
        }
        public override async Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal(Predicate<DealQryResponse> dealFilter, SecuprtDealQryRequest secuprtDealRequest)
        {
            // Like the entrust variant, this reads cached deals without issuing a new deal query.
            await Task.Delay(1);
            return ((SecuUser)user).TradeData.GetDealInfos(dealFilter);
        }

        public override async Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(Predicate<object> filter, SecuprtEntrustQryRequest secuprtRequest)
        {
            var reply = new Reply<SecuprtEntrustQryResponse>();
            // Refreshes cached entrusts first, so the filter sees current records.
            await ((SecuUser)user).TradeData.QueryEntrustInfo();
            var list = ((SecuUser)user).TradeData.GetEntrustInfos(filter);
            // Each filtered entrust becomes one SecuprtEntrustQryResponse in reply.Result, in the
            // same order. An empty list yields an empty Result, and reply.Response is left as
            // constructed.
            for (int i = 0; i < list.Count; i++)
            {
                
                var secuprtEntrust = new SecuprtEntrustQryResponse();
                secuprtEntrust.InitDate = list[i].InitDate;
                secuprtEntrust.FundAccount = list[i].FundAccount;
                secuprtEntrust.StockAccount = list[i].StockAccount;
                secuprtEntrust.EntrustNo = list[i].EntrustNo;
                secuprtEntrust.EntrustTime = list[i].EntrustTime;
                secuprtEntrust.EntrustStatus = list[i].EntrustStatus;
                secuprtEntrust.BusinessAmount = list[i].BusinessAmount;
                secuprtEntrust.BusinessPrice =  list[i].BusinessPrice;
                secuprtEntrust.EntrustPrice = list[i].EntrustPrice;
                secuprtEntrust.EntrustProp =  list[i].EntrustProp;
                secuprtEntrust.StockCode =  list[i].StockCode;
                secuprtEntrust.StockName =  list[i].StockName;
                secuprtEntrust.ExchangeType =   list[i].ExchangeType;
                secuprtEntrust.BusinessBalance = list[i].BusinessBalance;
                secuprtEntrust.CancelInfo =  list[i].CancelInfo;
                secuprtEntrust.EntrustType = list[i].EntrustType;
                secuprtEntrust.EntrustBS = list[i].EntrustBS;
                secuprtEntrust.EntrustAmount = list[i].EntrustAmount;
                secuprtEntrust.WithdrawAmount = list[i].WithdrawAmount;
                secuprtEntrust.AccountCode = list[i].AccountCode;
                secuprtEntrust.AssetProp = list[i].AssetProp;
                reply.Result.Add(secuprtEntrust);
            }
            
            return reply;
        }
        public override async Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(Predicate<object> filter, SecuprtDealQryRequest secuprtRequest)
        {
            var reply = new Reply<SecuprtDealQryResponse>();
            // Refreshes the cached deals before filtering, in the same way QuerySecuprtEntrust
            // refreshes entrusts.
            await ((SecuUser)user).TradeData.QueryDealInfo();
            var list = ((SecuUser)user).TradeData.GetDealInfos(filter);
            for (int i = 0; i < list.Count; i++)
            {
                // Copies deal fields one-to-one into SecuprtDealQryResponse and appends each one
                // to reply.Result.
                var secuprtDeal = new SecuprtDealQryResponse();
                secuprtDeal.InitDate = list[i].InitDate;
                secuprtDeal.EntrustNo = list[i].EntrustNo;
                secuprtDeal.BusinessId =  list[i].BusinessId;
                secuprtDeal.StockCode = list[i].StockCode;
                secuprtDeal.StockName = list[i].StockName;
                secuprtDeal.EntrustBS =  list[i].EntrustBS;
                secuprtDeal.FundAccount = list[i].FundAccount;
                secuprtDeal.StockAccount =  list[i].StockAccount;
                secuprtDeal.BusinessPrice =  list[i].BusinessPrice;
                secuprtDeal.BusinessAmount = list[i].BusinessAmount;
                secuprtDeal.BusinessBalance =   list[i].BusinessBalance;
                secuprtDeal.BusinessTime =  list[i].BusinessTime;
                secuprtDeal.ExchangeType =   list[i].ExchangeType;
                secuprtDeal.RealStatus =   list[i].RealStatus;
                secuprtDeal.RealType =  list[i].RealType;
                secuprtDeal.EntrustProp =  list[i].EntrustProp;
                secuprtDeal.EntrustType =  list[i].EntrustType;
                secuprtDeal.AccountCode = list[i].AccountCode;
                reply.Result.Add(secuprtDeal);
            }
            return reply;
        }

        /// <summary>
        /// 金证获取融资融券标的信息
        /// </summary>
        public override async Task<Reply<InputConfirmResponse>> GetMarglorneVexInfo(SecuCodeEnterRequest request)
        {
            // Follows the same two-step pattern as GetStockInfo. The base stock lookup comes
            // first, and delisting fields are merged in only when both calls succeed.
            var baseReply = QueryStockInfo(request.StockCode, request.ExchangeType);
            if (!baseReply.HasError)
            {
                // This local shadows the field. The InputConfirm request is built for and sent
                // through the global SecuUser obtained from IoC, not the instance's user.
                var user = ((Global)IoC.Get<IGlobal>()).SecuUser;
                var inputConfirmRequest = new InputConfirmRequest(user)
                {
                    ExchangeType = request.ExchangeType,
                    StockCode = request.StockCode,
                    EntrustProp = request.EntrustProp
                };

                // Calls InputConfirm directly rather than the CheckStockCode path used by
                // GetStockInfo. Only DelistFlag, DelistDate and PtradePromptType are taken from
                // its reply.
                var delistReply = await user.Api.InputConfirm(inputConfirmRequest);
                if (!delistReply.HasError)
                {
                    baseReply.Response.DelistFlag = delistReply.Response.DelistFlag;
                    baseReply.Response.DelistDate = delistReply.Response.DelistDate;
                    baseReply.Response.PtradePromptType = delistReply.Response.PtradePromptType;
                }
            }
            return baseReply;
        }

        /// <summary>
        /// 金证没有担保
        /// </summary>
        public override async Task<Reply<MarginCollateralFrozeResponse>> SetCollateralFroze(MarginCollateralFrozeRequest request)
        {
            // Performs no freeze. It returns an empty reply after a one-millisecond await, so
            // callers see no error.
            await Task.Delay(1);
            return new Reply<MarginCollateralFrozeResponse>();
        }

        /// <summary>
        /// 金证没有担保
        /// </summary>
        public override async Task<Reply<MarginCollateralUnfrozeResponse>> SetCollateralUnfroze(MarginCollateralUnfrozeRequest request)
        {
            // Performs no unfreeze, mirroring SetCollateralFroze with an empty reply.
            await Task.Delay(1);
            return new Reply<MarginCollateralUnfrozeResponse>();
        }

        /// <summary>
        /// 金证接口不能传账号（单账户，多账号只传账号返回多个账号资金）
        /// </summary>
        public override async Task<Reply<CreditAssetQryResponse>> GetCreditAssetInfos(string accountcode)
        {
            // Sets MoneyType "0" and no account. The query returns a single asset record for the
            // user.
            var request = new CreditAssetQryRequest(user)
            {
                MoneyType = "0"
            };
            // The CreUser cast means this override works only when the held user is a credit user.
            var reply = await ((CreUser)user).Api.QueryCALVORIACreditAsset(request);       //多账户需要获取指定的fundAccount
            if (!reply.HasError)
            {
                // Copies the single Response into Result, so callers that read the list get
                // exactly one record on success and none on error.
                reply.Result.Add(reply.Response);
            };
            return reply;
        }

        /// <summary>
        /// 金证接口中，需要获取标的名称（中文），查行情需要账户转换（01-sh,02-s1,03-sz）
        /// </summary>
        public override async Task<List<MarginCompactQryResponse>> GetMarginCompactInfos(List<MarginCompactQryResponse> beltInfos)
        {
           // Collects quote codes only for items whose exchange type converts to a different
           // market code. Items whose code comes back unchanged are not looked up.
           var codeList = new List<QuoteCode>();
            foreach (var item in beltInfos)
            {
                var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType);
                if(marketCode!=item.ExchangeType)
                {
                    var code = new QuoteCode
                    {
                        ProdCode = item.StockCode,
                        MarketCode = marketCode
                    };
                    codeList.Add(code);
                }
            }
            // Keys snapshots by ProdCode alone, so the first snapshot for a code wins and later
            // duplicates are skipped instead of throwing on Add.
            var snapshotDictionary = new Dictionary<string, QuoteSnapshot>();
            QuoteHelper.GetSnapshotList(codeList, (snapshotList) =>
            {
                foreach (var snapshot in snapshotList)
                {
                    if(!snapshotDictionary.ContainsKey(snapshot.ProdCode))
                    {
                        snapshotDictionary.Add(snapshot.ProdCode, snapshot);
                    }
                }
            }, null);
            // Overwrites StockName only for items whose StockCode has a snapshot in the dictionary
            // by the time this loop runs. Other names are left as they were.
            foreach (var item in beltInfos)
            {
                if(snapshotDictionary.ContainsKey(item.StockCode))
                {
                    item.StockName = snapshotDictionary[item.StockCode].Name;
                }
            }

            // The list passed in is modified in place and returned as the same instance.
            await Task.Delay(1);
            return beltInfos;
        }

        /// <summary>
        /// 可担保买入查询
        /// </summary>
        public override async Task<int?> GetCrdtAssureEnable(CrdtAssureEnableRequest request, SecuUser secuUser, string secuStockAccount)
        {
            int? enableAmount = null;
            var reply = await CrdtAssureEnableQuery(request);
            // On error the message is logged under this method's name and the result stays null.
            if (reply.HasError)
            {
                LogHelper.LogInfo(reply.ErrorInfo, nameof(GetCrdtAssureEnable));
            }
            else
            {
                enableAmount = reply.Response.EnableAmount;
                // A negative quantity from the reply is also reported as null. For example, -5
                // becomes null, while 0 is returned as 0.
                if (enableAmount < 0)
                    enableAmount = null;
            }
            return enableAmount;
        }

        public override async Task<List<SecuprtEntrustQryResponse>> GetMarginAHStockEntrustInfos(Predicate<object> filter, string enEntrustProp)
        {
            var entrustInfos = new List<SecuprtEntrustQryResponse>();
            // Refreshes the credit user's cached entrusts before filtering. The CreUser cast
            // requires a credit user.
            await ((CreUser)user).TradeData.QueryEntrustInfo();
            ((CreUser)user).TradeData.GetEntrustInfos(filter).ForEach(e =>
            {
                // Copies only the listed entrust fields; other fields of the new response keep
                // their defaults.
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

        public override async Task<List<SecuprtDealQryResponse>> GetMarginAHStockDealInfos(Predicate<object> filter)
        {
            var dealInfos = new List<SecuprtDealQryResponse>();
            // Refreshes the credit user's cached deals, then maps each filtered deal into a
            // SecuprtDealQryResponse.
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

        public override List<IPlugin> GetMulAccountPlugins(Dictionary<string, IPlugin> dics)
        {
            // Both keys must exist in the dictionary, because its indexer throws
            // KeyNotFoundException for a missing key. The list always has the trade plugin first
            // and the fund plugin second.
            return new List<IPlugin>
            {
                dics["MulAccountTrade"],      //多账户交易
                dics["MulAccountOpenedFundTrade"]                       //多账户基金申赎
            };
        }

        public override async Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest)
        {
            int? enableAmount = null;
            // The redeemable fund quantity is taken from EnableSellAmount alone. On error the
            // result stays null.
            var reply = await EnableBuyQuery(enableBuyQryRequest);
            if (!reply.HasError)
                enableAmount = reply.Response.EnableSellAmount;
            return enableAmount;
        }

        public override Predicate<object> GetMulAccountOpenFundEntrustQueryFilter()
        {
            return o =>
            {
                // Keeps entrusts whose EntrustProp is "L", "LFS", "LFC" or "LFR".
                var entrustInfo = o as EntrustQryResponse;
                return entrustInfo.EntrustProp == "L" ||
                       entrustInfo.EntrustProp == "LFS" ||
                       entrustInfo.EntrustProp == "LFC" ||
                       entrustInfo.EntrustProp == "LFR";
            };
        }

        public override Predicate<object> GetMulAccountOpenFundDealQueryFilter()
        {
            return o =>
            {
                // Accepts the same codes as the entrust filter, plus "3", which is matched only
                // for deals.
                var entrustInfo = o as DealQryResponse;
                return entrustInfo.EntrustProp == "L" ||
                       entrustInfo.EntrustProp == "3" ||
                       entrustInfo.EntrustProp == "LFS" ||
                       entrustInfo.EntrustProp == "LFC" ||
                       entrustInfo.EntrustProp == "LFR";
            };
        }

        public override async Task<int> GetMulAccountEnableSellAmount(InputConfirmRequest request, double entrustPrice)
        {
            // Starts at 0, not null, so a failed query reads as zero sellable shares.
            int enableAmount = 0;
            var enableBuyRequest = new EnableBuyQryRequest(user)
            {
                StockCode = request.StockCode,
                ExchangeType = request.ExchangeType,
                EntrustPrice = entrustPrice,
                EntrustProp = request.EntrustProp,
                EntrustBs = '2'
            };

            var reply = await EnableBuyQuery(enableBuyRequest);
            if (!reply.HasError)
            {
                // Takes the same maximum as GetEnableSellAmount. Here the request carries no stock
                // account and always goes through EnableBuyQuery, with no special case for "G" or
                // "S".
                enableAmount = reply.Response.EnableSellAmount > reply.Response.EnableAmount ? reply.Response.EnableSellAmount : reply.Response.EnableAmount;
            }

            return enableAmount;
        }

        public override bool GetIsSupportRepayBelt(string repayBeltMode)
        {
            // Only "RepayBySellStock" and "RepayByCash" are supported; any other mode string,
            // including null, returns false.
            switch (repayBeltMode)
            {
                case "RepayBySellStock":
                case "RepayByCash":
                    return true;
                default:
                    return false;
            }
        }

        public override async Task<int?> GetImpawnEnableAmount(InputConfirmResponse inputConfirmResult, EnableBuyQryRequest enableBuyQryRequest)
        {
            int? enableAmount = null;
            var enableBuyQryReply = await EnableBuyQuery(enableBuyQryRequest);

            if (!enableBuyQryReply.HasError)
            {
                // EntrustBs '1' selects EnableBuyAmount; any other direction, such as '2', selects
                // EnableSellAmount.
                enableAmount = enableBuyQryRequest.EntrustBs=='1' ? enableBuyQryReply.Response.EnableBuyAmount : enableBuyQryReply.Response.EnableSellAmount;
            }
            return enableAmount;
        }

        public override char GetReverseAmountQueryBs(char entrustBs)
        {
            // Returns the direction unchanged, so the quantity query uses the same buy/sell side
            // as the order.
            return entrustBs;
        }

        public override string GetCollateraTranserUserToken(SecuUser secuUser,CreUser creUser)
        {
            // Takes the token from the credit user; the securities user passed in is not read.
            return creUser.UserToken;
        }

        public override List<MarginEnSloSecuResponse> GetMarginEnSloSecuInfos(List<MarginEnSloSecuResponse> marginEnSloSecuInfos)
        {
            var marginEnSloSecus = new List<MarginEnSloSecuResponse>();
            foreach (var item in marginEnSloSecuInfos)
            {
                // Keeps only items with a positive EnableAmount, so zero or negative quantities
                // are dropped. The result is a new list and the input is not modified.
                if(item.EnableAmount>0)
                {
                    marginEnSloSecus.Add(item);
                }
            }
            return marginEnSloSecus;
        }

        public override List<MarginCompactApplyQryResponse> GetMarginApplyContractInfos(List<MarginCompactApplyQryResponse> applyContractInfos)
        {
            var codeList = new List<QuoteCode>();
            foreach (var item in applyContractInfos)
            {
                var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType);
                // Uses the same snapshot-based name fill as GetMarginCompactInfos, but runs
                // synchronously with no trailing await.
                if (marketCode != item.ExchangeType)
                {
                    var code = new QuoteCode
                    {
                        ProdCode = item.StockCode,
                        MarketCode = marketCode
                    };
                    codeList.Add(code);
                }
            }
            var snapshotDictionary = new Dictionary<string, QuoteSnapshot>();
            // The first snapshot for each ProdCode is kept, and names are set in place on the
            // input items.
            QuoteHelper.GetSnapshotList(codeList, (snapshotList) =>
            {
                foreach (var snapshot in snapshotList)
                {
                    if (!snapshotDictionary.ContainsKey(snapshot.ProdCode))
                    {
                        snapshotDictionary.Add(snapshot.ProdCode, snapshot);
                    }
                }
            }, null);
            foreach (var item in applyContractInfos)
            {
                if (snapshotDictionary.ContainsKey(item.StockCode))
                {
                    item.StockName = snapshotDictionary[item.StockCode].Name;
                }
            }
            return applyContractInfos;
        }

        public override async Task<Reply> MoneyMarketFundWithdraw(string entrustNo, string stockCode, string exchangeType, string entrustProp)
        {
            // The withdraw request carries the entrust number, property and exchange type, and is
            // sent through the SecuUser Api.
            SecuprtWithdrawRequest request = new SecuprtWithdrawRequest(user)
            {
                EntrustNo = entrustNo,
                EntrustProp = entrustProp,
                ExchangeType = exchangeType
            };
            return await ((SecuUser)user).Api.SecuprtWithdraw(request);
        }

        /// <summary>
        /// Adds nothing, so the plugin collection passed in stays as it was.
        /// </summary>
        public override void GetMajorShareholderReductionPlugins(ObservableCollection<IQueryPlugin> plugins)
        {
           
        }

        public override async Task<int> GetETFRedeemAmount(string etfCode, string etfExchangeType)
        {
            int etfRedeemAmount = 0;
            // Queries with price 1, property "N" and direction '2' to read how many ETF units can
            // be redeemed.
            var enableEtfBuyRequest = new EnableBuyQryRequest(user)
            {
                StockCode = etfCode,
                ExchangeType = etfExchangeType,
                EntrustPrice = 1,
                EntrustProp = "N",
                EntrustBs = '2'
            };

            var reply = await EnableBuyQuery(enableEtfBuyRequest);
            if (!reply.HasError)
            {
                // Uses EnableSellAmount; a failed query leaves the result at 0.
                etfRedeemAmount = reply.Response.EnableSellAmount;
            }

            return etfRedeemAmount;
        }

        public override double GetExercisePrice(OptionQryPositionResponse positionItem)
        {
            // Falls back to 0.0 when the option code is not in the user's AllOptionCodeDic.
            var exercisePrice = 0.0;
            //期权持仓信息不包括行权价，需要从期权代码信息中获取对应行权的价格信息.
            if (((OptionUser)user).TradeData.AllOptionCodeDic.TryGetValue(positionItem.OptionCode,
                out OptionQryOptionCodeResponse optionCodeInfo))
            {
                exercisePrice = optionCodeInfo.ExercisePrice;
            }

            return exercisePrice;
        }

        public override string GetOptionFundAccount()
        {
            // Returns an empty account string, while GetOptionFundAccountOpt below returns the
            // option user's FundAccount.
            return string.Empty;
        }

        public override string GetOptionFundAccountOpt()
        {
            // Requires the held user to be an OptionUser for the cast to succeed.
            return ((OptionUser)user).FundAccount;
        }
    }
}
