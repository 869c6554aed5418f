/*
 * A plain key and value string pair, shaped the same as ComboxKeyValue.
 */
namespace Bribebex.PTrade.Quantization.Models
{
    public class QuantizationKeyValue
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
