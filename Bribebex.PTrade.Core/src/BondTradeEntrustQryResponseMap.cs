/*
 * Defines the CSV column layout for bond trade entrust query records, pairing each property with a
 * Chinese header. Every column is Optional, so a file that lacks a header still maps. Raw code
 * fields are written next to a Trans column whose text SystemDictionaryHelper looks up from that
 * raw code. Some columns are fixed to constant values, and a few use empty-string defaults for
 * blank fields.
 */
using System.Linq.Expressions;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class BondTradeEntrustQryResponseMap : CsvHelper.Configuration.ClassMap<BondTradeEntrustQryResponse>
    {
        public BondTradeEntrustQryResponseMap()
        {
            Map(m => m.QuoteNo).Optional().Name("外部编号");
            Map(m => m.FundAccount).Optional().Name("资金账号");
            Map(m => m.AccountCode).Optional().Name("账户资产编号");
            Map(m => m.EntrustNo).Optional().Name("委托编号");
            Map(m => m.InitDate).Optional().Name("委托日期");
            // Values above 1000000 are divided by 1000 before being written, so a longer time
            // value is scaled down by a thousand; a value of exactly 1000000 or less is written
            // unchanged.
            Map(m => m.CurrTime).Optional().Name("委托时间").ConvertUsing(m => (m.CurrTime > 1000000 ? m.CurrTime / 1000 : m.CurrTime).ToString());
            Map(m => m.EntrustStatus).Optional().Name("委托状态（类型）");
            // The written text comes from the raw EntrustStatus code, not from EntrustStatusTrans
            // itself; the other Trans columns below follow the same pattern, each with its own
            // dictionary number.
            Map(m => m.EntrustStatusTrans).Optional().Name("委托状态")
               .ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1203, m.EntrustStatus));

            Map(m => m.EntrustProp).Optional().Name("委托属性（类型）");
            Map(m => m.EntrustPropTrans).Optional().Name("委托属性")
                .ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1200, m.EntrustProp));

            Map(m => m.EntrustType).Optional().Name("委托类型（类型）");
            Map(m => m.EntrustTypeTrans).Optional().Name("委托类型")
                .ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1202, m.EntrustType));

            Map(m => m.EntrustPrice).Optional().Name("委托价格");
            Map(m => m.EntrustAmount).Optional().Name("委托数量");
            Map(m => m.ExchangeType).Optional().Name("交易类别（类型）");
            Map(m => m.ExchangeTypeTrans).Optional().Name("交易类别")
                .ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1301, m.ExchangeType));

            Map(m => m.EntrustBS).Optional().Name("买卖方向（类型）");
            Map(m => m.EntrustBSTrans).Optional().Name("买卖方向")
                .ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1204, m.EntrustBS));

            // Constant fixes the column value regardless of the record, so both open/close
            // direction columns always hold an empty string.
            Map(m => m.EntrustOC).Optional().Name("开平仓方向（类型）").Constant(""); // 导出不需要完善
            Map(m => m.EntrustOCTrans).Optional().Name("开平仓方向").Constant("");// 导出不需要完善     
            Map(m => m.StockCode).Optional().Name("证券代码");
            Map(m => m.BusinessPrice).Optional().Name("成交价格");
            Map(m => m.BusinessAmount).Optional().Name("成交数量");
            Map(m => m.BusinessBalance).Optional().Name("成交金额");
            Map(m => m.WithdrawAmount).Optional().Name("撤单数量");
            Map(m => m.CancelInfo).Optional().Name("废单原因");
            Map(m => m.CoveredFlag).Optional().Name("备兑标志（类型）").Constant(""); // 没取数据 导出不需要完善
            Map(m => m.CoveredFlagTrans).Optional().Name("备兑标志").Constant(""); // 没取数据 导出不需要完善
            Map(m => m.OfferType).Optional().Name("报价方式").Constant(""); // 没取数据 导出不需要完善
            Map(m => m.HedgeType).Optional().Name("投资类型").Constant(""); // 没取数据 导出不需要完善
            // Written as 0 for every record, whatever FexMinVolume holds.
            Map(m => m.FexMinVolume).Optional().Name("最小成交量").Constant(0);// 导出不需要完善
            Map(m => m.AssetProp).Optional().Name("资产属性");
            // Default supplies an empty string when the field is blank on read; otherwise these
            // four columns keep their property value.
            Map(m => m.CashGroupProp).Optional().Name("合约来源").Default("");
            Map(m => m.CbpConferId).Optional().Name("约定号").Default("");
            Map(m => m.RefTerm).Optional().Name("期限天数").Default("");
            Map(m => m.SchemeCode).Optional().Name("算法母单编号").Default("");
            Map(m => m.ExportTime).Optional().Name("记录时间");
            Map(m => m.CreateTime).Optional().Name("生成时间");
            Map(m => m.BatchNo).Optional().Name("委托批号");
            Map(m => m.SettleWay).Optional().Name("结算方式");
            Map(m => m.OppoBondInvestorId).Optional().Name("对方交易主体代码");
            Map(m => m.OppoTraderId).Optional().Name("对方交易员代码");
            Map(m => m.TradeReportType).Optional().Name("成交申报类型");
            // As with the other Constant columns, the header is still emitted but the value is
            // fixed to empty.
            Map(m => m.CompoFlag).Optional().Name("Compo标识").Constant("");// 导出不需要完善
        }
    }

}
