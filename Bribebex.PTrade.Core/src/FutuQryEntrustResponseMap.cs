/*
 * Builds the column layout for the futures user's order records, binding each property to a
 * Chinese header with an optional converter, constant or default. As in the fill map, the
 * constructor resolves the global futures user and records whether its API is CTP, and the
 * translation converters read that flag for each row. Status, exchange type, buy/sell and
 * open/close codes each appear twice: once as the raw value and once translated through the system
 * dictionary, keyed by a category name.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public class FutuQryEntrustResponseMap : FutuClassMap<FutuQryEntrustResponse>
    {
        /// <summary>
        /// Captured by the converter lambdas and assigned at the start of the constructor, before
        /// any row can be converted.
        /// </summary>
        bool isCTP;
        public FutuQryEntrustResponseMap()
        {
            // Requires the IoC-registered IGlobal to be a Global with a non-null FutuUser and Api,
            // otherwise construction throws.
            var api = ((Global)IoC.Get<IGlobal>(null)).FutuUser;

            isCTP = api.Api.ApiType == ApiType.CTP;
            Map(m => m.QuoteNo, true).Name("外部编号");
            Map(m => m.FundAccount, true).Name("资金账号");

            Map(m => m.AccountCode, true).Name("账户资产编号").ConvertUsing(
                m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));

            Map(m => m.EntrustNo, true).Name("委托编号");
            Map(m => m.InitDate, true).Name("委托日期");
            // Entrust time is written as stored, without the division by 1000 that the fill map
            // applies to times above 1000000.
            Map(m => m.EntrustTime, true).Name("委托时间");
            Map(m => m.EntrustStatus, true).Name("委托状态（类型）");
            // The category string must match the dictionary's key for status codes. isCTP is
            // passed along so the lookup can differ by API type.
            Map(m => m.EntrustStatusTrans, true).Name("委托状态").ConvertUsing(
                m => SystemDictionaryHelper.GetDictionaryItemName<char>("EntrustStatus", m.EntrustStatus, isCTP));

            Map(m => m.EntrustProp, true).Name("委托属性（类型）").ConvertUsing(
                m => TransEntrustProp(m.EntrustProp, m.TimeCondition, m.VolumeCondition, m.FexMinVolume, m.ExchangeType));
            Map(m => m.EntrustPropTrans, true).Name("委托属性").ConvertUsing(
                m => GetEntrustName(m.EntrustProp, m.TimeCondition, m.VolumeCondition, m.FexMinVolume, m.ExchangeType));


            Map(m => m.EntrustType, true).Name("委托类型（类型）").Constant("");
            
            Map(m => m.EntrustTypeTrans, true).Name("委托类型").Constant("");
            Map(m => m.EntrustPrice, true).Name("委托价格");
            Map(m => m.EntrustAmount, true).Name("委托数量");
          
            Map(m => m.ExchangeType, true).Name("交易类别（类型）"); 
            Map(m => m.ExchangeTypeTrans, true).Name("交易类别").ConvertUsing(
                m => SystemDictionaryHelper.GetDictionaryItemName<string>("ExchangeType", m.ExchangeType, isCTP)); 
            Map(m => m.EntrustBS, true).Name("买卖方向（类型）");
            Map(m => m.EntrustBSTrans, true).Name("买卖方向").ConvertUsing(
                m => SystemDictionaryHelper.GetDictionaryItemName<char>("EntrustBS", m.EntrustBS, isCTP));
            Map(m => m.FuturesDirection, true).Name("开平仓方向（类型）");
            Map(m => m.FuturesDirectionTrans, true).Name("开平仓方向").ConvertUsing(
                m => SystemDictionaryHelper.GetDictionaryItemName<char>("FuturesDirection", m.FuturesDirection, isCTP));

            Map(m => m.ContractCode, true).Name("证券代码");
            Map(m => m.BusinessPrice, true).Name("成交价格");
            Map(m => m.BusinessAmount, true).Name("成交数量");
            // Unlike the fill map, the business balance is taken straight from the record instead
            // of being recomputed from price and amount.
            Map(m => m.BusinessBalance, true).Name("成交金额");
            // The withdrawn quantity is always written as 0, regardless of any cancelled amount on
            // the record.
            Map(m => m.WithdrawAmount, true).Name("撤单数量").Constant(0);
        

            Map(m => m.CancleInfo, true).Name("废单原因").ConvertUsing(
               m => ClassMapHelper.FilterCancelInfo(m.CancleInfo));

            Map(m => m.CoveredFlag, true).Name("备兑标志（类型）").Constant("");
            Map(m => m.CoveredFlagTrans, true).Name("备兑标志").Constant("");

            Map(m => m.OfferType, true).Name("报价方式").Constant("");


            Map(m => m.HedgeType, true).Name("投资类型");
            Map(m => m.FexMinVolume, true).Name("最小成交量");
            Map(m => m.AssetProp, true).Name("资产属性");
            // These three columns are still mapped from the record and have an empty string
            // configured as their default, unlike the Constant columns, which ignore the record.
            Map(m => m.CashGroupProp, true).Name("合约来源").Default("");
            Map(m => m.CbpconferID, true).Name("约定号").Default("");
            Map(m => m.RefTerm, true).Name("期限天数").Default("");
            Map(m => m.SchemeCode, true).Name("算法母单编号");
            Map(m => m.ExportTime, true).Name("记录时间");
            Map(m => m.CreateTime, true).Name("生成时间");
            Map(m => m.BatchNo, true).Name("委托批号");
            Map(m => m.SettleWay, true).Name("结算方式");

            Map(m => m.OppoBondInvestorId, true).Name("对方交易主体代码");
            Map(m => m.OppoTraderId, true).Name("对方交易员代码");
            Map(m => m.TradeReportType, true).Name("成交申报类型");
            Map(m => m.CompoFlag, true).Name("Compo标识").Constant("");
           

        }
    }
}
