/*
 * Describes one adjustable parameter as plain strings: its name, explanation, current value, low
 * and top bounds, scale, types, unit and limit, with no checking or conversion.
 */
namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public class StrategyMallNoteBook
    {
        public string param_name { get; set; }
        public string param_explain { get; set; }
        public string param_value { get; set; }
        public string description { get; set; }
        public string low_value { get; set; }
        public string top_value { get; set; }
        public string field_scale { get; set; }
        public string param_type { get; set; }
        public string value_type { get; set; }
        public string param_unit { get; set; }
        public string value_limit { get; set; }

    }
}
