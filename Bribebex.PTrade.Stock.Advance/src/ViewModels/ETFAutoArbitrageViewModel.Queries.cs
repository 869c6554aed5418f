/*
 * Wraps two trading-API lookups for the ETF arbitrage view model: listing ETF codes and fetching
 * one ETF's component stocks, each built from SecuUser and awaited.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    //ETF套利
    public partial class ETFAutoArbitrageViewModel:ToolPlugin
    {
        // 查询ETF代码
        private async Task<Reply<ETFCodeQryResponse>> QueryETFCode()
        {
            // The request is built from SecuUser, the same account whose Api sends it.
            var request = new ETFCodeQryRequest(SecuUser);
            var reply = await SecuUser.Api.QueryETFCode(request);
            return reply;
        }

        // 查询ETF成分股
        private async Task<Reply<ETFComponentQryResponse>> QueryETFComponent(string stockCode,string exchangeType)
        {
            // Code and exchange type pass through unchecked, so null or empty values go straight
            // to the API.
            var request = new ETFComponentQryRequest(SecuUser) { StockCode = stockCode ,ExchangeType= exchangeType};

            var reply = await SecuUser.Api.QueryETFComponent(request);
            return reply;
        }
    }
}
