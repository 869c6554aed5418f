/*
 * Holds one incoming JSON message, read from short keys: a type tag, a timestamp and the raw text
 * payload.
 */
using Newtonsoft.Json;
using QUABERIX.Engine.BackTesting;
using System;

namespace MessageModels
{
    internal class MessageEnvelope
    {
        [JsonProperty("type")]
        public MessageType Type { get; set; }

        [JsonProperty("time")]
        public DateTime Time { get; set; }

        [JsonProperty("msg")]
        public string Message { get; set; }
    }
}
