/*
 * CsvHelper class map that reads SwerveTradeInfo rows from a CSV whose header titles must match
 * these names exactly.
 */
using CsvHelper.Configuration;
using Bribebex.PBOXFAST.Infrastructure.Enums;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class SwerveTradeImportMap:ClassMap<SwerveTradeInfo>
    {
        public SwerveTradeImportMap()
        {
            Map<string>(m => m.StockCode).Name("证券代码").Default("");
            Map<string>(m => m.ExchangeType).Name("交易所").Default("");
            Map<SwerveEntrustMode>(m => m.EntrustMode).Name("买卖方向").Default(SwerveEntrustMode.SecuBuy);
            Map<double>(m => m.BasePrice).Name("基准价").Default(0.0);
            // The header states that 0.01 means 1%, so a cell of 0.05 is read as 5%.
            Map<double>(m => m.RiseFallRatio).Name("涨跌幅|0.01(1%)").Default(0.0);
            Map<double>(m => m.CallbackRatio).Name("回撤幅|0.01(1%)").Default(0.0);
            Map<string>(m => m.PriceProp).Name("价格属性").Default("限价");
            Map<int>(m => m.PriceOffset).Name("偏离档位").Default(0);
            // The property is nullable, yet the default of 0 means an empty cell yields 0 rather
            // than null.
            Map<int?>(m => m.EntrustAmount).Name("委托数量").Default(0);
            Map<SplitTypeEnum>(m => m.SplitType).Name("拆单类型").Default(SplitTypeEnum.NoSplit);
            Map<bool>(m => m.IsIgnorePriceOne).Name("忽略1档价").Default(false);
        }
    }
}
