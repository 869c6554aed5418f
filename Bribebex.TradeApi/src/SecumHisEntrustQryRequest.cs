/*
 * Has the same fields as SecumHisDealInfoQryRequest (int begin and end dates, request count and
 * position string) under a different request type.
 */
namespace Bribebex.TradeApi
{
    public  class SecumHisEntrustQryRequest : Request
    {
        public SecumHisEntrustQryRequest(IUser user)
          : base(user)
        {
        }
        public int BeginDate { get; set; }
        public int EndDate { get; set; }
        public int RequestNum { get; set; }
        public string PositionStr { get; set; }
    }
}
