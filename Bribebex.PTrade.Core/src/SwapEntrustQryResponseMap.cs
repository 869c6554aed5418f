/*
 * Maps CSV columns with Chinese headers to the fields of an entrust-query result for CsvHelper.
 * Every column is marked Optional, so a file that lacks any of these headers still maps. Several
 * columns are derived rather than copied. The account column merges two fields, and the time is
 * rescaled. Each code column has a readable twin looked up in a system dictionary. Some columns
 * are fixed to empty or zero whatever the record holds.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 委托查询返回对象映射
    /// </summary>
    public class SwapEntrustQryResponseMap : ClassMap<SwapEntrustQryResponse>
    {
        /// <summary>
        /// The order of the Map calls sets the column order CsvHelper uses when writing, so moving
        /// a line moves its column.
        /// </summary>
        public SwapEntrustQryResponseMap()
        {
            Map(m => m.QuoteNo).Name("外部编号").Optional();
            Map(m => m.ContractId).Name("资金账号").Optional();
            Map(m => m.AccountCode).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo)).Optional(); //需合并【交易账户】和【资产编号】
            Map(m => m.OrderId).Name("委托编号").Optional();
            Map(m => m.EntrustDate).Name("委托日期").Optional();
            // Values above 1000000 are divided by 1000 before being written: 93015000 becomes
            // 93015, while 93015 is left unchanged, and the result is emitted as text.
            Map(m => m.EntrustTime).Name("委托时间").ConvertUsing(m => (m.EntrustTime > 1000000 ? m.EntrustTime / 1000 : m.EntrustTime).ToString()).Optional(); //需转换【委托时间】格式
            Map(m => m.OrderStatus).Name("委托状态（类型）").Optional();
            // Each readable column pairs with the code column just above it: the code and a fixed
            // dictionary number go to GetDictionaryItemName, and the name it returns is written in
            // place of the Trans member.
            Map(m => m.OrderStatusTrans).Name("委托状态").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1203, m.OrderStatus)).Optional(); //委托状态
            Map(m => m.OrderType).Name("委托属性（类型）").Optional();
            Map(m => m.OrderTypeTrans).Name("委托属性").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(100005, m.OrderType)).Optional(); //委托属性类型
            // Default takes effect when reading: an empty cell yields an empty string for this
            // member.
            Map(m => m.EntrustProp).Name("委托类型（类型）").Default("").Optional();
            Map(m => m.EntrustPropTrans).Name("委托类型").Default("").Optional();  //委托类型
            Map(m => m.EntrustPrice).Name("委托价格").Optional();
            Map(m => m.EntrustAmount).Name("委托数量").Optional();
            Map(m => m.ExchangeType).Name("交易类别（类型）").Optional();
            Map(m => m.ExchangeTypeTrans).Name("交易类别").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(100008, m.ExchangeType)).Optional(); //市场代码类型
            Map(m => m.OrderSide).Name("买卖方向（类型）").Optional();
            Map(m => m.OrderSideTrans).Name("买卖方向").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(100004, m.OrderSide)).Optional(); //买卖方向类型
            // Constant ignores the record, so these columns always hold an empty string, and the
            // minimum-volume column further down always holds 0.
            Map(m => m.EntrustOC).Name("开平仓方向（类型）").Constant("").Optional();
            Map(m => m.EntrustOCTrans).Name("开平仓方向").Constant("").Optional();  //开平仓方向
            Map(m => m.SecurityCode).Name("证券代码").Optional();
            Map(m => m.BusinessPrice).Name("成交价格").Optional();
            Map(m => m.BusinessAmount).Name("成交数量").Optional();
            Map(m => m.BusinessBalance).Name("成交金额").Optional();
            Map(m => m.WithdrawAmount).Name("撤单数量").Optional();
            Map(m => m.CancelInfo).Name("废单原因").ConvertUsing(m => ClassMapHelper.FilterCancelInfo(m.CancelInfo)).Optional(); //过滤掉废单原因为"-"的数据
            Map(m => m.CoveredFlag).Name("备兑标志（类型）").Constant("").Optional();
            Map(m => m.CoveredFlagTrans).Name("备兑标志").Constant("").Optional();
            Map(m => m.OfferType).Name("报价方式").Constant("").Optional();
            Map(m => m.HedgeType).Name("投资类型").Constant("").Optional();
            Map(m => m.FexMinVolume).Name("最小成交量").Constant(0).Optional();
            Map(m => m.AssetProp).Name("资产属性").Optional();
            Map(m => m.CashGroupProp).Name("合约来源").Default("").Optional();
            Map(m => m.CbpconferID).Name("约定号").Default("").Optional();
            Map(m => m.RefTerm).Name("期限天数").Default("").Optional();
            Map(m => m.SchemeCode).Name("算法母单编号").Optional();
            Map(m => m.ExportTime).Name("记录时间").Optional();
            Map(m => m.CreateTime).Name("生成时间").Optional();
            Map(m => m.BatchNo).Name("委托批号").Optional();

            #region 互换专用
            Map(m => m.SettleWay).Name("结算方式").Optional();
            Map(m => m.OppoBondInvestorId).Name("对方交易主体代码").Optional();
            Map(m => m.OppoTraderId).Name("对方交易员代码").Optional();
            Map(m => m.TradeReportType).Name("成交申报类型").Optional();
            Map(m => m.CompoFlag).Name("Compo标识").Default("").Optional();
            #endregion
        }
    }
}
