/*
 * Gives XAML and code named, read-only access to single icon characters. Every property is static,
 * keeps no state and returns one fixed one-character string from the Unicode Private Use Area
 * (U+E000 to U+F8FF). Those code points have no standard glyph, so the text shows an icon only
 * when the element drawing it uses a font that maps them; in other fonts it shows a missing-glyph
 * box or nothing. Several names return the same code point and act as aliases, so callers can use
 * whichever name reads best.
 */
using System.Windows.Markup;

namespace Bribebex.WPF.Core
{
    public partial class FontAwesome
    {
        public static string FaFutbolO
        {
            get { return "\uF1E3"; }
        }

        public static string FaGamepad
        {
            get { return "\uF11B"; }
        }

        public static string FaGavel
        {
            get { return "\uF0E3"; }
        }

        /// <summary>
        /// Every value in this class lies between U+F000 and U+F2D8, inside the Basic Multilingual
        /// Plane, so no result needs a surrogate pair and indexing [0] always yields the whole
        /// character.
        /// </summary>
        public static string FaGbp
        {
            get { return "\uF154"; }
        }

        public static string FaGe
        {
            get { return "\uF1D1"; }
        }

        public static string FaGear
        {
            get { return "\uF013"; }
        }

        public static string FaGears
        {
            get { return "\uF085"; }
        }

        public static string FaGenderless
        {
            get { return "\uF22D"; }
        }

        public static string FaGetPocket
        {
            get { return "\uF265"; }
        }

        public static string FaGg
        {
            get { return "\uF260"; }
        }

        public static string FaGgCircle
        {
            get { return "\uF261"; }
        }

        public static string FaGift
        {
            get { return "\uF06B"; }
        }

        public static string FaGit
        {
            get { return "\uF1D3"; }
        }

        public static string FaGitSquare
        {
            get { return "\uF1D2"; }
        }

        public static string FaGithub
        {
            get { return "\uF09B"; }
        }

        public static string FaGithubAlt
        {
            get { return "\uF113"; }
        }

        public static string FaGithubSquare
        {
            get { return "\uF092"; }
        }

        public static string FaGitlab
        {
            get { return "\uF296"; }
        }

        public static string FaGittip
        {
            // FaGittip and FaGratipay both return U+F184. If one is changed and the other is not,
            // the two names will draw different glyphs.
            get { return "\uF184"; }
        }

        public static string FaGlass
        {
            // U+F000 is the lowest code point returned in this class, so a range check against the
            // Private Use Area start (U+E000) passes for every property here.
            get { return "\uF000"; }
        }

        public static string FaGlide
        {
            get { return "\uF2A5"; }
        }

        public static string FaGlideG
        {
            get { return "\uF2A6"; }
        }

        public static string FaGlobe
        {
            get { return "\uF0AC"; }
        }

        public static string FaGoogle
        {
            get { return "\uF1A0"; }
        }

        public static string FaGooglePlus
        {
            get { return "\uF0D5"; }
        }

        public static string FaGooglePlusCircle
        {
            // FaGooglePlusCircle and FaGooglePlusOfficial share U+F2B3, so either name renders
            // identically.
            get { return "\uF2B3"; }
        }

        public static string FaGooglePlusOfficial
        {
            get { return "\uF2B3"; }
        }

        public static string FaGooglePlusSquare
        {
            get { return "\uF0D4"; }
        }

        public static string FaGoogleWallet
        {
            get { return "\uF1EE"; }
        }

        public static string FaGraduationCap
        {
            get { return "\uF19D"; }
        }

        public static string FaGratipay
        {
            get { return "\uF184"; }
        }

        public static string FaGrav
        {
            get { return "\uF2D6"; }
        }

        public static string FaGroup
        {
            get { return "\uF0C0"; }
        }

        public static string FaHSquare
        {
            get { return "\uF0FD"; }
        }

        public static string FaHackerNews
        {
            get { return "\uF1D4"; }
        }

        public static string FaHandGrabO
        {
            // FaHandGrabO and FaHandRockO share U+F255, and FaHandPaperO and FaHandStopO share
            // U+F256. Each pair must be edited together to stay equal.
            get { return "\uF255"; }
        }

        public static string FaHandLizardO
        {
            get { return "\uF258"; }
        }

        public static string FaHandODown
        {
            get { return "\uF0A7"; }
        }

        public static string FaHandOLeft
        {
            get { return "\uF0A5"; }
        }

        public static string FaHandORight
        {
            get { return "\uF0A4"; }
        }

        public static string FaHandOUp
        {
            get { return "\uF0A6"; }
        }

        public static string FaHandPaperO
        {
            get { return "\uF256"; }
        }

        public static string FaHandPeaceO
        {
            get { return "\uF25B"; }
        }

        public static string FaHandPointerO
        {
            get { return "\uF25A"; }
        }

        public static string FaHandRockO
        {
            // Same code point as FaHandGrabO.
            get { return "\uF255"; }
        }

        public static string FaHandScissorsO
        {
            get { return "\uF257"; }
        }

        public static string FaHandSpockO
        {
            get { return "\uF259"; }
        }

        public static string FaHandStopO
        {
            // Same code point as FaHandPaperO.
            get { return "\uF256"; }
        }

        public static string FaHandshakeO
        {
            get { return "\uF2B5"; }
        }

        public static string FaHardOfHearing
        {
            get { return "\uF2A4"; }
        }

        public static string FaHashtag
        {
            get { return "\uF292"; }
        }

        public static string FaHddO
        {
            get { return "\uF0A0"; }
        }

        public static string FaHeader
        {
            get { return "\uF1DC"; }
        }

        public static string FaHeadphones
        {
            get { return "\uF025"; }
        }

        public static string FaHeart
        {
            get { return "\uF004"; }
        }

        public static string FaHeartO
        {
            get { return "\uF08A"; }
        }

        public static string FaHeartBeat
        {
            get { return "\uF21E"; }
        }

        public static string FaHistory
        {
            get { return "\uF1DA"; }
        }

        public static string FaHome
        {
            get { return "\uF015"; }
        }

        public static string FaHospitalO
        {
            get { return "\uF0F8"; }
        }

        public static string FaHotel
        {
            get { return "\uF236"; }
        }

        /// <summary>
        /// The hourglass family uses five distinct code points, U+F250 to U+F254, spread over eight
        /// names. Numbered names and named stages overlap: 1 and Start both give U+F251, 2 and Half
        /// U+F252, 3 and End U+F253.
        /// </summary>
        public static string FaHourglass
        {
            get { return "\uF254"; }
        }

        public static string FaHourglass1
        {
            // Equal to FaHourglassStart, so string comparison cannot tell which name produced a
            // value.
            get { return "\uF251"; }
        }

        public static string FaHourglass2
        {
            get { return "\uF252"; }
        }

        public static string FaHourglass3
        {
            get { return "\uF253"; }
        }

        public static string FaHourglassEnd
        {
            // Equal to FaHourglass3. A caller that maps strings back to names will find more than
            // one match for U+F253.
            get { return "\uF253"; }
        }

        public static string FaHourglassHalf
        {
            get { return "\uF252"; }
        }

        public static string FaHourglassO
        {
            // U+F250 is the only hourglass value with a single name here.
            get { return "\uF250"; }
        }

        public static string FaHourglassStart
        {
            get { return "\uF251"; }
        }

        public static string FaHouzz
        {
            get { return "\uF27C"; }
        }

        public static string FaHtml5
        {
            get { return "\uF13B"; }
        }

        public static string FaICursor
        {
            get { return "\uF246"; }
        }

        public static string FaIdBadge
        {
            get { return "\uF2C1"; }
        }

        public static string FaIdCard
        {
            // FaIdCard and FaIdCardO differ by one code point, U+F2C2 and U+F2C3. Swapping them
            // gives a similar but different glyph, and nothing in the code catches that.
            get { return "\uF2C2"; }
        }

        public static string FaIdCardO
        {
            get { return "\uF2C3"; }
        }

        public static string FaIls
        {
            get { return "\uF20B"; }
        }

        public static string FaImage
        {
            get { return "\uF03E"; }
        }

        public static string FaImdb
        {
            get { return "\uF2D8"; }
        }

        public static string FaInbox
        {
            get { return "\uF01C"; }
        }

        public static string FaIndent
        {
            get { return "\uF03C"; }
        }

        public static string FaIndustry
        {
            get { return "\uF275"; }
        }

        public static string FaInfo
        {
            get { return "\uF129"; }
        }

        public static string FaInfoCircle
        {
            get { return "\uF05A"; }
        }

        /// <summary>
        /// Because each getter returns a plain string, the value can be used directly as
        /// TextBlock.Text or Content. Concatenating it with ordinary text works only if the whole
        /// run uses a font covering both.
        /// </summary>
        public static string FaInr
        {
            get { return "\uF156"; }
        }

        public static string FaInstagram
        {
            get { return "\uF16D"; }
        }

        public static string FaInstitution
        {
            get { return "\uF19C"; }
        }

        public static string FaInternetExplorer
        {
            get { return "\uF26B"; }
        }

        public static string FaIntersex
        {
            get { return "\uF224"; }
        }

        public static string FaIoxhost
        {
            get { return "\uF208"; }
        }

        public static string FaItalic
        {
            get { return "\uF033"; }
        }

        public static string FaJoomla
        {
            get { return "\uF1AA"; }
        }

        public static string FaJpy
        {
            get { return "\uF157"; }
        }

        public static string FaJsfiddle
        {
            get { return "\uF1CD"; }
        }

        public static string FaKey
        {
            get { return "\uF084"; }
        }

        public static string FaKeyboardO
        {
            get { return "\uF11C"; }
        }

        public static string FaKrw
        {
            get { return "\uF159"; }
        }

        public static string FaLanguage
        {
            get { return "\uF1AB"; }
        }

        public static string FaLaptop
        {
            get { return "\uF109"; }
        }

        public static string FaLastfm
        {
            // Returns U+F202, one above FaLastfmSquare's U+F203, following the pattern of paired
            // plain and square variants in this class.
            get { return "\uF202"; }
        }

        public static string FaLastfmSquare
        {
            // Like every other member, this getter has no parameters and no failure path, so it
            // returns the same value regardless of the calling thread or the order of calls.
            get { return "\uF203"; }
        }
    }
}
