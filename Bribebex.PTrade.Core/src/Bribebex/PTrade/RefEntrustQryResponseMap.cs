/*
 * Tells CsvHelper how each RefEntrustQryResponse record maps to a fixed column position and a
 * Chinese header, all set up in the constructor. Most columns copy a property as is. Three display
 * columns are filled by a SystemDictionaryHelper lookup on a code property, and one time column is
 * rescaled. Several columns are pinned to constants, and three fall back to an empty string when
 * read empty.
 */
using System;
using System.Linq;
using CsvHelper.Configuration;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade
{
    public class RefEntrustQryResponseMap : ClassMap<RefEntrustQryResponse>
    {
        public RefEntrustQryResponseMap()
        {
            Map(m => m.QuoteNo).Index(0).Name("外部编号");
            Map(m => m.FundAccount).Index(1).Name("资金账号");
            Map(m => m.AccountCode).Index(2).Name("账户资产编号").Default("");
            Map(m => m.EntrustNo).Index(3).Name("委托编号");
            Map(m => m.InitDate).Index(4).Name("委托日期");
            // Values above 1000000 are divided by 1000 before writing, so 93015000 becomes 93015,
            // while 93015, or exactly 1000000, is written unchanged.
            Map(m => m.CurrTime).Index(5).Name("委托时间").ConvertUsing(m => (m.CurrTime > 1000000 ? m.CurrTime / 1000 : m.CurrTime).ToString());
            Map(m => m.RefEntrustStatus).Index(6).Name("委托状态（类型）");
            // The text comes from RefEntrustStatus looked up under dictionary code 21010, not from
            // EntrustStatusTrans itself; the columns for codes 21009 and 1301 below follow the
            // same pattern with RefbusiCode and ExchangeType.
            Map(m => m.EntrustStatusTrans).Index(7).Name("委托状态").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(21010, m.RefEntrustStatus));
            Map(m => m.RefbusiCode).Index(8).Name("委托属性（类型）");
            Map(m => m.EntrustPropTrans).Index(9).Name("委托属性").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(21009, m.RefbusiCode));
            Map(m => m.EntrustType).Index(10).Name("委托类型（类型）");
            Map(m => m.EntrustTypeTrans).Index(11).Name("委托类型");
            Map(m => m.EntrustPrice).Index(12).Name("委托价格");
            Map(m => m.EntrustAmount).Index(13).Name("委托数量");
            Map(m => m.ExchangeType).Index(14).Name("交易类别（类型）");
            Map(m => m.ExchangeTypeTrans).Index(15).Name("交易类别").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(1301, m.ExchangeType));
            Map(m => m.EntrustBS).Index(16).Name("买卖方向（类型）");
            Map(m => m.EntrustBSTrans).Index(17).Name("买卖方向");
            // Constant makes this column the same for every record, whatever the record's property
            // holds; the other Constant columns below work the same way.
            Map(m => m.EntrustOC).Index(18).Name("开平仓方向（类型）").Constant("");
            Map(m => m.EntrustOCTrans).Index(19).Name("开平仓方向").Constant("");
            Map(m => m.StockCode).Index(20).Name("证券代码");
            Map(m => m.BusinessPrice).Index(21).Name("成交价格");
            Map(m => m.BusinessAmount).Index(22).Name("成交数量");
            Map(m => m.BusinessBalance).Index(23).Name("成交金额");
            // Indices jump from 23 to 28 and from 34 to 36, so positions 24 to 27 and 35 get no
            // column from this map.
            Map(m => m.WithdrawAmount).Index(28).Name("撤单数量");
            Map(m => m.CancelInfo).Index(29).Name("废单原因");
            Map(m => m.CoveredFlag).Index(30).Name("备兑标志（类型）").Constant("");
            Map(m => m.CoveredFlagTrans).Index(31).Name("备兑标志").Constant("");
            Map(m => m.OfferType).Index(32).Name("报价方式").Constant("");
            Map(m => m.HedgeType).Index(33).Name("投资类型").Constant("");
            Map(m => m.FexMinVolume).Index(34).Name("最小成交量").Constant(0);
            Map(m => m.AssetProp).Index(36).Name("资产属性");
            Map(m => m.CashGroupProp).Index(37).Name("合约来源").Default("");
            Map(m => m.CbpconferID).Index(38).Name("约定号");
            Map(m => m.RefTerm).Index(39).Name("期限天数");
            Map(m => m.SchemeCode).Index(40).Name("算法母单编号").Default("");
            Map(m => m.ExportTime).Index(41).Name("记录时间");
            Map(m => m.CreateTime).Index(42).Name("生成时间");
            Map(m => m.BatchNo).Index(43).Name("委托批号");
            Map(m => m.SettleWay).Index(44).Name("结算方式");
        }
    }
}
