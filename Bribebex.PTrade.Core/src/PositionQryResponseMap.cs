/*
 * Maps each stock position query result to a CSV row whose headers and column order match the
 * option position map. The Hong Kong setting is read once in the constructor and then consulted by
 * CalHKAmount for every row. GetCostInfo blanks one specific value in both cost columns.
 */
using CsvHelper.Configuration;
using System;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 查询持仓返回Map
    /// </summary>
    public class PositionQryResponseMap : ClassMap<PositionQryResponse>
    {
        /// <summary>
        /// Captured once per map instance, so changing the setting later does not affect a map that
        /// is already built.
        /// </summary>
        private bool isCalCurrAmount;

        /// <summary>
        /// 查询持仓返回Map
        /// </summary>
        public PositionQryResponseMap()
        {
            isCalCurrAmount = SettingService.Read<bool>("DefaultConfig/IsCaluCurrentAmount");

            Map(m => m.FundAccount).Name("资金账号");
            Map(m => m.AccountCode).ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo)).Name("账户资产编号");
            Map(m => m.ExchangeType).Name("交易类别（类型）");
            Map(m => m.ExchangeTypeTrans).ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>(1301, m.ExchangeType)).Name("交易类别");
            Map(m => m.StockCode).Name("证券代码");
            Map(m => m.StockName).Name("证券名称");
            // The held quantity is not CurrentAmount directly but whatever CalHKAmount returns for
            // the row.
            Map(m => m.CurrentAmount).ConvertUsing(m => CalHKAmount(m)).Name("持有数量");
            Map(m => m.EnableAmount).Name("可用数量");
            // Both cost columns go through GetCostInfo, so a cost of exactly -987654321 prints as
            // an empty cell rather than a number.
            Map(m => m.CostBalance).ConvertUsing(m => GetCostInfo(m.CostBalance)).Name("持仓成本");
            Map(m => m.IncomeBalance).Name("盈亏金额");
            Map(m => m.HoldType).Constant("").Name("持仓类型（类型）");
            Map(m => m.HoldTypeTrans).Constant("").Name("持仓类型");
            Map(m => m.HedgeType).Constant("").Name("投资类型");
            Map(m => m.AssetProp).Name("资产属性");
            Map(m => m.CostPrice).Name("成本价").ConvertUsing(m =>GetCostInfo(m.CostPrice));
            Map(m => m.MarketValue).Name("证券市值");
            Map(m => m.StockAccount).Name("股东账号");
            Map(m => m.StockType).Default("").Name("证券类别");
            Map(m => m.ImpawnAmount).Name("已质押数量");
            Map(m => m.BuyCost).Name("买入成本");
            Map(m => m.BlockRealQuota).Name("大宗实时可卖数量");
            Map(m => m.ParentContractId).Name("综合账户合约").Constant("");
            Map(m => m.MoneyType).Name("币种类别").Constant("");
        }

        /// <summary>
        /// Returns the quantity text for one row, recomputing it only for Hong Kong rows while the
        /// setting is on; every other path prints CurrentAmount.
        /// </summary>
        private string CalHKAmount(PositionQryResponse info)
        {
            // "GS".Contains is a substring test, so an ExchangeType of "G" or "S" both take this
            // branch.
            if ("GS".Contains(info.ExchangeType)) // 如果是港股
            {
                if (isCalCurrAmount)
                {
                    // Example: HoldAmount 1000 + RealBuyAmount 200 - RealSellAmount 100 +
                    // UncomeBuyAmount 50 - UncomeSellAmount 0 gives 1150, which replaces
                    // CurrentAmount.
                    return (info.HoldAmount + info.RealBuyAmount - info.RealSellAmount + info.UncomeBuyAmount - info.UncomeSellAmount).ToString();
                }
                else
                {
                    return info.CurrentAmount.ToString();
                }

            }

            return info.CurrentAmount.ToString();
        }

        /// <summary>
        /// 如果成本和价格是负数，则处理下
        /// </summary>
        /// <returns></returns>
        private string GetCostInfo(double cost)
        {
            // Exact comparison only: other negative costs, such as -5, are still printed as
            // numbers.
            if (cost == -987654321d)
            {
                return "";
            }
            
            return cost.ToString();
        }
    }
}
