/*
 * Defines the CsvHelper column layout for ExtfinEntrustQyrResponse records. It gives each member a
 * header name and, for several columns, a fixed or computed value instead of the member's own.
 * Status, property, type, exchange category and buy/sell are written as pairs: the raw code goes
 * to the "（类型）" column, and a name that SystemDictionaryHelper looks up under a dictionary id goes
 * to the plain column. Columns set with Constant ignore the record and always write the given
 * value, while Default only supplies a value when a field is empty on reading.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 场外期权12位Map类
    /// </summary>
    public class ExtfinEntrustQyrResponseMap : ClassMap<ExtfinEntrustQyrResponse>
    {
        /// <summary>
        /// 初始化(扩展)
        /// </summary>
        public ExtfinEntrustQyrResponseMap()
        {
            Map(m => m.QuoteNo).Name("外部编号");
            Map(m => m.FundAccount).Name("资金账号");
            Map(m => m.AccountCode).Name("账户资产编号").Constant("");
            Map(m => m.EntrustNo).Name("委托编号");
            Map(m => m.InitDate).Name("委托日期");
            // Values above 1000000 are divided by 1000, so 93015123 becomes 93015 under integer
            // arithmetic, while 93015 passes through unchanged; either way the result is written
            // as text.
            Map(m => m.CurrTime).Name("委托时间").ConvertUsing(m =>
                (m.CurrTime > 1000000 ? m.CurrTime / 1000 : m.CurrTime).ToString());
            Map(m => m.EntrustStatus).Name("委托状态（类型）");
            // The translated column is computed from EntrustStatus, not from EntrustStatusTrans,
            // so the written name always follows the raw code; 1203 here, like 1200, 1202, 1301
            // and 1204 below, selects which dictionary the lookup uses.
            Map(m => m.EntrustStatusTrans).Name("委托状态").ConvertUsing(m =>
                SystemDictionaryHelper.GetDictionaryItemName(1203, m.EntrustStatus));
            Map(m => m.EntrustProp).Name("委托属性（类型）");
            Map(m => m.EntrustPropTrans).Name("委托属性").ConvertUsing(m =>
                SystemDictionaryHelper.GetDictionaryItemName(1200, m.EntrustProp));
            Map(m => m.EntrustType).Name("委托类型（类型）");
            Map(m => m.EntrustTypeTrans).Name("委托类型").ConvertUsing(m =>
                SystemDictionaryHelper.GetDictionaryItemName(1202, m.EntrustType));
            Map(m => m.ExpireYearRate).Name("委托价格");
            Map(m => m.EntrustAmount).Name("委托数量");
            Map(m => m.ExchangeType).Name("交易类别（类型）");
            Map(m => m.ExchangeTypeTrans).Name("交易类别").ConvertUsing(m =>
                SystemDictionaryHelper.GetDictionaryItemName(1301, m.ExchangeType));
            Map(m => m.EntrustBS).Name("买卖方向（类型）");
            Map(m => m.EntrustBSTrans).Name("买卖方向").ConvertUsing(m =>
                SystemDictionaryHelper.GetDictionaryItemName(1204, m.EntrustBS));
            // The open/close columns, and the covered, offer, hedge and Compo columns further
            // down, are always written blank whatever the record holds, and minimum volume is
            // always written as 0.
            Map(m => m.EntrustOC).Name("开平仓方向（类型）").Constant("");
            Map(m => m.EntrustOCTrans).Name("开平仓方向").Constant("");
            Map(m => m.StockCode).Name("证券代码");
            Map(m => m.BusinessPrice).Name("成交价格");
            Map(m => m.BusinessAmount).Name("成交数量");
            Map(m => m.BusinessBalance).Name("成交金额");
            Map(m => m.WithdrawAmount).Name("撤单数量");
            Map(m => m.CancelInfo).Name("废单原因");
            Map(m => m.CoveredFlag).Name("备兑标志（类型）").Constant("");
            Map(m => m.CoveredFlagTrans).Name("备兑标志").Constant("");
            Map(m => m.OfferType).Name("报价方式").Constant("");
            Map(m => m.HedgeType).Name("投资类型").Constant("");
            Map(m => m.FexMinVolume).Name("最小成交量").Constant(0);
            Map(m => m.AssetProp).Name("资产属性");
            Map(m => m.CashGroupProp).Name("合约来源").Default("");
            Map(m => m.CbpconferID).Name("约定号").Default("");
            Map(m => m.CompactTerm).Name("期限天数").Default(0);
            Map(m => m.SchemeCode).Name("算法母单编号");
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
