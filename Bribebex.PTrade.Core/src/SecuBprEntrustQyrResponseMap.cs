using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 委托查询应答类Map
    /// </summary>
    public class SecuBprEntrustQyrResponseMap : ClassMap<SecuBprEntrustQyrResponse>
    {
        /// <summary>
        /// Columns are written in the order of these Map calls. Each coded field is followed by its
        /// dictionary-translated name, so keep each pair adjacent when reordering.
        /// </summary>
        public SecuBprEntrustQyrResponseMap()
        {
            Map(m => m.FundAccount, true).Name("资金账号");

            // The cell combines AccountCode with AssetNo through ClassMapHelper, so the header
            // names both the account and the asset number.
            Map(m => m.AccountCode, true).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));

            Map(m => m.CbpconferID, true).Name("成交编号");

            Map(m => m.EntrustNo, true).Name("委托编号");

            Map(m => m.StockCode, true).Name("证券代码");

            Map(m => m.EntrustProp, true).Name("委托属性（类型）");

            // The translated columns hold only what the dictionary lookup returns for the raw
            // code. The raw code is still written in the preceding column.
            Map(m => m.EntrustPropTrans, true).Name("委托属性").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(1200, m.EntrustProp));

            Map(m => m.EntrustType, true).Name("成交类型（类型）");

            Map(m => m.EntrustTypeTrans, true).Name("成交类型").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<char>(1202, m.EntrustType));

            Map(m => m.ExchangeType, true).Name("交易类别（类型）");

            Map(m => m.ExchangeTypeTrans, true).Name("交易类别").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(1301, m.ExchangeType));

            Map(m => m.EntrustBS, true).Name("买卖方向（类型）");

            Map(m => m.EntrustBSTrans, true).Name("买卖方向").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<char>(1204, m.EntrustBS));

            // Constant fields write the same value for every row whatever the record holds. They
            // keep this file's column set aligned with the other query maps.
            Map(m => m.EntrustOC, true).Name("开平仓方向（类型）").Constant("");

            Map(m => m.EntrustOCTrans, true).Name("开平仓方向").Constant("");

            Map(m => m.OrigEntrustDate, true).Name("成交日期");

            // BusinessTime is always written as 0 here, unlike the deal map, which writes the real
            // value.
            Map(m => m.BusinessTime, true).Name("成交时间").Constant(0);

            // Pledge-repo quantity, rate and balance are written under the generic deal quantity,
            // price and amount headers, so these files line up with deal exports.
            Map(m => m.ImpawnAmount, true).Name("成交数量");

            Map(m => m.ExpireYearRate, true).Name("成交价格");

            Map(m => m.ImpawnBalance, true).Name("成交金额");

            Map(m => m.CoveredFlag, true).Name("备兑标志（类型）").Constant("");

            Map(m => m.CoveredFlagTrans, true).Name("备兑标志").Constant("");

            Map(m => m.HedgeType, true).Name("投资类型").Constant("");

            Map(m => m.FexMinVolume, true).Name("最小成交量").Constant(0);

            Map(m => m.AssetProp, true).Name("资产属性");

            Map(m => m.RepurchaseDate, true).Name("购回日期");
        }
    }
}
