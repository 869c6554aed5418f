/*
 * Gives Json.NET a converter that accepts any type, reads JSON by deserializing it as the generic
 * type argument, and writes values with the serializer's default handling.
 */
using System;

namespace Bribebex.PTrade.Algorithm {
    public class AlgoParaJsonConverter<IAlgorithmParameter> : Newtonsoft.Json.JsonConverter {

        public override bool CanConvert(Type objectType) {
            return true;
        }

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer) {
            // The result type comes from the type argument used to close this generic, not from
            // objectType.
            return serializer.Deserialize<IAlgorithmParameter>(reader);
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer) {
            serializer.Serialize(writer, value);
        }
    }
}
