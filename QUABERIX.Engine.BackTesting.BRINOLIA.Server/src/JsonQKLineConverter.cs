/*
 * Turns a JSON object holding a "fileds" list of column names and an "items" list of rows into a
 * list of QKLineInfo bars. Each row is read by position, using the index each column name has in
 * "fileds". Writing does not rebuild that shape: a value is written out as one plain JSON value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUABERIX.Engine.BackTesting.BRINOLIA.Server
{
    public class JsonQKLineConverter : JsonConverter
    {
        /// <summary>
        /// When set, every strDateTime is parsed with this exact pattern only.
        /// </summary>
        private string _format;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public JsonQKLineConverter(string _format)
        {
            this._format = _format;
        }

        public JsonQKLineConverter()
        {
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.StartObject)
            {
                var o = JToken.Load(reader);
                // Maps each column name to its index. For example, ["open","close"] gives open→0
                // and close→1. A duplicate name makes Add throw.
                Dictionary<string, int> fileds = new Dictionary<string, int>();
                for (int i = 0; i < o["fileds"].Count(); i++)
                {
                    fileds.Add(o["fileds"][i].Value<string>(), i);
                }

                return o["items"].Select(p =>
                {
                    var item = new QKLineInfo();
                    // A failed parse leaves DateTime.MinValue, because TryParse sets its out value
                    // to default on failure.
                    var date = DateTime.MinValue;
                    // A column name that is missing from "fileds" makes this lookup throw
                    // KeyNotFoundException. The same holds for every field below.
                    var dateText = p[fileds["strDateTime"]].Value<string>();
                    if (this._format == null)
                    {
                        // Without a format, date-time text is read as such, or else as a yyyyMMdd day.
                        if (!DateTime.TryParse(dateText, null, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out date))
                            DateTime.TryParseExact(dateText, "yyyyMMdd", null, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out date);
                    }
                    else
                        DateTime.TryParseExact(dateText, this._format, null, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out date);
                    item.DateTime = date;
                    item.OpenPrice = p[fileds["open"]].Value<decimal>();
                    item.ClosePrice = p[fileds["close"]].Value<decimal>();
                    item.HighPrice = p[fileds["high"]].Value<decimal>();
                    item.LowPrice = p[fileds["low"]].Value<decimal>();
                    item.Volume = p[fileds["volume"]].Value<decimal>();
                    // The netChange column feeds Balance as a double, and positionVolume feeds
                    // Last.
                    item.Balance = p[fileds["netChange"]].Value<double>();
                    item.Last = p[fileds["positionVolume"]].Value<decimal>();
                    return item;
                }).ToList();
            }
            // Any token other than the start of an object, such as null or an array, yields null.
            return null;
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            // A non-null value is written as a single JSON value.
            writer.WriteValue(value);
        }
    }
}
