/*
 * Holds the user from the constructor plus a position string, request count, stock code and
 * exchange type, all at their defaults until set.
 */
namespace Bribebex.TradeApi
{
    public class OFCodeTableQryRequest : Request
    {
        public OFCodeTableQryRequest(IUser user)
          : base(user)
        {
        }
        public string PositionStr { get; set; }
        public int RequestNum { get; set; }
        public string StockCode { get; set; }
        public string ExchangeType { get; set; }
    }
}
