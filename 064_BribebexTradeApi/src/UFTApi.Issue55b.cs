using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class UFTApi
    {
        // No UFT function of these pieces sends the simple basket's stock-account option order or its
        // cancel: they are sent as PTradeApi's members of the same name send them.
        public Task<int> OptAcctStockEntrustAsync(OptAcctStockEntrustRequest request, int requestId) => PTrade.OptAcctStockEntrustAsync(request, requestId);
        public Task<int> OptAcctStockEntrustWithdrawAsync(OptAcctStockEntrustWithdrawRequest request, int requestId) => PTrade.OptAcctStockEntrustWithdrawAsync(request, requestId);
    }
}
