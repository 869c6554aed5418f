/*
 * Wraps a JSON API reply with data, error_info and error_no fields; only those three are
 * serialized, and success means error_no "0" with no error text.
 */
using Newtonsoft.Json;

namespace QUABERIX.Component.Alpha.Common
{
    /// <summary>
    /// 接口响应结果
    /// </summary>
    /// <typeparam name="T">返回数据类型</typeparam>
    [JsonObject(MemberSerialization.OptIn)]
    public class Result<T>
    {
        /// <summary>
        /// 响应是否有错误
        /// </summary>
        public bool HasError => !string.IsNullOrEmpty(ErrorInfo) || ErrorNo != "0";

        /// <summary>
        /// 返回的数据
        /// </summary>
        [JsonProperty(PropertyName = "data", Required = Required.Default)]
        public T Data { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        [JsonProperty(PropertyName = "error_info", Required = Required.Default)]
        public string ErrorInfo { get; set; } = string.Empty;

        /// <summary>
        /// 错误编码
        /// </summary>
        [JsonProperty(PropertyName = "error_no", Required = Required.Default)]
        public string ErrorNo { get; set; } = "0";

        /// <summary>
        /// Defaults make a reply missing both error keys count as success; a null error_no reads as
        /// an error because HasError compares it to "0".
        /// </summary>
        public Result()
        {
        }

        /// <summary>
        /// 生成错误响应
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        public static Result<T> GetErrorResult(string errorMsg)
        {
            var tempResult = new Result<T>();
            tempResult.Data = default(T);
            tempResult.ErrorInfo = errorMsg;
            // Any value other than "0" marks the result as failed.
            tempResult.ErrorNo = "-1";
            return tempResult;
        }
        /// <summary>
        /// Builds a fresh instance on every access, so callers never share one.
        /// </summary>
        public static Result<T> Success => new Result<T>();
    }
}
