/*
 * Writes any value it is applied to as the password mode string in square brackets, so the real
 * contents never appear in the JSON. Reading back is not supported and throws.
 */
using Newtonsoft.Json;
using System;

namespace Bribebex.TradeApi
{
    public class PasswordJsonConverter : Newtonsoft.Json.JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            //序列化逻辑
            writer.WriteValue("["+EntrustPasswordType.ModeStr+"]");
        }
    }

}
