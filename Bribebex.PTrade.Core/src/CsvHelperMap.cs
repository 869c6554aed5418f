/*
 * Defines CsvHelper class maps that turn order-query, trade-query and delivery-query response
 * records into CSV columns with Chinese headers. Each constructor registers members with Map, and
 * CsvHelper numbers the columns in the order of those calls. Some coded fields are written twice:
 * the raw code, then a name that SystemDictionaryHelper looks up for it. Other columns pass
 * through ClassMapHelper conversions or are fixed to empty or zero constants. The maps keep no
 * state beyond the configuration built in their constructors.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    #region 导出用映射类 创建时注意注入字典操作

    /// <summary>
    /// 委托查询实体映射
    /// </summary>
    public class EntrustQryResponseMap : ClassMap<EntrustQryResponse>
    {
        /// <summary>
        /// Columns are written in the order of these Map calls, so moving a line moves its column
        /// in the exported file.
        /// </summary>
        public EntrustQryResponseMap()
        {
            // ConvertUsing receives the whole record, so this column can draw on both QuoteNo and
            // EntrustReference; GetQuoteNo decides which one is written.
            Map(m => m.QuoteNo).Name("外部编号").ConvertUsing(m => GetQuoteNo(m.QuoteNo, m.EntrustReference));
            
            Map(m => m.FundAccount).Name("资金账号");
            // The written value comes from ClassMapHelper.GetAccountCode, which combines
            // AccountCode with AssetNo rather than writing AccountCode alone.
            Map(m => m.AccountCode).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));
            Map(m => m.EntrustNo).Name("委托编号");
            Map(m => m.EntrustDate).Name("委托日期");
            // Times above 1000000 are divided by 1000 before printing. For an integer value,
            // 93015123 becomes 93015, while 93015 is written unchanged. A value of exactly 1000000
            // is not divided.
            Map(m => m.EntrustTime).Name("委托时间")
                .ConvertUsing(m => (m.EntrustTime > 1000000 ? m.EntrustTime / 1000 : m.EntrustTime).ToString());

            // Each coded field gets two columns: the raw code here, and in the next column the
            // name SystemDictionaryHelper returns for that code under a fixed dictionary id. The
            // same pattern follows with the ids 1200, 1202, 1301 and 1204.
            Map(m => m.EntrustStatus).Name("委托状态（类型）");
            Map(m => m.EntrustStatusTrans).Name("委托状态")
                .ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(
                    1203, m.EntrustStatus));

            Map(m => m.EntrustProp).Name("委托属性（类型）");
            Map(m => m.EntrustPropTrans).Name("委托属性")
                .ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(
                    1200, m.EntrustProp));

            Map(m => m.EntrustType).Name("委托类型（类型）");
            Map(m => m.EntrustTypeTrans).Name("委托类型")
                .ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(
                    1202, m.EntrustType));

            Map(m => m.EntrustPrice).Name("委托价格");
            Map(m => m.EntrustAmount).Name("委托数量");

            Map(m => m.ExchangeType).Name("交易类别（类型）");
            Map(m => m.ExchangeTypeTrans).Name("交易类别")
                .ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(
                    1301, m.ExchangeType));

            Map(m => m.EntrustBS).Name("买卖方向（类型）");
            Map(m => m.EntrustBSTrans).Name("买卖方向")
                .ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(
                    1204, m.EntrustBS));

            // Constant writes the given value on every row whatever the record holds, so these
            // columns are always empty in the output.
            Map(m => m.EntrustOC).Name("开平仓方向（类型）").Constant("");
            Map(m => m.EntrustOCTrans).Name("开平仓方向").Constant("");
            Map(m => m.StockCode).Name("证券代码");
            Map(m => m.BusinessPrice).Name("成交价格");
            Map(m => m.BusinessAmount).Name("成交数量");
            Map(m => m.BusinessBalance).Name("成交金额");
            Map(m => m.WithdrawAmount).Name("撤单数量");
            // Cancel text goes through ClassMapHelper.FilterCancelInfo before it is written,
            // rather than being copied as is.
            Map(m => m.CancelInfo).Name("废单原因")
                .ConvertUsing(m => ClassMapHelper.FilterCancelInfo(m.CancelInfo));

            Map(m => m.CoveredFlag).Name("备兑标志（类型）").Constant("");
            Map(m => m.CoveredFlagTrans).Name("备兑标志").Constant("");
            Map(m => m.OfferType).Name("报价方式").Constant("");
            Map(m => m.HedgeType).Name("投资类型").Constant("");
            // Writes 0 on every row regardless of FexMinVolume.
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
            Map(m => m.CompoFlag).Name("Compo标识").Constant("");

        }

        /// <summary>
        /// 获取委托编号
        /// </summary>
        /// <param name="quoteNo"></param>
        /// <param name="entrustReference"></param>
        /// <returns></returns>
        private string GetQuoteNo(string quoteNo, string entrustReference)
        {
            // Prefers the entrust reference whenever it is set to anything but "0". For example,
            // ("Q1", "R9") gives "R9", while ("Q1", "0"), ("Q1", "") and ("Q1", null) all give
            // "Q1". If both values are missing, quoteNo is returned as it is, which may be null.
            if (!string.IsNullOrEmpty(entrustReference) && entrustReference != "0")
            {
                return entrustReference;
            }
            else
            {
                return quoteNo;
            }
        }
    }

    /// <summary>
    /// 成交查询实体映射
    /// </summary>
    public class DealQryResponseMap : ClassMap<DealQryResponse>
    {
        /// <summary>
        /// Uses the same dictionary ids and helper conversions as the order map for the shared
        /// fields, so a given code gets the same name in both exports.
        /// </summary>
        public DealQryResponseMap()
        {
            Map(m => m.FundAccount).Name("资金账号");
            Map(m => m.AccountCode).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));
            Map(m => m.BusinessId).Name("成交编号");
            Map(m => m.EntrustNo).Name("委托编号");
            Map(m => m.StockCode).Name("证券代码");

            Map(m => m.EntrustProp).Name("委托属性（类型）");
            Map(m => m.EntrustPropTrans).Name("委托属性")
                .ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(
                    1200, m.EntrustProp));

            Map(m => m.EntrustType).Name("成交类型（类型）");
            Map(m => m.EntrustTypeTrans).Name("成交类型")
                .ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(
                    1202, m.EntrustType));

            Map(m => m.ExchangeType).Name("交易类别（类型）");
            Map(m => m.ExchangeTypeTrans).Name("交易类别")
                .ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(
                    1301, m.ExchangeType));

            Map(m => m.EntrustBS).Name("买卖方向（类型）");
            Map(m => m.EntrustBSTrans).Name("买卖方向")
                .ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(
                    1204, m.EntrustBS));

            Map(m => m.EntrustOC).Name("开平仓方向（类型）").Constant("");
            Map(m => m.EntrustOCTrans).Name("开平仓方向").Constant("");
            Map(m => m.InitDate).Name("成交日期");
            // Uses the same reduction as the order map: values above 1000000 are divided by 1000,
            // and smaller values are written unchanged.
            Map(m => m.BusinessTime).Name("成交时间")
                .ConvertUsing(m => (m.BusinessTime > 1000000 ? m.BusinessTime / 1000 : m.BusinessTime).ToString());

            Map(m => m.BusinessAmount).Name("成交数量");
            Map(m => m.BusinessPrice).Name("成交价格");
            Map(m => m.BusinessBalance).Name("成交金额");
            Map(m => m.CoveredFlag).Name("备兑标志（类型）").Constant("");
            Map(m => m.CoveredFlagTrans).Name("备兑标志").Constant("");

            Map(m => m.HedgeType).Name("投资类型").Constant("");
            Map(m => m.FexMinVolume).Name("最小成交量").Constant(0);
            Map(m => m.AssetProp).Name("资产属性");
            // RepurchaseDate is written as a constant 0 on every row.
            Map(m => m.RepurchaseDate).Name("购回日期").Constant(0);
            Map(m => m.SchemeCode).Name("算法母单编号");

            Map(m => m.ExportTime).Name("记录时间");
            Map(m => m.CompoFlag).Name("Compo标识").Constant("");
        }
    }

    /// <summary>
    /// 场内券成交查询实体映射
    /// </summary>
    public class DeliverQryResponseMap : ClassMap<Bribebex.TradeApi.DeliveryOrderQryResponse>
    {
        /// <summary>
        /// Maps each column straight from its member, with no conversion, constant or dictionary
        /// lookup, so values appear exactly as the response holds them.
        /// </summary>
        public DeliverQryResponseMap()
        {
            Map(m => m.EntrustDate).Name("业务日期");
            Map(m => m.BusinessId).Name("成交编号");
            Map(m => m.StockCode).Name("证券代码");
            Map(m => m.StockName).Name("证券名称");
            // ExchangeType is written only as its raw code here. Unlike the other two maps, no
            // translated companion column follows it.
            Map(m => m.ExchangeType).Name("交易市场");
            Map(m => m.BusinessAmount).Name("成交数量");
            Map(m => m.BusinessPrice).Name("成交价格");
            Map(m => m.OccurBalance).Name("发生金额");
            Map(m => m.BusinessFlag).Name("发生业务");
            Map(m => m.EntrustNo).Name("委托编号");
            Map(m => m.StockAccount).Name("股东代码");
            Map(m => m.Remark).Name("备注");
            Map(m => m.ExchangeFare).Name("总费用");
            Map(m => m.Fare0).Name("佣金");
            Map(m => m.ExchangeFare3).Name("证管费");
            Map(m => m.Fare1).Name("印花税");
            Map(m => m.ExchangeFare0).Name("经手费");
            Map(m => m.Fare2).Name("过户费");
            Map(m => m.ExchangeFare6).Name("其他费");
            Map(m => m.InitDate).Name("交易日期");
            Map(m => m.BusinessBalance).Name("成交金额");
        }
    }

    #endregion
}
