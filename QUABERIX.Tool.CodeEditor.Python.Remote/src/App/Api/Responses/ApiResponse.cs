/*
 * Maps a JSON reply's "code", "exception" and "data" fields onto properties using Newtonsoft.Json
 * attribute names.
 */
using Newtonsoft.Json;
using System;

namespace App.Api.Responses
{
    class ApiResponse
    {
        [JsonProperty("code")]
        public int Code { get; set; }
        [JsonProperty("exception")]
        public String Exception { get; set; }
        [JsonProperty("data")]
        public String Data { get; set; }
    }
}
