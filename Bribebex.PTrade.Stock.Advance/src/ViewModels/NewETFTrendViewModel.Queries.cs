/*
 * Wraps the trade API queries used by the ETF trend view model: two methods build requests bound
 * to SecuUser and return the API reply as is, and one refreshes capital, position and entrust data
 * in turn.
 */
using System.Threading.Tasks;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
    {

        private async Task<Reply<ETFCodeQryResponse>> QueryETFCode()
        {
            var req = new ETFCodeQryRequest(SecuUser);
            return await SecuUser.Api.QueryETFCode(req);
        }

        private async Task<Reply<ETFComponentQryResponse>> QueryETFETFComponent(string stockCode, string exchangeType)
        {
            var req = new ETFComponentQryRequest(SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType
            };
            return await SecuUser.Api.QueryETFComponent(req);
        }

        private async Task QueryAccountInfo()
        {
            // Queries run one after another, each awaited, so ETFTrendTipInfo names the one in
            // progress; if one throws, later ones are skipped.
            ETFTrendTipInfo = MessageLanguage.ETFTrd_QueryFundInfo;
            await SecuUser.TradeData.QueryCapitalInfo();
            ETFTrendTipInfo = MessageLanguage.ETFTrd_QueryPositionInfo;
            await SecuUser.TradeData.QueryPositionInfo();
            ETFTrendTipInfo = MessageLanguage.ETFTrd_QueryEntrustInfo;
            await SecuUser.TradeData.QueryEntrustInfo();
        }
    }
}
