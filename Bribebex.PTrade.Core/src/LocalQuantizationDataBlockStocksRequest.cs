/*
 * Holds a single stock code in a snake_case property for one request.
 */
namespace Bribebex.PTrade.Core
{
    public class LocalQuantizationDataBlockStocksRequest
    {
        public string stock_code { get; set; }
    }
}
