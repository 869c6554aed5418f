/*
 * Also built with a null user and adds no fields of its own.
 */
namespace Bribebex.TradeApi
{
    public class QueryOpStationFormatRequest : Request
    {
        public QueryOpStationFormatRequest()
          : base(null)
        {
        }
    }
}
