/*
 * Exposes read-only static string properties on the partial class FontAwesome, each of which calls
 * StringTable.Get with a fixed integer index and returns the result unchanged. The class holds no
 * fields or state of its own here, so every read goes back to StringTable. Several properties pass
 * the same index and so act as aliases of one entry. Properties are declared in ordinal order of
 * their names, which keeps lookups by name easy while the indices follow a separate sequence.
 */
namespace Bribebex.WPF.Core
{
    public partial class FontAwesome
    {
        /// <summary>
        /// Every property follows the same shape: a get-only static accessor with no setter and no
        /// backing field. Adding a member means choosing a name and an index, and the index alone
        /// decides which StringTable entry it returns.
        /// </summary>
        public static string FaLeaf
        {
            // Nothing is cached here. Each read calls StringTable.Get(2168) again, so whatever Get
            // returns for that index, including any exception it throws, reaches the caller on
            // every access.
            get { return StringTable.Get(2168); }
        }

        public static string FaLeanpub
        {
            // Most newly introduced indices in this part rise in steps of six in declaration
            // order, as in 2168, 2174 and 2180. Out-of-sequence values such as 1676 break that
            // run.
            get { return StringTable.Get(2174); }
        }
        public static string FaLegal
        {
            // Index 1676 lies well outside the surrounding run, so this property reads an entry
            // that sits apart from the neighbouring sequence rather than the next value after
            // 2174.
            get { return StringTable.Get(1676); }
        }
        public static string FaLemonO
        {
            get { return StringTable.Get(2180); }
        }
        public static string FaLevelDown
        {
            get { return StringTable.Get(2186); }
        }
        public static string FaLevelUp
        {
            get { return StringTable.Get(2192); }
        }
        /// <summary>
        /// FaLifeBouy, FaLifeBuoy, FaLifeRing and FaLifeSaver all pass 2198. Changing what index
        /// 2198 resolves to changes all four at once, and giving only one of them a different value
        /// means changing that property's index, not the table entry.
        /// </summary>
        public static string FaLifeBouy
        {
            get { return StringTable.Get(2198); }
        }
        public static string FaLifeBuoy
        {
            get { return StringTable.Get(2198); }
        }
        public static string FaLifeRing
        {
            get { return StringTable.Get(2198); }
        }
        public static string FaLifeSaver
        {
            get { return StringTable.Get(2198); }
        }
        /// <summary>
        /// After the four shared 2198 reads, the sequence resumes at 2204, six above the shared
        /// index, so the aliases used up one slot between them.
        /// </summary>
        public static string FaLightbulbO
        {
            get { return StringTable.Get(2204); }
        }
        public static string FaLineChart
        {
            // 696 and 756 below are far under the current run and break the step-of-six pattern.
            // Editing the entries behind these indices may affect other code that reads the same
            // positions.
            get { return StringTable.Get(696); }
        }
        public static string FaLink
        {
            get { return StringTable.Get(756); }
        }
        public static string FaLinkedin
        {
            get { return StringTable.Get(2210); }
        }
        public static string FaLinkedinSquare
        {
            get { return StringTable.Get(2216); }
        }
        public static string FaLinode
        {
            get { return StringTable.Get(2222); }
        }
        public static string FaLinux
        {
            get { return StringTable.Get(2228); }
        }
        public static string FaList
        {
            get { return StringTable.Get(2234); }
        }
        public static string FaListAlt
        {
            get { return StringTable.Get(2240); }
        }
        public static string FaListOl
        {
            get { return StringTable.Get(2246); }
        }
        public static string FaListUl
        {
            get { return StringTable.Get(2252); }
        }
        public static string FaLocationArrow
        {
            get { return StringTable.Get(2258); }
        }
        public static string FaLock
        {
            get { return StringTable.Get(2264); }
        }
        public static string FaLongArrowDown
        {
            get { return StringTable.Get(2270); }
        }
        public static string FaLongArrowLeft
        {
            get { return StringTable.Get(2276); }
        }
        public static string FaLongArrowRight
        {
            get { return StringTable.Get(2282); }
        }
        public static string FaLongArrowUp
        {
            get { return StringTable.Get(2288); }
        }
        public static string FaLowVision
        {
            get { return StringTable.Get(2294); }
        }
        public static string FaMagic
        {
            get { return StringTable.Get(2300); }
        }
        public static string FaMagnet
        {
            get { return StringTable.Get(2306); }
        }
        public static string FaMailForward
        {
            // FaMailForward, FaMailReply and FaMailReplyAll each use their own index (2312, 2318,
            // 2324), so unlike the 2198 group they do not share a value through the index.
            get { return StringTable.Get(2312); }
        }
        public static string FaMailReply
        {
            get { return StringTable.Get(2318); }
        }
        public static string FaMailReplyAll
        {
            get { return StringTable.Get(2324); }
        }
        public static string FaMale
        {
            get { return StringTable.Get(2330); }
        }
        public static string FaMap
        {
            get { return StringTable.Get(2336); }
        }
        public static string FaMapMarker
        {
            get { return StringTable.Get(2342); }
        }
        public static string FaMapO
        {
            get { return StringTable.Get(2348); }
        }
        public static string FaMapPin
        {
            get { return StringTable.Get(2354); }
        }
        public static string FaMapSigns
        {
            get { return StringTable.Get(2360); }
        }
        public static string FaMars
        {
            get { return StringTable.Get(2366); }
        }
        public static string FaMarsDouble
        {
            get { return StringTable.Get(2372); }
        }
        public static string FaMarsStroke
        {
            get { return StringTable.Get(2378); }
        }
        public static string FaMarsStrokeH
        {
            get { return StringTable.Get(2384); }
        }
        public static string FaMarsStrokeV
        {
            get { return StringTable.Get(2390); }
        }
        public static string FaMaxcdn
        {
            get { return StringTable.Get(2396); }
        }
        public static string FaMeanpath
        {
            get { return StringTable.Get(2402); }
        }
        public static string FaMedium
        {
            get { return StringTable.Get(2408); }
        }
        public static string FaMedkit
        {
            get { return StringTable.Get(2414); }
        }
        public static string FaMeetup
        {
            get { return StringTable.Get(2420); }
        }
        public static string FaMehO
        {
            get { return StringTable.Get(2426); }
        }
        public static string FaMercury
        {
            get { return StringTable.Get(2432); }
        }
        public static string FaMicrochip
        {
            get { return StringTable.Get(2438); }
        }
        public static string FaMicrophone
        {
            get { return StringTable.Get(2444); }
        }
        public static string FaMicrophoneSlash
        {
            get { return StringTable.Get(2450); }
        }
        public static string FaMinus
        {
            get { return StringTable.Get(2456); }
        }
        public static string FaMinusCircle
        {
            get { return StringTable.Get(2462); }
        }
        public static string FaMinusSquare
        {
            get { return StringTable.Get(2468); }
        }
        public static string FaMinusSquareO
        {
            get { return StringTable.Get(2474); }
        }
        public static string FaMixcloud
        {
            get { return StringTable.Get(2480); }
        }
        /// <summary>
        /// FaMobile and FaMobilePhone both pass 2486, so the two names read one entry. The next
        /// distinct index is 2492, used by FaModx.
        /// </summary>
        public static string FaMobile
        {
            get { return StringTable.Get(2486); }
        }
        public static string FaMobilePhone
        {
            get { return StringTable.Get(2486); }
        }
        public static string FaModx
        {
            get { return StringTable.Get(2492); }
        }
        public static string FaMoney
        {
            get { return StringTable.Get(2498); }
        }
        public static string FaMoonO
        {
            get { return StringTable.Get(2504); }
        }
        /// <summary>
        /// 1814 falls outside the run here as well. The following property, FaMotorCycle, continues
        /// the main run at 2510, six above FaMoonO's 2504.
        /// </summary>
        public static string FaMortarBoard
        {
            get { return StringTable.Get(1814); }
        }
        public static string FaMotorCycle
        {
            get { return StringTable.Get(2510); }
        }
        public static string FaMousePointer
        {
            get { return StringTable.Get(2516); }
        }
        public static string FaMusic
        {
            get { return StringTable.Get(2522); }
        }
        /// <summary>
        /// 336 is the lowest index in this part. Its placement among the N names has nothing to do
        /// with ordering by index, since ordering follows names alone.
        /// </summary>
        public static string FaNavicon
        {
            get { return StringTable.Get(336); }
        }
        public static string FaNeuter
        {
            get { return StringTable.Get(2528); }
        }
        public static string FaNewspaperO
        {
            get { return StringTable.Get(2534); }
        }
        public static string FaObjectGroup
        {
            get { return StringTable.Get(2540); }
        }
        public static string FaObjectUngroup
        {
            get { return StringTable.Get(2546); }
        }
        public static string FaOdnoklassniki
        {
            get { return StringTable.Get(2552); }
        }
        public static string FaOdnoklassnikiSquare
        {
            get { return StringTable.Get(2558); }
        }
        public static string FaOpencart
        {
            get { return StringTable.Get(2564); }
        }
        public static string FaOpenid
        {
            get { return StringTable.Get(2570); }
        }
        public static string FaOpera
        {
            get { return StringTable.Get(2576); }
        }
        public static string FaOptinMonster
        {
            get { return StringTable.Get(2582); }
        }
        /// <summary>
        /// 1134 falls outside the main run, while FaPagelines at 2588 continues the step-of-six
        /// sequence from FaOptinMonster's 2582.
        /// </summary>
        public static string FaOutdent
        {
            get { return StringTable.Get(1134); }
        }
        public static string FaPagelines
        {
            get { return StringTable.Get(2588); }
        }
        public static string FaPaintBrush
        {
            get { return StringTable.Get(2594); }
        }
        public static string FaPaperPlane
        {
            get { return StringTable.Get(2600); }
        }
        /// <summary>
        /// FaPaperPlaneO precedes FaPaperclip because the names are ordered ordinally. Uppercase
        /// 'P' sorts before lowercase 'c', so a case-insensitive reorder would move these two.
        /// </summary>
        public static string FaPaperPlaneO
        {
            get { return StringTable.Get(2606); }
        }
        public static string FaPaperclip
        {
            get { return StringTable.Get(2612); }
        }
        public static string FaParagraph
        {
            get { return StringTable.Get(2618); }
        }
        /// <summary>
        /// 882 falls outside the run, while FaPause continues it at 2624, six above FaParagraph's
        /// 2618.
        /// </summary>
        public static string FaPaste
        {
            get { return StringTable.Get(882); }
        }
        public static string FaPause
        {
            get { return StringTable.Get(2624); }
        }
        public static string FaPauseCircle
        {
            get { return StringTable.Get(2630); }
        }
        public static string FaPauseCircleO
        {
            get { return StringTable.Get(2636); }
        }
        public static string FaPaw
        {
            get { return StringTable.Get(2642); }
        }
        public static string FaPaypal
        {
            get { return StringTable.Get(2648); }
        }
        public static string FaPencil
        {
            get { return StringTable.Get(2654); }
        }
        public static string FaPencilSquare
        {
            get { return StringTable.Get(2660); }
        }
        /// <summary>
        /// FaPencilSquareO reads 1224 although FaPencilSquare just above reads 2660 from the main
        /// run. Similar names here do not imply neighbouring indices.
        /// </summary>
        public static string FaPencilSquareO
        {
            get { return StringTable.Get(1224); }
        }
        public static string FaPercent
        {
            get { return StringTable.Get(2666); }
        }
        public static string FaPhone
        {
            get { return StringTable.Get(2672); }
        }
        public static string FaPhoneSquare
        {
            get { return StringTable.Get(2678); }
        }
        /// <summary>
        /// FaPhoto ends this part with index 2036, which lies outside the main run. The highest run
        /// index used here is 2678, for FaPhoneSquare, so any property added after it that
        /// continues the sequence would start from that value.
        /// </summary>
        public static string FaPhoto
        {
            get { return StringTable.Get(2036); }
        }
    }
}
