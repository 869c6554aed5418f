/*
 * Exposes read-only static string properties on the partial FontAwesome class, each of which gets
 * its text by passing a fixed integer key to ResourceStrings.Decoder.Get. Nothing is stored here:
 * every property read makes a new Get call, so a caller depends on the decoder being usable
 * whenever a property is read. Several properties pass the same key as another one and so act as
 * alternate names for a single lookup. None of these getters depends on another having been read
 * first.
 */
using System;

namespace Bribebex.WPF.Core
{
    public partial class FontAwesome
    {
#region PUBLIC PROPERTIES

        /// <summary>
        /// The key 0x7F4 lies well below the run that starts on the next property, so moving this
        /// entry does not require renumbering its neighbours.
        /// </summary>
        public static String FaPictureO { get { return ResourceStrings.Decoder.Get(0x7F4); } }

        /// <summary>
        /// From here the keys mostly rise in steps of 6, for example 0xA7C, 0xA82, 0xA88. A new
        /// entry placed in this run needs a key that does not collide with one already used, or it
        /// silently shares that lookup.
        /// </summary>
        public static String FaPieChart { get { return ResourceStrings.Decoder.Get(0xA7C); } }

        public static String FaPiedPiper { get { return ResourceStrings.Decoder.Get(0xA82); } }

        public static String FaPiedPiperAlt { get { return ResourceStrings.Decoder.Get(0xA88); } }

        public static String FaPiedPiperPp { get { return ResourceStrings.Decoder.Get(0xA8E); } }

        public static String FaPinterest { get { return ResourceStrings.Decoder.Get(0xA94); } }

        public static String FaPinterestP { get { return ResourceStrings.Decoder.Get(0xA9A); } }

        public static String FaPinterestSquare { get { return ResourceStrings.Decoder.Get(0xAA0); } }

        public static String FaPlane { get { return ResourceStrings.Decoder.Get(0xAA6); } }

        public static String FaPlay { get { return ResourceStrings.Decoder.Get(0xAAC); } }

        public static String FaPlayCircle { get { return ResourceStrings.Decoder.Get(0xAB2); } }

        public static String FaPlayCircleO { get { return ResourceStrings.Decoder.Get(0xAB8); } }

        public static String FaPlug { get { return ResourceStrings.Decoder.Get(0xABE); } }

        public static String FaPlus { get { return ResourceStrings.Decoder.Get(0xAC4); } }

        public static String FaPlusCircle { get { return ResourceStrings.Decoder.Get(0xACA); } }

        public static String FaPlusSquare { get { return ResourceStrings.Decoder.Get(0xAD0); } }

        public static String FaPlusSquareO { get { return ResourceStrings.Decoder.Get(0xAD6); } }

        public static String FaPodcast { get { return ResourceStrings.Decoder.Get(0xADC); } }

        public static String FaPowerOff { get { return ResourceStrings.Decoder.Get(0xAE2); } }

        public static String FaPrint { get { return ResourceStrings.Decoder.Get(0xAE8); } }

        public static String FaProductHunt { get { return ResourceStrings.Decoder.Get(0xAEE); } }

        public static String FaPuzzlePiece { get { return ResourceStrings.Decoder.Get(0xAF4); } }

        /// <summary>
        /// The key continues the 6-step run: 0xAFA follows 0xAF4 and precedes 0xB00.
        /// </summary>
        public static String FaQQ { get { return ResourceStrings.Decoder.Get(0xAFA); } }

        public static String FaQrcode { get { return ResourceStrings.Decoder.Get(0xB00); } }

        public static String FaQuestion { get { return ResourceStrings.Decoder.Get(0xB06); } }

        public static String FaQuestionCircle { get { return ResourceStrings.Decoder.Get(0xB0C); } }

        public static String FaQuestionCircleO { get { return ResourceStrings.Decoder.Get(0xB12); } }

        public static String FaQuora { get { return ResourceStrings.Decoder.Get(0xB18); } }

        public static String FaQuoteLeft { get { return ResourceStrings.Decoder.Get(0xB1E); } }

        public static String FaQuoteRight { get { return ResourceStrings.Decoder.Get(0xB24); } }

        /// <summary>
        /// FaRa passes 0xB2A, the same key used by FaRebel and FaResistance below, so changing it
        /// here alone would split those three names apart.
        /// </summary>
        public static String FaRa { get { return ResourceStrings.Decoder.Get(0xB2A); } }

        public static String FaRandom { get { return ResourceStrings.Decoder.Get(0xB30); } }

        public static String FaRavelry { get { return ResourceStrings.Decoder.Get(0xB36); } }

        /// <summary>
        /// Reuses 0xB2A from FaRa instead of taking the next step, which is why FaRecycle continues
        /// at 0xB3C after FaRavelry's 0xB36.
        /// </summary>
        public static String FaRebel { get { return ResourceStrings.Decoder.Get(0xB2A); } }

        public static String FaRecycle { get { return ResourceStrings.Decoder.Get(0xB3C); } }

        public static String FaReddit { get { return ResourceStrings.Decoder.Get(0xB42); } }

        public static String FaRedditAlien { get { return ResourceStrings.Decoder.Get(0xB48); } }

        public static String FaRedditSquare { get { return ResourceStrings.Decoder.Get(0xB4E); } }

        public static String FaRefresh { get { return ResourceStrings.Decoder.Get(0xB54); } }

        public static String FaRegistered { get { return ResourceStrings.Decoder.Get(0xB5A); } }

        /// <summary>
        /// The key 0x384 falls outside this file's ascending run; the getter still calls Get the
        /// same way, only the key differs.
        /// </summary>
        public static String FaRemove { get { return ResourceStrings.Decoder.Get(0x384); } }

        public static String FaRenren { get { return ResourceStrings.Decoder.Get(0xB60); } }

        /// <summary>
        /// The key 0x150 is another out-of-run key; it is not tied to any neighbouring property
        /// shown here.
        /// </summary>
        public static String FaReorder { get { return ResourceStrings.Decoder.Get(0x150); } }

        public static String FaRepeat { get { return ResourceStrings.Decoder.Get(0xB66); } }

        /// <summary>
        /// FaReply and FaReplyAll use 0x90E and 0x914, a pair 6 apart, matching the step used
        /// elsewhere but outside this file's range.
        /// </summary>
        public static String FaReply { get { return ResourceStrings.Decoder.Get(0x90E); } }

        public static String FaReplyAll { get { return ResourceStrings.Decoder.Get(0x914); } }

        /// <summary>
        /// Third property passing 0xB2A, alongside FaRa and FaRebel.
        /// </summary>
        public static String FaResistance { get { return ResourceStrings.Decoder.Get(0xB2A); } }

        public static String FaRetweet { get { return ResourceStrings.Decoder.Get(0xB6C); } }

        /// <summary>
        /// The key 0x39C sits outside the ascending run, like FaRemove's 0x384.
        /// </summary>
        public static String FaRmb { get { return ResourceStrings.Decoder.Get(0x39C); } }

        public static String FaRoad { get { return ResourceStrings.Decoder.Get(0xB72); } }

        public static String FaRocket { get { return ResourceStrings.Decoder.Get(0xB78); } }

        /// <summary>
        /// The key 0xB7E follows FaRocket's 0xB78 in the run.
        /// </summary>
        public static String FaRotateLeft { get { return ResourceStrings.Decoder.Get(0xB7E); } }

        /// <summary>
        /// Passes 0xB66, the key already used by FaRepeat, so the run moves on to FaRouble's 0xB84
        /// without spending a new key here.
        /// </summary>
        public static String FaRotateRight { get { return ResourceStrings.Decoder.Get(0xB66); } }

        /// <summary>
        /// The key 0xB84 is shared by three names: FaRouble, FaRub and FaRuble.
        /// </summary>
        public static String FaRouble { get { return ResourceStrings.Decoder.Get(0xB84); } }

        public static String FaRss { get { return ResourceStrings.Decoder.Get(0x590); } }

        public static String FaRssSquare { get { return ResourceStrings.Decoder.Get(0xB8A); } }

        /// <summary>
        /// Same key as FaRouble.
        /// </summary>
        public static String FaRub { get { return ResourceStrings.Decoder.Get(0xB84); } }
        /// <summary>
        /// Same key as FaRouble and FaRub, placed directly after FaRub with no blank line between
        /// them.
        /// </summary>
        public static String FaRuble { get { return ResourceStrings.Decoder.Get(0xB84); } }

        /// <summary>
        /// The key 0x81E is outside the run, near FaPictureO's 0x7F4.
        /// </summary>
        public static String FaRupee { get { return ResourceStrings.Decoder.Get(0x81E); } }

        /// <summary>
        /// The key 0x156 is 6 above FaReorder's 0x150, so the two sit next to each other in key
        /// order even though they are far apart in this file.
        /// </summary>
        public static String FaS15 { get { return ResourceStrings.Decoder.Get(0x156); } }

        public static String FaSafari { get { return ResourceStrings.Decoder.Get(0xB90); } }

        /// <summary>
        /// FaSave and FaScissors use out-of-run keys 0x632 and 0x44A, so FaScribd picks up the run
        /// at 0xB96 after FaSafari's 0xB90.
        /// </summary>
        public static String FaSave { get { return ResourceStrings.Decoder.Get(0x632); } }

        public static String FaScissors { get { return ResourceStrings.Decoder.Get(0x44A); } }

        public static String FaScribd { get { return ResourceStrings.Decoder.Get(0xB96); } }

        public static String FaSearch { get { return ResourceStrings.Decoder.Get(0xB9C); } }

        public static String FaSearchMinus { get { return ResourceStrings.Decoder.Get(0xBA2); } }

        public static String FaSearchPlus { get { return ResourceStrings.Decoder.Get(0xBA8); } }

        public static String FaSellsy { get { return ResourceStrings.Decoder.Get(0xBAE); } }

        /// <summary>
        /// FaSend and FaSendO use 0xA28 and 0xA2E, a 6-apart pair lying below this file's first run
        /// key 0xA7C.
        /// </summary>
        public static String FaSend { get { return ResourceStrings.Decoder.Get(0xA28); } }

        public static String FaSendO { get { return ResourceStrings.Decoder.Get(0xA2E); } }

        public static String FaServer { get { return ResourceStrings.Decoder.Get(0xBB4); } }

        /// <summary>
        /// The key 0x908 is 6 below FaReply's 0x90E, making these three properties a consecutive
        /// group of keys.
        /// </summary>
        public static String FaShare { get { return ResourceStrings.Decoder.Get(0x908); } }

        public static String FaShareAlt { get { return ResourceStrings.Decoder.Get(0xBBA); } }

        public static String FaShareAltSquare { get { return ResourceStrings.Decoder.Get(0xBC0); } }

        public static String FaShareSquare { get { return ResourceStrings.Decoder.Get(0xBC6); } }

        public static String FaShareSquareO { get { return ResourceStrings.Decoder.Get(0xBCC); } }

        /// <summary>
        /// FaShekel and FaSheqel both pass 0x7EE, which is 6 below FaPictureO's 0x7F4.
        /// </summary>
        public static String FaShekel { get { return ResourceStrings.Decoder.Get(0x7EE); } }

        public static String FaSheqel { get { return ResourceStrings.Decoder.Get(0x7EE); } }

        public static String FaShield { get { return ResourceStrings.Decoder.Get(0xBD2); } }

        public static String FaShip { get { return ResourceStrings.Decoder.Get(0xBD8); } }

        public static String FaShirtsinbulk { get { return ResourceStrings.Decoder.Get(0xBDE); } }

        public static String FaShoppingBag { get { return ResourceStrings.Decoder.Get(0xBE4); } }

        public static String FaShoppingBasket { get { return ResourceStrings.Decoder.Get(0xBEA); } }

        public static String FaShoppingCart { get { return ResourceStrings.Decoder.Get(0xBF0); } }

        public static String FaShower { get { return ResourceStrings.Decoder.Get(0xBF6); } }

        public static String FaSignIn { get { return ResourceStrings.Decoder.Get(0xBFC); } }

        /// <summary>
        /// The key 0xC02 is reused by FaSigning below, so FaSignOut continues the run at 0xC08.
        /// </summary>
        public static String FaSignLanguage { get { return ResourceStrings.Decoder.Get(0xC02); } }

        public static String FaSignOut { get { return ResourceStrings.Decoder.Get(0xC08); } }

        public static String FaSignal { get { return ResourceStrings.Decoder.Get(0xC0E); } }

        /// <summary>
        /// Passes FaSignLanguage's key 0xC02; FaSimplybuilt then resumes at 0xC14 after FaSignal's
        /// 0xC0E.
        /// </summary>
        public static String FaSigning { get { return ResourceStrings.Decoder.Get(0xC02); } }

        public static String FaSimplybuilt { get { return ResourceStrings.Decoder.Get(0xC14); } }

        public static String FaSitemap { get { return ResourceStrings.Decoder.Get(0xC1A); } }

        public static String FaSkyatlas { get { return ResourceStrings.Decoder.Get(0xC20); } }

        public static String FaSkype { get { return ResourceStrings.Decoder.Get(0xC26); } }

        public static String FaSlack { get { return ResourceStrings.Decoder.Get(0xC2C); } }

        public static String FaSliders { get { return ResourceStrings.Decoder.Get(0xC32); } }

        public static String FaSlideShare { get { return ResourceStrings.Decoder.Get(0xC38); } }

        public static String FaSmileO { get { return ResourceStrings.Decoder.Get(0xC3E); } }

        /// <summary>
        /// The key 0xC44 follows FaSmileO's 0xC3E in the 6-step run.
        /// </summary>
        public static String FaSnapchat { get { return ResourceStrings.Decoder.Get(0xC44); } }

        /// <summary>
        /// The last key here is 0xC4A, so the next unused key in this run would be 0xC50, provided
        /// no other code already uses it.
        /// </summary>
        public static String FaSnapchatGhost { get { return ResourceStrings.Decoder.Get(0xC4A); } }

#endregion // PUBLIC PROPERTIES
    }
}
