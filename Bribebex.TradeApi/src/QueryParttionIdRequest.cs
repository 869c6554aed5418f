/*
 * User-less request that adds one code string to the inherited fields.
 */
namespace Bribebex.TradeApi
{
    public class QueryParttionIdRequest : Request
    {
        public QueryParttionIdRequest()
          : base(null)
        {
            // Sets the inherited AssetProp to '0' on every construction, so callers need not set
            // it.
            this.AssetProp = '0';
        }
        public string UftCode { get; set; }
    }
}
