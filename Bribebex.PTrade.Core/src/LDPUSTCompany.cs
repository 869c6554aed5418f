/*
 * Adapts the shared HSCompany trading behaviour for one counter by overriding queries for stock
 * info, sellable, subscribable and redeemable amounts, ETF entrust filters, Hong Kong capital and
 * lot sizes, and several margin-collateral operations. Most amount queries build an
 * EnableBuyQryRequest with direction '2' and send it through the inherited EnableBuyQuery;
 * GetEnableSellAmount sends exchange types "G" and "S" to the SecuUser API's QueryHKEnableBuy
 * instead. Several overrides give fixed answers or build a reply locally without calling the
 * counter. Hong Kong capital can be estimated from a configured stock's buyable balance at its
 * last quote price. The only state kept here is the User passed to the constructor.
 */
using QUABERIX.Common.Models;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public class LDPUSTCompany : HSCompany
    {
        /// <summary>
        /// The user given to the constructor; requests are built from it, and several methods cast
        /// it to SecuUser to reach the API or local trade data.
        /// </summary>
        private User user;

        public LDPUSTCompany(User user): base(user)
        {
            this.user = user;
        }

        /// <summary>
        /// 通过股票代码获取股票信息(代码，名称，市场交易所，最小交易单位等)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public override async Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            // CheckStockCode is inherited; the market code is filled in only when that check
            // succeeds.
            Reply<InputConfirmResponse> result = await this.CheckStockCode(request);

            if (!result.HasError)
            {
                // The market code is taken from the request's exchange type, using the first code
                // the helper maps it to; FirstOrDefault gives null when none is mapped.
                result.Response.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(request.ExchangeType).FirstOrDefault();
            }

            return result;
        }

        /// <summary>
        /// 用户获取可卖股票查询
        /// </summary>
        public override async Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            int? enableAmount = null;
            if (inputConfirmResult != null)
            {
                // Direction '2' is the one used by every sellable-amount query in this class; the
                // Hong Kong buyable query in QueryHKCapital uses '1'.
                EnableBuyQryRequest request = new EnableBuyQryRequest(user)
                {
                    StockCode = inputConfirmResult.StockCode,
                    ExchangeType = inputConfirmResult.ExchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustProp = entrustProp,
                    EntrustBs = '2',
                    StockAccount=inputConfirmResult.StockAccount
                };
                Reply<EnableBuyQryResponse> result = null;
                // Exchange types "G" and "S" go to the Hong Kong query on the SecuUser API; every
                // other exchange type uses the inherited EnableBuyQuery.
                if (request.ExchangeType == "G" || request.ExchangeType =="S")
                {
                    result = await (user as SecuUser).Api.QueryHKEnableBuy(request);
                }
                else
                {
                    result = await EnableBuyQuery(request);
                }
                if (!result.HasError)
                {
                    // Takes the larger of the two amounts, e.g. EnableSellAmount 300 and
                    // EnableAmount 500 give 500; equal values return EnableAmount. On error the
                    // result stays null.
                    enableAmount = result.Response.EnableSellAmount > result.Response.EnableAmount ? result.Response.EnableSellAmount : result.Response.EnableAmount;
                }
            }
            return enableAmount;
        }
 
        /// <summary>
        /// 获取新股可申购数量
        /// </summary>
        public override int GetNewStockSubscribeAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            // Codes starting with "688" or "689" on exchange type "1" are capped by
            // StibEnableQuota instead of EnableAmount.
            if ((newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) && newStockInfo.ExchangeType == "1")
            {
                // Returns the smaller of the per-issue HighAmount and the quota, e.g. HighAmount
                // 5000 and quota 3500 give 3500; a tie returns the quota.
                return newStockInfo.HighAmount < newStockQuotaInfo.StibEnableQuota ? newStockInfo.HighAmount : newStockQuotaInfo.StibEnableQuota;
            }
            return newStockInfo.HighAmount < newStockQuotaInfo.EnableAmount ? newStockInfo.HighAmount : newStockQuotaInfo.EnableAmount;
        }

        /// <summary>
        /// 返回剩余申购额度
        /// </summary>
        public override int GetNewStockUseableAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {

            // Same branch test as GetNewStockSubscribeAmount, but the quota is returned without
            // capping it by HighAmount.
            if ((newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) && newStockInfo.ExchangeType == "1")
            {
                return newStockQuotaInfo.StibEnableQuota;
            }
            return newStockQuotaInfo.EnableAmount;
        }
        /// <summary>
        /// 获取是否支持买入质押回购
        /// </summary>
        public override bool GetIsSupportBuyRepo()
        {
            // Always reports that buying pledged repo is not supported.
            return false;
        }

        /// <summary>
        /// 当期委托数量额度的委托方向
        /// </summary>
        public override char GetReverseAmountQueryBs(char entrustBs)
        {
            // The amount query uses the same direction as the order itself.
            return entrustBs;
        }
        /// <summary>
        /// 获取原货基可赎回数量
        /// </summary>
        public override async Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest)
        {
            int? enableAmount = null;
            // The caller's request is sent unchanged and always through EnableBuyQuery, never the
            // Hong Kong route.
            Reply<EnableBuyQryResponse> result = await EnableBuyQuery(enableBuyQryRequest);
            if (!result.HasError)
            {
                // Only EnableSellAmount is read here, unlike GetEnableSellAmount, which takes the
                // larger of two amounts; the result stays null on error.
                enableAmount = result.Response.EnableSellAmount;
            }
            return enableAmount;
        }

        /// <summary>
        /// 获取ETF申赎交易类型
        /// </summary>
        public override string GetETFRedemptionEntrustProp(EntrustMode entrustMode)
        {
            // Subscribe maps to "P02" and any other mode to "N"; both values must stay in the two
            // ETF filters below.
            return entrustMode == EntrustMode.Subscribe ? "P02" : "N";
        }

        /// <summary>
        /// 获取ETF申赎委托查询过滤条件
        /// </summary>
        public override Predicate<object> GetETFRedemptionEntrustQueryFilter()
        {
            return (o) =>
            {
                var entrust = o as EntrustQryResponse;
                // Accepts the two props produced by GetETFRedemptionEntrustProp plus "OFS", "OFC"
                // and "OFR"; this list is kept identical to the one in the deal filter.
                return entrust.EntrustProp == "P02" || entrust.EntrustProp == "N" || entrust.EntrustProp == "OFS" || entrust.EntrustProp == "OFC" || entrust.EntrustProp == "OFR";
            };
        }

        /// <summary>
        /// 获取ETF申赎成交查询过滤条件
        /// </summary>
        public override Predicate<object> GetETFRedemptionDealQueryFilter()
        {
            return (o) =>
            {
                var deal = o as DealQryResponse;
                // Same property list as the entrust filter, applied to deal rows.
                return deal.EntrustProp == "P02" || deal.EntrustProp == "N" || deal.EntrustProp == "OFS" || deal.EntrustProp == "OFC" || deal.EntrustProp == "OFR";
            };
        }

        public override async Task<Reply> MoneyMarketFundWithdraw(string entrustNo, string stockCode, string exchangeType, string entrustProp)
        {
            // The request carries the entrust number, prop and exchange type; stockCode is not
            // placed in it.
            SecuprtWithdrawRequest request = new SecuprtWithdrawRequest(user)
            {
                EntrustNo = entrustNo,
                EntrustProp = entrustProp,
                ExchangeType = exchangeType
            };
            // Sent directly through the SecuUser API rather than through an inherited helper.
            return await (user as SecuUser).Api.SecuprtWithdraw(request);
        }

        /// <summary>
        /// 根据股票代码查询股票信息
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <param name="entrustProp"></param>
        /// <returns></returns>
        public override async Task<Reply<InputConfirmResponse>> GetHKStockInfo(string stockCode, string exchangeType, string entrustProp)
        {
            // The reply is built locally without a counter call; the delay only gives the method
            // an await.
            await Task.Delay(1);

            // The nested initializer assigns into the Response object that the Reply already holds
            // rather than replacing it; StockType is fixed at "0" and the name is looked up from
            // the code and exchange type.
            Reply<InputConfirmResponse> reply = new Reply<InputConfirmResponse>()
            {
                Response =
                {
                    StockCode = stockCode,
                    ExchangeType = exchangeType,
                    StockType = "0",
                    StockName = MarketExchangeTypeHelper.GetStockName(stockCode, exchangeType)
                }
            };
            return reply;

        }
        /// <summary>
        /// 获取委托数量间隔
        /// </summary>
        /// <param name="inputConfirm"></param>
        /// <returns></returns>
        public override int GetHKEntrustAmountInterval(InputConfirmResponse inputConfirm, char entrustBs)
        {
            // Starts at 500 and keeps that value unless the snapshot callback has set
            // SharesPerHand by the time the method returns; the entrustBs argument is not read.
            int interval = 500;
            string stockCode = inputConfirm.StockCode;
            string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(inputConfirm.ExchangeType);
            QuoteHelper.GetSnapshot(stockCode, marketCode, (q) =>
            {
                interval = q.SharesPerHand;
            }, null);
            return interval;
        }

        /// <summary>
        /// 获取港股资产
        /// </summary>
        public override async Task<Reply<CapitalQryResponse>> QueryHKCapital()
        {
            // A system config flag chooses between estimating Hong Kong capital from a buyable
            // query and asking the counter for it.
            var config = ((Global)Bribebex.WPF.Core.IoC.Get<Bribebex.TradeApi.IGlobal>(null)).SystemConfig.GetItem("DefaultConfig/LDPUSTHKCapitalByQueryAmount");
            if (config != null && config.Value.CastTo<bool>(false))
            {
                Reply<CapitalQryResponse> reply = new Reply<CapitalQryResponse>();
                // Stock code and exchange type are read from settings under the same key path plus
                // "/StockCode" and "/ExchangeType"; if either is null or empty, the reply is
                // returned with no rows added.
                string stockCode = SettingService.Read<string>($"{"DefaultConfig/LDPUSTHKCapitalByQueryAmount"}/StockCode");
                string exchangeType = SettingService.Read<string>($"{"DefaultConfig/LDPUSTHKCapitalByQueryAmount"}/ExchangeType");
                if (!string.IsNullOrEmpty(stockCode) && !string.IsNullOrEmpty(exchangeType))
                {
                    // Stays 0 unless the snapshot callback supplies the last price before the
                    // request is built.
                    double lastPrice = 0;
                    QuoteHelper.GetSnapshot(stockCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType), (q) =>
                    {
                        lastPrice = (double)q.LastPrice;
                    }, null);
                    // A buy-side ('1') query with prop "HKN" and one price level at the last
                    // price; its EnableBalance becomes the capital figure.
                    EnableBuyQryRequest request = new EnableBuyQryRequest(user)
                    {
                        StockCode = stockCode,
                        ExchangeType = exchangeType,
                        EntrustPrice = lastPrice,
                        EntrustProp = "HKN",
                        EntrustBs = '1',
                        MaxPriceLevels = 1
                    };
                    // Resolved through CompanyService for this user rather than called on this
                    // instance.
                    var result = await CompanyService.Instance.GetCompany(user).GetHKEnableBuyQuery(request);
                    if (!result.HasError)
                    {
                        // Only EnableBalance is filled; the other capital fields keep their
                        // defaults. On error no row is added.
                        CapitalQryResponse capital = new CapitalQryResponse() { EnableBalance = result.Response.EnableBalance };
                        reply.Result.Add(capital);
                    }
                }
                return reply;
            }
            // Reached when the config item is missing or its value is not true.
            return await (user as SecuUser).Api.QueryHKCapital(new CapitalQryRequest(user));
        }

        /// <summary>
        /// 获取港股未成交合单委托
        /// </summary>
        public override async Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust(Predicate<EntrustQryResponse> entrustFilter, SecuprtEntrustQryRequest secuprtEntrustRequest)
        {
            await Task.Delay(1);
            // Rows come from the user's locally held trade data filtered by the predicate; the
            // request argument is not sent anywhere.
            return (user as SecuUser).TradeData.GetEntrustInfos(entrustFilter);
        }

        /// <summary>
        /// 获取港股已成交合单委托
        /// </summary>
        public override async Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal(Predicate<DealQryResponse> dealFilter, SecuprtDealQryRequest secuprtDealRequest)
        {
            await Task.Delay(1);
            // Same as the entrust query: local deal data filtered by the predicate, with the
            // request argument unused.
            return (user as SecuUser).TradeData.GetDealInfos(dealFilter);
        }

        /// <summary>
        /// 冻结信用账户融券担保证券
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public override async Task<Reply<MarginCollateralFrozeResponse>> SetCollateralFroze(MarginCollateralFrozeRequest request)
        {
            await Task.Delay(1);
            // No counter call is made; a new reply is returned as is.
            return new Reply<MarginCollateralFrozeResponse>();
        }

        /// <summary>
        /// 解除冻结信用账户融券担保证券
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public override async Task<Reply<MarginCollateralUnfrozeResponse>> SetCollateralUnfroze(MarginCollateralUnfrozeRequest request)
        {
            await Task.Delay(1);
            // Like freezing, unfreezing builds a new reply without calling the counter.
            return new Reply<MarginCollateralUnfrozeResponse>();
        }

        /// <summary>
        /// 划转担保品时，获取柜台的userToken
        /// </summary>
        /// <param name="secuUser"></param>
        /// <param name="creUser"></param>
        /// <returns></returns>
        public override string GetCollateraTranserUserToken(SecuUser secuUser, CreUser creUser)
        {
            // The token comes from the credit user; secuUser is not read.
            return creUser.UserToken;
        }

        /// <summary>
        /// 查询信用账户的担保可用数量
        /// </summary>
        public override async Task<int?> GetCrdtAssureEnable(CrdtAssureEnableRequest request, SecuUser secuUser, string secuStockAccount)
        {
            await Task.Delay(1);
            // Always returns null without querying.
            return null;
        }

        /// <summary>
        /// 查询担保品划转数量
        /// </summary>
        public override async Task<Reply<MarginEntransAmountQryResponse>> QueryMarginEntransAmount(MarginEntransAmountQryRequest request)
        {
            await Task.Delay(1);
            // Returns a new reply without querying the counter.
            return new Reply<MarginEntransAmountQryResponse>();
        }

        /// <summary>
        /// 统一账户查询可卖数量时，使用普通交易的可卖查询
        /// </summary>
        public override async Task<int> GetMulAccountEnableSellAmount(InputConfirmRequest request, double entrustPrice)
        {
            // Unlike GetEnableSellAmount, this always uses EnableBuyQuery, sets no stock account
            // and returns 0 rather than null on error.
            int enableAmount = 0;

            EnableBuyQryRequest enableRequest = new EnableBuyQryRequest(user)
            {
                StockCode = request.StockCode,
                ExchangeType = request.ExchangeType,
                EntrustPrice = entrustPrice,
                EntrustProp = request.EntrustProp,
                EntrustBs = '2'
            };
            Reply<EnableBuyQryResponse> result = await EnableBuyQuery(enableRequest);
            if (!result.HasError)
            {
                // Larger of the two amounts, as in GetEnableSellAmount.
                enableAmount = result.Response.EnableSellAmount > result.Response.EnableAmount ? result.Response.EnableSellAmount : result.Response.EnableAmount;
            }
            return enableAmount;
        }

        /// <summary>
        /// 统一账户获取插件
        /// </summary>
        public override List<IPlugin> GetMulAccountPlugins(Dictionary<string, IPlugin> dics)
        {
            // Both keys must be present; the dictionary indexer throws KeyNotFoundException
            // otherwise. The list order is trade first, then new share.
            return new List<IPlugin>()
            {
                dics["MulAccountTrade"],
                dics["MulAccountNewShare"]
            };
        }

        /// <summary>
        /// 获取统一账户新股查询的各种页签
        /// </summary>
        public override List<IQueryPlugin> GetMulAccountNewStockQueryPlugins(IQueryPlugin QueryUsableNum, IQueryPlugin QuerySignNumber, IQueryPlugin QueryNewShareGet)
        {
            // Tabs are returned in parameter order.
            return new List<IQueryPlugin>() { QueryUsableNum, QuerySignNumber, QueryNewShareGet };
        }

        /// <summary>
        /// Adds nothing, so the collection is left as passed in.
        /// </summary>
        public override void GetMajorShareholderReductionPlugins(ObservableCollection<IQueryPlugin> plugins)
        {
         
        }

        /// <summary>
        /// 查询ETF可赎回的数量
        /// </summary>
        public override async Task<int> GetETFRedeemAmount(string etfCode, string etfExchangeType)
        {
            int etfRedeemAmount = 0;
            // Price is fixed at 1 and prop "N", the same prop GetETFRedemptionEntrustProp gives
            // for non-subscribe modes; only EnableSellAmount is read, and 0 is returned on error.
            EnableBuyQryRequest request = new EnableBuyQryRequest(user)
            {
                StockCode = etfCode,
                ExchangeType = etfExchangeType,
                EntrustPrice = 1,
                EntrustProp = "N",
                EntrustBs = '2'
            };
            Reply<EnableBuyQryResponse> result = await EnableBuyQuery(request);
            if (!result.HasError)
            {
                etfRedeemAmount = result.Response.EnableSellAmount;
            }
            return etfRedeemAmount;
        }

        /// <summary>
        /// 查询银行转账可转金额
        /// </summary>
        /// <returns></returns>
        public override async Task<double?> GetBankTransferFetchBalance(User user)
        {
            // Starts at 0 rather than null, so a user of none of the four types below yields 0.
            double? fetchBalance = 0;
            // The parameter hides the user field, so the type test is on the argument, not on the
            // constructor's user.
            if (user is SecuUser)
            {
                SecuUser secuUser = user as SecuUser;
                // Capital is re-queried before FetchBalance is read so the value is current.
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
                // Option users take FetchBalance from the first asset row after refreshing assets.
                fetchBalance = optionUser.TradeData.Asset[0].FetchBalance;
            }
            else if (user is FutuUser)
            {
                FutuUser futuUser = user as FutuUser;
                // Balance info is refreshed before the first row is read.
                await futuUser.TradeData.QueryBalanceInfo();
                // For futures users the withdrawable funds are returned rather than the total
                // asset, taken from the first row.
                fetchBalance = futuUser.TradeData.BalanceInfos[0].EnableBalance;
            }

            return fetchBalance;
        }
    }
}
