using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial interface IOptionApi
    {
        /// <summary>
        /// The option fund transfer (072 CapitalAllocateViewModel); OptionPTradeApi sends it in OptionPTradeApi.16.
        /// </summary>
        Task<Reply<CapitalTransferResponse>> CapitalTransfer(CapitalTransferRequest request);
    }
}
