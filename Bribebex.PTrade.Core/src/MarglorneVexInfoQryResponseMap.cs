/*
 * Binds five members of the margin security query record to their CSV header names in column
 * order, with no conversions, defaults or constants.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class MarglorneVexInfoQryResponseMap : ClassMap<MarglorneVexInfoQryResponse>
    {
        public MarglorneVexInfoQryResponseMap()
        {
            Map(m => m.FundAccount, true).Name("资金账号");
            Map(m => m.ExchangeType, true).Name("交易市场");
            Map(m => m.StockCode, true).Name("证券代码");
            Map(m => m.AssureStatus, true).Name("担保状态");
            Map(m => m.AssureRatio, true).Name("折算率");
        }
    }
}
