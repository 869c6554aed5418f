/*
 * Request built with no user: the constructor passes null to the base.
 */
namespace Bribebex.TradeApi
{
    public  class QueryBranchInfoRequest : Request
    {
        public QueryBranchInfoRequest()
          : base(null)
        {
        }
    }
}
