/*
 * Defines how CsvHelper reads basket import rows into BasketImportEntrustInfo. Each property is
 * bound to a CSV header by name, so column order in the file does not matter, and most fields fall
 * back to a default when their cell is empty.
 */
using CsvHelper.Configuration;
using Bribebex.PTrade.Stock.Basket.Models;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    public class BasketImportMap : ClassMap<BasketImportEntrustInfo>
    {
        public BasketImportMap()
        {
            // QuoteNo is the only mapping with no Default, so an empty cell here goes through
            // normal type conversion instead of getting a fallback value.
            Map(m => m.QuoteNo).Name("券商代码");
            Map(m => m.ComponentCode).Name("证券代码").Default("");
            Map(m => m.ExchangeType).Name("交易市场").Default("");
            Map(m => m.EntrustBs).Name("买卖方向").Default("");
            Map(m => m.EntrustPrice).Name("委托价格").Default(decimal.Zero);
            Map(m => m.EntrustAmount).Name("委托数量").Default(0);
            Map(m => m.EntrustNo).Name("委托编号").Default("");
            Map(m => m.EntrustProp).Name("股东账号").Default("");
            Map(m => m.CreateTime).Name("委托时间").Default(0);
            Map(m => m.FundAccount).Name("客户账号").Default("");
            // Unlike the other text fields, AlgoType falls back to a fixed non-empty label rather
            // than an empty string.
            Map(m => m.AlgoType).Name("算法类型").Default("无");
            Map(m => m.AlgorithmId).Name("算法编号").Default("");
            Map(m => m.FexMinVolume).Name("本次成交数量").Default(0);
            Map(m => m.TradeDate).Name("成交日期").Default(0);

        }
    }
}
