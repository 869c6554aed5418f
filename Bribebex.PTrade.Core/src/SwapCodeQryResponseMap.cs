/*
 * Maps SwapCodeQryResponse properties to Chinese CSV headers for security code records, with one
 * column, the instrument family, computed from two properties instead of copied.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class SwapCodeQryResponseMap : ClassMap<SwapCodeQryResponse>
    {
        public SwapCodeQryResponseMap()
        {
            Map(m => m.ExchangeType).Name("交易类别（类型）");
            Map(m => m.SecurityCode).Name("证券代码");
            Map(m => m.SecurityName).Name("证券名称");
            Map(m => m.PriceStep).Name("价格精度");
            Map(m => m.LowAmount).Name("最小交易数量");
            Map(m => m.AmountHand).Name("手数乘数");
            Map(m => m.Description).Name("标的描述");
            // Writes InsFamily when it is set and AssetType otherwise; for example, an InsFamily
            // of "" with an AssetType of "A" yields "A".
            Map(m => m.InsFamily).Name("标的类").ConvertUsing(m => GetStockType(m.InsFamily, m.AssetType));
            Map(m => m.MoneyType).Name("币种类别");
            Map(m => m.SwapNodeType).Name("柜台类型");
        }

        private string GetStockType(string type1, string type2)
        {
            // Null and empty count the same.
            return (string.IsNullOrEmpty(type1) ? type2 : type1);
        }
    }
}
