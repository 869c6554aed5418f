/*
 * Minimal HSCompany variant: stock lookup is the inherited QueryStockInfo after a one-millisecond
 * await, and buy-power, sell-amount, new stock and new bond queries return fixed results without
 * calling the trading API.
 */
using System;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.Core;
using System.Net.Http;

namespace Bribebex.PTrade.Core
{
    public class HTSMINICompany : HSCompany
    {
        User user = null;
        public HTSMINICompany(User user) : base(user) { this.user = user; }

        public override async Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            await Task.Delay(1);
            // No stock type is rejected and no delist check runs; the lookup reply is returned as
            // it comes.
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }

        public override async Task<Reply<EnableBuyQryResponse>> GetEnableBuyQuery(EnableBuyQryRequest request)
        {
            await Task.Delay(1);
            return new Reply<EnableBuyQryResponse>();
        }

        public override async Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            await Task.Delay(1);
            // Always null, whatever input, price or prop is given.
            return null;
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
    }
}
