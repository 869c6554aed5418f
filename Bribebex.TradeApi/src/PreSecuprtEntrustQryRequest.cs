/*
 * User-bound request that carries only a position string and a request count beyond the inherited
 * fields.
 */
namespace Bribebex.TradeApi
{
    public class PreSecuprtEntrustQryRequest : Request
    {
        public PreSecuprtEntrustQryRequest(IUser user)
          : base(user)
        {
        }
        public string PositionStr { get; set; }
        public int RequestNum { get; set; }
    }
}
