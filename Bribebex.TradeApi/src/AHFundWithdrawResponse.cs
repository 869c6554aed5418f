/*
 * Withdraw response carrying only the entrust number as a plain, non-bindable string.
 */
namespace Bribebex.TradeApi
{
    public class AHFundWithdrawResponse : IWithdrawResponse
    {
        public string EntrustNo { get; set; }
    }
}
