/*
 * Provides a run of icon-named static string properties on the partial FontAwesome class, in
 * alphabetical order from FaDeafness to FaFrownO. Each property returns whatever
 * StringVault.Decoder.Get yields for one fixed integer key written into its getter. No property
 * keeps a value of its own, so every read calls Get again, and the result and cost of each access
 * come entirely from that lookup. Several properties pass the same key and so return the same
 * string, which makes them aliases of one another. Every getter is marked NoInlining, so the JIT
 * keeps each one as its own call instead of merging the Get call into the caller.
 */
using System.Runtime.CompilerServices;
using System.Text;


namespace Bribebex.WPF.Core
{
    /// <summary>
    /// English: Font awesome font family wrapper classes<br/>
    /// 中文：字体图标封装类
    /// </summary>
    public partial class FontAwesome
    {
        /// <summary>
        /// Key 1128 is the lowest in the main sequence here, and most following properties step up
        /// by six in declaration order. The getter is expression-bodied and holds no cache, so code
        /// that reads the property in a loop makes a new Get call on each pass unless it keeps the
        /// returned string in a local. Get receives a plain int, so the compiler cannot check that
        /// any key here is one Get accepts; what a bad key does is up to Get.
        /// </summary>
        public static string FaDeafness { [MethodImpl(MethodImplOptions.NoInlining)] get => StringVault.Decoder.Get(1128); }

        public static string FaDedent { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1134 ); }

        public static string FaDelicious { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1140 ); }

        public static string FaDesktop { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1146 ); }

        public static string FaDeviantart { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1152 ); }

        public static string FaDiamond { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1158 ); }

        public static string FaDigg { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1164 ); }

        /// <summary>
        /// This follows the same pattern as its neighbours: a fixed key of 1170, one Get call per
        /// read and no stored field. Renaming the property leaves its string unchanged, because
        /// only the key number decides what Get returns.
        /// </summary>
        public static string FaDollar { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1170 ); }

        public static string FaDotCircleO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1176 ); }

        public static string FaDownload { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1182 ); }

        public static string FaDribbble { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1188 ); }

        public static string FaDriversLicense { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1194 ); }

        public static string FaDriversLicenseO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1200 ); }

        public static string FaDropbox { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1206 ); }

        public static string FaDrupal { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1212 ); }

        public static string FaEdge { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1218 ); }

        public static string FaEdit { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1224 ); }

        public static string FaEercast { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1230 ); }

        public static string FaEject { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1236 ); }

        public static string FaEllipsisH { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1242 ); }

        public static string FaEllipsisV { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1248 ); }

        public static string FaEmpire { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1254 ); }

        public static string FaEnvelope { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1260 ); }

        public static string FaEnvelopeO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1266 ); }

        public static string FaEnvelopeOpen { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1272 ); }

        public static string FaEnvelopeOpenO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1278 ); }

        public static string FaEnvelopeSquare { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1284 ); }

        public static string FaEnvira { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1290 ); }

        public static string FaEraser { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1296 ); }

        public static string FaEtsy { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1302 ); }

        /// <summary>
        /// Key 1308 is shared with FaEuro just below. Both getters therefore make the same Get
        /// request and hand callers equal strings. Moving either one to a new key would split the
        /// pair.
        /// </summary>
        public static string FaEur { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1308 ); }

        /// <summary>
        /// This property reuses key 1308 from FaEur instead of taking the next number, so the run
        /// does not advance here and FaExchange continues at 1314.
        /// </summary>
        public static string FaEuro { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1308 ); }

        public static string FaExchange { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1314 ); }

        /// <summary>
        /// Key 1320 is followed by 1328 on FaExclamationCircle, not 1326, so the six-step pattern
        /// is not a rule a new entry can rely on. Check the keys actually in use before picking
        /// one.
        /// </summary>
        public static string FaExclamation { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1320 ); }

        public static string FaExclamationCircle { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1328 ); }

        public static string FaExclamationTriangle { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1334 ); }

        public static string FaExpand { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1340 ); }

        public static string FaExpeditedssl { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1346 ); }

        public static string FaExternalLink { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1352 ); }

        public static string FaExternalLinkSquare { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1358 ); }

        public static string FaEye { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1364 ); }

        public static string FaEyeSlash { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1370 ); }

        public static string FaEyedropper { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1376 ); }

        /// <summary>
        /// Key 1382 is also used by FaFontAwesome further down, so these two distant properties
        /// return the same string even though they sit far apart alphabetically.
        /// </summary>
        public static string FaFa { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1382 ); }

        /// <summary>
        /// FaFacebookF on the next property passes the same key, 1388, so reading either name gives
        /// an equal result.
        /// </summary>
        public static string FaFacebook { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1388 ); }

        public static string FaFacebookF { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1388 ); }

        public static string FaFacebookOfficial { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1394 ); }

        public static string FaFacebookSquare { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1400 ); }

        public static string FaFastBackward { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1406 ); }

        public static string FaFastForward { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1412 ); }

        public static string FaFax { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1418 ); }

        public static string FaFeed { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1424 ); }

        public static string FaFemale { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1430 ); }

        public static string FaFighterJet { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1436 ); }

        public static string FaFile { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1442 ); }

        /// <summary>
        /// Key 1448 is shared with FaFileZipO near the end of the File group, so an edit to one key
        /// leaves the other property still returning the old string.
        /// </summary>
        public static string FaFileArchiveO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1448 ); }

        /// <summary>
        /// Key 1454 is reused by FaFileSoundO, making the two names interchangeable for callers.
        /// </summary>
        public static string FaFileAudioO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1454 ); }

        public static string FaFileCodeO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1460 ); }

        public static string FaFileExcelO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1466 ); }

        /// <summary>
        /// Key 1472 is passed by three properties: this one, FaFilePhotoO and FaFilePictureO. All
        /// three return the same string. This is the largest alias set in this part of the class.
        /// </summary>
        public static string FaFileImageO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1472 ); }

        /// <summary>
        /// FaFileVideoO passes this same key, 1478, so the movie and video names resolve to one
        /// string.
        /// </summary>
        public static string FaFileMovieO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1478 ); }

        public static string FaFileO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1484 ); }

        public static string FaFilePdfO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1490 ); }

        /// <summary>
        /// This property takes no key of its own. It repeats 1472 from FaFileImageO, so the
        /// sequence resumes with FaFilePowerPointO at 1496.
        /// </summary>
        public static string FaFilePhotoO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1472 ); }

        public static string FaFilePictureO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1472 ); }

        public static string FaFilePowerPointO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1496 ); }

        public static string FaFileSoundO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1454 ); }

        public static string FaFileText { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1502 ); }

        public static string FaFileTextO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1508 ); }

        /// <summary>
        /// Here 1478 from FaFileMovieO is reused. The next new key, 1514 on FaFileWordO, picks up
        /// from FaFileTextO at 1508.
        /// </summary>
        public static string FaFileVideoO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1478 ); }

        public static string FaFileWordO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1514 ); }

        /// <summary>
        /// This repeats key 1448 from FaFileArchiveO. Reordering these alias lines has no effect on
        /// results, since each getter names its key directly.
        /// </summary>
        public static string FaFileZipO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1448 ); }

        /// <summary>
        /// Key 1038 is below this part's first key of 1128, so it sits outside the ascending run
        /// listed here. Renumbering the keys around it does not change what this property returns.
        /// </summary>
        public static string FaFilesO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1038 ); }

        public static string FaFilm { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1520 ); }

        public static string FaFilter { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1526 ); }

        public static string FaFire { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1532 ); }

        public static string FaFireExtinguisher { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1538 ); }

        public static string FaFirefox { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1544 ); }

        public static string FaFirstOrder { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1550 ); }

        public static string FaFlag { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1556 ); }

        public static string FaFlagCheckered { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1562 ); }

        public static string FaFlagO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1568 ); }

        /// <summary>
        /// Key 492 also lies well outside the run here. Like every getter, this one passes a
        /// literal, so its result depends only on that number and on Get, not on its position
        /// between FaFlagO and FaFlask.
        /// </summary>
        public static string FaFlash { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 492 ); }

        public static string FaFlask { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1574 ); }

        public static string FaFlickr { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1580 ); }

        public static string FaFloppyO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1586 ); }

        public static string FaFolder { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1592 ); }

        public static string FaFolderO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1598 ); }

        public static string FaFolderOpen { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1604 ); }

        public static string FaFolderOpenO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1610 ); }

        public static string FaFont { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1616 ); }

        /// <summary>
        /// This property repeats key 1382 from FaFa. FaFonticons then continues the six-step run at
        /// 1622, picking up after FaFont at 1616.
        /// </summary>
        public static string FaFontAwesome { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1382 ); }

        public static string FaFonticons { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1622 ); }

        public static string FaFortAwesome { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1628 ); }

        public static string FaForumbee { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1634 ); }

        public static string FaForward { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1640 ); }

        public static string FaFoursquare { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1646 ); }

        public static string FaFreeCodeCamp { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1652 ); }

        /// <summary>
        /// Key 1658 is the highest key passed in this part of the class. As with every property
        /// above, there is no fallback if Get cannot supply a string for this key; callers receive
        /// whatever Get returns or throws.
        /// </summary>
        public static string FaFrownO { [MethodImpl( MethodImplOptions.NoInlining )] get => StringVault.Decoder.Get( 1658 ); }
    }
}
