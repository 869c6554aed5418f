/*
 * Builds the column layout for the futures user's trade-fill records. Each Map call binds a record
 * property to a Chinese column header and can add a converter, a constant or a default. The
 * constructor first resolves the global futures user and stores whether its API is CTP. Every
 * dictionary-translation converter below reads that flag when a row is converted, so the same code
 * value can produce a different display name for each API type.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public class FutuQryDealResponseMap : FutuClassMap<FutuQryDealResponse>
    {
        /// <summary>
        /// Set once in the constructor. The converter lambdas capture this instance and read the
        /// field when a row is converted, not when the map is built.
        /// </summary>
        bool isCTP;

        public FutuQryDealResponseMap()
        {
            // The cast to Global throws InvalidCastException if the registered IGlobal is another
            // implementation. FutuUser and its Api must also be non-null when the map is
            // constructed.
            var api = ((Global)IoC.Get<IGlobal>(null)).FutuUser;

            isCTP = api.Api.ApiType == ApiType.CTP;
            Map(m => m.FundAccount, true).Name("资金账号");

            // The account column is derived from both AccountCode and AssetNo, so both must be
            // populated on the record.
            Map(m => m.AccountCode, true).Name("账户资产编号").ConvertUsing(
                m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));

            Map(m => m.BusinessId, true).Name("成交编号");
            Map(m => m.EntrustNo, true).Name("委托编号");
            Map(m => m.ContractCode, true).Name("证券代码");
            // The raw and the translated entrust-property columns are both computed from the same
            // five fields, so changing any one of those inputs changes both columns.
            Map(m => m.EntrustProp, true).Name("委托属性（类型）").ConvertUsing(
                m => TransEntrustProp(m.EntrustProp, m.TimeCondition, m.VolumeCondition, m.FexMinVolume, m.ExchangeType));
            Map(m => m.EntrustPropTrans, true).Name("委托属性").ConvertUsing(
                m => GetEntrustName(m.EntrustProp, m.TimeCondition, m.VolumeCondition, m.FexMinVolume, m.ExchangeType));
            // Constant columns write the fixed value on every row whatever the record holds, which
            // keeps the column present with blank content.
            Map(m => m.EntrustType, true).Name("成交类型（类型）").Constant("");
            Map(m => m.EntrustTypeTrans, true).Name("成交类型").Constant("");
            Map(m => m.ExchangeType, true).Name("交易类别（类型）"); 
            Map(m => m.ExchangeTypeTrans, true).Name("交易类别").ConvertUsing(
                m => SystemDictionaryHelper.GetDictionaryItemName<string>("ExchangeType", m.ExchangeType, isCTP)); 
            Map(m => m.EntrustBS, true).Name("买卖方向（类型）");
            Map(m => m.EntrustBSTrans, true).Name("买卖方向").ConvertUsing(
                m => SystemDictionaryHelper.GetDictionaryItemName<char>("EntrustBS", m.EntrustBS, isCTP));
            Map(m => m.FuturesDirection, true).Name("开平仓方向（类型）");
            Map(m => m.FuturesDirectionTrans, true).Name("开平仓方向").ConvertUsing(
                m => SystemDictionaryHelper.GetDictionaryItemName<char>("FuturesDirection", m.FuturesDirection, isCTP));
            Map(m => m.InitDate, true).Name("成交日期");
            // Times above 1000000 are divided by 1000 and smaller times pass through unchanged.
            // For example, 93015000 becomes 93015, while 93015 stays 93015.
            Map(m => m.BusinessTime, true).Name("成交时间").ConvertUsing(m => (m.BusinessTime > 1000000 ? m.BusinessTime / 1000 : m.BusinessTime).ToString());
            Map(m => m.BusinessAmount, true).Name("成交数量");
            Map(m => m.BusinessPrice, true).Name("成交价格");
            // The amount is recomputed as quantity times price, and the record's own
            // BusinessBalance is not used. For example, 3 × 4500.5 gives 13501.5.
            Map(m => m.BusinessBalance, true).Name("成交金额").ConvertUsing(m => (m.BusinessAmount * m.BusinessPrice).ToString());
            Map(m => m.CoveredFlag, true).Name("备兑标志（类型）").Constant("");
            Map(m => m.CoveredFlagTrans, true).Name("备兑标志").Constant("");
            Map(m => m.HedgeType, true).Name("投资类型").Default("");
            Map(m => m.FexMinVolume, true).Name("最小成交量");
            Map(m => m.AssetProp, true).Name("资产属性");
            Map(m => m.RepurchaseDate, true).Name("购回日期").Constant(0);
            Map(m => m.SchemeCode, true).Name("算法母单编号");
            Map(m => m.ExportTime, true).Name("记录时间");
            Map(m => m.CompoFlag, true).Name("Compo标识").Constant("");
          
        }
    }
}
