/*
 * Static string properties, each of which maps an icon name to a lookup, so XAML or code can refer
 * to icons by property. Every getter hands an identifier string to Enum.Parse with
 * typeof(FontAwesome) and casts the result to string. The name comes from nameof, so it matches an
 * identifier at compile time. Nothing is cached, so each read runs the lookup again.
 */
using System;

namespace Bribebex.WPF.Core
{
    public partial class FontAwesome
    {
        public static string FaSnowflakeO
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSnowflakeO));
        }

        public static string FaStopCircle
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStopCircle));
        }

        public static string FaStopCircleO
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStopCircleO));
        }

        public static string FaSuperpowers
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSuperpowers));
        }

        /// <summary>
        /// FaSupport passes the name FaLifeBuoy rather than its own, so it returns whatever that
        /// name returns.
        /// </summary>
        public static string FaSupport
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaLifeBuoy));
        }

        public static string FaTelegram
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTelegram));
        }

        public static string FaThemeisle
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThemeisle));
        }

        /// <summary>
        /// The numbered thermometer properties map 0 to 4 onto Empty, Quarter, Half, ThreeQuarters
        /// and plain FaThermometer, in that order. For example, FaThermometer2 passes
        /// "FaThermometerHalf".
        /// </summary>
        public static string FaThermometer0
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometerEmpty));
        }

        public static string FaThermometer1
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometerQuarter));
        }

        public static string FaThermometer2
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometerHalf));
        }

        public static string FaThermometer3
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometerThreeQuarters));
        }

        public static string FaThermometer4
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometer));
        }

        /// <summary>
        /// FaThermometerHalf passes the same name as FaThermometer2, so both properties run the
        /// identical lookup.
        /// </summary>
        public static string FaThermometerHalf
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometerHalf));
        }

        /// <summary>
        /// Unlike the aliases above, both times-rectangle properties look up their own names.
        /// </summary>
        public static string FaTimesRectangle
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTimesRectangle));
        }

        public static string FaTimesRectangleO
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTimesRectangleO));
        }

    }
}
