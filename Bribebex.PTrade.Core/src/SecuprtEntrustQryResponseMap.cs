using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 委托查询应答类Map
    /// </summary>
    public class SecuprtEntrustQryResponseMap : ClassMap<SecuprtEntrustQryResponse>
    {
        /// <summary>
        /// Header text and call order define the exported layout. This map starts with the external
        /// QuoteNo column, unlike the deal maps.
        /// </summary>
        public SecuprtEntrustQryResponseMap()
        {
            Map(m => m.QuoteNo, true).Name("外部编号");

            Map(m => m.FundAccount, true).Name("资金账号");

            Map(m => m.AccountCode, true).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));

            Map(m => m.EntrustNo, true).Name("委托编号");

            Map(m => m.InitDate, true).Name("委托日期");

            // Values above 1000000 are treated as carrying three extra trailing digits and are cut
            // by integer division. For example, 93015123 becomes 93015, while 93015 is left as is.
            // Precision beyond the cut is lost, not rounded.
            Map(m => m.EntrustTime, true).Name("委托时间").ConvertUsing(m => (m.EntrustTime > 1000000 ? (m.EntrustTime / 1000) : m.EntrustTime).ToString());

            Map(m => m.EntrustStatus, true).Name("委托状态（类型）");

            Map(m => m.EntrustStatusTrans, true).Name("委托状态").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<char>(1203, m.EntrustStatus));

            Map(m => m.EntrustProp, true).Name("委托属性（类型）");

            Map(m => m.EntrustPropTrans, true).Name("委托属性").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(1200, m.EntrustProp));

            Map(m => m.EntrustType, true).Name("委托类型（类型）");

            Map(m => m.EntrustTypeTrans, true).Name("委托类型").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<char>(1202, m.EntrustType));

            // A zero order price falls back to ExpireYearRate. Both branches are cast to decimal
            // so the conditional has one type and prints in decimal form. For example, price 0
            // with rate 2.5 gives "2.5".
            Map(m => m.EntrustPrice, true).Name("委托价格").ConvertUsing(m => (m.EntrustPrice == 0 ? (decimal)m.ExpireYearRate : (decimal)m.EntrustPrice).ToString());

            Map(m => m.EntrustAmount, true).Name("委托数量");

            Map(m => m.ExchangeType, true).Name("交易类别（类型）");

            Map(m => m.ExchangeTypeTrans, true).Name("交易类别").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(1301, m.ExchangeType));

            Map(m => m.EntrustBS, true).Name("买卖方向（类型）");

            Map(m => m.EntrustBSTrans, true).Name("买卖方向").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<char>(1204, m.EntrustBS));

            Map(m => m.EntrustOC, true).Name("开平仓方向（类型）").Constant("");

            Map(m => m.EntrustOCTrans, true).Name("开平仓方向").Constant("");

            Map(m => m.StockCode, true).Name("证券代码");

            Map(m => m.BusinessPrice, true).Name("成交价格");

            Map(m => m.BusinessAmount, true).Name("成交数量");

            Map(m => m.BusinessBalance, true).Name("成交金额");

            Map(m => m.WithdrawAmount, true).Name("撤单数量");

            // The reject reason passes through ClassMapHelper.FilterCancelInfo before writing, so
            // the cell can differ from the raw CancelInfo.
            Map(m => m.CancelInfo, true).Name("废单原因").ConvertUsing(m => ClassMapHelper.FilterCancelInfo(m.CancelInfo));

            Map(m => m.CoveredFlag, true).Name("备兑标志（类型）").Constant("");

            Map(m => m.CoveredFlagTrans, true).Name("备兑标志").Constant("");

            Map(m => m.OfferType, true).Name("报价方式").Constant("");

            Map(m => m.HedgeType, true).Name("投资类型").Constant("");

            Map(m => m.FexMinVolume, true).Name("最小成交量").Constant(0);

            Map(m => m.AssetProp, true).Name("资产属性");

            // Default is applied when reading a record back, so on write the property value is
            // still what gets output.
            Map(m => m.CashGroupProp, true).Name("合约来源").Default("");

            Map(m => m.CbpconferID, true).Name("约定号").Default("");

            Map(m => m.RefTerm, true).Name("期限天数").Default("");

            Map(m => m.SchemeCode, true).Name("算法母单编号");

            Map(m => m.ExportTime, true).Name("记录时间");

            Map(m => m.CreateTime, true).Name("生成时间");

            Map(m => m.BatchNo, true).Name("委托批号");

            Map(m => m.SettleType, true).Name("结算方式");

            Map(m => m.OppoBondInvestorId, true).Name("对方交易主体代码");

            Map(m => m.OppoTraderId, true).Name("对方交易员代码");

            Map(m => m.TradeReportType, true).Name("成交申报类型");

            // Written as an empty string on every row to keep the same trailing column as the deal
            // export.
            Map(m => m.CompoFlag, true).Name("Compo标识").Constant("");

        }
    }
}
