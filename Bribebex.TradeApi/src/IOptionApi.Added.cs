using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial interface IOptionApi
    {
        /// <summary>
        /// The option fund transfer (072 CapitalAllocateViewModel); OptionPTradeApi sends it in OptionPTradeApi.CapitalTransfer.cs.
        /// </summary>
        Task<Reply<CapitalTransferResponse>> CapitalTransfer(CapitalTransferRequest request);
    }
}
