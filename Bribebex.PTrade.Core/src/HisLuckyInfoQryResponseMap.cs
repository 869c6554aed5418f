/*
 * Maps historical IPO allotment records to Chinese-headed CSV columns, with the quantity column
 * falling back to a second field.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;


namespace Bribebex.PTrade.Core {
    public  class HisLuckyInfoQryResponseMap : ClassMap<HisLuckyInfoQryResponse>{
        public HisLuckyInfoQryResponseMap() {
            Map(m => m.ExchangeType).Name("市场类别");
            Map(m => m.StockAccount).Name("股东账号");
            Map(m => m.StockCode).Name("股票代码");
            Map(m => m.StockName).Name("股票名称");
            Map(m => m.BusinessPrice).Name("成交价格");
            Map(m => m.OccurAmount).Name("发生数量").ConvertUsing(e => GetAmount(e));
            Map(m => m.FundAccount).Name("资金账号");
        }

        /// <summary>
        /// Uses OccurAmount unless it is zero, then IpoLuckyAmount; for example OccurAmount 0 with
        /// IpoLuckyAmount 500 writes "500".
        /// </summary>
        private string GetAmount(HisLuckyInfoQryResponse info) {
            return info.OccurAmount != 0 ? info.OccurAmount.ToString() : $"{info.IpoLuckyAmount}";
        }
    }
}
