/*
 * Adapts the shared HSCompany trading operations for one broker setup by overriding a set of its
 * queries. Stock lookup goes through the inherited QueryStockInfo, and a result of stock type "Z"
 * is then turned into an error. Buy-power, sell-amount, new stock, new bond and fund-redeem
 * queries return fixed results without calling the trading API. Combined entrust and deal queries
 * read the SecuUser's TradeData through the caller's filter.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Core
{
    public class HTFTSCompany:HSCompany
    {
        /// <summary>
        /// Kept beside the base class copy so the overrides can cast it to SecuUser; the combined
        /// queries throw if it is not one.
        /// </summary>
        User user;
        public HTFTSCompany(User user) : base(user) { this.user = user; }

        public override async Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            // The one-millisecond await only makes the method complete asynchronously; the result
            // does not depend on it.
            await Task.Delay(1);
            var reply = this.QueryStockInfo(request.StockCode , request.ExchangeType);

            // A successful lookup whose StockType is "Z" becomes an error reply, so callers treat
            // that code as unsupported instead of using its info.
            if (!reply.HasError && reply.Response.StockType == "Z")
            {
                reply.SetError("不支持该代码品种！");
            }

            return reply;
        }

        public override async Task<Reply<EnableBuyQryResponse>> GetEnableBuyQuery(EnableBuyQryRequest request)
        {
            await Task.Delay(1);
            return new Reply<EnableBuyQryResponse>();
        }

        public override async Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            await Task.Delay(1);
            return null;
        }

        /// <summary>
        /// The available amount is ignored: with defaultAmount 100 and enableAmount 30 the result
        /// is still 100.
        /// </summary>
        public override int SetDefaultEntrustAmount(int? enableAmount, int defaultAmount)
        {
            return defaultAmount;
        }

        public override async Task<Reply<NewStockQryResponse>> QueryNewStock(NewStockQryRequest request)
        {
            await Task.Delay(1);
            return new Reply<NewStockQryResponse>();
        }

        public override async Task<Reply<NewStockQryResponse>> QueryNewBond(NewStockQryRequest request)
        {
            await Task.Delay(1);
            return new Reply<NewStockQryResponse>();
        }

        public override async Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest)
        {
            await Task.Delay(1);
            // Returns 0 rather than null, so callers get a zero redeemable amount instead of no
            // answer.
            return 0;
        }

        public override async Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust(Predicate<EntrustQryResponse> entrustFilter, SecuprtEntrustQryRequest secuprtEntrustRequest)
        {
            await Task.Delay(1);
            return (user as Bribebex.PBOXFAST.Infrastructure.SecuUser).TradeData.GetEntrustInfos(entrustFilter);
        }

        public override async Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal(Predicate<DealQryResponse> dealFilter, SecuprtDealQryRequest secuprtDealRequest)
        {
            await Task.Delay(1);
            return (user as Bribebex.PBOXFAST.Infrastructure.SecuUser).TradeData.GetDealInfos(dealFilter);
        }
    }
}
