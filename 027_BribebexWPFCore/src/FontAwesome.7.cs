using System;

namespace Bribebex.WPF.Core
{
    public partial class FontAwesome
    {
        public static string FaSnapchatSquare
        {
            // Each property here passes its own name through nameof. The lookup string is
            // therefore fixed when the code is compiled and follows any rename of the property.
            // Alias properties further down pass another property's name instead.
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSnapchatSquare));
        }

        public static string FaSnowflakeO
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSnowflakeO));
        }

        public static string FaSoccerBallO
        {
            // This alias passes the name of FaFutbol rather than its own name, so it always
            // performs the same lookup as FaFutbol. nameof makes the compiler check that FaFutbol
            // exists, and renaming FaFutbol would change the string passed here.
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaFutbol));
        }

        public static string FaSort
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSort));
        }

        public static string FaSortAlphaAsc
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSortAlphaAsc));
        }

        public static string FaSortAlphaDesc
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSortAlphaDesc));
        }

        public static string FaSortAmountAsc
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSortAmountAsc));
        }

        public static string FaSortAmountDesc
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSortAmountDesc));
        }

        public static string FaSortAsc
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSortAsc));
        }

        public static string FaSortDesc
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSortDesc));
        }

        public static string FaSortDown
        {
            // This alias uses the name FaSortDesc, so it always gives the same result as
            // FaSortDesc. Any change to the descending sort glyph applies to both.
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSortDesc));
        }

        public static string FaSortNumericAsc
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSortNumericAsc));
        }

        public static string FaSortNumericDesc
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSortNumericDesc));
        }

        public static string FaSortUp
        {
            // This alias uses the name FaSortAsc, so it always gives the same result as FaSortAsc.
            // Keep it paired with FaSortDown, which points at FaSortDesc.
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSortAsc));
        }

        public static string FaSoundcloud
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSoundcloud));
        }

        public static string FaSpaceShuttle
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSpaceShuttle));
        }

        public static string FaSpinner
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSpinner));
        }

        public static string FaSpoon
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSpoon));
        }

        public static string FaSpotify
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSpotify));
        }

        public static string FaSquare
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSquare));
        }

        public static string FaSquareO
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSquareO));
        }

        public static string FaStackExchange
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStackExchange));
        }

        public static string FaStackOverflow
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStackOverflow));
        }

        public static string FaStar
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStar));
        }

        public static string FaStarHalf
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStarHalf));
        }

        public static string FaStarHalfEmpty
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStarHalfEmpty));
        }

        public static string FaStarHalfFull
        {
            // Both FaStarHalfFull and FaStarHalfO look up FaStarHalfEmpty's name. All three
            // properties therefore share one result, while FaStarHalf keeps its own lookup.
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStarHalfEmpty));
        }

        public static string FaStarHalfO
        {
            // This alias looks up the same name as FaStarHalfFull, so it always gives the same
            // result as FaStarHalfEmpty.
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStarHalfEmpty));
        }

        public static string FaStarO
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStarO));
        }

        public static string FaSteam
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSteam));
        }

        public static string FaSteamSquare
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSteamSquare));
        }

        public static string FaStepBackward
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStepBackward));
        }

        public static string FaStepForward
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStepForward));
        }

        public static string FaStethoscope
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStethoscope));
        }

        public static string FaStickyNote
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStickyNote));
        }

        public static string FaStickyNoteO
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStickyNoteO));
        }

        public static string FaStop
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStop));
        }

        public static string FaStopCircle
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStopCircle));
        }

        public static string FaStopCircleO
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStopCircleO));
        }

        public static string FaStreetView
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStreetView));
        }

        public static string FaStrikethrough
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStrikethrough));
        }

        public static string FaStumbleupon
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStumbleupon));
        }

        public static string FaStumbleuponCircle
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaStumbleuponCircle));
        }

        public static string FaSubscript
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSubscript));
        }

        public static string FaSubway
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSubway));
        }

        public static string FaSuitcase
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSuitcase));
        }

        public static string FaSunO
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSunO));
        }

        public static string FaSuperpowers
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSuperpowers));
        }

        public static string FaSuperscript
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaSuperscript));
        }

        public static string FaSupport
        {
            // This alias passes the name FaLifeBuoy, so it matches FaLifeBuoy rather than having
            // an entry of its own. The compile will fail if FaLifeBuoy is removed.
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaLifeBuoy));
        }

        public static string FaTable
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTable));
        }

        public static string FaTablet
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTablet));
        }

        public static string FaTachometer
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTachometer));
        }

        public static string FaTag
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTag));
        }

        public static string FaTags
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTags));
        }

        public static string FaTasks
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTasks));
        }

        public static string FaTaxi
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTaxi));
        }

        public static string FaTelegram
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTelegram));
        }

        public static string FaTelevision
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTelevision));
        }

        public static string FaTencentWeibo
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTencentWeibo));
        }

        public static string FaTerminal
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTerminal));
        }

        public static string FaTextHeight
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTextHeight));
        }

        public static string FaTextWidth
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTextWidth));
        }

        public static string FaTh
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTh));
        }

        public static string FaThLarge
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThLarge));
        }

        public static string FaThList
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThList));
        }

        public static string FaThemeisle
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThemeisle));
        }

        public static string FaThermometer
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometer));
        }

        public static string FaThermometer0
        {
            // The numbered thermometer aliases map in order from 0 to 4. They go to Empty,
            // Quarter, Half, ThreeQuarters and then the plain FaThermometer, which is the full
            // level. Keep this mapping monotonic if any target changes.
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometerEmpty));
        }

        public static string FaThermometer1
        {
            // The digit 1 looks up the FaThermometerQuarter name.
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometerQuarter));
        }

        public static string FaThermometer2
        {
            // The digit 2 looks up the FaThermometerHalf name.
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometerHalf));
        }

        public static string FaThermometer3
        {
            // The digit 3 looks up the FaThermometerThreeQuarters name.
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometerThreeQuarters));
        }

        public static string FaThermometer4
        {
            // The digit 4 has no separate Full name. It uses FaThermometer, the same name that
            // FaThermometerFull uses.
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometer));
        }

        public static string FaThermometerEmpty
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometerEmpty));
        }

        public static string FaThermometerFull
        {
            // The full level is the plain FaThermometer name. No FaThermometerFull name is ever
            // looked up, so FaThermometer, FaThermometer4 and this property all share one result.
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometer));
        }

        public static string FaThermometerHalf
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometerHalf));
        }

        public static string FaThermometerQuarter
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometerQuarter));
        }

        public static string FaThermometerThreeQuarters
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThermometerThreeQuarters));
        }

        public static string FaThumbTack
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThumbTack));
        }

        public static string FaThumbsDown
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThumbsDown));
        }

        public static string FaThumbsODown
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThumbsODown));
        }

        public static string FaThumbsOUp
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThumbsOUp));
        }

        public static string FaThumbsUp
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaThumbsUp));
        }

        public static string FaTicket
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTicket));
        }

        public static string FaTimes
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTimes));
        }

        public static string FaTimesCircle
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTimesCircle));
        }

        public static string FaTimesCircleO
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTimesCircleO));
        }

        public static string FaTimesRectangle
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTimesRectangle));
        }

        public static string FaTimesRectangleO
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTimesRectangleO));
        }

        public static string FaTint
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTint));
        }

        public static string FaToggleDown
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaToggleDown));
        }

        public static string FaToggleLeft
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaToggleLeft));
        }

        public static string FaToggleOff
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaToggleOff));
        }

        public static string FaToggleOn
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaToggleOn));
        }

        public static string FaToggleRight
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaToggleRight));
        }

        public static string FaToggleUp
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaToggleUp));
        }

        public static string FaTrademark
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTrademark));
        }

        public static string FaTrain
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTrain));
        }

        public static string FaTransgender
        {
            get => (string)Enum.Parse(typeof(FontAwesome), nameof(FaTransgender));
        }
    }
}
