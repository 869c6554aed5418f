/*
 * Carries a withdrawal reply's entrust number as an IWithdrawResponse.
 */
namespace Bribebex.TradeApi
{
    public class RefApplyWithdrawResponse : IWithdrawResponse
    {
        public string EntrustNo { get; set; }
    }
}
