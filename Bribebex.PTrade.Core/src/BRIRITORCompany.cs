using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Threading.Tasks;
using System;
using System.Collections.Concurrent;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 旧版项目公司
    /// </summary>
    public class BRIRITORCompany : HSCompany
    {
        User user;

        public BRIRITORCompany(User user)
            : base(user)
        {
            this.user = user;
        }


        /// <summary>
        /// 获取沪、深市场正常交易状态证券信息
        /// </summary>
        /// <returns></returns>
        public override async Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            // The one-millisecond delay only gives the otherwise synchronous QueryStockInfo an
            // awaitable shape.
            await Task.Delay(1);
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }


        /// <summary>
        /// 获取可卖数量
        /// </summary>
        /// <returns></returns>
        public override async Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            int? enableSellAmount = null;
            if (inputConfirmResult != null)
            {
                // EntrustBs '2' asks the enable query for the sell side even though the request
                // type is the buy-query request.
                EnableBuyQryRequest enableBuyQryRequest = new EnableBuyQryRequest(user)
                {
                    StockCode = inputConfirmResult.StockCode,
                    ExchangeType = inputConfirmResult.ExchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustProp = entrustProp,
                    EntrustBs = '2',
                    StockAccount = inputConfirmResult.StockAccount,
                    ReductionType = inputConfirmResult.ReductionType
                };
                Reply<EnableBuyQryResponse> enableAmountResult;
                // Exchange types "G" and "S" are routed to the HK enable-buy query on the SecuUser
                // API. Every other market goes through EnableBuyQuery, so this path requires the
                // user to be a SecuUser.
                if (enableBuyQryRequest.ExchangeType == "G" || enableBuyQryRequest.ExchangeType == "S")
                {
                    enableAmountResult = await (user as SecuUser).Api.QueryHKEnableBuy(enableBuyQryRequest);
                }
                else
                {
                    enableAmountResult = await EnableBuyQuery(enableBuyQryRequest);
                }
                // The sellable amount is the larger of EnableSellAmount and EnableAmount, so
                // whichever field the query fills wins. For example, 0 and 800 give 800. On an
                // error the method returns null rather than zero.
                if (!enableAmountResult.HasError) enableSellAmount = (enableAmountResult.Response.EnableSellAmount > enableAmountResult.Response.EnableAmount ? enableAmountResult.Response.EnableSellAmount : enableAmountResult.Response.EnableAmount);
            }
            return enableSellAmount;
        }


        /// <summary>
        /// 获证券取反向净申购买赎回数量可用数量的BS标识
        /// </summary>
        /// <returns></returns>
        public override char GetReverseAmountQueryBs(char entrustBs)
        {
            // The buy/sell flag is passed through unchanged for the reverse-amount query.
            return entrustBs;
        }


        /// <summary>
        /// 获取新股认购可填写数量（也是资金可用数量）
        /// </summary>
        /// <returns></returns>
        public override int GetNewStockSubscribeAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            // A code counts as STAR only when it starts with 688 or 689 and the exchange type is
            // "1". Either test failing falls back to the ordinary quota EnableAmount.
            if (!(newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) || newStockInfo.ExchangeType != "1")
            {
                // The fillable amount is the smaller of the HighAmount and the main-board
                // quota. For example, HighAmount 5000 with quota 3000 gives 3000, and on a tie the
                // quota is returned.
                if (newStockInfo.HighAmount < newStockQuotaInfo.EnableAmount)
                {
                    return newStockInfo.HighAmount;
                }
                else
                {
                    return newStockQuotaInfo.EnableAmount;
                }
            }
            else
            {
                // STAR issues are capped by StibEnableQuota instead of EnableAmount. For example,
                // HighAmount 2000 with StibEnableQuota 4500 gives 2000.
                if (newStockInfo.HighAmount < newStockQuotaInfo.StibEnableQuota)
                {
                    return newStockInfo.HighAmount;
                }
                else
                {
                    return newStockQuotaInfo.StibEnableQuota;
                }
            }
        }


        public override int GetNewStockUseableAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            // Uses the same STAR test as GetNewStockSubscribeAmount, so both methods pick the same
            // quota field for a given stock.
            if (!(newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) || newStockInfo.ExchangeType != "1")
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
            var result = await EnableBuyQuery(enableBuyQryRequest);
            if (!result.HasError)
            {
                // EntrustBs '1' reads the buy-side amount. Every other value reads
                // EnableSellAmount.
                enableAmount = enableBuyQryRequest.EntrustBs == '1' ? result.Response.EnableBuyAmount : result.Response.EnableSellAmount;
            }
            return enableAmount;
        }


        /// <summary>
        /// ETF赎回单报送属性
        /// </summary>
        /// <param name="entrustMode"></param>
        /// <returns></returns>
        public override string GetETFRedemptionEntrustProp(EntrustMode entrustMode)
        {
            // Subscribe maps to "P02" and every other mode to "N". Both values must stay in
            // GetETFRedemptionEntrustQueryFilter and GetETFRedemptionDealQueryFilter, or the
            // submitted orders drop out of the lists.
            return entrustMode == EntrustMode.Subscribe ? "P02" : "N";
        }


        public override Predicate<object> GetETFRedemptionEntrustQueryFilter()
        {
            // The object is cast with "as", so passing anything other than an EntrustQryResponse
            // throws a NullReferenceException inside the predicate.
            return o => (o as EntrustQryResponse).EntrustProp == "P02" ||
                                                            (o as EntrustQryResponse).EntrustProp == "N" ||
                                                            (o as EntrustQryResponse).EntrustProp == "OFS" ||
                                                            (o as EntrustQryResponse).EntrustProp == "OFC" ||
                                                            (o as EntrustQryResponse).EntrustProp == "OFR";
        }


        public override Predicate<object> GetETFRedemptionDealQueryFilter()
        {
            // The property list must match the entrust filter above so that orders and their
            // trades are selected alike.
            return o => (o as DealQryResponse).EntrustProp == "P02" ||
                                                            (o as DealQryResponse).EntrustProp == "N" ||
                                                            (o as DealQryResponse).EntrustProp == "OFS" ||
                                                            (o as DealQryResponse).EntrustProp == "OFC" ||
                                                            (o as DealQryResponse).EntrustProp == "OFR";
        }


        public override async Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust(Predicate<EntrustQryResponse> entrustFilter, SecuprtEntrustQryRequest secuprtEntrustRequest)
        {
            await Task.Delay(1);
            // The cached entrust data is filtered without refreshing it first. The request
            // argument is not used.
            return ((user as SecuUser)).TradeData.GetEntrustInfos(entrustFilter);
        }


        public override async Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal(Predicate<DealQryResponse> dealFilter, SecuprtDealQryRequest secuprtDealRequest)
        {
            await Task.Delay(1);
            // The cached deal data is filtered without refreshing it first. The request argument
            // is not used.
            return (user as SecuUser).TradeData.GetDealInfos(dealFilter);
        }



        public override async Task<double?> GetSHLOFEnableBalance(EnableBuyQryRequest request)
        {
            double? enableAmount = null;
            var enableAmountResult = await EnableBuyQuery(request);
            // The balance returned is the EnableBuyAmount field of the enable query. On an error
            // it is null.
            if (!enableAmountResult.HasError) enableAmount = enableAmountResult.Response.EnableBuyAmount;
            return enableAmount;
        }


        public override async Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest)
        {
            int? enableAmount = null;
            var EnableBuyAmount = await EnableBuyQuery(enableBuyQryRequest);
            // The query result is the total redeemable share amount taken from EnableSellAmount.
            // On an error the method returns null.
            if (!EnableBuyAmount.HasError)
            {
                //深市份额：深市货币基金赎回份额为零股时不能赎回，因此使用总可赎回份额作为可赎回份额
                enableAmount = EnableBuyAmount.Response.EnableSellAmount;
            }
            return enableAmount;
        }


        public override async Task<List<FundSplitMergeEntrustInfo>> GetAHFundEntrustInfos(Predicate<object> filter)
        {
            List<FundSplitMergeEntrustInfo> entrustInfos = new List<FundSplitMergeEntrustInfo>();
            // The entrust cache is refreshed before it is filtered. Without this the list could
            // omit orders placed since the last query.
            await (user as SecuUser).TradeData.QueryEntrustInfo();
            (user as SecuUser).TradeData.GetEntrustInfos(filter).ForEach(e =>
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


        public override async Task<Reply<SecuprtHisEntrustQryResponse>> GetLOFFundHisEntrustInfos(SecuprtHisEntrustQryRequest request)
        {
            await Task.Delay(1);
            // Returns an empty reply, so this class never reports any historical LOF entrusts.
            return new Reply<SecuprtHisEntrustQryResponse>();
        }


        public override async Task<Reply> MoneyMarketFundWithdraw(string entrustNo, string stockCode, string exchangeType, string entrustProp)
        {
            // stockCode is accepted but not placed on the request. Only the entrust number,
            // property and exchange type are sent.
            SecuprtWithdrawRequest secuprtWithdrawRequest = new SecuprtWithdrawRequest(user)
            {
                EntrustNo = entrustNo,
                EntrustProp = entrustProp,
                ExchangeType = exchangeType,
            };
            return await (user as SecuUser).Api.SecuprtWithdraw(secuprtWithdrawRequest);
        }



        public override async Task<Reply<InputConfirmResponse>> GetHKStockInfo(string stockCode, string exchangeType, string entrustProp)
        {
            await Task.Delay(1);
            // The reply is built locally with no server query. StockType is always "0", and the
            // name is looked up from the code and exchange type.
            return new Reply<InputConfirmResponse>()
            {
                Response =
                {
                    StockCode = stockCode,
                    ExchangeType = exchangeType,
                    StockType = "0",
                    StockName = MarketExchangeTypeHelper.GetStockName(stockCode, exchangeType)
                }
            };
        }


        public override int GetHKEntrustAmountInterval(InputConfirmResponse inputConfirm, char entrustBs)
        {
            // 500 is kept only when the snapshot callback does not run before this method returns.
            // The value comes from SharesPerHand only if QuoteHelper.GetSnapshot invokes the
            // callback synchronously.
            int amountInterval = 500;
            string stockCode = inputConfirm.StockCode;
            string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(inputConfirm.ExchangeType);
            QuoteHelper.GetSnapshot(stockCode, marketCode, (quote) =>
            {
                amountInterval = quote.SharesPerHand;
            }, null);
            return amountInterval;
        }


        public override async Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(Predicate<object> filter, SecuprtEntrustQryRequest secuprtRequest)
        {
            Reply<SecuprtEntrustQryResponse> reply = new Reply<SecuprtEntrustQryResponse>();
            // The entrust data is refreshed first, then filtered, then copied field by field into
            // the Secuprt response shape.
            await (user as SecuUser).TradeData.QueryEntrustInfo();
            // The same cast rule as in GetAHFundEntrustInfos applies, so filter must really be a
            // Predicate<EntrustQryResponse>.
            List<EntrustQryResponse> entrustInfos = (user as SecuUser).TradeData.GetEntrustInfos(filter);
            for (int i = 0; i < entrustInfos.Count; i++)
            {
                SecuprtEntrustQryResponse response = new SecuprtEntrustQryResponse()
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
                    AssetProp = entrustInfos[i].AssetProp,
                };
                reply.Result.Add(response);
            }
            return reply;
        }



        public override async Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(Predicate<object> filter, SecuprtDealQryRequest secuprtRequest)
        {
            Reply<SecuprtDealQryResponse> reply = new Reply<SecuprtDealQryResponse>();
            await (user as SecuUser).TradeData.QueryDealInfo();
            // filter must be a Predicate<DealQryResponse> for this cast to succeed.
            List<DealQryResponse> dealInfos = (user as SecuUser).TradeData.GetDealInfos(filter);
            for (int i = 0; i < dealInfos.Count; i++)
            {
                SecuprtDealQryResponse response = new SecuprtDealQryResponse()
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
                reply.Result.Add(response);
            }
            return reply;
        }


        /// <summary>
        /// 沪市LOF查询委托条件
        /// </summary>
        /// <returns></returns>
        public override Predicate<object> GetSHLOFEntrustQueryFilter()
        {
            return o => (o as EntrustQryResponse).EntrustProp == "LFS" ||
                        (o as EntrustQryResponse).EntrustProp == "LFC" ||
                        (o as EntrustQryResponse).EntrustProp == "LFR" ||
                        (o as EntrustQryResponse).EntrustProp == "LFT" ||
                        (o as EntrustQryResponse).EntrustProp == "L";
        }


        /// <summary>
        /// 沪市LOF查询成交条件
        /// </summary>
        /// <returns></returns>
        public override Predicate<object> GetSHLOFDealQueryFilter()
        {
            return o => (o as DealQryResponse).EntrustProp == "LFS" ||
                        (o as DealQryResponse).EntrustProp == "LFC" ||
                        (o as DealQryResponse).EntrustProp == "LFR" ||
                        (o as DealQryResponse).EntrustProp == "LFT" ||
                        (o as DealQryResponse).EntrustProp == "L";
        }


        /// <summary>
        /// 开放式基金查询委托条件
        /// </summary>
        /// <returns></returns>
        public override Predicate<object> GetOpenFundEntrustQueryFilter()
        {
            // Open-end funds use the same property set as the Shanghai LOF filter, so the two
            // views show the same orders.
            return o => (o as EntrustQryResponse).EntrustProp == "LFS" ||
                        (o as EntrustQryResponse).EntrustProp == "LFC" ||
                        (o as EntrustQryResponse).EntrustProp == "LFR" ||
                        (o as EntrustQryResponse).EntrustProp == "LFT" ||
                        (o as EntrustQryResponse).EntrustProp == "L";
        }


        /// <summary>
        /// 开放式基金查询成交条件
        /// </summary>
        /// <returns></returns>
        public override Predicate<object> GetOpenFundDealQueryFilter()
        {
            // Uses the same property set as GetSHLOFDealQueryFilter.
            return o => (o as DealQryResponse).EntrustProp == "LFS" ||
                        (o as DealQryResponse).EntrustProp == "LFC" ||
                        (o as DealQryResponse).EntrustProp == "LFR" ||
                        (o as DealQryResponse).EntrustProp == "LFT" ||
                        (o as DealQryResponse).EntrustProp == "L";
        }


        public override async Task<Reply<InputConfirmResponse>> GetMarglorneVexInfo(SecuCodeEnterRequest request)
        {
            await Task.Delay(1);
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }


        public override async Task<Reply<MarginCollateralFrozeResponse>> SetCollateralFroze(MarginCollateralFrozeRequest request)
        {
            await Task.Delay(1);
            // Freezing collateral makes no call and returns an empty reply.
            return new Reply<MarginCollateralFrozeResponse>();
        }


        public override async Task<Reply<MarginCollateralUnfrozeResponse>> SetCollateralUnfroze(MarginCollateralUnfrozeRequest request)
        {
            await Task.Delay(1);
            // Unfreezing collateral makes no call and returns an empty reply.
            return new Reply<MarginCollateralUnfrozeResponse>();
        }



        public override async Task<int?> GetCrdtAssureEnable(CrdtAssureEnableRequest request, SecuUser secuUser, string secuStockAccount)
        {
            int? enableAmount = null;
            var result = await CrdtAssureEnableQuery(request);
            if (result.HasError)
            {
                LogHelper.LogInfo(result.ErrorInfo, "GetCrdtAssureEnable");
            }
            else
            {
                enableAmount = result.Response.EnableAmount;
                // A negative EnableAmount from the query is turned into null, so callers see
                // "unknown" instead of a negative quantity. On an error the info is logged and
                // null is also returned.
                enableAmount = enableAmount < 0 ? null : enableAmount;
            }

            return enableAmount;
        }


        public override string GetCollateraTranserUserToken(SecuUser secuUser, CreUser creUser)
        {
            // The token always comes from the credit user. secuUser is ignored.
            return creUser.UserToken;
        }


        public override async Task<List<SecuprtEntrustQryResponse>> GetMarginAHStockEntrustInfos(Predicate<object> filter, string enEntrustProp)
        {
            List<SecuprtEntrustQryResponse> entrustInfos = new List<SecuprtEntrustQryResponse>();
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
                    BusinessAmount = e.BusinessAmount,
                });
            });
            return entrustInfos;
        }


        public override async Task<List<SecuprtDealQryResponse>> GetMarginAHStockDealInfos(Predicate<object> filter)
        {
            List<SecuprtDealQryResponse> dealInfos = new List<SecuprtDealQryResponse>();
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
					BusinessBalance = d.BusinessBalance,
				});
            });
            return dealInfos;
        }



        public override string GetCompactApplyIdStr(ObservableCollection<MarginCompactQryResponse> beltInfos, MarginCompactQryResponse beltInfo)
        {
            string applyIdStr = string.Empty;
            // A null selection shows a prompt and returns an empty string. Declining the
            // confirmation also returns an empty string, so callers should treat empty as "do not
            // submit".
            if (beltInfo == null)
            {
                MessageBox.Info("请选择需要进行展期提交的合约", "提示");
            }
            else
            {
                if (MessageBox.Confirm("确定要提交所选合约的展期申请吗？", "合约展期提示") == MessageBoxResult.Yes)
                {
                    // Only one contract ID is returned. The beltInfos collection is not read.
                    applyIdStr = beltInfo.CompactId;
                }
            }
            return applyIdStr;
        }


        /// <summary>
        /// 查询可下载金额
        /// </summary>
        /// <returns></returns>
        public override async Task<double?> GetBankTransferFetchBalance(User user)
        {
            // Starts at 0, not null, so a user of any type not matched below gets 0.
            double? fetchBalance = 0;
            if (user is SecuUser)
            {
                SecuUser secuUser = user as SecuUser;
                await secuUser.TradeData.QueryCapitalInfo();
                fetchBalance = secuUser.TradeData.CapitalInfo.FetchBalance;
            }
            else if (user is CreUser)
            {
                CreUser creUser = user as CreUser;
                await creUser.TradeData.QueryCapitalInfo();
                fetchBalance = creUser.TradeData.CapitalInfo.FetchBalance;
            }
            else if (user is OptionUser)
            {
                OptionUser optionUser = user as OptionUser;
                await optionUser.TradeData.QueryAsset();
                // Only the first asset entry is read, so Asset must hold at least one element
                // after QueryAsset.
                fetchBalance = optionUser.TradeData.Asset[0].FetchBalance;
            }
            else if (user is FutuUser)
            {
                FutuUser futuUser = user as FutuUser;
                await futuUser.TradeData.QueryBalanceInfo();
                // For futures the value returned is the withdrawable funds of the first balance
                // entry, not its total asset, so BalanceInfos must not be empty.
                fetchBalance = futuUser.TradeData.BalanceInfos[0].EnableBalance;
            }
            return fetchBalance;
        }
    }
}
