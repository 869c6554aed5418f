/*
 * Generic reply envelope pairing an error number and text with a payload of any type T. Opt-in
 * serialization means only the three JsonProperty-marked members bind, under their snake_case key
 * names.
 */
using Newtonsoft.Json;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.JsonObject
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ResultInfo<T>
    {
        /// <summary>
        /// 错误码
        /// </summary>
        [JsonProperty(PropertyName = "error_no", Required = Required.Default)]
        public int ErrorNo { get; set; }

        /// <summary>
        /// 错误提示
        /// </summary>
        [JsonProperty(PropertyName = "error_info", Required = Required.Default)]
        public string ErrorInfo { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        [JsonProperty(PropertyName = "data", Required = Required.Default)]
        public T Data { get; set; }
    }
}
