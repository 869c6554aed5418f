/*
 * Two Json.NET converters turn timestamp strings into other values while reading JSON. Each tries
 * a primary exact format, then falls back to Consts.COMMON_TIME_MINUTE_FORMAT, parsing both with
 * the current culture. MarqueePublishDateConverter yields a formatted string whose layout depends
 * on how old the date is. PublishDateConverter yields the parsed DateTime itself. Values built
 * from DateTime.MinValue stand for missing or unparseable input.
 */
using System;
using Newtonsoft.Json;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace QUABERIX.InformationAdapter.TortaRel
{
    public class MarqueePublishDateConverter : JsonConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null token yields the short time text of DateTime.MinValue, which is midnight in
            // the current culture, so the result is still a string.
            if (reader.Value == null) return DateTime.MinValue.ToShortTimeString();

            var s = reader.Value.ToString();
            DateTime result;
            if (!DateTime.TryParseExact(s, Consts.COMMON_TIME_FORMAT, CultureInfo.CurrentCulture, DateTimeStyles.None, out result)
                && !DateTime.TryParseExact(s, Consts.COMMON_TIME_MINUTE_FORMAT, CultureInfo.CurrentCulture, DateTimeStyles.None, out result))
            {
                return DateTime.MinValue.ToShortTimeString();
            }
            var now = DateTime.Now.Date;
            // Worked case: if today is day 10, a date on day 8 or earlier uses TABLE_TIME_FORMAT,
            // while day 9 or later uses RIGH_TIME_FORMAT.
            if (now.AddDays(-1) > result.Date)
            {
                return result.ToString(Consts.TABLE_TIME_FORMAT);
            }
            else
            {
                return result.ToString(Consts.RIGH_TIME_FORMAT);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
        }
    }

    public class PublishDateConverter : JsonConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Unlike the marquee converter, missing or failed input returns a boxed DateTime
            // rather than text.
            if (reader.Value == null) return DateTime.MinValue;

            var s = reader.Value.ToString();
            DateTime result;
            // The first pattern needs exactly seventeen digits, milliseconds included; the
            // fallback is tried only when it fails.
            if (!DateTime.TryParseExact(s, "yyyyMMddHHmmssfff", CultureInfo.CurrentCulture, DateTimeStyles.None, out result)
                && !DateTime.TryParseExact(s, Consts.COMMON_TIME_MINUTE_FORMAT, CultureInfo.CurrentCulture, DateTimeStyles.None, out result))
            {
                return DateTime.MinValue;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
        }
    }
}
