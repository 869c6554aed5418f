/*
 * User-bound request with a product code, ProdtaNo, a one-character QueryMode, a request count and
 * a position string.
 */
namespace Bribebex.TradeApi
{
    public class SecumShareQryRequest : Request
    {
        public SecumShareQryRequest(IUser user)
          : base(user)
        {
        }
        public string ProdCode { get; set; }
        public string ProdtaNo { get; set; }
        /// <summary>
        /// If it is never set, QueryMode holds '\0', the char default.
        /// </summary>
        public char QueryMode { get; set; }
        public int RequestNum { get; set; }
        public string PositionStr { get; set; }
    }
}
