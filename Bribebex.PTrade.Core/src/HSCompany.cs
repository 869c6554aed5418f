/*
 * Implements the ICompany rules for one logged-in trading account. It wraps that account's trading
 * API calls and computes defaults and limits for order entry, such as sell and subscribe
 * quantities, lot sizes and price steps. It builds predicates that select entrust and deal rows by
 * EntrustProp, and it merges counter query results with locally cached entrusts and deals. The
 * user passed to the constructor is the only shared state; each method casts it to SecuUser,
 * CreUser, OptionUser or FutuUser as its business needs, so a caller may use a method only with a
 * matching account type. Most members are virtual so a subclass can replace any single rule, and
 * the higher-level methods route through the thin API wrappers near the end.
 */
using Newtonsoft.Json;
using Bribebex.License;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.Core;
namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 事务处理公司
    /// </summary>
    public class HSCompany : ICompany
    {
        /// <summary>
        /// Account whose API and cached trade data every query uses. Methods read it through 'as'
        /// casts to SecuUser, CreUser, OptionUser or FutuUser. When the runtime type does not
        /// match, the cast yields null and the following Api or TradeData access throws
        /// NullReferenceException. AssureCreUser is the exception: it throws ArgumentException
        /// instead.
        /// </summary>
        private Bribebex.PBOXFAST.Infrastructure.User user;
        /// <summary>
        /// 构造函数
        /// </summary>
        public HSCompany(Bribebex.PBOXFAST.Infrastructure.User user)
        {
            // Stored as given, with no null check, and never reassigned, so one instance serves
            // one account for its whole life.
            this.user = user;
        }

        /// <summary>
        /// 获取股票信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public virtual async Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            // Delegates to CheckStockCode, which sends the request to the SecuUser InputConfirm
            // API; the reply, including its error state, is passed through unchanged.
            return await this.CheckStockCode(request);
        }

        /// <summary>
        /// 获取可卖数量
        /// </summary>
        /// <param name="inputConfirmResult"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustProp"></param>
        /// <returns></returns>
        public virtual async Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, Double entrustPrice,
            String entrustProp)
        {
            // The delay only makes the method asynchronous so an override can await a counter
            // query; the base rule reuses the EnableAmount already carried by an earlier
            // input-confirm reply.
            await Task.Delay(1); //占位异步
            // A null confirm result gives null rather than zero.
            return inputConfirmResult?.EnableAmount;
        }

        /// <summary>
        /// 获取默认委托数量
        /// </summary>
        /// <param name="enableAmount"></param>
        /// <param name="defaultAmount"></param>
        /// <returns></returns>
        public virtual int SetDefaultEntrustAmount(int? enableAmount, int defaultAmount)
        {
            // Comparisons with a null int? are false, so a null enableAmount skips both checks and
            // falls through to 0. Examples: enable 300 with default 100 gives 100; enable 50 with
            // default 100 gives 50; enable -5 gives 0; enable 100 with default 100 gives 100 from
            // the last line.
            if (enableAmount < 0)
            {
                return 0;
            }
            if (defaultAmount < enableAmount)
            {
                return defaultAmount;
            }

            return enableAmount ?? 0;
        }

        /// <summary>
        /// 日内交易获取可买返回数量
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public virtual async Task<Reply<EnableBuyQryResponse>> GetEnableBuyQuery(EnableBuyQryRequest request)
        {
            return await this.EnableBuyQuery(request);
        }

        /// <summary>
        /// 是否支持买入回购
        /// </summary>
        /// <returns></returns>
        public virtual bool GetIsSupportBuyRepo()
        {
            // Reads the boolean setting DefaultConfig/IsSupportBuyRepo each time it is called;
            // nothing is cached in this class.
            return SettingService.Read<bool>("DefaultConfig/IsSupportBuyRepo");
        }

        /// <summary>
        /// 获取反向回购金额的备兑交易标识
        /// </summary>
        /// <returns></returns>
        public virtual char GetReverseAmountQueryBs(char entrustBs)
        {
            // Flips the direction code: '1' maps to '2', and every other value, including '2'
            // itself, maps to '1'.
            return entrustBs == '1' ? '2' : '1';
        }

        /// <summary>
        /// 获取股票申购数量
        /// </summary>
        /// <param name="newStockInfo"></param>
        /// <param name="newStockQuotaInfo"></param>
        /// <returns></returns>
        public virtual int GetNewStockSubscribeAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            // PadRight to 25 characters with '0' guarantees that index 24 exists, so a short or
            // empty control string reads as '0' and takes the else branch; StkcodeCtrlStr itself
            // must not be null. A '1' at index 24 switches the quota source from EnableAmount to
            // StibEnableQuota.
            string ctrlStr = newStockInfo.StkcodeCtrlStr.PadRight(25, '0');
            if (ctrlStr.Substring(24, 1) == "1")
            {
                // Returns the smaller of the code's HighAmount and the chosen quota; on a tie the
                // quota side is returned, which has the same value. Example: HighAmount 5000 with
                // StibEnableQuota 3000 gives 3000, and HighAmount 2000 gives 2000.
                return (newStockInfo.HighAmount < newStockQuotaInfo.StibEnableQuota) ? newStockInfo.HighAmount : newStockQuotaInfo.StibEnableQuota;
            }
            else
            {
                return (newStockInfo.HighAmount < newStockQuotaInfo.EnableAmount) ? newStockInfo.HighAmount : newStockQuotaInfo.EnableAmount;
            }
        }

        /// <summary>
        /// 根据申购代码，获取可申购数量
        /// </summary>
        /// <param name="newStockInfo"></param>
        /// <param name="newStockQuotaInfo"></param>
        /// <returns></returns>
        public virtual int GetNewStockUseableAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            // Uses the same padded control-string test as GetNewStockSubscribeAmount, so both
            // methods always pick the same quota field; this one returns that quota alone, without
            // capping it at HighAmount.
            string ctrlStr = newStockInfo.StkcodeCtrlStr.PadRight(25, '0');
            if (ctrlStr.Substring(24, 1) == "1")
            {
                return newStockQuotaInfo.StibEnableQuota;
            }
            else
            {
                return newStockQuotaInfo.EnableAmount;
            }
        }

        /// <summary>
        /// 获取ETF赎回EntrustProp
        /// </summary>
        /// <param name="entrustMode"></param>
        /// <returns></returns>
        public virtual string GetETFRedemptionEntrustProp(EntrustMode entrustMode)
        {
            // Subscribe gives "3"; every other EntrustMode gives "N", the same property that the
            // ETF redemption filters below match and that GetETFRedeemAmount sends.
            return entrustMode == EntrustMode.Subscribe ? "3" : "N";
        }

        /// <summary>
        /// 设置ETF赎回委托查询过滤器
        /// </summary>
        /// <returns></returns>
        public virtual Predicate<Object> GetETFRedemptionEntrustQueryFilter()
        {
            // The predicate takes object so it can be handed to untyped views, but it expects an
            // EntrustQryResponse: any other object turns the 'as' cast into null, and reading
            // EntrustProp then throws. Rows pass only when their property is "N".
            return o =>
            {
                Bribebex.TradeApi.EntrustQryResponse info = o as Bribebex.TradeApi.EntrustQryResponse;
                return info.EntrustProp == "N";
            };
        }

        /// <summary>
        /// 设置ETF赎回成交过滤器
        /// </summary>
        /// <returns></returns>
        public virtual Predicate<Object> GetETFRedemptionDealQueryFilter()
        {
            // Deal-side twin of the entrust filter above: it expects a DealQryResponse and keeps
            // rows whose EntrustProp is "N".
            return o =>
            {
                Bribebex.TradeApi.DealQryResponse info = o as Bribebex.TradeApi.DealQryResponse;
                return info.EntrustProp == "N";
            };
        }

        /// <summary>
        /// Queries the portfolio enable-balance API for the stored SecuUser and picks the first row
        /// with MoneyType "0", floored to a whole unit, so 1234.56 becomes 1234. The result is null
        /// when the query fails or when no row has that money type.
        /// </summary>
        public virtual async Task<Double?> GetSHLOFEnableBalance(EnableBuyQryRequest request)
        {
            Double? EnableBalance = null;
            SecuprtEnableBalanceRequest enableBalanceRequest = new SecuprtEnableBalanceRequest(user);
            var enableBalanceResult = await SecuprtEnableBalanceQuery(enableBalanceRequest);
            if (!enableBalanceResult.HasError)
            {
                // The cast to Double? before FirstOrDefault makes an empty match return null
                // instead of 0.
                EnableBalance = enableBalanceResult.Result.Where(c => c.MoneyType == "0").Select(c => (Double?)Math.Floor(c.EnableBalance)).FirstOrDefault();
            }
            else
            {
                // On failure the reply's ErrorInfo is shown in an error box, and null is returned.
                Bribebex.WPF.Core.MessageBox.Error(enableBalanceResult.ErrorInfo, "错误");
            }
            return EnableBalance;
        }

        /// <summary>
        /// 获取A股拆分合并页面委托的信息集合
        /// </summary>
        /// <returns></returns>
        public virtual async Task<List<FundSplitMergeEntrustInfo>> GetAHFundEntrustInfos(Predicate<object> filter)
        {
            // Builds one list from two counter queries. First come the rows of the AH fund entrust
            // query, tagged InfoType 1. Then come the split, merge and share-conversion entrusts
            // of graded funds, tagged InfoType 0. A failed or empty query simply contributes no
            // rows, and no error is reported. Requires a SecuUser.
            List<FundSplitMergeEntrustInfo> entrustInfos = new List<FundSplitMergeEntrustInfo>();
            #region A股分拆合并委托
            AHFundEntrustQryRequest AHFundEntrustRequest = new AHFundEntrustQryRequest(user);
            var AHFundEntrustResult = await (user as SecuUser).Api.QueryAHFundEntrust(AHFundEntrustRequest);
            if (!AHFundEntrustResult.HasError && AHFundEntrustResult.Result.Count > 0)
            {
                AHFundEntrustResult.Result.ForEach(itemResult =>
                {
                    // Rows from this query fill EntrustTime from CurrTime and InitDate from
                    // CurrDate, and EntrustProp carries the BusinessName text.
                    entrustInfos.Add(new FundSplitMergeEntrustInfo
                    {
                        InfoType = 1,
                        InitDate = itemResult.CurrDate,
                        CurrTime = itemResult.CurrTime,
                        BranchNo = itemResult.BranchNo,
                        ClientId = itemResult.ClientId,
                        FundAccount = itemResult.FundAccount,
                        StockAccount = itemResult.StockAccount,
                        StockCode = itemResult.StockCode,
                        StockName = itemResult.StockName,
                        ExchangeType = itemResult.ExchangeType,
                        EntrustNo = itemResult.EntrustNo,
                        EntrustTime = itemResult.CurrTime,
                        ReportTime = itemResult.ReportTime,
                        AllotNo = itemResult.AllotNo,
                        BusinessFlag = itemResult.BusinessFlag,
                        Discount = itemResult.Discount,
                        Fare = itemResult.Fare,
                        PositionStr = itemResult.PositionStr,
                        EntrustStatus = itemResult.EntrustStatus,
                        EntrustAmount = itemResult.EntrustAmount,
                        BusinessBalance = itemResult.BusinessBalance,
                        BusinessAmount = itemResult.BusinessAmount,
                        EntrustProp = itemResult.BusinessName,
                        TransCode = itemResult.TransCode
                    });
                });
            }
            #endregion
            #region A股分级基金 分拆合并委托、按份额分类折算委托
            SecuprtEntrustQryRequest request = new SecuprtEntrustQryRequest(user);
            // Asks the counter for three properties in one call, written as a comma-separated
            // list; the check below selects the rows again on the client side.
            request.EnEntrustProp = "LFP,LFM,LFT";
            var result = await (user as SecuUser).Api.QuerySecuprtEntrust(request);
            if (!result.HasError && result.Result.Count > 0)
            {
                result.Result.ForEach(item =>
                {
                    // A substring test against the concatenated codes: each of LFP, LFM and LFT
                    // passes, as does any value that occurs inside that text.
                    if ("LFPLFMLFT".Contains(item.EntrustProp))
                    {
                        entrustInfos.Add(new FundSplitMergeEntrustInfo
                        {
                            InfoType = 0,
                            InitDate = item.InitDate,
                            FundAccount = item.FundAccount,
                            StockAccount = item.StockAccount,
                            StockCode = item.StockCode,
                            StockName = item.StockName,
                            ExchangeType = item.ExchangeType,
                            EntrustNo = item.EntrustNo,
                            EntrustTime = item.EntrustTime,
                            ReportTime = item.ReportTime,
                            EntrustStatus = item.EntrustStatus,
                            EntrustBS = item.EntrustBS,
                            EntrustType = item.EntrustType,
                            EntrustProp = item.EntrustProp,
                            EntrustAmount = item.EntrustAmount,
                            EntrustPrice = item.EntrustPrice,
                            BusinessAmount = item.BusinessAmount,
                            RelationName = item.RelationName,
                            RelationTel = item.RelationTel,
                            BranchNo = item.BranchNo,
                            BusinessBalance = item.BusinessBalance
                        });
                    }
                });
            }
            #endregion
            return entrustInfos;
        }

        /// <summary>
        /// 港股根据市场代码+10 位港股简码输入获取股票基本信息(港股)
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <param name="entrustProp"></param>
        /// <returns></returns>
        public virtual async Task<Reply<InputConfirmResponse>> GetHKStockInfo(string stockCode, string exchangeType, string entrustProp)
        {
            // Builds a fresh input-confirm request on the stored user from the three arguments and
            // sends it through the Hong Kong input-confirm API; the reply is returned as is.
            InputConfirmRequest inputRequest = new InputConfirmRequest(user);
            inputRequest.ExchangeType = exchangeType;
            inputRequest.StockCode = stockCode;
            inputRequest.EntrustProp = entrustProp;
            return await this.HKCheckStockCode(inputRequest);
        }

        /// <summary>
        /// 港股委托数量间隔
        /// </summary>
        /// <param name="inputConfirm"></param>
        /// <param name="entrustBs"></param>
        /// <returns></returns>
        public virtual int GetHKEntrustAmountInterval(InputConfirmResponse inputConfirm, char entrustBs)
        {
            // Direction '1' selects the buy lot; any other direction selects the sell lot. A lot
            // of 0 from the counter falls back to 500, so a zero step never reaches the caller.
            int interval = entrustBs == '1' ? inputConfirm.BuyUnit : inputConfirm.SellUnit;
            if (interval == 0)
            {
                interval = 500;
            }
            return interval;
        }

        /// <summary>
        /// 港股委托价格间隔
        /// </summary>
        /// <param name="hkPriceInfos"></param>
        /// <param name="entrustPrice"></param>
        /// <returns></returns>
        public virtual double GetHKEntrustPriceInterval(List<HKPriceQryResponse> hkPriceInfos, double entrustPrice)
        {
            //{价格区间不是固定的，不同的股票价格区间都不一样，所以不做默认处理。}
            double interval = 0;
            // With no tier table or a zero price there is nothing to look up, and 0 is returned to
            // mean no step.
            if (hkPriceInfos == null || hkPriceInfos.Count == 0)
            {
                interval = 0;
                return interval;
            }
            if (entrustPrice == 0)
            {
                interval = 0;
                return interval;
            }

            // The lowest BeginPrice and the highest EndPrice bound the table. Example with tiers
            // 0.01–0.25 at step 0.001 and 0.25–0.5 at step 0.005: a price of 0.005 lies below the
            // table and takes the first tier's 0.001; 0.3 takes 0.005; 0.8 lies above the table
            // and takes the last tier's 0.005.
            Double minPrice = hkPriceInfos.Min(e => e.BeginPrice);
            Double maxPrice = hkPriceInfos.Max(e => e.EndPrice);

            if (minPrice > entrustPrice)
            {
                interval = hkPriceInfos.Where(e => e.BeginPrice == minPrice).First().StepPrice;
            }
            else if (minPrice <= entrustPrice && maxPrice >= entrustPrice)
            {
                // Tiers are treated as half-open, with BeginPrice inclusive and EndPrice
                // exclusive, so a price on a shared boundary such as 0.25 uses the higher tier. A
                // price equal to the maximum EndPrice, such as 0.5, matches no half-open tier and
                // falls back to the tier with the greatest BeginPrice not above it.
                interval = (hkPriceInfos.Where(e => e.BeginPrice <= entrustPrice && e.EndPrice > entrustPrice).FirstOrDefault()
                    ?? hkPriceInfos.Where(e => e.BeginPrice <= entrustPrice).OrderByDescending(e => e.BeginPrice).First()).StepPrice;
            }
            else
            {
                interval = hkPriceInfos.Where(e => e.EndPrice == maxPrice).First().StepPrice;
            }

            return interval;
        }

        /// <summary>
        /// 是否启用港股价格区间的查询过滤器
        /// </summary>
        /// <returns></returns>
        public virtual bool IsEnableHKPriceQueryFilter()
        {
            return true;
        }

        /// <summary>
        /// 获取实际交易类型的可下单数量
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public virtual async Task<Reply<EnableBuyQryResponse>> GetHKEnableBuyQuery(EnableBuyQryRequest request)
        {
            // Passes the caller's request straight to the Hong Kong enable-buy API of the SecuUser
            // and returns its reply.
            return await (this.user as SecuUser).Api.QueryHKEnableBuy(request);
        }
        /// <summary>
        /// 港股账户资金查询
        /// </summary>
        /// <returns></returns>
        public virtual async Task<Reply<CapitalQryResponse>> QueryHKCapital()
        {
            // Builds a capital request for the stored user, sets nothing more on it, and queries
            // Hong Kong capital through the SecuUser API.
            CapitalQryRequest request = new CapitalQryRequest(user);
            return await (user as SecuUser).Api.QueryHKCapital(request);
        }

        /// <summary>
        /// 获取持仓证券类型
        /// </summary>
        /// <param name="positionInfo"></param>
        /// <returns></returns>
        public virtual String GetPositionStockType(PositionQryResponse positionInfo)
        {
            return positionInfo.StockType;
        }
        
        #region 融资融券
        /// <summary>
        /// 获取可担保数量
        /// </summary>
        /// <returns></returns>
        public virtual async Task<Int32?> GetImpawnEnableAmount(InputConfirmResponse inputConfirmResult, EnableBuyQryRequest enableBuyQryRequest)
        {
            // Null when no confirm result is available. Direction '1' reads TransmitAmount and any
            // other direction reads EnableAmount; the request is consulted only for its EntrustBs.
            Int32? enableAmount = null;
            if (inputConfirmResult != null)
            {
                enableAmount = enableBuyQryRequest.EntrustBs == '1' ? inputConfirmResult.TransmitAmount : inputConfirmResult.EnableAmount;
            }
            // Placeholder await that keeps the signature asynchronous; it runs after the amount is
            // chosen and does not change it.
            await Task.Delay(1);
            return enableAmount;
        }

        public virtual async Task<Reply<SecuprtHisEntrustQryResponse>> GetLOFFundHisEntrustInfos(SecuprtHisEntrustQryRequest request)
        {
            // Forwards to LOFHisEntrustQuery, which calls the historical portfolio entrust API of
            // the stored SecuUser.
            return await this.LOFHisEntrustQuery(request);
        }

        public virtual async Task<Reply<HisEntrustQryResponse>> QuerySecuHisEntrust(HisEntrustQryRequest request, SecuUser secuUser)
        {
            // Goes through the stored user's SecuUser API and returns the reply unchanged.
            return await (this.user as SecuUser).Api.QueryHisEntrust(request);
        }

        public virtual async Task<Reply<HisDealQryResponse>> QuerySecuHisDeal(HisDealQryRequest request, SecuUser secuUser)
        {
            return await (this.user as SecuUser).Api.QueryHisDeal(request);
        }

        /// <summary>
        /// 获取银行转账取现额度
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public virtual async Task<Double?> GetBankTransferFetchBalance(User user)
        {
            // Starts at 0, which is also the result for an account of none of the four handled
            // types. The parameter hides the stored field, so every branch works on the account
            // passed in.
            Double? bankTransferFetchBalance = 0;
            if (user is SecuUser)
            {
                SecuUser cUser = user as SecuUser;
                var ClientCapitalResult = await cUser.Api.QueryClientCapital(new ClientCapitalQryRequest(cUser));
                // For a SecuUser the FetchBalance of the first capital row is used, or 0 when the
                // list is empty.
                bankTransferFetchBalance = (ClientCapitalResult.Result.Count > 0) ? ClientCapitalResult.Result.First().FetchBalance : 0;
            }
            else if (user is CreUser)
            {
                CreUser cUser = user as CreUser;
                var ClientCapitalResult = await cUser.Api.QueryClientCapital(new ClientCapitalQryRequest(cUser));
                // For a CreUser both a failed query and an empty result give 0, through the
                // HasError check and the null-conditional FirstOrDefault.
                bankTransferFetchBalance = (ClientCapitalResult.HasError) ? 0 : (ClientCapitalResult.Result.FirstOrDefault()?.FetchBalance ?? 0);
            }
            else if (user is OptionUser)
            {
                var optionUser = (user as OptionUser);
                // Refreshes the option account's asset data first and then reads FetchBalance of
                // the first asset entry; the list must hold at least one entry or the index
                // throws.
                await optionUser.TradeData.QueryAsset();
                bankTransferFetchBalance = optionUser.TradeData.Asset[0].FetchBalance;
            }
            else if (user is FutuUser)
            {
                var futuUser = user as FutuUser;
                // For a futures account the value returned is TotalAsset of the first balance
                // entry after a refresh; as above, the list must not be empty.
                await futuUser.TradeData.QueryBalanceInfo();
                bankTransferFetchBalance = futuUser.TradeData.BalanceInfos[0].TotalAsset;
            }
            return bankTransferFetchBalance;
        }

        public virtual async Task<Reply> MoneyMarketFundWithdraw(String entrustNo, String stockCode, String exchangeType, String entrustProp)
        {
            // Builds an ETF withdraw request from the entrust number, code and exchange type and
            // sends it through the SecuUser API.
            SecuETFWithdrawRequest withdrawRequest = new SecuETFWithdrawRequest(user);
            withdrawRequest.EntrustNo = entrustNo;
            withdrawRequest.StockCode = stockCode;
            withdrawRequest.ExchangeType = exchangeType;
            return await (user as SecuUser).Api.SecuETFWithdraw(withdrawRequest);
        }

        /// <summary>
        /// 设置上海LOF基金委托查询过滤器
        /// </summary>
        /// <returns></returns>
        public virtual Predicate<Object> GetSHLOFEntrustQueryFilter()
        {
            // Accepts the four LOF properties LFS, LFC, LFR and LFT; like the other entrust
            // filters, it expects an EntrustQryResponse.
            return o =>
            {
                Bribebex.TradeApi.EntrustQryResponse info = o as Bribebex.TradeApi.EntrustQryResponse;
                return info.EntrustProp == "LFS" || info.EntrustProp == "LFC" ||
                        info.EntrustProp == "LFR" || info.EntrustProp == "LFT";
            };
        }

        /// <summary>
        /// 设置上海LOF基金成交过滤器
        /// </summary>
        /// <returns></returns>
        public virtual Predicate<Object> GetSHLOFDealQueryFilter()
        {
            // The same four properties, applied to DealQryResponse rows.
            return o =>
            {
                Bribebex.TradeApi.DealQryResponse info = o as Bribebex.TradeApi.DealQryResponse;
                return info.EntrustProp == "LFS" || info.EntrustProp == "LFC" ||
                        info.EntrustProp == "LFR" || info.EntrustProp == "LFT";
            };
        }

        /// <summary>
        /// 设置开放基金委托查询过滤器
        /// </summary>
        /// <returns></returns>
        public virtual Predicate<Object> GetOpenFundEntrustQueryFilter()
        {
            // The node type is read each time the predicate runs, not when it is built, because
            // the lambda captures this. Non-Invest nodes see only property "L"; Invest nodes also
            // see "3".
            return o =>
            {
                Bribebex.TradeApi.EntrustQryResponse info = o as Bribebex.TradeApi.EntrustQryResponse;
                if (this.user.NodeType != NodeType.Invest)
                {
                    return info.EntrustProp == "L";
                }
                else
                {
                    return info.EntrustProp == "L" || info.EntrustProp == "3";
                }
            };
        }

        /// <summary>
        /// 设置货币基金委托查询过滤器
        /// </summary>
        /// <returns></returns>
        public virtual Predicate<Object> GetMoneyMarketFundEntrustQueryFilter()
        {
            // Keeps only the two money-market fund properties, OFC and OFR.
            return o =>
            {
                Bribebex.TradeApi.EntrustQryResponse info = o as Bribebex.TradeApi.EntrustQryResponse;
                return info.EntrustProp == "OFC" || info.EntrustProp == "OFR";
            };
        }

        /// <summary>
        /// 设置开放基金成交查询过滤器
        /// </summary>
        /// <returns></returns>
        public virtual Predicate<Object> GetOpenFundDealQueryFilter()
        {
            // Deal-side copy of GetOpenFundEntrustQueryFilter, with the same node-type rule read
            // at each call.
            return o =>
            {
                Bribebex.TradeApi.DealQryResponse info = o as Bribebex.TradeApi.DealQryResponse;
                if (this.user.NodeType != NodeType.Invest)
                {
                    return info.EntrustProp == "L";
                }
                else
                {
                    return info.EntrustProp == "L" || info.EntrustProp == "3";
                }
            };
        }

        /// <summary>
        /// 设置货币基金成交查询
        /// </summary>
        /// <returns></returns>
        public virtual Predicate<Object> GetMoneyMarketFundDealQueryFilter()
        {
            // Deal-side copy of the money-market entrust filter, keeping OFC and OFR.
            return o =>
            {
                Bribebex.TradeApi.DealQryResponse info = o as Bribebex.TradeApi.DealQryResponse;
                return info.EntrustProp == "OFC" || info.EntrustProp == "OFR";
            };
        }
        #endregion

        #region 债券交易
        /// <summary>
        /// 根据登录用户类型确定是否查询债券评级及发行人评级
        /// </summary>
        /// <returns></returns>
        public virtual bool IsAutoQueryBondConsultReport()
        {
            return true;
        }

        /// <summary>
        /// 通过选择席位检查是否查询债券评级及发行人评级
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckQueryBondConsultReport(string traderId, string cbpConferId, string stockCode)
        {
            // Returns true whatever the trader, seat or stock code.
            return true;
        }

        /// <summary>
        /// 检查对手方交易单元
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckCbpConferId(string oppoBondInvestorType, string bbpConferId)
        {
            // Opposing investor types "03" and "04" require a seat id: a null or empty value gives
            // false for them. Every other type, including null, passes.
            if (oppoBondInvestorType == "03" || oppoBondInvestorType == "04")
            {
                if (string.IsNullOrEmpty(bbpConferId))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取本方席位代码
        /// </summary>
        /// <returns></returns>
        public virtual List<ExtuserBondTraderQryResponse> GetThisSideBondTraders()
        {
            // Selects the bond traders in the cached dictionary that have a non-empty WorkCompany.
            // Both branches return a new list, so an empty match gives an empty list; the items in
            // it are the cached objects themselves.
            var traders = (user as SecuUser).TradeData.BondTraderDictionary.Values.Where(t => !string.IsNullOrEmpty(t.WorkCompany));
            if (traders.Count() > 0)
            {
                return new List<ExtuserBondTraderQryResponse>(traders);
            }
            else
            {
                return new List<ExtuserBondTraderQryResponse>();
            }
        }

        public virtual async Task<List<BondTradeEntrustQryResponse>> GetBondTradeEntrustInfos(string entrustProp)
        {
            // Copies every row of a successful reply into a new list; a failed or empty query
            // gives an empty list and its error is not reported.
            List<BondTradeEntrustQryResponse> infos = new List<BondTradeEntrustQryResponse>();
            BondTradeEntrustQryRequest request = new BondTradeEntrustQryRequest(user);
            // The entrustProp argument goes to the counter as EnEntrustProp, so the selection by
            // property happens on the server.
            request.EnEntrustProp = entrustProp;
            var result = await (user as SecuUser).Api.BondTradeEntrustQry(request);
            if (!result.HasError && result.Result.Count > 0)
            {
                result.Result.ForEach(item =>
                {
                    infos.Add(item);
                });
            }
            return infos;
        }

        public virtual async Task<List<SecuprtDealQryResponse>> GetBondTradeDealInfos(string entrustProp)
        {
            // Same pattern for deals: the counter filters by EnEntrustProp, and the rows are
            // copied into a new list that stays empty on failure.
            List<SecuprtDealQryResponse> infos = new List<SecuprtDealQryResponse>();
            SecuprtDealQryRequest request = new SecuprtDealQryRequest(user);
            request.EnEntrustProp = entrustProp;
            var result = await (user as SecuUser).Api.QuerySecuprtDeal(request);
            if (!result.HasError && result.Result.Count > 0)
            {
                result.Result.ForEach(item =>
                {
                    infos.Add(item);
                });
            }
            return infos;
        }

        /// <summary>
        /// 获取收益转让信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public virtual async Task<List<BondTradeBtTransInfoQryResponse>> GetBondTradeBtTransInfos(BondTradeBtTransInfoQryRequest request)
        {
            // Sends the caller's request unchanged; a failure or a reply with no rows gives an
            // empty list.
            List<BondTradeBtTransInfoQryResponse> infos = new List<BondTradeBtTransInfoQryResponse>();
            var result = await (user as SecuUser).Api.BondTradeBtTransInfoQry(request);
            if (!result.HasError && result.Result.Count > 0)
            {
                result.Result.ForEach(item =>
                {
                    infos.Add(item);
                });
            }
            return infos;
        }

        /// <summary>
        /// 大宗交易撤单
        /// </summary>
        /// <param name="entrustNo"></param>
        /// <param name="entrustProp"></param>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        public virtual async Task<Reply> SecuprtWithdraw(String entrustNo, String entrustProp, String exchangeType)
        {
            // Cancels a block-trade entrust identified by its number, property and exchange type;
            // the reply tells the caller whether the counter accepted it.
            SecuprtWithdrawRequest withdrawRequest = new SecuprtWithdrawRequest(user);
            withdrawRequest.EntrustNo = entrustNo;
            withdrawRequest.EntrustProp = entrustProp;
            withdrawRequest.ExchangeType = exchangeType;
            return await (user as SecuUser).Api.SecuprtWithdraw(withdrawRequest);
        }
        #endregion



        public virtual async Task<Reply<NewStockQryResponse>> QueryNewStock(NewStockQryRequest request)
        {
            // Thin pass-through to the SecuUser new-stock query.
            return await (user as SecuUser).Api.QueryNewStock(request);
        }

        public virtual bool IsSupportNewBond()
        {
            return true;
        }

        /// <summary>
        /// Bonds are fetched through the same QueryNewStock API as new stocks, so what comes back
        /// depends only on the request the caller builds.
        /// </summary>
        public virtual async Task<Reply<NewStockQryResponse>> QueryNewBond(NewStockQryRequest request)
        {
            return await (user as SecuUser).Api.QueryNewStock(request);
        }


        /// <summary>
        /// 查询证券组合委托
        /// </summary>
        /// <param name="entrustFilter"></param>
        /// <param name="secuprtEntrustRequest"></param>
        /// <returns></returns>
        public virtual async Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust(Predicate<EntrustQryResponse> entrustFilter, SecuprtEntrustQryRequest secuprtEntrustRequest)
        {
            // Result order: counter rows that are new to the cache, interleaved with updated
            // cached rows that the filter rejects, followed by every cached entrust the filter
            // accepts. If the counter query fails, only the cached rows are returned.
            List<EntrustQryResponse> entrustInfos = new List<EntrustQryResponse>();
            Reply<SecuprtEntrustQryResponse> repSecuprtEntrust = await (user as SecuUser).Api.QuerySecuprtEntrust(secuprtEntrustRequest);
            if (!repSecuprtEntrust.HasError)
            {
                for (var i = 0; i < repSecuprtEntrust.Result.Count; i++)
                {
                    SecuprtEntrustQryResponse newItem = repSecuprtEntrust.Result[i];
                    EntrustQryResponse oldItem;
                    // A cached entrust is updated in place only when the entrust number matches
                    // and the business type is the same. An updated item is listed as the counter
                    // returned it, unless the local lookup at the end returns it (the filter takes it).
                    if ((user as SecuUser).TradeData.EntrustDictionary.TryGetValue(newItem.EntrustNo, out oldItem) && oldItem.EntrustProp == newItem.EntrustProp)
                    {
                        oldItem.EntrustTime = newItem.EntrustTime;
                        oldItem.EntrustStatus = newItem.EntrustStatus;
                        oldItem.BusinessAmount = newItem.BusinessAmount;
                        oldItem.BusinessPrice = newItem.BusinessPrice;
                        oldItem.EntrustPrice = newItem.EntrustPrice;
                        oldItem.EntrustProp = newItem.EntrustProp;
                        oldItem.StockCode = newItem.StockCode;
                        oldItem.StockName = newItem.StockName;
                        oldItem.ExchangeType = newItem.ExchangeType;
                        oldItem.BusinessBalance = newItem.BusinessBalance;
                        oldItem.CancelInfo = newItem.CancelInfo;
                        oldItem.EntrustType = newItem.EntrustType;
                        oldItem.EntrustBS = newItem.EntrustBS;
                        oldItem.InitDate = newItem.InitDate;
                        oldItem.EntrustAmount = newItem.EntrustAmount;
                        oldItem.WithdrawAmount = newItem.WithdrawAmount;
                        // The remaining quantity is EntrustAmount minus BusinessAmount minus
                        // WithdrawAmount, forced to 0 when the status is '9'. Example: 1000
                        // entrusted, 300 filled and 200 withdrawn give 500.
                        oldItem.EntrustingAmount = newItem.EntrustStatus == '9' ? 0 : newItem.EntrustAmount - newItem.BusinessAmount - newItem.WithdrawAmount;
                        oldItem.AccountCode = newItem.AccountCode;
                        oldItem.AssetProp = newItem.AssetProp;
                        if (entrustFilter != null && !entrustFilter(oldItem)) entrustInfos.Add(oldItem);
                    }
                    else
                    {
                        // A row with no cached counterpart, or whose cached entry has a different
                        // EntrustProp, becomes a new EntrustQryResponse and is returned without
                        // the filter. It is not stored in the EntrustDictionary.
                        EntrustQryResponse entrustInfo = new EntrustQryResponse()
                        {
                            FundAccount = newItem.FundAccount,
                            StockAccount = newItem.StockAccount,
                            EntrustNo = newItem.EntrustNo,
                            EntrustTime = newItem.EntrustTime,
                            EntrustStatus = newItem.EntrustStatus,
                            BusinessAmount = newItem.BusinessAmount,
                            BusinessPrice = newItem.BusinessPrice,
                            EntrustPrice = newItem.EntrustPrice,
                            EntrustProp = newItem.EntrustProp,
                            StockCode = newItem.StockCode,
                            StockName = newItem.StockName,
                            ExchangeType = newItem.ExchangeType,
                            BusinessBalance = newItem.BusinessBalance,
                            CancelInfo = newItem.CancelInfo,
                            EntrustType = newItem.EntrustType,
                            EntrustBS = newItem.EntrustBS,
                            InitDate = newItem.InitDate,
                            EntrustAmount = newItem.EntrustAmount,
                            WithdrawAmount = newItem.WithdrawAmount,
                            EntrustingAmount = newItem.EntrustStatus == '9' ? 0 : newItem.EntrustAmount - newItem.BusinessAmount - newItem.WithdrawAmount,
                            AccountCode = newItem.AccountCode,
                            AssetProp = newItem.AssetProp
                        };
                        entrustInfos.Add(entrustInfo);
                    }
                }
            }
            // Cached entrusts that match the filter are appended after the server-only rows. This
            // is where the rows updated above reach the caller when the filter keeps them; those it
            // leaves out were added above.
            var localResult = (user as SecuUser).TradeData.GetEntrustInfos(entrustFilter);
            entrustInfos.AddRange(localResult);
            return entrustInfos;
        }

        /// <summary>
        /// 查询证券组合成交
        /// </summary>
        /// <param name="dealFilter"></param>
        /// <param name="secuprtDealRequest"></param>
        /// <returns></returns>
        public virtual async Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal(Predicate<DealQryResponse> dealFilter, SecuprtDealQryRequest secuprtDealRequest)
        {
            // Mirrors QuerySecuSecuprtCombEntrust for deals. Cached deals are matched on entrust
            // number, business id and stock code together, then required to share EntrustProp.
            // Result order and filter handling follow the entrust method.
            List<DealQryResponse> dealInfos = new List<DealQryResponse>();
            Reply<SecuprtDealQryResponse> repSecuprtDeal = await (user as SecuUser).Api.QuerySecuprtDeal(secuprtDealRequest);
            if (!repSecuprtDeal.HasError)
            {
                for (var i = 0; i < repSecuprtDeal.Result.Count; i++)
                {
                    SecuprtDealQryResponse newItem = repSecuprtDeal.Result[i];
                    // The key combines EntrustNo, BusinessId and StockCode, so two deals of one
                    // entrust with different BusinessId values are separate cache entries.
                    DealDictionaryKey key = new DealDictionaryKey(newItem.EntrustNo, newItem.BusinessId, newItem.StockCode);
                    DealQryResponse oldItem;
                    if ((user as SecuUser).TradeData.DealDictionary.TryGetValue(key, out oldItem) && oldItem.EntrustProp == newItem.EntrustProp)
                    {
                        // Updates the cached deal in place. StockName, EntrustNo, BusinessId and
                        // StockCode keep their old values; the last three are the key fields.
                        oldItem.InitDate = newItem.InitDate;
                        oldItem.EntrustBS = newItem.EntrustBS;
                        oldItem.FundAccount = newItem.FundAccount;
                        oldItem.StockAccount = newItem.StockAccount;
                        oldItem.BusinessPrice = newItem.BusinessPrice;
                        oldItem.BusinessAmount = newItem.BusinessAmount;
                        oldItem.BusinessBalance = newItem.BusinessBalance;
                        oldItem.BusinessTime = newItem.BusinessTime;
                        oldItem.ExchangeType = newItem.ExchangeType;
                        oldItem.RealStatus = newItem.RealStatus;
                        oldItem.RealType = newItem.RealType;
                        oldItem.EntrustType = newItem.EntrustType;
                        oldItem.AccountCode = newItem.AccountCode;
                        // As for entrusts, an updated deal is listed here only when a filter
                        // exists and rejects it; accepted ones come back through GetDealInfos
                        // below.
                        if (dealFilter != null && !dealFilter(oldItem)) dealInfos.Add(oldItem);
                    }
                    else
                    {
                        // New deals, and deals whose cached entry has a different property, are
                        // returned as fresh objects and are not stored in the DealDictionary.
                        DealQryResponse dealInfo = new DealQryResponse()
                        {
                            InitDate = newItem.InitDate,
                            EntrustNo = newItem.EntrustNo,
                            BusinessId = newItem.BusinessId,
                            StockCode = newItem.StockCode,
                            StockName = newItem.StockName,
                            EntrustBS = newItem.EntrustBS,
                            FundAccount = newItem.FundAccount,
                            StockAccount = newItem.StockAccount,
                            BusinessPrice = newItem.BusinessPrice,
                            BusinessAmount = newItem.BusinessAmount,
                            BusinessBalance = newItem.BusinessBalance,
                            BusinessTime = newItem.BusinessTime,
                            ExchangeType = newItem.ExchangeType,
                            RealStatus = newItem.RealStatus,
                            RealType = newItem.RealType,
                            EntrustProp = newItem.EntrustProp,
                            EntrustType = newItem.EntrustType,
                            AccountCode = newItem.AccountCode
                        };
                        dealInfos.Add(dealInfo);
                    }
                }
            }
            // Cached deals matching the filter are appended after all rows derived from the
            // counter reply.
            var localResult = (user as SecuUser).TradeData.GetDealInfos(dealFilter);
            dealInfos.AddRange(localResult);
            return dealInfos;
        }

        /// <summary>
        /// 证券组合委托查询
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        public virtual async Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(Predicate<object> filter, SecuprtEntrustQryRequest request)
        {
            // Post-processes the counter reply. Rows whose entrust number is empty before the
            // first '&' are removed, and blank stock names are filled from the local code table.
            // Example: "&88" is dropped, while "1203&2" and "1203" are kept. EntrustNo and
            // StockName must not be null for these checks.
            Reply<SecuprtEntrustQryResponse> result = await (user as SecuUser).Api.QuerySecuprtEntrust(request);
            if (!result.HasError && result.Result.Count > 0)
            {
                List<SecuprtEntrustQryResponse> items = new List<SecuprtEntrustQryResponse>();
                for (var i = 0; i < result.Result.Count; i++)
                {
                    SecuprtEntrustQryResponse item = result.Result[i];
                    if (string.IsNullOrEmpty(item.EntrustNo.Split('&')[0]))
                    {
                        continue;
                    }
                    // Trim makes a name of only spaces count as missing; the name is then looked
                    // up by stock code and exchange type.
                    if (string.IsNullOrEmpty(item.StockName.Trim()))
                    {
                        item.StockName = MarketExchangeTypeHelper.GetStockName(item.StockCode, item.ExchangeType);
                    }
                    items.Add(item);
                }
                // The reply's Result is replaced by the rows that were kept; a failed or empty
                // reply is returned untouched.
                result.Result = items;
            }
            return result;
        }

        /// <summary>
        /// 证券组合成交查询
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        public virtual async Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(Predicate<object> filter, SecuprtDealQryRequest request)
        {
            // Unlike the entrust version, no rows are removed here; only blank stock names are
            // filled in, on the reply objects themselves.
            Reply<SecuprtDealQryResponse> result = await (user as SecuUser).Api.QuerySecuprtDeal(request);
            if (!result.HasError && result.Result.Count > 0)
            {
                for (var i = 0; i < result.Result.Count; i++)
                {
                    SecuprtDealQryResponse item = result.Result[i];
                    if (string.IsNullOrEmpty(item.StockName.Trim()))
                    {
                        item.StockName = MarketExchangeTypeHelper.GetStockName(item.StockCode, item.ExchangeType);
                    }
                }
            }
            return result;
        }

        #region 融资融券
        public virtual async Task<Reply<InputConfirmResponse>> GetMarglorneVexInfo(SecuCodeEnterRequest request)
        {
            // Forwards the code-entry request to the SecuCodeEnter API of the stored CreUser.
            return await this.MarginCheckStockCode(request);
        }

        public virtual async Task<Reply<MarginCollateralFrozeResponse>> SetCollateralFroze(MarginCollateralFrozeRequest request)
        {
            // Forwards to CollateralFroze, the CreUser collateral-freeze call;
            // SetCollateralUnfroze below does the same for unfreezing.
            return await this.CollateralFroze(request);
        }

        public virtual async Task<Reply<MarginCollateralUnfrozeResponse>> SetCollateralUnfroze(MarginCollateralUnfrozeRequest request)
        {
            return await this.CollateralUnfroze(request);
        }

        /// <summary>
        /// 获取资金账户的信息
        /// </summary>
        /// <returns></returns>
        public virtual async Task<Reply<CreditAssetQryResponse>> GetCreditAssetInfos(String accountcode)
        {
            // Credit asset query for money type "0" and the given account code, sent through the
            // CreUser API.
            var assetRequest = new CreditAssetQryRequest(user) { MoneyType = "0" };
            assetRequest.AccountCode = accountcode;
            var assetResult = await (user as CreUser).Api.QueryCreditAsset(assetRequest);
            if (!assetResult.HasError)
            {
                //新增，添加是为了担保物划转，增加调入前的账户资金，根据现有的添加账户内容
                assetResult.Result.Add(assetResult.Response);
            }
            // After a successful query, the single summary Response is appended to Result, so the
            // list holds the detail rows followed by that summary object.
            return assetResult;
        }

        public virtual async Task<List<MarginCompactQryResponse>> GetMarginCompactInfos(List<MarginCompactQryResponse> beltInfos)
        {
            // Returns the same list instance it was given, unchanged.
            await Task.Delay(1); //占位异步
            return beltInfos;
        }

        /// <summary>
        /// 获取信用交易金额返回数量
        /// </summary>
        /// <param name="inputConfirmResult"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustType"></param>
        /// <returns></returns>
        public virtual async Task<Int32?> GetMarginEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, char entrustType)
        {
            // Base rule: the margin sell amount is the confirm result's EnableAmount, or null when
            // there is no result.
            await Task.Delay(1); //占位异步
            return inputConfirmResult?.EnableAmount;
        }

        /// <summary>
        /// 信用可担保数量
        /// </summary>
        /// <returns></returns>
        public virtual async Task<Int32?> GetCrdtAssureEnable(CrdtAssureEnableRequest request, SecuUser secuUser,string secuStockAccount)
        {
            // Builds a new request on the securities account, using secuStockAccount and four
            // fields of the caller's request, then sends it through the stored CreUser's API via
            // CrdtAssureEnableQuery.
            Int32? enableAmount = null;
            CrdtAssureEnableRequest enableAssureRequest = new CrdtAssureEnableRequest(secuUser)
            {
                ExchangeType = request.ExchangeType,
                StockCode = request.StockCode,
                StockAccount = secuStockAccount,
                EntrustBs = request.EntrustBs,
                AccountCode = request.AccountCode
            };

            var result = await this.CrdtAssureEnableQuery(enableAssureRequest);
            if (!result.HasError)
            {
                enableAmount = result.Response.EnableAmount;
                // A negative amount from the counter becomes null, the same value returned on
                // failure: -1 gives null, while 0 stays 0.
                enableAmount = enableAmount < 0 ? null : enableAmount;
            }
            else
            {
                // Failures are only written to the log, with no dialog, and null is returned.
                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo(result.ErrorInfo, "GetCrdtAssureEnable");
            }
            return enableAmount;
        }

        public virtual async Task<Reply<MarginEntransAmountQryResponse>> QueryMarginEntransAmount(MarginEntransAmountQryRequest request)
        {
            return await (user as CreUser).Api.QueryMarginEntransAmount(request);
        }

        public virtual async Task<List<SecuprtEntrustQryResponse>> GetMarginAHStockEntrustInfos(Predicate<Object> filter, String enEntrustProp)
        {
            //A股分级基金 分拆合并委托、按份额分类折算委托
            List<SecuprtEntrustQryResponse> entrustInfos = new List<SecuprtEntrustQryResponse>();
            // Sends the property list and the user's AssetProp to the credit counter. On success
            // the returned list itself becomes the result, after blank names are filled; otherwise
            // an empty list is returned.
            SecuprtEntrustQryRequest request = new SecuprtEntrustQryRequest(user);
            request.EnEntrustProp = enEntrustProp;
            request.AssetProp = user.AssetProp;
            var result = await (user as CreUser).Api.QuerySecuprtEntrust(request);
            if (!result.HasError && result.Result.Count > 0)
            {
                entrustInfos = result.Result;
                foreach (var item in entrustInfos)
                {
                    if (string.IsNullOrEmpty(item.StockName.Trim()))
                    {
                        item.StockName = MarketExchangeTypeHelper.GetStockName(item.StockCode, item.ExchangeType);
                    }
                }
            }
            return entrustInfos;
        }

        public virtual async Task<List<SecuprtDealQryResponse>> GetMarginAHStockDealInfos(Predicate<Object> filter)
        {
            //A股分级基金 分拆合并成交
            List<SecuprtDealQryResponse> dealInfos = new List<SecuprtDealQryResponse>();
            SecuprtDealQryRequest request = new SecuprtDealQryRequest(user);
            // Uses the fixed property "PFP"; otherwise it follows the same steps as
            // GetMarginAHStockEntrustInfos.
            request.EnEntrustProp = "PFP";
            request.AssetProp = user.AssetProp;
            var result = await (user as CreUser).Api.QuerySecuprtDeal(request);
            if (!result.HasError && result.Result.Count > 0)
            {
                dealInfos = result.Result;
                foreach (var item in dealInfos)
                {
                    if (string.IsNullOrEmpty(item.StockName.Trim()))
                    {
                        item.StockName = MarketExchangeTypeHelper.GetStockName(item.StockCode, item.ExchangeType);
                    }
                }
            }
            return dealInfos;
        }

        public virtual Boolean GetIsSupportRepayBelt(String repayBeltMode)
        {
            return true;
        }

        /// <summary>
        /// 获取资金划转token
        /// </summary>
        /// <returns></returns>
        public virtual String GetCollateraTranserUserToken(SecuUser secuUser, CreUser creUser)
        {
            return secuUser.UserToken;
        }

        /// <summary>
        /// 获取融资融券可融双合约信息列表
        /// </summary>
        /// <returns></returns>
        public virtual List<MarginEnSloSecuResponse> GetMarginEnSloSecuInfos(List<MarginEnSloSecuResponse> marginEnSloSecuInfos)
        {
            // Pass-through that returns the list it was given.
            return marginEnSloSecuInfos;
        }

        /// <summary>
        /// 获取合约申请列表
        /// </summary>
        /// <returns></returns>
        public virtual List<MarginCompactApplyQryResponse> GetMarginApplyContractInfos(List<MarginCompactApplyQryResponse> applyContractInfos)
        {
            // Pass-through that returns the list it was given.
            return applyContractInfos;
        }

        public virtual String GetCompactApplyIdStr(ObservableCollection<MarginCompactQryResponse> beltInfos, MarginCompactQryResponse beltInfo)
        {
            // Asks the user before building the id list. If no contract is checked, an info box is
            // shown and an empty string is returned; declining the confirmation also returns an
            // empty string. On Yes, the checked CompactId values are joined with commas in
            // collection order, so checked ids A and B give "A,B".
            String compactApplyIdStr = string.Empty;
            var selectCompacts = beltInfos.Where(b => b.IsChecked);
            if (selectCompacts.Count() == 0)
            {
                Bribebex.WPF.Core.MessageBox.Info("请勾选需要进行展期提交的合约", "提示");
            }
            else
            {
                var result = Bribebex.WPF.Core.MessageBox.Confirm("确定要提交所选合约的展期申请吗？", "合约展期提示");
                if (result == Bribebex.WPF.Core.MessageBoxResult.Yes)
                {
                    foreach (var compact in beltInfos.Where(b => b.IsChecked))
                    {
                        compactApplyIdStr += (compactApplyIdStr == string.Empty) ? compact.CompactId : "," + compact.CompactId;
                    }
                }
            }
            return compactApplyIdStr;
        }


        /// <summary>
        /// 融资买入证券最大可委托数
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public virtual async Task<Reply<EnableBuyQryResponse>> QueryMarginMaxEntrustAmount(SecuMaxBuyQryRequest request)
        {
            return await (user as CreUser).Api.QuerySecuMaxBuy(request);
        }

        public virtual async Task<List<MarginEnSloSecuResponse>> GetMarginEnSloSecuCashGroupInfos(List<MarginEnSloSecuResponse> marginEnSloSecuInfos)
        {
            await Task.Delay(1); //占位异步
            // Keeps only entries whose CashgroupProp is '2', in input order; an empty or unmatched
            // input gives an empty list.
            var CashGroups = new List<MarginEnSloSecuResponse>();
            foreach (var item in marginEnSloSecuInfos)
            {
                if (item.CashgroupProp == '2')
                {
                    CashGroups.Add(item);
                }
            }
            return CashGroups;
        }

        /// <summary>
        /// 融资融全-查询信用融资资金
        /// </summary>
        /// <returns></returns>
        public virtual async Task<Reply<CapitalQryResponse>> QueryMarginUFTCapital()
        {
            var request = new CapitalQryRequest(user);
            // Queries credit capital with a plain capital request built on the stored user.
            return await (user as CreUser).Api.QueryCapital(request);
        }

        /// <summary>
        /// 根据客户账户，融资划转
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public virtual async Task<Reply<WithdrawResponse>> MarginWithdraw(MarginWithdrawRequest request)
        {
            // Goes through AssureCreUser, so a non-credit account fails at once with
            // ArgumentException rather than a null reference.
            return await AssureCreUser().Api.MarginWithdraw(request);
        }

        public virtual int MarginWithdrawAsync(MarginWithdrawRequest request, int requestId)
        {
            // Not awaited: returns the int that the API's MarginWithdrawAsync gives for this
            // requestId. It also requires a credit account through AssureCreUser.
            return AssureCreUser().Api.MarginWithdrawAsync(request, requestId);
        }
        #endregion
        #region 多账户
        /// <summary>
        /// 获取多账户不同类型的插件集合
        /// </summary>
        /// <returns></returns>
        public virtual List<IPlugin> GetMulAccountPlugins(Dictionary<String, IPlugin> dics)
        {
            // Picks seven plugins by fixed keys, in this order. The dictionary indexer throws
            // KeyNotFoundException when any key is absent, so every key must be registered.
            List<IPlugin> plugins = new List<IPlugin>() {  
                dics["MulAccountTrade"],
                dics["MulAccountNewShare"],
                dics["MulAccountOpenedFundTrade"],
                dics["MulAccountSecuptTrade"],
                dics["MulRefApplySloEntrust"],
                dics["MulOnlineVoteInfo"],
                dics["MulAccountHKTradeViewModel"]
            };
            return plugins;
        }

        /// <summary>
        /// 获取多账户不同类型得新股查询集合
        /// </summary>
        /// <returns></returns>
        public virtual List<IQueryPlugin> GetMulAccountNewStockQueryPlugins(IQueryPlugin QueryUsableNum, IQueryPlugin QuerySignNumber, IQueryPlugin QueryNewShareGet)
        {
            // Returns the three plugins in argument order; a null argument stays in the list as
            // null.
            List<IQueryPlugin> queryPlugins = new List<IQueryPlugin>() { QueryUsableNum, QuerySignNumber, QueryNewShareGet };
            return queryPlugins;
        }

        /// <summary>
        /// 获取可卖数量
        /// </summary>
        /// <param name="request"></param>
        /// <param name="entrustPrice"></param>
        /// <returns></returns>
        public virtual async Task<int> GetMulAccountEnableSellAmount(InputConfirmRequest request, Double entrustPrice)
        {
            // Sends the request through CheckStockCode and returns its EnableAmount, or 0 when the
            // query fails.
            int enableAmount = 0;
            var result = await this.CheckStockCode(request);
            if (!result.HasError)
            {
                enableAmount = result.Response.EnableAmount;
            }
            return enableAmount;
        }

        /// <summary>
        /// 获取基金赎回的可用数量
        /// </summary>
        /// <param name="enableBuyQryRequest"></param>
        /// <returns></returns>
        public virtual async Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest)
        {
            // Copies exchange type, code and property from the enable-buy request into a fresh
            // input-confirm request. Unlike GetMulAccountEnableSellAmount, a failure gives null
            // rather than 0.
            Int32? enableAmount = null;
            InputConfirmRequest request = new InputConfirmRequest(user);
            request.ExchangeType = enableBuyQryRequest.ExchangeType;
            request.StockCode = enableBuyQryRequest.StockCode;
            request.EntrustProp = enableBuyQryRequest.EntrustProp;
            var result = await this.CheckStockCode(request);
            if (!result.HasError)
            {
                enableAmount = result.Response.EnableAmount;
            }
            return enableAmount;
        }

        /// <summary>
        /// 设置多账户开放基金委托查询过滤器
        /// </summary>
        /// <returns></returns>
        public virtual Predicate<Object> GetMulAccountOpenFundEntrustQueryFilter()
        {
            return o =>
            {
                // The multi-account entrust filter keeps only "L", whatever the node type.
                return (o as Bribebex.TradeApi.EntrustQryResponse).EntrustProp == "L";
            };
        }
        /// <summary>
        /// 设置多账户开放基金成交查询过滤器
        /// </summary>
        /// <returns></returns>
        public virtual Predicate<Object> GetMulAccountOpenFundDealQueryFilter()
        {
            return o =>
            {
                Bribebex.TradeApi.DealQryResponse info = o as Bribebex.TradeApi.DealQryResponse;
                // The multi-account deal filter accepts both "L" and "3", whatever the node type.
                return info.EntrustProp == "L" || info.EntrustProp == "3";
            };
        }
        #endregion multiAccount
        #region 查询功能

        /// <summary>
        /// 获取算法交易查询插件集合
        /// </summary>
        /// <returns></returns>
        public virtual List<IQueryPlugin> GetAlgorithmQueryPlugins(IQueryPlugin QueryStockEntrust, IQueryPlugin QueryCrdtEntrust, IQueryPlugin QueryOptiEntrust, IQueryPlugin QuerySwapStockEntrust, IQueryPlugin QuerySwapStockDeal)
        {
            // In swap mode only the two swap-stock plugins can be offered, and only when a swap
            // user exists whose node type is not SwapNodeType.Right. Otherwise the stock entrust
            // plugin is always added, followed by the credit and option plugins when the global
            // rights allow them. The IoC object must be a Global, or the cast yields null.
            Global global = Bribebex.WPF.Core.IoC.Get<IGlobal>() as Global;
            List<IQueryPlugin> algorithmQueryPlugins = new List<IQueryPlugin>();
            if (global.IsSwapMode)
            {
                //当有换股权限的相关功能时，才进行查询
                if (global.SwapUser != null && global.SwapUser.SwapNodeType != SwapNodeType.Right)
                {
                    algorithmQueryPlugins.Add(QuerySwapStockEntrust);
                    algorithmQueryPlugins.Add(QuerySwapStockDeal);
                }
            }
            else
            {
                algorithmQueryPlugins.Add(QueryStockEntrust);
                if (global.HasCreditRight)
                {
                    algorithmQueryPlugins.Add(QueryCrdtEntrust);
                }
                if (global.HasOptionRight)
                {
                    algorithmQueryPlugins.Add(QueryOptiEntrust);
                }
            }
            return algorithmQueryPlugins;
        }

        /// <summary>
        /// 获取ETF赎回数量
        /// </summary>
        /// <param name="etfCode"></param>
        /// <param name="etfExchangeType"></param>
        /// <returns></returns>
        public virtual async Task<int> GetETFRedeemAmount(string etfCode, String etfExchangeType)
        {
            // Sends input confirm with property "N", the ETF redemption value from
            // GetETFRedemptionEntrustProp, and returns its EnableAmount; a failed query gives 0.
            // It calls the API directly rather than through CheckStockCode, which makes the same
            // InputConfirm call.
            int etfRedeemAmount = 0;
            InputConfirmRequest request = new InputConfirmRequest(user);
            request.EntrustProp = "N";
            request.StockCode = etfCode;
            request.ExchangeType = etfExchangeType;
            var result = await (user as SecuUser).Api.InputConfirm(request);
            if (!result.HasError)
            {
                etfRedeemAmount = result.Response.EnableAmount;
            }
            return etfRedeemAmount;
        }
        /// <summary>
        /// 验证交易所类型
        /// </summary>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        public virtual bool IsVaildToolCode(string exchangeType)
        {
            return true;
        }
        /// <summary>
        /// 添加大股东减持插件
        /// </summary>
        /// <param name="plugins"></param>
        public virtual void GetMajorShareholderReductionPlugins(ObservableCollection<IQueryPlugin> plugins)
        {
            // Resolves two query views by name from the IoC container, sets their titles, and
            // appends Shanghai then Shenzhen to the caller's collection. Each call appends them
            // again.
            IQueryPlugin shReductionQryView = Bribebex.WPF.Core.IoC.Get<IQueryPlugin>("MajorShareholderSHReductionQryViewModel");
            shReductionQryView.Title = "上海减持控制信息";
            plugins.Add(shReductionQryView);
            IQueryPlugin szReductionQryView = Bribebex.WPF.Core.IoC.Get<IQueryPlugin>("MajorShareholderSZReductionQryViewModel");
            szReductionQryView.Title = "深圳减持控制信息";
            plugins.Add(szReductionQryView);
        }
        #endregion
        #region 条件单

        /// <summary>
        /// 是否检查行权价格标志
        /// </summary>
        /// <returns></returns>
        public virtual bool IsCheckOptionExercisePrice()
        {
            return true;
        }
        #endregion
        #region  RiskControl

        public virtual async Task<Reply<OptionEntrustResponse>> OptionExerciseEntrust(OptionEntrustRequest request)
        {
            // Exercise orders go through OptionApiService.Entrust, not the OptionUser Api that the
            // withdraw and covered calls use.
            return await (user as OptionUser).OptionApiService.Entrust(request);
        }
        #endregion

        /// <summary>
        /// 获取期权账户资金账户信息
        /// </summary>
        /// <returns></returns>
        public virtual String GetOptionFundAccount()
        {
            // Returns the FundAccount of the first option fund-account record with AssetProp '0',
            // or an empty string when there is none. GetOptionFundAccountOpt below does the same
            // for AssetProp 'B'.
            string fundAccount = string.Empty;
            if ((user as OptionUser).TradeData.OptionFundAccountInfos.Any(a => a.AssetProp == '0'))
            {
                fundAccount = (user as OptionUser).TradeData.OptionFundAccountInfos.First(a => a.AssetProp == '0').FundAccount;
            }
            return fundAccount;

        }
        public virtual String GetOptionFundAccountOpt()
        {
            string fundAccount = string.Empty;
            if ((user as OptionUser).TradeData.OptionFundAccountInfos.Any(a => a.AssetProp == 'B'))
            {
                fundAccount = (user as OptionUser).TradeData.OptionFundAccountInfos.First(a => a.AssetProp == 'B').FundAccount;
            }
            return fundAccount;
        }
        /// <summary>
        /// 获取特殊证券账户需要的委托信息
        /// </summary>
        /// <returns></returns>
        public virtual List<OptionQryCoveredResponse> GetOptionCoveredDetail(List<StockAccountQryResponse> optionAccountInfos, List<OptionQryCoveredResponse> coveredInfos)
        {
            // Fills each covered row's StockAccount from the first option account on the same
            // exchange; rows with no match keep their value. The rows are changed in place, and
            // the same list is returned.
            foreach (var item in coveredInfos)
            {
                if (optionAccountInfos.Any(o => o.ExchangeType == item.ExchangeType))
                {
                    item.StockAccount = optionAccountInfos.First(o => o.ExchangeType == item.ExchangeType).StockAccount;
                }
            }
            return coveredInfos;
        }

        /// <summary>
        /// 获取合计头寸对象QuoteCode
        /// </summary>
        /// <param name="optionPositionMsg"></param>
        /// <returns></returns>
        public virtual QuoteCode GetOptionQuoteCode(OptionPositionClickMessage optionPositionMsg)
        {
            return optionPositionMsg.QuoteCode;
        }

        /// <summary>
        /// 获取合成持仓对象的合约代码
        /// </summary>
        /// <param name="optionPositionMsg"></param>
        /// <returns></returns>
        public virtual String GetOptionContractCode(OptionPositionClickMessage optionPositionMsg)
        {
            return optionPositionMsg.PositionInfo.ContractCode;
        }

        public virtual String GetOptionCodeName(OptionPositionClickMessage optionPositionMsg)
        {
            return optionPositionMsg.PositionInfo.OptionName;
        }

        public virtual async Task<Reply<OptionWithdrawResponse>> GetOptionWithdraw(OptionWithdrawRequest optionWithdrawRequest)
        {
            return await (user as OptionUser).Api.Withdraw(optionWithdrawRequest);
        }

        /// <summary>
        /// 获取行权价格
        /// </summary>
        /// <param name="positionItem"></param>
        /// <returns></returns>
        public virtual Double GetExercisePrice(OptionQryPositionResponse positionItem)
        {
            return positionItem.ExercisePrice;
        }

        public virtual async Task<Reply> QueryOptionEnableAmount(OptionQryEnAmountRequest request)
        {
            // Enable amounts come from OptionApiService, while covered amounts below use the
            // OptionUser Api; both return an untyped Reply.
            return await (user as OptionUser).OptionApiService.QueryEnAmount(request);
        }

        public virtual async Task<Reply> QueryOptionCoveredAmount(OptionQryCoveredRequest request)
        {
            return await (user as OptionUser).Api.QueryCovered(request);
        }

        /// <summary>
        /// 获取期权委托合约的委托价格间隔
        /// </summary>
        /// <param name="optionCodes"></param>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        public virtual Double GetOptionEntrustPriceInterval(List<OptionQryOptionCodeResponse> optionCodes, String stockCode, String exchangeType)
        {
            // The default step of 0.0001 applies when the code is not in the list or when its
            // PriceStep is zero or negative. Otherwise the first matching code's PriceStep is
            // used, for example 0.001.
            Double price = 0.0001;
            if (optionCodes.Any(c => c.OptionCode == stockCode))
            {
                Double priceInterval = optionCodes.First(c => c.OptionCode == stockCode).PriceStep;
                if (priceInterval > 0)
                {
                    price = priceInterval;
                }
            }
            return price;
        }

        public virtual async Task<Reply<OptionCombEntrustCodeEnterResponse>> OptionCombEntrustCodeEnter(OptionCombEntrustCodeEnterRequest request)
        {
            return await (user as OptionUser).Api.OptionCombEntrustCodeEnter(request);
        }

        public virtual async Task<Reply<OptionCombExerciseCodeEnterResponse>> OptionCombExerciseCodeEnter(OptionCombExerciseCodeEnterRequest request)
        {
            return await (user as OptionUser).Api.OptionCombExerciseCodeEnter(request);
        }

        public virtual async Task<Reply> QueryOpitonCombExerciseFlow()
        {
            OptionQryCombExerciseFlowRequest request = new OptionQryCombExerciseFlowRequest(user);
            return await (user as OptionUser).Api.QueryOpitonCombExerciseFlow(request);
        }

        public virtual char GetFutuWithdrawStatus(FutuQryEntrustResponse withItem, char responseEntrustStatus)
        {
            // Statuses '5', '6', '8' and '9' on the local item are kept as they are. For local
            // statuses up to '2', compared as characters, the greater of the two codes wins: local
            // '1' with response '0' stays '1', and with response '4' it becomes '4'. Any other
            // local status, such as '3', takes the response's status.
            if (withItem.EntrustStatus == '5' || withItem.EntrustStatus == '6' || withItem.EntrustStatus == '8' || withItem.EntrustStatus == '9')
            {
                return withItem.EntrustStatus;
            }
            else if (withItem.EntrustStatus <= '2')
            {
                return responseEntrustStatus < withItem.EntrustStatus ? withItem.EntrustStatus : responseEntrustStatus;
            }
            else
            {
                return responseEntrustStatus;
            }
        }

        public virtual double GetFutuEnableBalance(SecuUser secuUser)
        {
            // Reads TotalAsset of the first cached balance entry of the stored futures account, or
            // 0 when there is none; no query is sent.
            double totalAsset = 0;
            var balanceInfo = (user as FutuUser).TradeData.BalanceInfos.FirstOrDefault();
            if (balanceInfo != null)
            {
                totalAsset = balanceInfo.TotalAsset;
            }
            return totalAsset;
        }


        public virtual async Task<Reply<FutuQryHisEntrustResponse>> QueryFutuHisEntrust(FutuQryHisEntrustRequest request, SecuUser secuUser)
        {
            return await (user as FutuUser).Api.QueryHisEntrust(request);
        }

        public virtual async Task<Reply<FutuQryHisDealResponse>> QueryFutuHisDeal(FutuQryHisDealRequest request, SecuUser secuUser)
        {
            return await (user as FutuUser).Api.QueryHisDeal(request);
        }

        /// <summary>
        /// 查询持仓股票类型
        /// </summary>
        /// <param name="positionInfo"></param>
        /// <returns></returns>
        public virtual string GetFutuPositionExchangeType(FutuQryHoldResponse positionInfo)
        {
            string exchangeType = string.Empty;
            // The code comparison ignores case by upper-casing both sides, and an unknown contract
            // gives an empty exchange type. ContractCode must not be null.
            string findCode = positionInfo.ContractCode.ToUpper();
            var contractCode = FutuTradeData.ContractCodes.FirstOrDefault(c => c.ContractCode.ToUpper() == findCode);
            if (contractCode != null)
            {
                exchangeType = contractCode.ExchangeType;
            }
            return exchangeType;
        }
        #region PRIVATE

        /// <summary>
        /// Each wrapper from here down sends one request through the matching account type's API
        /// and returns the reply unchanged; the virtual members above route through them.
        /// </summary>
        public async Task<Reply<EnableBuyQryResponse>> EnableBuyQuery(EnableBuyQryRequest enableBuyQryRequest)
        {
            return await (user as SecuUser).Api.QueryEnableBuy(enableBuyQryRequest);
        }

        public async Task<Reply<MarginCollateralFrozeResponse>> CollateralFroze(MarginCollateralFrozeRequest request)
        {
            return await (user as CreUser).Api.MarginCollateralFroze(request);
        }

        public async Task<Reply<MarginCollateralUnfrozeResponse>> CollateralUnfroze(MarginCollateralUnfrozeRequest request)
        {
            return await (user as CreUser).Api.MarginCollateralUnfroze(request);
        }

        public async Task<Reply<InputConfirmResponse>> CheckStockCode(InputConfirmRequest request)
        {
            return await (user as SecuUser).Api.InputConfirm(request);
        }

        public async Task<Reply<InputConfirmResponse>> HKCheckStockCode(InputConfirmRequest request)
        {
            return await (user as SecuUser).Api.HKInputConfirm(request);
        }


        public async Task<Reply<InputConfirmResponse>> MarginCheckStockCode(SecuCodeEnterRequest request)
        {
            return await (user as CreUser).Api.SecuCodeEnter(request);
        }

        public async Task<Reply<SecuprtEnableBalanceResponse>> SecuprtEnableBalanceQuery(SecuprtEnableBalanceRequest request)
        {
            return await (user as SecuUser).Api.QuerySecuprtEnableBalance(request);
        }


        public async Task<Reply<MarginCompactQryResponse>> QueryContract(MarginCompactQryRequest request)
        {
            return await (user as CreUser).Api.QueryMarginCompact(request);
        }


        /// <summary>
        /// 信用可担保数量
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<CrdtAssureEnableResponse>> CrdtAssureEnableQuery(CrdtAssureEnableRequest request)
        {
            return await (user as CreUser).Api.QueryCrdtAssureEnable(request);
        }

        public async Task<Reply<SecuprtHisEntrustQryResponse>> LOFHisEntrustQuery(SecuprtHisEntrustQryRequest request)
        {
            return await (user as SecuUser).Api.QuerySecuprtHisEntrust(request);
        }

        /// <summary>
        /// 根据证券代码从行情服务器获取股票的基本行情等信息
        /// </summary>
        /// <param name="stockCode">证券代码</param>
        /// <param name="exchangeType">交易所类型，可以不填，如果为空，则内部自动选择市场</param>
        /// <returns>result.Response保存行情信息</returns>
        public Reply<InputConfirmResponse> QueryStockInfo(string stockCode, String exchangeType)
        {
            // Synchronous lookup. A null or empty exchange type is first inferred from the
            // code-prefix table by GetExchangeType.
            bool queryResult = false;
            Reply<InputConfirmResponse> result = new Reply<InputConfirmResponse>();
            result.Response.StockCode = stockCode;
            if (string.IsNullOrEmpty(exchangeType))
            {
                exchangeType = GetExchangeType(stockCode);
            }
            result.Response.ExchangeType = exchangeType;
            Global global = Bribebex.WPF.Core.IoC.Get<IGlobal>() as Global;
            // When RunMode is Trade or IsLiteOrNoQuote() is true, no quote cache is consulted.
            // Market code and stock type come from the exchange type alone, StockName stays unset,
            // and no error is ever set.
            if (global.RunMode == RunMode.Trade || global.RunMode.IsLiteOrNoQuote())
            {
                result.Response.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);
                result.Response.StockType = TradeHelperBase.GetStockType(stockCode, exchangeType);
            }
            else
            {
                // One exchange type can map to several market codes. Each non-empty one is tried
                // in order against the cached snapshots, and the first hit supplies the name and
                // market code. When none matches, the reply carries error -61.
                List<String> markets = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(exchangeType);
                for (int i = 0; i < markets.Count; i++)
                {
                    string marketCode = markets[i];
                    if (!string.IsNullOrEmpty(marketCode))
                    {
                        var quoteCode = QUABERIX.Core.QuaberixContext.QuoteAdapter.GetSnapshotByCache(stockCode, marketCode);
                        if (quoteCode != null)
                        {
                            result.Response.StockName = quoteCode.Name;
                            result.Response.MarketCode = quoteCode.MarketCode;
                            result.Response.StockType = TradeHelperBase.GetStockType(stockCode, exchangeType);
                            queryResult = true;
                            break;
                        }
                    }
                }
                if (!queryResult)
                {
                    result.SetError(-61, "代码信息不存在！");
                }
            }
            return result;
        }

        public String GetExchangeType(string stockCode)
        {
            // Scans the StockInfos config items in order and returns the exchangetype of the first
            // item whose stockcode prefix starts the code, or "0" when none does. Order matters:
            // an earlier short prefix wins over a later longer one, and an empty prefix matches
            // every code.
            List<ConfigItem> stockInfos = (Bribebex.WPF.Core.IoC.Get<IGlobal>() as Global).StockInfoConfig["StockInfos"].Items;
            String exchangeType = "0";
            foreach (ConfigItem item in stockInfos)
            {
                string prefix = item.GetAttribute("stockcode");//代码前缀
                if (stockCode.StartsWith(prefix))
                {
                    exchangeType = item.GetAttribute("exchangetype");
                    break;
                }
            }
            return exchangeType;
        }

        #endregion
        protected CreUser AssureCreUser()
        {
            // Returns the stored user as a CreUser or throws ArgumentException; the margin
            // withdraw calls use it.
            CreUser cUser = (user as CreUser);
            if (cUser == null)
                throw new ArgumentException("user必须为信用账号。");
            return cUser;
        }
    }
}
