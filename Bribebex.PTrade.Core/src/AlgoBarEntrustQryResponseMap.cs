/*
 * Defines how CsvHelper lays out algorithm order query records as a table: each Map call binds a
 * property to a Chinese header, and the columns follow the order of the calls. Raw code columns
 * are paired with label columns that SystemDictionaryHelper looks up from the same record, each
 * lookup with its own dictionary number. Some columns are fixed by Constant to empty or zero, and
 * others get an empty-string Default.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class AlgoBarEntrustQryResponseMap : ClassMap<QueryAlgoEntrustResponse>
    {
        public AlgoBarEntrustQryResponseMap()
        {
            // Constant gives every record the same empty value here, so any QuoteNo the record
            // holds is not used.
            Map(m => m.QuoteNo).Name("外部编号").Constant("");
            Map(m => m.FundAccount).Name("资金账号");
            Map(m => m.AccountCode).Name("账户资产编号");
            Map(m => m.EntrustNoS).Name("委托编号");
            Map(m => m.EntrustDate).Name("委托日期");
            // Times above 1000000 are divided by 1000, so 93015000 becomes 93015, while 93015 or
            // exactly 1000000 stays as it is; the result is written as text.
            Map(m => m.EntrustTime).Name("委托时间")
                .ConvertUsing(m => { return (m.EntrustTime > 1000000 ? m.EntrustTime / 1000 : m.EntrustTime).ToString(); });
            Map(m => m.EntrustStatus).Name("委托状态（类型）").Default("");
            // The label is computed from the whole record rather than read from
            // EntrustStatusTrans, so it follows the raw status code mapped above it.
            Map(m => m.EntrustStatusTrans).Name("委托状态").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1203, m.EntrustStatus));
            Map(m => m.EntrustProp).Name("委托属性（类型）").Default("");
            Map(m => m.EntrustPropTrans).Name("委托属性").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(100005, m.EntrustProp));
            // The raw code column and the label on the next line both come from the record's
            // own EntrustType.
            Map(m => m.EntrustType).Name("委托类型（类型）");
            Map(m => m.EntrustTypeTrans).Name("委托类型").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1202, m.EntrustType));
            Map(m => m.EntrustPrice).Name("委托价格");
            Map(m => m.EntrustAmount).Name("委托数量");
            Map(m => m.MarketNo).Name("交易类别（类型）");
            Map(m => m.ExchangeTypeTrans).Name("交易类别").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1301, m.MarketNo));
            Map(m => m.EntrustDirection).Name("买卖方向（类型）");
            Map(m => m.EntrustBSTrans).Name("买卖方向").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1204, m.EntrustDirection));
            // These paired columns, and the covered, quote and investment type columns below, stay
            // in the layout but are fixed to empty values.
            Map(m => m.EntrustOC).Name("开平仓方向（类型）").Constant("");
            Map(m => m.EntrustOCTrans).Name("开平仓方向").Constant("");
            Map(m => m.StockCode).Name("证券代码");
            Map(m => m.BusinessPrice).Name("成交价格");
            Map(m => m.DealAmount).Name("成交数量");
            Map(m => m.DealBalance).Name("成交金额");
            Map(m => m.WithdrawAmount).Name("撤单数量");
            // The reject reason passes through ClassMapHelper.FilterCancelInfo before it is
            // written.
            Map(m => m.CancelInfo).Name("废单原因").ConvertUsing(m => ClassMapHelper.FilterCancelInfo(m.CancelInfo));
            Map(m => m.CoveredFlag).Name("备兑标志（类型）").Constant("");
            Map(m => m.CoveredFlagTrans).Name("备兑标志").Constant("");
            Map(m => m.OfferType).Name("报价方式").Constant("");
            Map(m => m.HedgeType).Name("投资类型").Constant("");
            Map(m => m.FexMinVolume).Name("最小成交量").Constant(0);
            Map(m => m.AssetProp).Name("资产属性");
            Map(m => m.CashGroupProp).Name("合约来源").Default("");
            Map(m => m.CbpconferID).Name("约定号").Default("");
            Map(m => m.RefTerm).Name("期限天数").Default("");
            Map(m => m.SchemeCode).Name("算法母单编号").Default("");
            Map(m => m.ExportTime).Name("记录时间");
            Map(m => m.CreateTime).Name("生成时间");
            Map(m => m.BatchNo).Name("委托批号");
            Map(m => m.SettleWay).Name("结算方式");
            Map(m => m.OppoBondInvestorId).Name("对方交易主体代码");
            Map(m => m.OppoTraderId).Name("对方交易员代码");
            Map(m => m.TradeReportType).Name("成交申报类型");
            Map(m => m.CompoFlag).Constant("").Name("Compo标识");
        }
    }
}
