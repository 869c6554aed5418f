using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial interface IOptionApi
    {
        /// <summary>
        /// 期权资金划转 (072 CapitalAllocateViewModel); OptionPTradeApi sends it in OptionPTradeApi.16.
        /// </summary>
        Task<Reply<CapitalTransferResponse>> CapitalTransfer(CapitalTransferRequest request);
    }
}
