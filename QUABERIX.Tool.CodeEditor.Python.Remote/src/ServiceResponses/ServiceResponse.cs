/*
 * Reply envelope: callers treat Code 0 as success, ExceptionText holds error text and Data carries
 * the payload.
 */
using Newtonsoft.Json;

namespace ServiceResponses
{
    internal class ServiceResponse
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("exception")]
        public string ExceptionText { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }
    }
}
