/*
 * Carries a single strategy identifier as a string.
 */
namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public class TradeTemplateIdInfo
    {
        public string strategy_id { get; set; }
    }
}
