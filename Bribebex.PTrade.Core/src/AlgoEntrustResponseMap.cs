/*
 * Lays out algorithm order query records for CsvHelper under Chinese headers, using fewer columns
 * than the bar order map on the same record type, and keeping raw codes without dictionary labels.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class AlgoEntrustResponseMap : ClassMap<QueryAlgoEntrustResponse>
    {
        public AlgoEntrustResponseMap()
        {
            Map(m => m.FundAccount).Name("资金账号");
            Map(m => m.SchemeCode).Name("方案编号");
            Map(m => m.EntrustNoS).Name("委托编号");
            Map(m => m.EntrustDate).Name("委托日期");
            // Times above 1000000 are divided by 1000 and written as text, so 93015000 becomes
            // 93015.
            Map(m => m.EntrustTime).Name("委托时间")
                .ConvertUsing(m => { return (m.EntrustTime > 1000000 ? m.EntrustTime / 1000 : m.EntrustTime).ToString(); });
            Map(m => m.EntrustStatus).Name("委托状态（类型）");
            Map(m => m.EntrustPrice).Name("委托价格");
            Map(m => m.EntrustAmount).Name("委托数量");
            Map(m => m.MarketNo).Name("交易类别（类型）");
            Map(m => m.EntrustDirection).Name("买卖方向（类型）");
            Map(m => m.StockCode).Name("证券代码");
            Map(m => m.EntrustPrice).Name("委托价格");
            Map(m => m.DealAmount).Name("成交数量");
            Map(m => m.DealBalance).Name("成交金额");
            Map(m => m.WithdrawAmount).Name("撤单数量");
            // Here the reject reason comes from RevokeCause, not CancelInfo as in the bar map, and
            // is filtered the same way.
            Map(m => m.RevokeCause).Name("废单原因").ConvertUsing(m=> ClassMapHelper.FilterCancelInfo(m.RevokeCause));
            Map(m => m.AssetProp).Name("资产属性");
        }
    }
}
