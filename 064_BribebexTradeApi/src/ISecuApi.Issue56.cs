using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial interface ISecuApi
    {
        /// <summary>
        /// The collateral securities transfer (072 SecuTransferViewModel); PTradeApi sends it in PTradeApi.27.
        /// </summary>
        Task<Reply<SecuTransferResponse>> SecuTransfer(SecuTransferRequest request);
    }
}
