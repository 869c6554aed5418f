namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// 量化接口返回键值对象（Combox可用）
    /// </summary>
    public class QuantizationKeyValue
    {
        /// <summary>
        /// key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Value
        /// </summary>
        public string Value { get; set; }
    }
    /// <summary>
    /// 量化接口返回键值对象（Combox可用）
    /// </summary>
    public class ComboxKeyValue
    {
        /// <summary>
        /// key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Value
        /// </summary>
        public string Value { get; set; }
    }
}
