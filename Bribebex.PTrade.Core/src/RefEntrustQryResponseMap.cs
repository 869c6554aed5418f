/*
 * Maps each reference-type entrust query result to a CSV row, one column per Map call in order.
 * Code columns are paired with text columns, some resolved from the code through system
 * dictionaries and others written as stored. The time is rescaled and the cancel reason filtered
 * through ClassMapHelper. Columns with no source are fixed by Constant, and Default covers fields
 * left blank when reading.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 查询参考类委托返回Map
    /// </summary>
    public class RefEntrustQryResponseMap : ClassMap<RefEntrustQryResponse>
    {
        /// <summary>
        /// 查询参考类委托返回Map
        /// </summary>
        public RefEntrustQryResponseMap()
        {
            Map(m => m.QuoteNo).Name("外部编号");
            Map(m => m.FundAccount).Name("资金账号");
            // Unlike the position maps, AccountCode is written as is, without GetAccountCode or
            // AssetNo; Default("") only supplies a value for a blank field on read.
            Map(m => m.AccountCode).Name("账户资产编号").Default("");
            Map(m => m.EntrustNo).Name("委托编号");
            Map(m => m.InitDate).Name("委托日期");
            // Times above 1000000 are divided by 1000, so 93015000 becomes 93015; values up to
            // 1000000, such as 93015, pass through unchanged.
            Map(m => m.CurrTime).ConvertUsing(m => (m.CurrTime > 1000000 ? m.CurrTime / 1000 : m.CurrTime).ToString()).Name("委托时间");
            Map(m => m.RefEntrustStatus).Name("委托状态（类型）");
            // Status and property text come from dictionaries 21010 and 21009, keyed by
            // RefEntrustStatus and RefbusiCode, not from the stored Trans properties.
            Map(m => m.EntrustStatusTrans).ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(21010, m.RefEntrustStatus)).Name("委托状态");
            Map(m => m.RefbusiCode).Name("委托属性（类型）");
            Map(m => m.EntrustPropTrans).ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(21009, m.RefbusiCode)).Name("委托属性");
            Map(m => m.EntrustType).Name("委托类型（类型）");
            // EntrustTypeTrans here, and EntrustBSTrans below, are written as stored with no
            // dictionary lookup.
            Map(m => m.EntrustTypeTrans).Name("委托类型");
            Map(m => m.EntrustPrice).Name("委托价格");
            Map(m => m.EntrustAmount).Name("委托数量");
            Map(m => m.ExchangeType).Name("交易类别（类型）");
            Map(m => m.ExchangeTypeTrans).ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(1301, m.ExchangeType)).Name("交易类别");
            Map(m => m.EntrustBS).Name("买卖方向（类型）");
            Map(m => m.EntrustBSTrans).Name("买卖方向");
            Map(m => m.EntrustOC).Constant("").Name("开平仓方向（类型）");
            Map(m => m.EntrustOCTrans).Constant("").Name("开平仓方向");
            Map(m => m.StockCode).Name("证券代码");
            Map(m => m.BusinessPrice).Name("成交价格");
            Map(m => m.BusinessAmount).Name("成交数量");
            Map(m => m.BusinessBalance).Name("成交金额");
            Map(m => m.WithdrawAmount).Name("撤单数量");
            // The cancel reason goes through ClassMapHelper.FilterCancelInfo before it is written.
            Map(m => m.CancelInfo).ConvertUsing(m => ClassMapHelper.FilterCancelInfo(m.CancelInfo)).Name("废单原因");
            Map(m => m.CoveredFlag).Name("备兑标志（类型）").Constant("");
            Map(m => m.CoveredFlagTrans).Name("备兑标志").Constant("");
            Map(m => m.OfferType).Name("报价方式").Constant("");
            Map(m => m.HedgeType).Name("投资类型").Constant("");
            // The minimum volume column is always 0, the only numeric constant in this map.
            Map(m => m.FexMinVolume).Name("最小成交量").Constant(0);
            Map(m => m.AssetProp).Name("资产属性");
            Map(m => m.CashGroupProp).Default("").Name("合约来源");
            Map(m => m.CbpconferID).Name("约定号");
            Map(m => m.RefTerm).Name("期限天数");
            Map(m => m.SchemeCode).Default("").Name("算法母单编号");
            Map(m => m.ExportTime).Name("记录时间");
            Map(m => m.CreateTime).Name("生成时间");
            Map(m => m.BatchNo).Name("委托批号");
            Map(m => m.SettleWay).Name("结算方式");
            Map(m => m.OppoBondInvestorId).Name("对方交易主体代码");
            Map(m => m.OppoTraderId).Name("对方交易员代码");
            Map(m => m.TradeReportType).Name("成交申报类型");
            Map(m => m.CompoFlag).Name("Compo标识").Constant("");
        }
    }
}
