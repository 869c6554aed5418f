/*
 * Maps margin trade records (MarginDealQryResponse) to Chinese-headed CSV columns. Several codes
 * appear twice: a raw column holding the code and a "Trans" column holding its display name,
 * looked up in the system dictionary under a numeric dictionary id. Options-only columns such as
 * open/close direction, covered flag and combo flag are always written empty, and minimum volume
 * and repurchase date are always 0. The trade time is normalised before writing.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;


namespace Bribebex.PTrade.Core {
    public class MarginDealQryResponseMap : ClassMap<MarginDealQryResponse> {
        public MarginDealQryResponseMap() {
            this.Map(m => m.FundAccount).Name("资金账号");
            this.Map(m => m.AccountCode).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));
            this.Map(m => m.BusinessId).Name("成交编号");
            this.Map(m => m.EntrustNo).Name("委托编号");
            this.Map(m => m.StockCode).Name("证券代码");
            this.Map(m => m.EntrustProp).Name("委托属性（类型）");
            // Each Trans column keeps its raw code column just above it, so both the code and its
            // name are exported.
            this.Map(m => m.EntrustPropTrans).Name("委托属性").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(1200, m.EntrustProp));
            this.Map(m => m.EntrustType).Name("成交类型（类型）");
            this.Map(m => m.EntrustTypeTrans).Name("成交类型").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<char>(1202, m.EntrustType));
            this.Map(m => m.ExchangeType).Name("交易类别（类型）");
            this.Map(m => m.ExchangeTypeTrans).Name("交易类别").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(1301, m.ExchangeType));
            this.Map(m => m.EntrustBS).Name("买卖方向（类型）");
            this.Map(m => m.EntrustBSTrans).Name("买卖方向").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<char>(1204, m.EntrustBS));
            this.Map(m => m.EntrustOC).Name("开平仓方向（类型）").Constant("");
            this.Map(m => m.EntrustOCTrans).Name("开平仓方向").Constant("");
            this.Map(m => m.InitDate).Name("成交日期");
            // Times greater than 1000000 are divided by 1000 before writing; 1000000 itself and
            // smaller values are written unchanged, because the comparison is strict.
            this.Map(m => m.BusinessTime).Name("成交时间").ConvertUsing(m => $"{(m.BusinessTime > 1000000 ? m.BusinessTime / 1000 : m.BusinessTime)}");
            this.Map(m => m.BusinessAmount).Name("成交数量");
            this.Map(m => m.BusinessPrice).Name("成交价格");
            this.Map(m => m.BusinessBalance).Name("成交金额");
           this.Map(m => m.CoveredFlag).Name("备兑标志（类型）").Constant("");
            this.Map(m => m.CoveredFlagTrans).Name("备兑标志").Constant("");
            this.Map(m => m.HedgeType).Name("投资类型").Constant("");
            // Written as 0 for every row, whatever the record holds.
            this.Map(m => m.FexMinVolume).Name("最小成交量").Constant(0);
            this.Map(m => m.AssetProp).Name("资产属性");
            this.Map(m => m.RepurchaseDate).Name("购回日期").Constant(0);
            this.Map(m => m.SchemeCode).Name("算法母单编号");
            this.Map(m => m.ExportTime).Name("记录时间");
            this.Map(m => m.CompoFlag).Name("Compo标识").Constant("");
            
        }
    }
}
