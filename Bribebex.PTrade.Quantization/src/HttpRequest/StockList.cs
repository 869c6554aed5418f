/*
 * A plain data record pairing a stock's code with its name.
 */
namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public class StockList
    {
        public string code { get; set; }
        public string name { get; set; }
    }
}
