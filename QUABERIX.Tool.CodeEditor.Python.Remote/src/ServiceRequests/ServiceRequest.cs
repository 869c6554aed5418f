/*
 * Request envelope: Service names the remote operation and Data carries its payload string.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace ServiceRequests
{
    internal class ServiceRequest
    {
        [JsonProperty("service")]
        public string Service { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }
    }
}
