using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 成交查询应答类Map
    /// </summary>
    public class SecuprtDealQryResponseMap : ClassMap<SecuprtDealQryResponse>
    {
        /// <summary>
        /// Column order follows the Map call order and mostly mirrors the entrust-query pledge map.
        /// This map adds algorithm, record-time and Compo columns at the end.
        /// </summary>
        public SecuprtDealQryResponseMap()
        {
            Map(m => m.FundAccount, true).Name("资金账号");

            Map(m => m.AccountCode, true).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));

            Map(m => m.BusinessId, true).Name("成交编号");

            Map(m => m.EntrustNo, true).Name("委托编号");

            Map(m => m.StockCode, true).Name("证券代码");

            Map(m => m.EntrustProp, true).Name("委托属性（类型）");

            Map(m => m.EntrustPropTrans, true).Name("委托属性").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(1200, m.EntrustProp));

            Map(m => m.EntrustType, true).Name("成交类型（类型）");

            Map(m => m.EntrustTypeTrans, true).Name("成交类型").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<char>(1202, m.EntrustType));

            Map(m => m.ExchangeType, true).Name("交易类别（类型）");

            Map(m => m.ExchangeTypeTrans, true).Name("交易类别").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(1301, m.ExchangeType));

            Map(m => m.EntrustBS, true).Name("买卖方向（类型）");

            Map(m => m.EntrustBSTrans, true).Name("买卖方向").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<char>(1204, m.EntrustBS));

            Map(m => m.EntrustOC, true).Name("开平仓方向（类型）").Constant("");

            Map(m => m.EntrustOCTrans, true).Name("开平仓方向").Constant("");

            Map(m => m.InitDate, true).Name("成交日期");

            Map(m => m.BusinessTime, true).Name("成交时间");

            // When nothing has been executed yet, the order quantity is written instead. For
            // example, BusinessAmount 0 with EntrustAmount 500 gives "500". A nonzero
            // BusinessAmount is written unchanged.
            Map(m => m.BusinessAmount, true).Name("成交数量").ConvertUsing(m => (m.BusinessAmount == 0 ? m.EntrustAmount : m.BusinessAmount).ToString());

            // A zero deal price falls back to ExpireYearRate, so repo deals show their rate in the
            // price column. ToString uses the current culture, which can change the decimal
            // separator.
            Map(m => m.BusinessPrice, true).Name("成交价格").ConvertUsing(m => (m.BusinessPrice == 0 ? m.ExpireYearRate : m.BusinessPrice).ToString());

            Map(m => m.BusinessBalance, true).Name("成交金额");

            Map(m => m.CoveredFlag, true).Name("备兑标志（类型）").Constant("");

            Map(m => m.CoveredFlagTrans, true).Name("备兑标志").Constant("");

            Map(m => m.HedgeType, true).Name("投资类型").Constant("");

            Map(m => m.FexMinVolume, true).Name("最小成交量").Constant(0);

            Map(m => m.AssetProp, true).Name("资产属性");

            Map(m => m.RepurchaseDate, true).Name("购回日期");

            Map(m => m.SchemeCode, true).Name("算法母单编号");

            Map(m => m.ExportTime, true).Name("记录时间");

            // Always empty here, while the other Compo-free columns still keep their header.
            Map(m => m.CompoFlag, true).Name("Compo标识").Constant("");
        }
    }
}
