/*
 * Maps a JSON reply's "code", "message" and "result" fields, with the result typed as any IResult
 * implementation.
 */
using Newtonsoft.Json;

namespace Bribebex.PTrade.OTCFund
{
    public class HttpResponse<T> where T : IResult
    {
        [JsonProperty(PropertyName = "code")]
        public int Code { get; set; }
        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
        /// <summary>
        /// For example, T can be BlackListCheckResponse.
        /// </summary>
        [JsonProperty(PropertyName = "result")]
        public T Result { get; set; }
    }
}
