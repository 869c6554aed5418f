/*
 * Describes how CsvHelper turns each option position query result into a CSV row with Chinese
 * headers, in the order the columns are mapped. Most columns copy a property; a few derive text
 * through helpers or dictionary lookups, and several are fixed to empty constants.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 查询期权持仓返回Map
    /// </summary>
    public class OptionQryPositionResponseMap : ClassMap<OptionQryPositionResponse>
    {
        /// <summary>
        /// 查询期权持仓返回Map
        /// </summary>
        public OptionQryPositionResponseMap()
        {
            Map(m => m.FundAccount).Name("资金账号");
            // The account column is not the raw AccountCode: ClassMapHelper.GetAccountCode builds
            // it from both AccountCode and AssetNo.
            Map(m => m.AccountCode).ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo)).Name("账户资产编号");
            Map(m => m.ExchangeType).Name("交易类别（类型）");
            // The text is looked up from ExchangeType in dictionary 1301, so whatever
            // ExchangeTypeTrans holds is not written.
            Map(m => m.ExchangeTypeTrans).ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(1301, m.ExchangeType)).Name("交易类别");
            Map(m => m.OptionCode).Name("证券代码");
            Map(m => m.OptionName).Name("证券名称");
            Map(m => m.HoldAmount).Name("持有数量");
            Map(m => m.EnableAmount).Name("可用数量");
            Map(m => m.CostBalance).Name("持仓成本");
            Map(m => m.IncomeBalance).Name("盈亏金额");
            Map(m => m.HoldType).Name("持仓类型（类型）");
            Map(m => m.HoldTypeTrans).ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<char>(36002, m.HoldType)).Name("持仓类型");
            // Constant columns always come out empty, keeping the same headers in the same order
            // as the stock position map.
            Map(m => m.HedgeType).Constant("").Name("投资类型");
            Map(m => m.AssetProp).Name("资产属性");
            Map(m => m.CostPrice).Name("成本价");
            Map(m => m.MarketValue).Name("证券市值");
            Map(m => m.StockAccount).Name("股东账号");
            Map(m => m.StockType).Constant("").Name("证券类别");
            Map(m => m.ImpawnAmount).Name("已质押数量");
            Map(m => m.BuyCost).Name("买入成本");
            Map(m => m.BlockRealQuota).Name("大宗实时可卖数量");
            Map(m => m.ParentContractId).Constant("").Name("综合账户合约");
            Map(m => m.MoneyType).Constant("").Name("币种类别");
        }
    }
}
