/*
 * Adapts the HSCompany workflow for TFATP accounts: sellable-amount lookups, new-share
 * subscription limits, deal filtering and the plugin sets for multi-account trading. The User
 * given to the constructor is stored and cast to SecuUser wherever the stock API is needed.
 * New-share methods classify a stock with the same test on the code prefix and exchange type, then
 * pick the matching quota.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class TFATPCompany : HSCompany
    {
        /// <summary>
        /// Same User instance passed to the base constructor, kept for casting to SecuUser.
        /// </summary>
        private User user;

        public TFATPCompany(User user) : base(user)
        {
            this.user = user;
        }

        /// <summary>
        /// Returns null rather than 0 when the query fails, so callers can tell a failed query from
        /// a zero sellable amount. Exchange types "G" and "S" are queried through QueryHKEnableBuy;
        /// all others go through EnableBuyQuery, which is not defined in this class.
        /// </summary>
        public override async Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            int? enableAmount = null;

            // The empty reply is always replaced by one of the two query branches below.
            var response = new Reply<EnableBuyQryResponse>();
            var request = new EnableBuyQryRequest(user)
            {
                StockCode = inputConfirmResult.StockCode,
                ExchangeType = inputConfirmResult.ExchangeType,
                EntrustPrice = entrustPrice,
                EntrustProp = entrustProp,
                EntrustBs = '2',
                StockAccount = inputConfirmResult.StockAccount
            };

            if (request.ExchangeType == "G" || request.ExchangeType == "S")
                response = await ((SecuUser)user).Api.QueryHKEnableBuy(request);
            else
                response = await EnableBuyQuery(request);
            if (!response.HasError)
            {
                enableAmount = response.Response.EnableSellAmount;
            }

            return enableAmount;
        }

        /// <summary>
        /// isScience is 0 for codes starting "688" or "689" with ExchangeType "1", and 1 otherwise.
        /// It returns the smaller of HighAmount and the matching quota; for example, HighAmount
        /// 5000 and StibEnableQuota 3000 give 3000. When the two are equal, the quota value is
        /// returned, which is the same number.
        /// </summary>
        public override int GetNewStockSubscribeAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            var isScience = (newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) && newStockInfo.ExchangeType == "1" ? 0 : 1;

            if (isScience == 0)
            {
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

        /// <summary>
        /// Uses the same isScience classification as GetNewStockSubscribeAmount but returns the
        /// quota itself, not capped by HighAmount.
        /// </summary>
        public override int GetNewStockUseableAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            var isScience = (newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) && newStockInfo.ExchangeType == "1" ? 0 : 1;

            if (isScience == 0)
            {
                return newStockQuotaInfo.StibEnableQuota;
            }
            else
            {
                return newStockQuotaInfo.EnableAmount;
            }
        }

        /// <summary>
        /// Deals come straight from the API rather than the TradeData cache. A reply with an error
        /// or no rows is returned untouched.
        /// </summary>
        public override async Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(Predicate<object> filter, SecuprtDealQryRequest secuprtRequest)
        {
            var dealRpsRsp = await ((SecuUser)user).Api.QuerySecuprtDeal(secuprtRequest);

            if (!dealRpsRsp.HasError && dealRpsRsp.Result.Count > 0)
            {
                List<SecuprtDealQryResponse> secuprtDealInfos = new List<SecuprtDealQryResponse>();
                for (int i = 0; i < dealRpsRsp.Result.Count; i++)
                {
                    var secuprtDealInfo = dealRpsRsp.Result[i];
                    // Keeps a deal only if the text before the first '&' in EntrustNo is
                    // non-empty: "123&x" is kept, "&123" is dropped.
                    if (!string.IsNullOrEmpty(secuprtDealInfo.EntrustNo.Split('&')[0]))
                    {
                        // Names that are empty or all whitespace are filled in from
                        // MarketExchangeTypeHelper.
                        if (string.IsNullOrEmpty(secuprtDealInfo.StockName.Trim()))
                        {
                            secuprtDealInfo.StockName = MarketExchangeTypeHelper.GetStockName(secuprtDealInfo.StockCode, secuprtDealInfo.ExchangeType);
                        }

                        secuprtDealInfos.Add(secuprtDealInfo);
                    }
                }

                dealRpsRsp.Result = secuprtDealInfos;
            }

            return dealRpsRsp;
        }

        /// <summary>
        /// Unlike GetEnableSellAmount, this always uses EnableBuyQuery and returns 0 on failure. On
        /// success it returns the larger of EnableSellAmount and EnableAmount; for example, 300 and
        /// 200 give 300.
        /// </summary>
        public override async Task<int> GetMulAccountEnableSellAmount(InputConfirmRequest request, double entrustPrice)
        {
            int enableAmount = 0;

            var response = new Reply<EnableBuyQryResponse>();
            var enableBuyQryRequest = new EnableBuyQryRequest(user)
            {
                StockCode = request.StockCode,
                ExchangeType = request.ExchangeType,
                EntrustPrice = entrustPrice,
                EntrustProp = request.EntrustProp,
                EntrustBs = '2'
            };

            response = await EnableBuyQuery(enableBuyQryRequest);

            if (!response.HasError)
            {
                enableAmount = response.Response.EnableSellAmount > response.Response.EnableAmount ? response.Response.EnableSellAmount : response.Response.EnableAmount;
            }

            return enableAmount;
        }

        /// <summary>
        /// Indexing the dictionary throws KeyNotFoundException if "MulAccountTrade" or
        /// "MulAccountNewShare" is absent.
        /// </summary>
        public override List<IPlugin> GetMulAccountPlugins(Dictionary<string, IPlugin> dics)
        {
            var plugins = new List<IPlugin>
            {
                dics["MulAccountTrade"],
                dics["MulAccountNewShare"]
            };

            return plugins;
        }

        /// <summary>
        /// The returned list holds only QueryUsableNum.
        /// </summary>
        public override List<IQueryPlugin> GetMulAccountNewStockQueryPlugins(IQueryPlugin QueryUsableNum, IQueryPlugin QuerySignNumber, IQueryPlugin QueryNewShareGet)
        {
            var queryPlugins = new List<IQueryPlugin>
            {
                QueryUsableNum
            };

            return queryPlugins;
        }

        /// <summary>
        /// 是否有效的工具交易代码
        /// </summary>
        /// <returns></returns>
        public override bool IsVaildToolCode(string exchangeType)
        {
            if (exchangeType == "G" || exchangeType == "S")
                return false;
            return true;
        }
    }
}
