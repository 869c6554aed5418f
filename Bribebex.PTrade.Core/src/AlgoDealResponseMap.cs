/*
 * Lays out algorithm trade query records as CsvHelper columns under Chinese headers, one column
 * per Map call and in that order; only the trade time is transformed.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class AlgoDealResponseMap : ClassMap<QueryAlgoDealResponse>
    {
        public AlgoDealResponseMap()
        {
            Map(m => m.FundAccount).Name("资金账号");
            Map(m => m.SchemeCode).Name("方案编号");
            Map(m => m.DealNo).Name("成交编号");
            Map(m => m.EntrustNoS).Name("委托编号");
            Map(m => m.StockCode).Name("证券代码");
            Map(m => m.MarketNo).Name("交易类别（类型）");
            Map(m => m.EntrustDirection).Name("买卖方向（类型）");
            Map(m => m.DealDate).Name("成交日期");
            // As in the order maps, times above 1000000 are divided by 1000, so 145959000 becomes
            // 145959.
            Map(m => m.DealTime).Name("成交时间")
                .ConvertUsing(m => { return (m.DealTime > 1000000 ? m.DealTime / 1000 : m.DealTime).ToString(); });
            Map(m => m.DealAmount).Name("成交数量");
            Map(m => m.DealPrice).Name("成交价格");
            Map(m => m.DealBalance).Name("成交金额");
            Map(m => m.AssetProp).Name("资产属性");
        }
    }
}
