/*
 * Maps the two CSV columns that pair a parent composite contract with one of its sub-contracts.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class SwapContractRelaInfoResponseMap : ClassMap<SwapContractRelaInfoResponse>
    {
        public SwapContractRelaInfoResponseMap()
        {
            Map(m => m.ParentContractId).Name("综合合约");
            Map(m => m.ContractId).Name("子合约");
        }
    }
}
