/*
 * Describes the CSV columns for margin order query records. Each Map call binds a response member
 * to a header name, in the order the lines appear. Some columns take their text from a converter
 * instead of from the member itself. Raw code columns are paired with translated columns looked up
 * through SystemDictionaryHelper, and several columns are pinned to constants. Two private helpers
 * choose the external number and recode the contract source.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class MarginEntrustQryResponseMap : ClassMap<MarginEntrustQryResponse>
    {
        public MarginEntrustQryResponseMap()
        {
            // The column's text comes from GetQuoteNo, so a non-empty EntrustReference is written
            // in place of QuoteNo.
            Map(m => m.QuoteNo, true).Name("外部编号").ConvertUsing(m => GetQuoteNo(m.QuoteNo, m.EntrustReference));
            Map(m => m.FundAccount, true).Name("资金账号");
            Map(m => m.AccountCode, true).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));
            Map(m => m.EntrustNo, true).Name("委托编号");
            Map(m => m.EntrustDate, true).Name("委托日期");
            Map(m => m.EntrustTime, true).Name("委托时间");
            Map(m => m.EntrustStatus, true).Name("委托状态（类型）");
            // Each translated column reads the raw code member, not its own Trans member, and
            // looks it up in the dictionary whose number is passed first. The raw code is still
            // written on its own in the preceding column.
            Map(m => m.EntrustStatusTrans, true).Name("委托状态").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1203, m.EntrustStatus));
            Map(m => m.EntrustProp, true).Name("委托属性（类型）");
            Map(m => m.EntrustPropTrans, true).Name("委托属性").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1200, m.EntrustProp));
            Map(m => m.EntrustType, true).Name("委托类型（类型）");
            Map(m => m.EntrustTypeTrans, true).Name("委托类型").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1202, m.EntrustType));
            Map(m => m.EntrustPrice, true).Name("委托价格");
            Map(m => m.EntrustAmount, true).Name("委托数量");
            Map(m => m.ExchangeType, true).Name("交易类别（类型）");
            Map(m => m.ExchangeTypeTrans, true).Name("交易类别").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1301, m.ExchangeType));
            Map(m => m.EntrustBS, true).Name("买卖方向（类型）");
            Map(m => m.EntrustBSTrans, true).Name("买卖方向").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1204, m.EntrustBS));
            // This column and the next are fixed to empty text whatever the record holds.
            Map(m => m.EntrustOC, true).Name("开平仓方向（类型）").Constant(string.Empty);
            Map(m => m.EntrustOCTrans, true).Name("开平仓方向").Constant(string.Empty);
            Map(m => m.StockCode, true).Name("证券代码");
            Map(m => m.BusinessPrice, true).Name("成交价格");
            Map(m => m.BusinessAmount, true).Name("成交数量");
            Map(m => m.BusinessBalance, true).Name("成交金额");
            Map(m => m.WithdrawAmount, true).Name("撤单数量");
            Map(m => m.CancelInfo, true).Name("废单原因").ConvertUsing(m => ClassMapHelper.FilterCancelInfo(m.CancelInfo));
            Map(m => m.CoveredFlag, true).Name("备兑标志（类型）").Constant(string.Empty);
            Map(m => m.CoveredFlagTrans, true).Name("备兑标志").Constant(string.Empty);
            Map(m => m.OfferType, true).Name("报价方式").Constant(string.Empty);
            Map(m => m.HedgeType, true).Name("投资类型").Constant(string.Empty);
            // This column is set to the numeric constant 0, not empty text like the columns before
            // it.
            Map(m => m.FexMinVolume, true).Name("最小成交量").Constant(0);
            Map(m => m.AssetProp, true).Name("资产属性");
            // Default("") is set, but the column's text comes from CashGroupPropTrans, which turns
            // the char into "1" or "0".
            Map(m => m.CashGroupProp, true).Name("合约来源").Default("").ConvertUsing(m => CashGroupPropTrans(m.CashGroupProp));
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

        /// <summary>
        /// Prefers entrustReference, and returns quoteNo only when the reference is null or empty;
        /// quoteNo itself may then be null or empty. For example, ("Q1", "R9") gives "R9" and
        /// ("Q1", "") gives "Q1".
        /// </summary>
        private string GetQuoteNo(string quoteNo, string entrustReference)
        {
            if (!string.IsNullOrEmpty(entrustReference))
            {
                return entrustReference;
            }
            else
            {
                return quoteNo;
            }
        }

        /// <summary>
        /// Maps exactly '2' to "1", and every other char, including '\0', to "0"; for example, '1'
        /// gives "0".
        /// </summary>
        private string CashGroupPropTrans(char cashGroupProp)
        {
            if (cashGroupProp == '2')
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }
    }
}
