/*
 * User-bound request with begin and end dates, a position string and a request count.
 */
namespace Bribebex.TradeApi
{
    public class SecumHisDealInfoQryRequest : Request
    {
        public SecumHisDealInfoQryRequest(IUser user)
          : base(user)
        {
        }
        /// <summary>
        /// Dates are plain ints and stay at zero unless the caller sets them.
        /// </summary>
        public int BeginDate { get; set; }
        public int EndDate { get; set; }
        public string PositionStr { get; set; }
        public int RequestNum { get; set; }
    }
}
