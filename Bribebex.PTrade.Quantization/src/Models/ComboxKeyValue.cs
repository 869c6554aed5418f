/*
 * Pairs a key string with a value string, with no checks on either.
 */
namespace Bribebex.PTrade.Quantization.Models
{
    public class ComboxKeyValue
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
