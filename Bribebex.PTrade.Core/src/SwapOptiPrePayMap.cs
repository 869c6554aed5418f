/*
 * Maps the columns of a prepayment-balance CSV, one header per field; none is Optional, so every
 * header must be present when reading.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class SwapOptiPrePayMap : ClassMap<SwapOptiPrePayQryResponse>
    {
        public SwapOptiPrePayMap()
        {
            Map(m => m.ContractId).Name("合约编号");
            Map(m => m.ClientId).Name("客户编号");
            Map(m => m.ClientName).Name("客户姓名");
            Map(m => m.PrePayBalance).Name("预付金余额（人民币）");
            Map(m => m.PartyNo).Name("客户代码");
            Map(m => m.ValueDate).Name("估值日期");
        }
    }
}
