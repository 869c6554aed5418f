/*
 * Maps swap position query responses to CSV columns for CsvHelper, one Map call per column, each
 * with its header name.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class SwapPositionQryResponseMap : ClassMap<SwapPositionQryResponse>
    {
        public SwapPositionQryResponseMap()
        {
            // Columns follow the order of these Map calls when records are written.
            Map(m => m.ContractId, true).Name("资金账号");
            // Constant("") gives this column, like the other Constant ones, an empty value
            // whatever the record holds.
            Map(m => m.AccountCode, true).Name("账户资产编号").Constant("");
            Map(m => m.ExchangeType, true).Name("交易类别（类型）");
            // The Trans columns are computed from the raw code column through the system
            // dictionary, here under id 100008, so they follow ExchangeType rather than their own
            // property.
            Map(m => m.ExchangeTypeTrans, true).Name("交易类别").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(100008, m.ExchangeType));
            Map(m => m.SecurityCode, true).Name("证券代码");
            Map(m => m.SecurityName, true).Name("证券名称");
            Map(m => m.CurrentAmount, true).Name("持有数量");
            Map(m => m.EnableAmount, true).Name("可用数量");
            Map(m => m.CostBalance, true).Name("持仓成本");
            Map(m => m.IncomeBalance, true).Name("盈亏金额");
            // Default is the value used when the field is empty on read: a space here, and '\0'
            // for MoneyType.
            Map(m => m.HoldType, true).Name("持仓类型（类型）").Default(' ');
            Map(m => m.HoldTypeTrans, true).Name("持仓类型").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<char >(100011, m.HoldType));
            Map(m => m.HedgeType, true).Name("投资类型").Constant("");
            Map(m => m.AssetProp, true).Name("资产属性");
            Map(m => m.CostPrice, true).Name("成本价");
            Map(m => m.MarketValue, true).Name("证券市值");
            Map(m => m.StockAccount, true).Name("股东账号");
            Map(m => m.StockType, true).Name("证券类别").Constant("");
            Map(m => m.ImpawnAmount, true).Name("已质押数量");
            Map(m => m.BuyCost, true).Name("买入成本");
            Map(m => m.BlockRealQuota, true).Name("大宗实时可卖数量");
            Map(m => m.ParentContractId, true).Name("综合账户合约");
            Map(m => m.MoneyType, true).Name("币种类别").Default('\0');
        }
    }
}
