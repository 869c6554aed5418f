using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX.Common.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Broker adapter over HSCompany. It works out sellable, redeemable and subscribable amounts,
    /// builds order and trade filters, and handles margin queries. Exchange types "G" and "S" use
    /// the Hong Kong query path.
    /// </summary>
    public class ABOSS5Company : HSCompany
    {
        /// <summary>
        /// Kept so each method can cast it to SecuUser or CreUser. Each cast must match the account
        /// type that method serves.
        /// </summary>
        User user;

        public ABOSS5Company(User user)
            : base(user)
        {
            this.user = user;
        }

        public async override Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            // Keeps the method asynchronous. The lookup itself is the synchronous QueryStockInfo.
            await Task.Delay(1);
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }

        public async override Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            int? enableSellAmount = null;
            if (inputConfirmResult != null)
            {
                //查可用数量
                EnableBuyQryRequest enableBuyQryRequest = new EnableBuyQryRequest(user)
                {
                    StockCode = inputConfirmResult.StockCode,
                    ExchangeType = inputConfirmResult.ExchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustProp = entrustProp,
                    EntrustBs = '2',
                    StockAccount = inputConfirmResult.StockAccount
                };

                Reply<EnableBuyQryResponse> reply;
                // Exchange types "G" and "S" go to the Hong Kong enable-buy query. All others use
                // the shared EnableBuyQuery.
                if (enableBuyQryRequest.ExchangeType == "G" || enableBuyQryRequest.ExchangeType == "S")
                {
                    reply = await (user as SecuUser).Api.QueryHKEnableBuy(enableBuyQryRequest);
                }
                else
                {
                    reply = await EnableBuyQuery(enableBuyQryRequest);
                }
                // On error the result stays null, so callers must handle null as "unknown".
                if (!reply.HasError)
                {
                    // Uses the larger of the two reported amounts. For example, EnableSellAmount
                    // 300 and EnableAmount 500 gives 500. A ties gives the same value either way.
                    enableSellAmount = reply.Response.EnableSellAmount > reply.Response.EnableAmount ? reply.Response.EnableSellAmount : reply.Response.EnableAmount;
                }
            }
            return enableSellAmount;
        }

        public override char GetReverseAmountQueryBs(char entrustBs)
        {
            // Reverse amount queries use the same buy/sell direction as the order.
            return entrustBs;
        }

        public override int GetNewStockSubscribeAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            // Codes starting with 688 or 689 on exchange type "1" are capped by StibEnableQuota.
            // All other codes are capped by EnableAmount.
            if ((newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) && newStockInfo.ExchangeType == "1")
            {
                // Returns the smaller of the HighAmount and the quota. For example,
                // HighAmount 5000 and quota 3500 gives 3500. When they are equal, the quota is
                // returned.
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

        public override int GetNewStockUseableAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            // Uses the same code and exchange split as GetNewStockSubscribeAmount, so the two
            // values refer to the same quota.
            if ((newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) && newStockInfo.ExchangeType == "1")
            {
                return newStockQuotaInfo.StibEnableQuota;
            }
            else
            {
                return newStockQuotaInfo.EnableAmount;
            }
        }

        public async override Task<int?> GetImpawnEnableAmount(InputConfirmResponse inputConfirmResult, EnableBuyQryRequest enableBuyQryRequest)
        {
            int? enableAmount = null;
            Reply<EnableBuyQryResponse> reply = await EnableBuyQuery(enableBuyQryRequest);
            if (!reply.HasError)
            {
                // An EntrustBs of '1' reads the buy amount. Any other value reads the sell amount.
                enableAmount = enableBuyQryRequest.EntrustBs == '1' ? reply.Response.EnableBuyAmount : reply.Response.EnableSellAmount;
            }
            return enableAmount;
        }

        public override string GetETFRedemptionEntrustProp(EntrustMode entrustMode)
        {
            switch (entrustMode)
            {
                case EntrustMode.Subscribe:
                    // Subscribe maps to "P02". Every other mode, including redemption, maps to
                    // "N".
                    return "P02";
                default:
                    return "N";
            }
        }

        public override Predicate<object> GetETFRedemptionEntrustQueryFilter()
        {
            Predicate<object> entrustFilter = o =>
            {
                var tempEntrust = o as EntrustQryResponse;
                // Accepts both ETF properties plus "OFS", "OFC" and "OFR". As a result,
                // money-market orders also appear in this list.
                if (tempEntrust.EntrustProp == "P02" || tempEntrust.EntrustProp == "N" || tempEntrust.EntrustProp == "OFS" || tempEntrust.EntrustProp == "OFC" || tempEntrust.EntrustProp == "OFR")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            };
            return entrustFilter;
        }

        public override Predicate<object> GetETFRedemptionDealQueryFilter()
        {
            Predicate<object> dealFilter = o =>
            {
                var tempDeal = o as DealQryResponse;
                // Must accept the same property set as the ETF order filter, so that orders and
                // trades stay in step.
                if (tempDeal.EntrustProp == "P02" || tempDeal.EntrustProp == "N" || tempDeal.EntrustProp == "OFS" || tempDeal.EntrustProp == "OFC" || tempDeal.EntrustProp == "OFR")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            };
            return dealFilter;
        }

        public override Predicate<object> GetMoneyMarketFundEntrustQueryFilter()
        {
            Predicate<object> entrustFilter = o =>
            {
                var tempEntrust = o as EntrustQryResponse;
                // "OFC" and "OFR" are also accepted by the ETF filters, so these orders appear in
                // both views.
                if (tempEntrust.EntrustProp == "OFC" || tempEntrust.EntrustProp == "OFR" || tempEntrust.EntrustProp == "L")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            };
            return entrustFilter;
        }

        public override Predicate<object> GetMoneyMarketFundDealQueryFilter()
        {
            Predicate<object> dealFilter = o =>
            {
                var tempDeal = o as DealQryResponse;
                if (tempDeal.EntrustProp == "OFC" || tempDeal.EntrustProp == "OFR" || tempDeal.EntrustProp == "L")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            };
            return dealFilter;
        }

        public async override Task<double?> GetSHLOFEnableBalance(EnableBuyQryRequest request)
        {
            double? enableAmount = null;
            Reply<EnableBuyQryResponse> reply = await EnableBuyQuery(request);
            if (!reply.HasError)
            {
                // The buy amount is returned as a double, used here as the available balance.
                enableAmount = reply.Response.EnableBuyAmount;
            }
            return enableAmount;
        }

        public override Predicate<object> GetSHLOFEntrustQueryFilter()
        {
            Predicate<object> entrustFilter = o =>
            {
                var tempEntrust = o as EntrustQryResponse;
                // Accepts the "LF*" properties plus "L". "L" is also accepted by the money-market
                // filters.
                if (tempEntrust.EntrustProp == "LFS" || tempEntrust.EntrustProp == "LFC" || tempEntrust.EntrustProp == "LFR" || tempEntrust.EntrustProp == "LFT" || tempEntrust.EntrustProp == "L")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            };
            return entrustFilter;
        }

        public override Predicate<object> GetSHLOFDealQueryFilter()
        {
            Predicate<object> entrustFilter = o =>
            {
                var tempEntrust = o as DealQryResponse;
                // Must accept the same set as the LOF order filter.
                if (tempEntrust.EntrustProp == "LFS" || tempEntrust.EntrustProp == "LFC" || tempEntrust.EntrustProp == "LFR" || tempEntrust.EntrustProp == "LFT" || tempEntrust.EntrustProp == "L")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            };
            return entrustFilter;
        }

        public async override Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest)
        {
            int? enableAmount = null;
            Reply<EnableBuyQryResponse> reply = await EnableBuyQuery(enableBuyQryRequest);
            if (!reply.HasError)
            {
                enableAmount = reply.Response.EnableSellAmount;
            }
            return enableAmount;
        }

        public override async Task<Reply<InputConfirmResponse>> GetHKStockInfo(string stockCode, string exchangeType, string entrustProp)
        {
            // Builds the reply locally with no server call. The stock type is fixed at "0" and the
            // name comes from the market helper.
            await Task.Delay(1);
            Reply<InputConfirmResponse> reply = new Reply<InputConfirmResponse>();
            reply.Response.StockCode = stockCode;
            reply.Response.ExchangeType = exchangeType;
            reply.Response.StockType = "0";
            reply.Response.StockName = MarketExchangeTypeHelper.GetStockName(stockCode, exchangeType);
            return reply;
        }

        public override int GetHKEntrustAmountInterval(InputConfirmResponse inputConfirm, char entrustBs)
        {
            // Default lot size, used when no quote snapshot has set SharesPerHand.
            int interval = 500;
            string code = inputConfirm.StockCode;
            string market = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(inputConfirm.ExchangeType);
            // Only a callback that runs before GetSnapshot returns changes the result. If the
            // snapshot arrives later or not at all, 500 is returned as the lot size.
            QuoteHelper.GetSnapshot(code, market, qs => { interval = qs.SharesPerHand; }, null);
            return interval;
        }

        public override async Task<Reply> MoneyMarketFundWithdraw(string entrustNo, string stockCode, string exchangeType, string entrustProp)
        {
            SecuprtWithdrawRequest request = new SecuprtWithdrawRequest(this.user)
            {
                EntrustNo = entrustNo,
                EntrustProp = entrustProp,
                ExchangeType = exchangeType
            };
            // The request is sent through SecuUser, so user must be a cash account.
            return await (this.user as SecuUser).Api.SecuprtWithdraw(request);
        }

        public override bool IsSupportNewBond()
        {
            // Support depends only on the configured securities company name.
            if (SettingService.Read<string>("DefaultConfig/SecuritiesCompanyName") == "中信证券")
            {
                return true;
            }
            return false;
        }

        public async override Task<Reply<NewStockQryResponse>> QueryNewBond(NewStockQryRequest request)
        {
            Reply<NewStockQryResponse> reply;
            if (IsSupportNewBond())
            {
                reply = await (user as SecuUser).Api.QueryNewStock(request);
            }
            else
            {
                // When new bonds are not supported, an empty reply is returned instead of
                // querying.
                reply = new Reply<NewStockQryResponse>();
            }
            return reply;
        }

        public async override Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust(Predicate<EntrustQryResponse> entrustFilter, SecuprtEntrustQryRequest secuprtEntrustRequest)
        {
            await Task.Delay(1);
            // Reads the cached order data without refreshing it first.
            return (user as SecuUser).TradeData.GetEntrustInfos(entrustFilter);
        }

        public async override Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal(Predicate<DealQryResponse> dealFilter, SecuprtDealQryRequest secuprtDealRequest)
        {
            await Task.Delay(1);
            // Reads the cached trade data without refreshing it first.
            return (user as SecuUser).TradeData.GetDealInfos(dealFilter);
        }

        public async override Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(Predicate<object> filter, SecuprtEntrustQryRequest secuprtRequest)
        {
            Reply<SecuprtEntrustQryResponse> reply = new Reply<SecuprtEntrustQryResponse>();
            // Refreshes order data before reading it, so the filter sees current orders.
            await (user as SecuUser).TradeData.QueryEntrustInfo();
            // The filter must actually be a Predicate<EntrustQryResponse>. Under the as cast, any
            // other delegate type becomes null before it reaches GetEntrustInfos.
            var entrustInfos = (user as SecuUser).TradeData.GetEntrustInfos(filter);
            for (int i = 0; i < entrustInfos.Count; i++)
            {
                SecuprtEntrustQryResponse secuprtEntrust = new SecuprtEntrustQryResponse()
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
                reply.Result.Add(secuprtEntrust);
            }
            return reply;
        }

        public async override Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(Predicate<object> filter, SecuprtDealQryRequest secuprtRequest)
        {
            Reply<SecuprtDealQryResponse> reply = new Reply<SecuprtDealQryResponse>();
            // Refreshes trade data first. The filter must be a Predicate<DealQryResponse> for the
            // same cast reason.
            await (user as SecuUser).TradeData.QueryDealInfo();
            var dealInfos = (user as SecuUser).TradeData.GetDealInfos(filter);
            for (int i = 0; i < dealInfos.Count; i++)
            {
                SecuprtDealQryResponse secuprtDeal = new SecuprtDealQryResponse()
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
                reply.Result.Add(secuprtDeal);
            }
            return reply;
        }

        public async override Task<Reply<MarginCollateralFrozeResponse>> SetCollateralFroze(MarginCollateralFrozeRequest request)
        {
            await Task.Delay(1);
            // Returns an empty reply without calling the server.
            return new Reply<MarginCollateralFrozeResponse>();
        }

        public async override Task<Reply<MarginCollateralUnfrozeResponse>> SetCollateralUnfroze(MarginCollateralUnfrozeRequest request)
        {
            await Task.Delay(1);
            // Returns an empty reply without calling the server.
            return new Reply<MarginCollateralUnfrozeResponse>();
        }

        public async override Task<int?> GetMarginEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, char entrustType)
        {
            int? enableSellAmount = null;
            if (inputConfirmResult != null)
            {
                //查可用数量
                SecuMaxBuyQryRequest request = new SecuMaxBuyQryRequest(user)
                {
                    StockCode = inputConfirmResult.StockCode,
                    ExchangeType = inputConfirmResult.ExchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustBs = '2',
                    EntrustType = entrustType
                };
                // The margin query takes its asset property from the user and a fixed entrust
                // property of "0". The request is sent through CreUser, so user must be a credit
                // account.
                request.AssetProp = user.AssetProp;
                request.EntrustProp = "0";
                Reply<EnableBuyQryResponse> enableBuyReply = await(user as CreUser).Api.QuerySecuMaxBuy(request);
                if (!enableBuyReply.HasError)
                {
                    enableSellAmount = enableBuyReply.Response.EnableSellAmount > enableBuyReply.Response.EnableAmount ? enableBuyReply.Response.EnableSellAmount : enableBuyReply.Response.EnableAmount;
                }
                else
                {
                    // Unlike the cash-account path, a failed margin query shows an error dialog
                    // before returning null.
                    MessageBox.Error(enableBuyReply.ErrorInfo, "错误");
                }
            }
            return enableSellAmount;
        }

        public async override Task<int?> GetCrdtAssureEnable(CrdtAssureEnableRequest request, SecuUser secuUser, string secuStockAccount)
        {
            int? enableAmount = null;
            request.UserToken = secuUser.UserToken;
            request.StockAccount = secuStockAccount;
            Reply<CrdtAssureEnableResponse> reply = await CrdtAssureEnableQuery(request);
            if (reply.HasError)
            {
                // Failures are only logged here. No dialog is shown and the caller gets null.
                LogHelper.LogInfo(reply.ErrorInfo, "GetCrdtAssureEnable");
            }
            else
            {
                enableAmount = reply.Response.EnableAmount;
                // A negative amount from the server is reported as null, the same as a failed
                // query.
                enableAmount = enableAmount < 0 ? null : enableAmount;
            }
            return enableAmount;
        }

        public async override Task<List<SecuprtEntrustQryResponse>> GetMarginAHStockEntrustInfos(Predicate<object> filter, string enEntrustProp)
        {
            List<SecuprtEntrustQryResponse> entrustInfos = new List<SecuprtEntrustQryResponse>();
            // Refreshes credit-account orders. The filter must be a
            // Predicate<MarginEntrustQryResponse>.
            await (user as CreUser).TradeData.QueryEntrustInfo();
            (user as CreUser).TradeData.GetEntrustInfos(filter).ForEach(e =>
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

        public async override Task<List<SecuprtDealQryResponse>> GetMarginAHStockDealInfos(Predicate<object> filter)
        {
            List<SecuprtDealQryResponse> dealInfos = new List<SecuprtDealQryResponse>();
            // Refreshes credit-account trades. The filter must be a
            // Predicate<MarginDealQryResponse>.
            await (user as CreUser).TradeData.QueryDealInfo();
            (user as CreUser).TradeData.GetDealInfos(filter).ForEach(d =>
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

        public override string GetCollateraTranserUserToken(SecuUser secuUser, CreUser creUser)
        {
            // The transfer always uses the credit account's token.
            return creUser.UserToken;
        }

        public override string GetCompactApplyIdStr(ObservableCollection<MarginCompactQryResponse> beltInfos, MarginCompactQryResponse beltInfo)
        {
            string compactApplyIds = string.Empty;
            // Returns an empty string when no contract is selected or the user declines. Only one
            // contract id is ever returned.
            if (beltInfo == null)
            {
                MessageBox.Info("请选择需要进行展期提交的合约", "提示");
            }
            else if (MessageBox.Confirm("确定要提交所选合约的展期申请吗？", "合约展期提示") == MessageBoxResult.Yes)
            {
                compactApplyIds = beltInfo.CompactId;
            }
            return compactApplyIds;
        }

        public override async Task<int> GetETFRedeemAmount(string etfCode, string etfExchangeType)
        {
            // Returns 0 rather than null on error, so a failure reads as "nothing redeemable".
            int etfRedeemAmount = 0;
            EnableBuyQryRequest enableBuyQryRequest = new EnableBuyQryRequest(user)
            {
                StockCode = etfCode,
                ExchangeType = etfExchangeType,
                EntrustPrice = 1,
                EntrustProp = "N",
                EntrustBs = '2'
            };
            Reply<EnableBuyQryResponse> enableBuyReply = await EnableBuyQuery(enableBuyQryRequest);
            if (!enableBuyReply.HasError)
            {
                etfRedeemAmount = enableBuyReply.Response.EnableSellAmount;
            }
            return etfRedeemAmount;
        }

        public override async Task<List<MarginEnSloSecuResponse>> GetMarginEnSloSecuCashGroupInfos(List<MarginEnSloSecuResponse> marginEnSloSecuInfos)
        {
            List<MarginEnSloSecuResponse> enSloSecuCashGroupInfos = new List<MarginEnSloSecuResponse>();
            // Queries with CashGroupProp '2'. The server result replaces the list. On error an
            // empty list is returned.
            MarginEnSloSecuRequest request = new MarginEnSloSecuRequest(user)
            {
                CashGroupProp = '2'
            };

            Reply<MarginEnSloSecuResponse> reply = await (user as CreUser).Api.QueryMarginEnSloSecu(request);
            if (!reply.HasError)
            {
                enSloSecuCashGroupInfos = new List<MarginEnSloSecuResponse>(reply.Result);
            }
            return enSloSecuCashGroupInfos;
        }

        public override List<IPlugin> GetMulAccountPlugins(Dictionary<string, IPlugin> dics)
        {
            // All five keys must be present in dics, otherwise the indexer throws
            // KeyNotFoundException.
            List<IPlugin> plugins = new List<IPlugin>()
            {
                dics["MulAccountTrade"],
                dics["MulAccountNewShare"],
                dics["MulAccountOpenedFundTrade"],
                dics["MulAccountSecuptTrade"],
                dics["MulAccountHKTradeViewModel"]
            };
            return plugins;
        }

        public async override Task<int> GetMulAccountEnableSellAmount(InputConfirmRequest request, double entrustPrice)
        {
            // Returns 0 on error. The success value is the larger of the sell and enable amounts,
            // as in GetEnableSellAmount.
            int enableAmount = 0;
            EnableBuyQryRequest enableBuyQryRequest = new EnableBuyQryRequest(user)
            {
                StockCode = request.StockCode,
                ExchangeType = request.ExchangeType,
                EntrustPrice = entrustPrice,
                EntrustProp = request.EntrustProp,
                EntrustBs = '2'
            };
            Reply<EnableBuyQryResponse> enableBuyReply = await EnableBuyQuery(enableBuyQryRequest);
            if (!enableBuyReply.HasError)
            {
                enableAmount = enableBuyReply.Response.EnableSellAmount > enableBuyReply.Response.EnableAmount ? enableBuyReply.Response.EnableSellAmount : enableBuyReply.Response.EnableAmount;
            }
            return enableAmount;
        }
    }
}
