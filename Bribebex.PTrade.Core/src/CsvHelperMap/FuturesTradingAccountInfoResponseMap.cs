/*
 * Binds CsvHelper columns, by header name, to each swap relation's parent and child contract IDs.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core.CsvHelperMap
{
public class SwapContractRelaInfoResponseMap : ClassMap<SwapContractRelaInfoResponse>
{
    public SwapContractRelaInfoResponseMap()
    {
        // Header names must match the CSV text exactly.
        Map(m => m.ParentContractId).Name("综合合约");
        Map(m => m.ContractId).Name("子合约");
    }
}
}
