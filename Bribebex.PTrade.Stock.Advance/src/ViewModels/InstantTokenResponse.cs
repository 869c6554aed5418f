/*
 * Models a JSON response carrying a code, a message and an instant token, with fields mapped by
 * Newtonsoft.Json attributes.
 */
using Newtonsoft.Json;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class InstantTokenResponse
    {
        [JsonProperty("code")]
        public int code { get; set; }
        
        [JsonProperty("message")]
        public string message { get; set; }
        
        [JsonProperty("result")]
        public InstantTokenInfo result { get; set; }
    }

    public class InstantTokenInfo
    {
        [JsonProperty("instantToken")]
        public string instantToken { get; set; }
    }
}
