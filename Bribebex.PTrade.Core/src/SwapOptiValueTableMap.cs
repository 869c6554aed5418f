/*
 * Maps the valuation-table columns of an option contract CSV to the response fields by header
 * name. The columns include cost, net value, valuation and reference rate. None of them is
 * Optional or converted.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class SwapOptiValueTableMap : ClassMap<SwapOptiValueTableQryResponse>
    {
        public SwapOptiValueTableMap()
        {
            Map(m => m.ContractId).Name("合约编号");
            Map(m => m.ClientId).Name("客户编号");
            Map(m => m.TradeUnit).Name("交易编号");
            Map(m => m.ValueDate).Name("估值日期");
            Map(m => m.StartDate).Name("交易起始日"); 
            Map(m => m.EndDate).Name("交易到期日"); 
            Map(m => m.CompactBalance).Name("合约名义本金额"); 
            Map(m => m.MoneyType).Name("计价货币"); 
            Map(m => m.StockCode).Name("标的代码"); 
            Map(m => m.StockName).Name("标的名称"); 
            Map(m => m.UnitPrice).Name("单位成本"); 
            Map(m => m.UnitNetValue).Name("单位净值"); 
            Map(m => m.CostPrice).Name("产品成本"); 
            Map(m => m.ValuePrice).Name("产品估值"); 
            Map(m => m.Rate).Name("参考汇率"); 
            // The parentheses in this header are half-width, whereas the prepayment map writes its
            // currency suffix with full-width ones.
            Map(m => m.ValuePriceCny).Name("产品估值(人民币)"); 
        }
    }
}
