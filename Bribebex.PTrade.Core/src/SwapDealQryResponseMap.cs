/*
 * Lays out the CSV columns for SwapDealQryResponse trade records. Most columns copy a property.
 * The Trans columns turn a coded value into a display name through SystemDictionaryHelper, keyed
 * by a dictionary id. Several columns are forced to fixed values with Constant.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class SwapDealQryResponseMap : ClassMap<SwapDealQryResponse>
    {
        public SwapDealQryResponseMap()
        {
            Map(m => m.ContractId).Name("资金账号");
            // The written account code comes from ClassMapHelper.GetAccountCode, given both
            // AccountCode and AssetNo, rather than from AccountCode alone.
            Map(m => m.AccountCode).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));
            Map(m => m.BusinessId).Name("成交编号");
            Map(m => m.OrderId).Name("委托编号");
            Map(m => m.SecurityCode).Name("证券代码");

            Map(m => m.EntrustProp).Name("委托属性（类型）");
            // Each Trans column pairs with the coded column just above it, and the lookup's type
            // argument follows that property's type: string here, int for OrderSide.
            Map(m => m.EntrustPropTrans).Name("委托属性").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(1200, m.EntrustProp));
            Map(m => m.EntrustType).Name("成交类型（类型）");
            Map(m => m.EntrustTypeTrans).Name("成交类型").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(1202, m.EntrustType));
            Map(m => m.ExchangeType).Name("交易类别（类型）");
            Map(m => m.ExchangeTypeTrans).Name("交易类别").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(100008, m.ExchangeType));
            Map(m => m.OrderSide).Name("买卖方向（类型）");
            Map(m => m.OrderSideTrans).Name("买卖方向").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<int>(100004, m.OrderSide));
            // Constant makes these columns ignore the record's values, so they always hold an
            // empty string or zero.
            Map(m => m.EntrustOC).Name("开平仓方向（类型）").Constant("");
            Map(m => m.EntrustOCTrans).Name("开平仓方向").Constant("");

            Map(m => m.InitDate).Name("成交日期");
            // Times above 1000000 are divided by 1000, so 93015000 becomes 93015, while 93015 is
            // written unchanged.
            Map(m => m.BusinessTime).Name("成交时间").ConvertUsing(m => (m.BusinessTime > 1000000 ? m.BusinessTime / 1000 : m.BusinessTime).ToString());
            Map(m => m.BusinessAmount).Name("成交数量");
            Map(m => m.BusinessPrice).Name("成交价格");
            Map(m => m.BusinessBalance).Name("成交金额");

            Map(m => m.CoveredFlag).Name("备兑标志（类型）").Constant("");
            Map(m => m.CoveredFlagTrans).Name("备兑标志").Constant("");
            Map(m => m.HedgeType).Name("投资类型").Constant("");
            Map(m => m.FexMinVolume).Name("最小成交量").Constant(0);

            Map(m => m.AssetProp).Name("资产属性");
            Map(m => m.RepurchaseDate).Name("购回日期").Constant(0);
            Map(m => m.SchemeCode).Name("算法母单编号");
            Map(m => m.ExportTime).Name("记录时间");
            Map(m => m.CompoFlag).Name("Compo标识").Default("");
            Map(m => m.ParentContractId).Name("综合账户合约");
            Map(m => m.SubContractId).Name("子账户合约");
        }
    }
}
