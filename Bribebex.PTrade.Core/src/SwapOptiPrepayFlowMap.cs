/*
 * Maps the columns of a prepayment settlement-flow CSV to the response fields, each by exact
 * header text. No column is Optional, so reading a file that lacks any of these ten headers fails
 * header validation.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class SwapOptiPrepayFlowMap : ClassMap<SwapOptiPrepayFlowQryResponse>
    {
        public SwapOptiPrepayFlowMap()
        {
            Map(m => m.ContractId).Name("合约编号");
            Map(m => m.ClientId).Name("客户编号");
            Map(m => m.ClientName).Name("客户姓名");
            Map(m => m.PartyNo).Name("客户代码");
            Map(m => m.TradeUnit).Name("交易编号"); 
            Map(m => m.PostDate).Name("结算流水触发日期");
            Map(m => m.SettleMoneyType).Name("结算货币");
            Map(m => m.SettleRate).Name("结算汇率");
            Map(m => m.SettleType).Name("结算类型");
            Map(m => m.SettleBalance).Name("结算金额");
        }
    }
}
