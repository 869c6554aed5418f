/*
 * Turns icon names into text keys: each static getter joins an icon name to the suffix "-24", so
 * FaAnchor yields "FaAnchor-24". Callers read a property instead of typing the key, which keeps
 * each spelling in one place. Most getters use their own property name, but several are aliases
 * whose literal is another property's name, so two or more properties can return identical
 * strings. No state is held and no call order matters; every getter stands alone and returns equal
 * text on each read.
 */
namespace Bribebex.WPF.Core
{
    public partial class FontAwesome
    {
        /// <summary>
        /// The key is the name plus the suffix, giving "Fa500px-24"; the Fa prefix is what lets a
        /// name whose icon part starts with a digit be a valid identifier.
        /// </summary>
        public static string Fa500px
        {
            get
            {
                // Both operands are string literals, so the sum is a constant expression and each
                // read hands back equal text rather than joining strings anew at run time.
                return "Fa500px" + "-24";
            }
        }

        public static string FaAddressBook
        {
            get
            {
                return "FaAddressBook" + "-24";
            }
        }

        /// <summary>
        /// The trailing O is part of the key text, so this returns "FaAddressBookO-24", a key
        /// distinct from FaAddressBook's "FaAddressBook-24"; the other O-suffixed names follow the
        /// same rule.
        /// </summary>
        public static string FaAddressBookO
        {
            get
            {
                return "FaAddressBookO" + "-24";
            }
        }

        public static string FaAddressCard
        {
            get
            {
                return "FaAddressCard" + "-24";
            }
        }

        public static string FaAddressCardO
        {
            get
            {
                return "FaAddressCardO" + "-24";
            }
        }

        public static string FaAdjust
        {
            get
            {
                return "FaAdjust" + "-24";
            }
        }

        public static string FaAdn
        {
            get
            {
                return "FaAdn" + "-24";
            }
        }

        public static string FaAlignCenter
        {
            get
            {
                return "FaAlignCenter" + "-24";
            }
        }

        public static string FaAlignJustify
        {
            get
            {
                return "FaAlignJustify" + "-24";
            }
        }

        public static string FaAlignLeft
        {
            get
            {
                return "FaAlignLeft" + "-24";
            }
        }

        public static string FaAlignRight
        {
            get
            {
                return "FaAlignRight" + "-24";
            }
        }

        public static string FaAmazon
        {
            get
            {
                return "FaAmazon" + "-24";
            }
        }

        public static string FaAmbulance
        {
            get
            {
                return "FaAmbulance" + "-24";
            }
        }

        /// <summary>
        /// FaAslInterpreting further down returns this exact string, so changing the literal here
        /// without changing it there would send the two names to different keys.
        /// </summary>
        public static string FaAmericanSignLanguageInterpreting
        {
            get
            {
                return "FaAmericanSignLanguageInterpreting" + "-24";
            }
        }

        public static string FaAnchor
        {
            get
            {
                return "FaAnchor" + "-24";
            }
        }

        public static string FaAndroid
        {
            get
            {
                return "FaAndroid" + "-24";
            }
        }

        public static string FaAngelList
        {
            get
            {
                return "FaAngelList" + "-24";
            }
        }

        public static string FaAngleDoubleDown
        {
            get
            {
                return "FaAngleDoubleDown" + "-24";
            }
        }

        public static string FaAngleDoubleLeft
        {
            get
            {
                return "FaAngleDoubleLeft" + "-24";
            }
        }

        public static string FaAngleDoubleRight
        {
            get
            {
                return "FaAngleDoubleRight" + "-24";
            }
        }

        public static string FaAngleDoubleUp
        {
            get
            {
                return "FaAngleDoubleUp" + "-24";
            }
        }

        public static string FaAngleDown
        {
            get
            {
                return "FaAngleDown" + "-24";
            }
        }

        public static string FaAngleLeft
        {
            get
            {
                return "FaAngleLeft" + "-24";
            }
        }

        public static string FaAngleRight
        {
            get
            {
                return "FaAngleRight" + "-24";
            }
        }

        public static string FaAngleUp
        {
            get
            {
                return "FaAngleUp" + "-24";
            }
        }

        public static string FaApple
        {
            get
            {
                return "FaApple" + "-24";
            }
        }

        public static string FaArchive
        {
            get
            {
                return "FaArchive" + "-24";
            }
        }

        public static string FaAreaChart
        {
            get
            {
                return "FaAreaChart" + "-24";
            }
        }

        public static string FaArrowCircleDown
        {
            get
            {
                return "FaArrowCircleDown" + "-24";
            }
        }

        public static string FaArrowCircleLeft
        {
            get
            {
                return "FaArrowCircleLeft" + "-24";
            }
        }

        public static string FaArrowCircleODown
        {
            get
            {
                return "FaArrowCircleODown" + "-24";
            }
        }

        public static string FaArrowCircleOLeft
        {
            get
            {
                return "FaArrowCircleOLeft" + "-24";
            }
        }

        public static string FaArrowCircleORight
        {
            get
            {
                return "FaArrowCircleORight" + "-24";
            }
        }

        public static string FaArrowCircleOUp
        {
            get
            {
                return "FaArrowCircleOUp" + "-24";
            }
        }

        public static string FaArrowCircleRight
        {
            get
            {
                return "FaArrowCircleRight" + "-24";
            }
        }

        public static string FaArrowCircleUp
        {
            get
            {
                return "FaArrowCircleUp" + "-24";
            }
        }

        public static string FaArrowDown
        {
            get
            {
                return "FaArrowDown" + "-24";
            }
        }

        public static string FaArrowLeft
        {
            get
            {
                return "FaArrowLeft" + "-24";
            }
        }

        public static string FaArrowRight
        {
            get
            {
                return "FaArrowRight" + "-24";
            }
        }

        public static string FaArrowUp
        {
            get
            {
                return "FaArrowUp" + "-24";
            }
        }

        /// <summary>
        /// FaArrows, FaArrowsAlt, FaArrowsH and FaArrowsV each use their own name, so the four
        /// return four different keys even though their names share a stem.
        /// </summary>
        public static string FaArrows
        {
            get
            {
                return "FaArrows" + "-24";
            }
        }

        public static string FaArrowsAlt
        {
            get
            {
                return "FaArrowsAlt" + "-24";
            }
        }

        public static string FaArrowsH
        {
            get
            {
                return "FaArrowsH" + "-24";
            }
        }

        public static string FaArrowsV
        {
            get
            {
                return "FaArrowsV" + "-24";
            }
        }

        /// <summary>
        /// Short alias whose getter uses the long name rather than its own, so it returns
        /// "FaAmericanSignLanguageInterpreting-24", the same text as
        /// FaAmericanSignLanguageInterpreting; anything keyed by the returned value cannot tell
        /// which of the two properties produced it.
        /// </summary>
        public static string FaAslInterpreting
        {
            get
            {
                return "FaAmericanSignLanguageInterpreting" + "-24";
            }
        }

        public static string FaAssistiveListeningSystems
        {
            get
            {
                return "FaAssistiveListeningSystems" + "-24";
            }
        }

        public static string FaAsterisk
        {
            get
            {
                return "FaAsterisk" + "-24";
            }
        }

        public static string FaAt
        {
            get
            {
                return "FaAt" + "-24";
            }
        }

        public static string FaAudioDescription
        {
            get
            {
                return "FaAudioDescription" + "-24";
            }
        }

        public static string FaAutomobile
        {
            get
            {
                return "FaAutomobile" + "-24";
            }
        }

        public static string FaBackward
        {
            get
            {
                return "FaBackward" + "-24";
            }
        }

        public static string FaBalanceScale
        {
            get
            {
                return "FaBalanceScale" + "-24";
            }
        }

        public static string FaBan
        {
            get
            {
                return "FaBan" + "-24";
            }
        }

        public static string FaBandcamp
        {
            get
            {
                return "FaBandcamp" + "-24";
            }
        }

        public static string FaBank
        {
            get
            {
                return "FaBank" + "-24";
            }
        }

        public static string FaBarChart
        {
            get
            {
                return "FaBarChart" + "-24";
            }
        }

        /// <summary>
        /// The literal here is "FaBarChart", not this property's own name, so it returns
        /// "FaBarChart-24" and shares that key with FaBarChart just above.
        /// </summary>
        public static string FaBarChartO
        {
            get
            {
                return "FaBarChart" + "-24";
            }
        }

        public static string FaBarcode
        {
            get
            {
                return "FaBarcode" + "-24";
            }
        }

        public static string FaBars
        {
            get
            {
                return "FaBars" + "-24";
            }
        }

        public static string FaBath
        {
            get
            {
                return "FaBath" + "-24";
            }
        }

        /// <summary>
        /// Alias of FaBath: the literal is "FaBath", so both names resolve to "FaBath-24" and a
        /// rename of that key has to keep the two getters in step.
        /// </summary>
        public static string FaBathtub
        {
            get
            {
                return "FaBath" + "-24";
            }
        }

        /// <summary>
        /// Base of the battery keys; FaBattery4 and FaBatteryFull further down also return this
        /// "FaBattery-24", so three property names meet on one key.
        /// </summary>
        public static string FaBattery
        {
            get
            {
                return "FaBattery" + "-24";
            }
        }

        /// <summary>
        /// FaBatteryEmpty returns this same "FaBattery0-24", making the two names interchangeable.
        /// </summary>
        public static string FaBattery0
        {
            get
            {
                return "FaBattery0" + "-24";
            }
        }

        public static string FaBattery1
        {
            get
            {
                return "FaBattery1" + "-24";
            }
        }

        public static string FaBattery2
        {
            get
            {
                return "FaBattery2" + "-24";
            }
        }

        public static string FaBattery3
        {
            get
            {
                return "FaBattery3" + "-24";
            }
        }

        /// <summary>
        /// Returns "FaBattery-24" rather than "FaBattery4-24", so the numbered series gives
        /// distinct keys only for 0 to 3 while 4 falls back to the base key shared with FaBattery.
        /// </summary>
        public static string FaBattery4
        {
            get
            {
                return "FaBattery" + "-24";
            }
        }

        /// <summary>
        /// The named battery levels all map onto numbered keys: Empty to 0, Quarter to 1, Half to
        /// 2, ThreeQuarters to 3 and Full to the unnumbered base; this one returns "FaBattery0-24".
        /// </summary>
        public static string FaBatteryEmpty
        {
            get
            {
                return "FaBattery0" + "-24";
            }
        }

        /// <summary>
        /// Same key as FaBattery and FaBattery4, "FaBattery-24".
        /// </summary>
        public static string FaBatteryFull
        {
            get
            {
                return "FaBattery" + "-24";
            }
        }

        /// <summary>
        /// Half maps to the 2 step, giving "FaBattery2-24", the same as FaBattery2.
        /// </summary>
        public static string FaBatteryHalf
        {
            get
            {
                return "FaBattery2" + "-24";
            }
        }

        /// <summary>
        /// Quarter maps to the 1 step, giving "FaBattery1-24", the same as FaBattery1.
        /// </summary>
        public static string FaBatteryQuarter
        {
            get
            {
                return "FaBattery1" + "-24";
            }
        }

        /// <summary>
        /// ThreeQuarters maps to the 3 step, giving "FaBattery3-24", the same as FaBattery3.
        /// </summary>
        public static string FaBatteryThreeQuarters
        {
            get
            {
                return "FaBattery3" + "-24";
            }
        }

        public static string FaBed
        {
            get
            {
                return "FaBed" + "-24";
            }
        }

        public static string FaBeer
        {
            get
            {
                return "FaBeer" + "-24";
            }
        }

        public static string FaBehance
        {
            get
            {
                return "FaBehance" + "-24";
            }
        }

        public static string FaBehanceSquare
        {
            get
            {
                return "FaBehanceSquare" + "-24";
            }
        }

        public static string FaBell
        {
            get
            {
                return "FaBell" + "-24";
            }
        }

        /// <summary>
        /// As with the other O-suffixed names, "FaBellO-24" differs from FaBell's key only by that
        /// letter, so the two never collide.
        /// </summary>
        public static string FaBellO
        {
            get
            {
                return "FaBellO" + "-24";
            }
        }

        public static string FaBellSlash
        {
            get
            {
                return "FaBellSlash" + "-24";
            }
        }

        public static string FaBellSlashO
        {
            get
            {
                return "FaBellSlashO" + "-24";
            }
        }

        public static string FaBicycle
        {
            get
            {
                return "FaBicycle" + "-24";
            }
        }

        public static string FaBinoculars
        {
            get
            {
                return "FaBinoculars" + "-24";
            }
        }

        public static string FaBirthdayCake
        {
            get
            {
                return "FaBirthdayCake" + "-24";
            }
        }

        /// <summary>
        /// Each word in the name keeps its capital, so this yields "FaBitBucket-24"; any lookup
        /// matching on exact text has to use the same casing.
        /// </summary>
        public static string FaBitBucket
        {
            get
            {
                return "FaBitBucket" + "-24";
            }
        }

        public static string FaBitBucketSquare
        {
            get
            {
                return "FaBitBucketSquare" + "-24";
            }
        }

        /// <summary>
        /// FaBtc further down builds its key from this name, so both return "FaBitcoin-24".
        /// </summary>
        public static string FaBitcoin
        {
            get
            {
                return "FaBitcoin" + "-24";
            }
        }

        public static string FaBlackTie
        {
            get
            {
                return "FaBlackTie" + "-24";
            }
        }

        public static string FaBlind
        {
            get
            {
                return "FaBlind" + "-24";
            }
        }

        public static string FaBluetooth
        {
            get
            {
                return "FaBluetooth" + "-24";
            }
        }

        public static string FaBluetoothB
        {
            get
            {
                return "FaBluetoothB" + "-24";
            }
        }

        public static string FaBold
        {
            get
            {
                return "FaBold" + "-24";
            }
        }

        public static string FaBolt
        {
            get
            {
                return "FaBolt" + "-24";
            }
        }

        public static string FaBomb
        {
            get
            {
                return "FaBomb" + "-24";
            }
        }

        public static string FaBook
        {
            get
            {
                return "FaBook" + "-24";
            }
        }

        public static string FaBookmark
        {
            get
            {
                return "FaBookmark" + "-24";
            }
        }

        public static string FaBookmarkO
        {
            get
            {
                return "FaBookmarkO" + "-24";
            }
        }

        public static string FaBraille
        {
            get
            {
                return "FaBraille" + "-24";
            }
        }

        public static string FaBriefcase
        {
            get
            {
                return "FaBriefcase" + "-24";
            }
        }

        /// <summary>
        /// Alias of FaBitcoin: the literal is "FaBitcoin", not "FaBtc", so reading either property
        /// gives "FaBitcoin-24".
        /// </summary>
        public static string FaBtc
        {
            get
            {
                return "FaBitcoin" + "-24";
            }
        }

        /// <summary>
        /// Returns "FaBug-24"; a new icon goes in as another getter of this same shape, with a
        /// literal that matches its property name unless the property is meant to be an alias of an
        /// existing key.
        /// </summary>
        public static string FaBug
        {
            get
            {
                return "FaBug" + "-24";
            }
        }
    }
}
