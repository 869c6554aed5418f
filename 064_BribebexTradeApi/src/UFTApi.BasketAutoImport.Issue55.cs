using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class UFTApi
    {
        /// <summary>
        /// No UFT function of UFTApi's pieces withdraws these orders: sent as PTradeApi's member of
        /// the same name sends them.
        /// </summary>
        public Task<Reply<ExtfinWithdrawResponse>> ExtfinWithdraw(ExtfinWithdrawRequest request) => PTrade.ExtfinWithdraw(request);

        public Task<Reply<SecuBprWithdrawResponse>> SecuBprWithdraw(SecuBprWithdrawRequest request) => PTrade.SecuBprWithdraw(request);
    }
}
