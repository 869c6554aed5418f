/*
 * User-bound request whose only added field is an AllotNo string.
 */
namespace Bribebex.TradeApi
{
    public  class SecumWithdrawRequest : Request
    {
        public SecumWithdrawRequest(IUser user)
          : base(user)
        {
        }
        public string AllotNo { get; set; }
    }
}
