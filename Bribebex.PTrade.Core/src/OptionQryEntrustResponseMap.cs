/*
 * Lays out option entrust records (OptionQryEntrustResponse) as CSV columns with Chinese headers,
 * building on FutuClassMap. Status, property, type, exchange, buy/sell, open/close and covered
 * codes each get two columns: the raw code, and its name resolved through SystemDictionaryHelper
 * by a dictionary number. The account, security code, prices and cancel reason are rebuilt on
 * output from one or more record fields. Some columns are fixed by Constant, and others get an
 * empty-string Default. The open/close and covered chars pass through a guard that writes a null
 * character as "0".
 */
using System;
using Bribebex.TradeApi;
using Newtonsoft.Json;
using Bribebex.Core;

namespace Bribebex.PTrade.Core
{
    public class OptionQryEntrustResponseMap : FutuClassMap<OptionQryEntrustResponse>
    {
        public OptionQryEntrustResponseMap()
        {
            Map(m => m.QuoteNo, true).Name("外部编号");
            Map(m => m.FundAccount, true).Name("资金账号");
            // Combines AccountCode with AssetNo through ClassMapHelper, and AssetNo gets no column
            // of its own here.
            Map(m => m.AccountCode, true).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));
            Map(m => m.EntrustNo, true).Name("委托编号");
            Map(m => m.EntrustDate, true).Name("委托日期");
            Map(m => m.EntrustTime, true).Name("委托时间");
            Map(m => m.EntrustStatus, true).Name("委托状态（类型）");
            // The status name is looked up in dictionary 1203 from the raw status, which the
            // column before writes unchanged.
            Map(m => m.EntrustStatusTrans, true).Name("委托状态").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1203, m.EntrustStatus));
            Map(m => m.EntrustProp, true).Name("委托属性（类型）");
            Map(m => m.EntrustPropTrans, true).Name("委托属性").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1200, m.EntrustProp));
            Map(m => m.EntrustType, true).Name("委托类型（类型）");
            Map(m => m.EntrustTypeTrans, true).Name("委托类型").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1202, m.EntrustType));
            // Rounded to four decimal places, so 3.14159 is written as "3.1416".
            Map(m => m.EntrustPrice, true).Name("委托价格").ConvertUsing(m =>Math.Round(m.EntrustPrice, 4).ToString());
            Map(m => m.EntrustAmount, true).Name("委托数量");
            Map(m => m.ExchangeType, true).Name("交易类别（类型）");
            Map(m => m.ExchangeTypeTrans, true).Name("交易类别").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1301, m.ExchangeType));
            Map(m => m.EntrustBS, true).Name("买卖方向（类型）");
            Map(m => m.EntrustBSTrans, true).Name("买卖方向").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1204, m.EntrustBS));
            // The null-character guard applies only to this written value. The name column below
            // looks up the raw EntrustOC char.
            Map(m => m.EntrustOC, true).Name("开平仓方向（类型）").ConvertUsing(m => CharProtecetTrans(m.EntrustOC));
            Map(m => m.EntrustOCTrans, true).Name("开平仓方向").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(36003, m.EntrustOC));
            // OptionCode wins unless it is null, empty or a single space; otherwise StockCode is
            // written.
            Map(m => m.StockCode, true).Name("证券代码").ConvertUsing(m => !string.IsNullOrEmpty(m.OptionCode) && m.OptionCode != " " ? m.OptionCode : m.StockCode);
            // Uses the same four-place rounding as the entrust price, so a fill price of 2.00005
            // is rounded before being written.
            Map(m => m.BusinessPrice, true).Name("成交价格").ConvertUsing(m =>Math.Round(m.BusinessPrice,4).ToString());
            Map(m => m.BusinessAmount, true).Name("成交数量");
            Map(m => m.BusinessBalance, true).Name("成交金额");
            Map(m => m.WithdrawAmount, true).Name("撤单数量");
            // The cancel reason is passed through ClassMapHelper.FilterCancelInfo before it is
            // written.
            Map(m => m.CancelInfo, true).Name("废单原因").ConvertUsing(m => ClassMapHelper.FilterCancelInfo(m.CancelInfo));
            // Covered flag shares the null-character guard, so char 0 appears as "0" while its
            // name comes from dictionary 36004 with the raw char.
            Map(m => m.CoveredFlag, true).Name("备兑标志（类型）").ConvertUsing(m => CharProtecetTrans(m.CoveredFlag));
            Map(m => m.CoveredFlagTrans, true).Name("备兑标志").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(36004, m.CoveredFlag));
            Map(m => m.OfferType, true).Name("报价方式").Constant("");
            Map(m => m.HedgeType, true).Name("投资类型").Constant("");
            Map(m => m.FexMinVolume, true).Name("最小成交量").Constant(0);
            Map(m => m.AssetProp, true).Name("资产属性");
            // These three columns take an empty string as their Default, unlike the Constant
            // columns, whose value is fixed whatever the record holds.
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

        /// <summary>
        /// Char 0 becomes the text "0" instead of a string containing a null character. Every other
        /// char, such as 'C', is returned as its one-character string.
        /// </summary>
        private string CharProtecetTrans(char value)
        {
            if (value == 0)
            {
                return "0";
            }
            return value.ToString();
        }
    }
}
