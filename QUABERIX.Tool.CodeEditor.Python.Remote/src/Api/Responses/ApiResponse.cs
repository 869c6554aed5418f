/*
 * Holds a JSON response with a numeric code, an error message and a data string, mapped by
 * Newtonsoft.Json.
 */
namespace Api.Responses
{
    class ApiResponse
    {
        [Newtonsoft.Json.JsonProperty("code")]
        public int StatusCode { get; set; }
        [Newtonsoft.Json.JsonProperty("exception")]
        public string ErrorMessage { get; set; }
        [Newtonsoft.Json.JsonProperty("data")]
        public string Payload { get; set; }
    }
}
