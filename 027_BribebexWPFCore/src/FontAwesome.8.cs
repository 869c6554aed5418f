using System.Runtime.CompilerServices;

namespace Bribebex.WPF.Core
{
	/// <summary>
	/// Static catalogue of icon-name strings for the icon font. Every entry is a get-only static
	/// property that returns a fixed string literal. Most values follow the property name:
	/// FaLevelDown returns "fa-level-down". Alias properties return their main entry's text, so
	/// code comparing icon strings treats an alias and its main entry as equal. Any new entry
	/// should keep the "fa-" prefix and the lower-case, hyphen-separated form that the other values
	/// use.
	/// </summary>
	public class FontAwesome
	{
		public static string FaIcons
		{
			// Every getter carries NoInlining, so the JIT keeps each one as a real method call and
			// never folds the literal into the caller. A new entry should carry the same attribute
			// to match the rest of the catalogue.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A string literal is interned by the runtime, so each call returns the same
				// string instance. Callers may compare with ordinary string equality either way.
				return "fa-icons";
			}
		}

		public static string FaIdBadge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-id-badge";
			}
		}

		public static string FaIdCard
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-id-card";
			}
		}

		/// <summary>
		/// The "-o" suffix marks a separate icon name from the one without it. FaIdCard and
		/// FaIdCardO return different strings and are not aliases of each other.
		/// </summary>
		public static string FaIdCardO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-id-card-o";
			}
		}

		public static string FaIlCip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-il-cip";
			}
		}

		public static string FaImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-image";
			}
		}

		public static string FaImdb
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-imdb";
			}
		}

		public static string FaInbox
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-inbox";
			}
		}

		public static string FaIndent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-indent";
			}
		}

		public static string FaIndustry
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-industry";
			}
		}

		public static string FaInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-info";
			}
		}

		public static string FaInfoCircle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-info-circle";
			}
		}

		public static string FaInr
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-inr";
			}
		}

		public static string FaInstagram
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-instagram";
			}
		}

		public static string FaInstitution
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-institution";
			}
		}

		public static string FaInternetExplorer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-internet-explorer";
			}
		}

		public static string FaInvision
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-invision";
			}
		}

		public static string FaIoxhost
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-ioxhost";
			}
		}

		public static string FaItalic
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-italic";
			}
		}

		public static string FaJoomla
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-joomla";
			}
		}

		/// <summary>
		/// This is the main entry for "fa-jpy". FaYen returns the same text.
		/// </summary>
		public static string FaJpy
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-jpy";
			}
		}

		public static string FaJsfiddle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-jsfiddle";
			}
		}

		public static string FaKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-key";
			}
		}

		public static string FaKeyboardO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-keyboard-o";
			}
		}

		public static string FaKnx
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-knx";
			}
		}

		/// <summary>
		/// This is the main entry for "fa-krw". FaWon returns the same text.
		/// </summary>
		public static string FaKrw
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-krw";
			}
		}

		public static string FaLanguage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-language";
			}
		}

		public static string FaLaptop
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-laptop";
			}
		}

		public static string FaLastfm
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-lastfm";
			}
		}

		public static string FaLastfmSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-lastfm-square";
			}
		}

		public static string FaLeaf
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-leaf";
			}
		}

		public static string FaLegal
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-legal";
			}
		}

		public static string FaLemonO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-lemon-o";
			}
		}

		public static string FaLevelDown
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-level-down";
			}
		}

		public static string FaLevelUp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-level-up";
			}
		}

		/// <summary>
		/// This entry and FaLifeRing return different strings, "fa-life-bouy" and "fa-life-ring".
		/// They are two separate values here, not one value returned twice.
		/// </summary>
		public static string FaLifeBouy
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-life-bouy";
			}
		}

		public static string FaLifeRing
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-life-ring";
			}
		}

		public static string FaLightbulbO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-lightbulb-o";
			}
		}

		public static string FaLineChart
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-line-chart";
			}
		}

		public static string FaLink
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-link";
			}
		}

		public static string FaLinkedin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-linkedin";
			}
		}

		public static string FaLinkedinSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-linkedin-square";
			}
		}

		public static string FaList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-list";
			}
		}

		public static string FaListAlt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-list-alt";
			}
		}

		public static string FaListOl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-list-ol";
			}
		}

		public static string FaListUl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-list-ul";
			}
		}

		public static string FaLocationArrow
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-location-arrow";
			}
		}

		public static string FaLock
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-lock";
			}
		}

		public static string FaLongArrowDown
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-long-arrow-down";
			}
		}

		public static string FaLongArrowLeft
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-long-arrow-left";
			}
		}

		public static string FaLongArrowRight
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-long-arrow-right";
			}
		}

		public static string FaLongArrowUp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-long-arrow-up";
			}
		}

		public static string FaLowVision
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-low-vision";
			}
		}

		public static string FaMagic
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-magic";
			}
		}

		public static string FaMagnet
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-magnet";
			}
		}

		/// <summary>
		/// FaMailForward and FaShare return different strings. The same is true of FaMailReply and
		/// FaReply, and of FaMailReplyAll and FaReplyAll.
		/// </summary>
		public static string FaMailForward
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-mail-forward";
			}
		}

		public static string FaMailReply
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-mail-reply";
			}
		}

		public static string FaMailReplyAll
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-mail-reply-all";
			}
		}

		public static string FaMale
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-male";
			}
		}

		public static string FaMap
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-map";
			}
		}

		public static string FaMapMarker
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-map-marker";
			}
		}

		public static string FaMapO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-map-o";
			}
		}

		public static string FaMapPin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-map-pin";
			}
		}

		public static string FaMapSigns
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-map-signs";
			}
		}

		public static string FaMattonbank
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-mattonbank";
			}
		}

		public static string FaMaxcdn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-maxcdn";
			}
		}

		public static string FaMeanpath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-meanpath";
			}
		}

		public static string FaMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-medium";
			}
		}

		public static string FaMedkit
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-medkit";
			}
		}

		public static string FaMeetup
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-meetup";
			}
		}

		public static string FaMehO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-meh-o";
			}
		}

		public static string FaMercury
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-mercury";
			}
		}

		public static string FaMicrochip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-microchip";
			}
		}

		public static string FaMicrophone
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-microphone";
			}
		}

		public static string FaMicrophoneSlash
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-microphone-slash";
			}
		}

		public static string FaMinus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-minus";
			}
		}

		public static string FaMinusCircle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-minus-circle";
			}
		}

		public static string FaMinusSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-minus-square";
			}
		}

		public static string FaMinusSquareO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-minus-square-o";
			}
		}

		public static string FaMixcloud
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-mixcloud";
			}
		}

		public static string FaMobile
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-mobile";
			}
		}

		public static string FaModx
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-modx";
			}
		}

		public static string FaMoney
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-money";
			}
		}

		public static string FaMotorcycle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-motorcycle";
			}
		}

		public static string FaMousePointer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-mouse-pointer";
			}
		}

		public static string FaMusic
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-music";
			}
		}

		public static string FaNeuter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-neuter";
			}
		}

		public static string FaNewspaperO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-newspaper-o";
			}
		}

		public static string FaObjectGroup
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-object-group";
			}
		}

		public static string FaObjectUngroup
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-object-ungroup";
			}
		}

		public static string FaOdnoklassniki
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-odnoklassniki";
			}
		}

		public static string FaOdnoklassnikiSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-odnoklassniki-square";
			}
		}

		public static string FaOpencart
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-opencart";
			}
		}

		public static string FaOpenid
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-openid";
			}
		}

		public static string FaOpera
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-opera";
			}
		}

		public static string FaOptinMonster
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-optin-monster";
			}
		}

		public static string FaPageLines
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-page-lines";
			}
		}

		public static string FaPaintBrush
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-paint-brush";
			}
		}

		public static string FaPaperPlane
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-paper-plane";
			}
		}

		public static string FaPaperPlaneO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-paper-plane-o";
			}
		}

		public static string FaPause
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-pause";
			}
		}

		public static string FaPauseCircle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-pause-circle";
			}
		}

		public static string FaPauseCircleO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-pause-circle-o";
			}
		}

		public static string FaPaw
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-paw";
			}
		}

		public static string FaPaypal
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-paypal";
			}
		}

		public static string FaPencil
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-pencil";
			}
		}

		public static string FaPencilSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-pencil-square";
			}
		}

		public static string FaPencilSquareO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-pencil-square-o";
			}
		}

		public static string FaPercent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-percent";
			}
		}

		public static string FaPhone
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-phone";
			}
		}

		public static string FaPhoneSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-phone-square";
			}
		}

		public static string FaPicturePo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-picture-po";
			}
		}

		public static string FaPieChart
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-pie-chart";
			}
		}

		public static string FaPiedPiper
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-pied-piper";
			}
		}

		public static string FaPiedPiperAlt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-pied-piper-alt";
			}
		}

		public static string FaPiedPiperPp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-pied-piper-pp";
			}
		}

		public static string FaPinterest
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-pinterest";
			}
		}

		public static string FaPinterestP
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-pinterest-p";
			}
		}

		public static string FaPinterestSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-pinterest-square";
			}
		}

		public static string FaPlane
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-plane";
			}
		}

		public static string FaPlay
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-play";
			}
		}

		public static string FaPlayCircle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-play-circle";
			}
		}

		public static string FaPlayCircleO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-play-circle-o";
			}
		}

		public static string FaPlug
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-plug";
			}
		}

		public static string FaPlus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-plus";
			}
		}

		public static string FaPlusCircle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-plus-circle";
			}
		}

		public static string FaPlusSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-plus-square";
			}
		}

		public static string FaPlusSquareO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-plus-square-o";
			}
		}

		public static string FaPodcast
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-podcast";
			}
		}

		public static string FaPowerOff
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-power-off";
			}
		}

		public static string FaPrint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-print";
			}
		}

		public static string FaProductHunt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-product-hunt";
			}
		}

		public static string FaPuzzlePiece
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-puzzle-piece";
			}
		}

		public static string FaQq
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-qq";
			}
		}

		public static string FaQrcode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-qrcode";
			}
		}

		public static string FaQuestion
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-question";
			}
		}

		public static string FaQuestionCircle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-question-circle";
			}
		}

		public static string FaQuoteLeft
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-quote-left";
			}
		}

		public static string FaQuoteRight
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-quote-right";
			}
		}

		/// <summary>
		/// FaRa, FaRebel and FaResistance each return their own text. None of them aliases another.
		/// </summary>
		public static string FaRa
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-ra";
			}
		}

		public static string FaRandom
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-random";
			}
		}

		public static string FaRebel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-rebel";
			}
		}

		public static string FaRecycle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-recycle";
			}
		}

		public static string FaReddit
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-reddit";
			}
		}

		public static string FaRedditAlien
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-reddit-alien";
			}
		}

		public static string FaRedditSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-reddit-square";
			}
		}

		public static string FaRefresh
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-refresh";
			}
		}

		public static string FaRegistered
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-registered";
			}
		}

		public static string FaRenren
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-renren";
			}
		}

		public static string FaRepeat
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-repeat";
			}
		}

		public static string FaReply
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-reply";
			}
		}

		public static string FaReplyAll
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-reply-all";
			}
		}

		public static string FaResistance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-resistance";
			}
		}

		public static string FaRetweet
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-retweet";
			}
		}

		public static string FaRmb
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-rmb";
			}
		}

		public static string FaRoad
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-road";
			}
		}

		public static string FaRocket
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-rocket";
			}
		}

		/// <summary>
		/// FaRotateLeft and FaUndo return different strings, and so do FaRotateRight and FaRepeat.
		/// </summary>
		public static string FaRotateLeft
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-rotate-left";
			}
		}

		public static string FaRotateRight
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-rotate-right";
			}
		}

		public static string FaRouble
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-rouble";
			}
		}

		public static string FaRss
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-rss";
			}
		}

		public static string FaRssSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-rss-square";
			}
		}

		/// <summary>
		/// FaRub, FaRuble and FaRouble each return their own text. None of the three returns
		/// another's string.
		/// </summary>
		public static string FaRub
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-rub";
			}
		}

		public static string FaRuble
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-ruble";
			}
		}

		public static string FaRupee
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-rupee";
			}
		}

		public static string FaSafari
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-safari";
			}
		}

		public static string FaSave
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-save";
			}
		}

		public static string FaScissors
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-scissors";
			}
		}

		public static string FaScreenMinus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-screen-minus";
			}
		}

		public static string FaScreenPlus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-screen-plus";
			}
		}

		public static string FaScrewdriver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-screwdriver";
			}
		}

		public static string FaSearch
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-search";
			}
		}

		public static string FaSearchMinus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-search-minus";
			}
		}

		public static string FaSearchPlus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-search-plus";
			}
		}

		public static string FaSellsy
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sellsy";
			}
		}

		public static string FaServer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-server";
			}
		}

		public static string FaShare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-share";
			}
		}

		public static string FaShareAlt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-share-alt";
			}
		}

		public static string FaShareAltSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-share-alt-square";
			}
		}

		public static string FaShareSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-share-square";
			}
		}

		public static string FaShareSquareO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-share-square-o";
			}
		}

		/// <summary>
		/// FaShekel and FaSheqel return different strings, "fa-shekel" and "fa-sheqel". Code
		/// matching on one value will not match the other.
		/// </summary>
		public static string FaShekel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-shekel";
			}
		}

		public static string FaSheqel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sheqel";
			}
		}

		public static string FaShield
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-shield";
			}
		}

		public static string FaShip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-ship";
			}
		}

		public static string FaShirtsinbulk
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-shirtsinbulk";
			}
		}

		public static string FaShoppingBag
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-shopping-bag";
			}
		}

		public static string FaShoppingBasket
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-shopping-basket";
			}
		}

		public static string FaShoppingCart
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-shopping-cart";
			}
		}

		public static string FaSignIn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sign-in";
			}
		}

		public static string FaSignLanguage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sign-language";
			}
		}

		public static string FaSignOut
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sign-out";
			}
		}

		public static string FaSignalWaves
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-signal-waves";
			}
		}

		public static string FaSimplybuilt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-simplybuilt";
			}
		}

		public static string FaSitemap
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sitemap";
			}
		}

		public static string FaSkyatlas
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-skyatlas";
			}
		}

		public static string FaSkype
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-skype";
			}
		}

		public static string FaSlack
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-slack";
			}
		}

		public static string FaSliders
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sliders";
			}
		}

		public static string FaSlideshare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-slideshare";
			}
		}

		public static string FaSmileO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-smile-o";
			}
		}

		public static string FaSnapchat
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-snapchat";
			}
		}

		public static string FaSnapchatGhost
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-snapchat-ghost";
			}
		}

		public static string FaSnapchatSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-snapchat-square";
			}
		}

		public static string FaSoccerBallO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-soccer-ball-o";
			}
		}

		public static string FaSort
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sort";
			}
		}

		public static string FaSortAlphaAsc
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sort-alpha-asc";
			}
		}

		public static string FaSortAlphaDesc
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sort-alpha-desc";
			}
		}

		public static string FaSortAmountAsc
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sort-amount-asc";
			}
		}

		public static string FaSortAmountDesc
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sort-amount-desc";
			}
		}

		/// <summary>
		/// FaSortAsc and FaSortUp return different strings, and so do FaSortDesc and FaSortDown.
		/// Matching "fa-sort-asc" does not catch "fa-sort-up".
		/// </summary>
		public static string FaSortAsc
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sort-asc";
			}
		}

		public static string FaSortDesc
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sort-desc";
			}
		}

		public static string FaSortDown
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sort-down";
			}
		}

		public static string FaSortNumericAsc
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sort-numeric-asc";
			}
		}

		public static string FaSortNumericDesc
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sort-numeric-desc";
			}
		}

		public static string FaSortUp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sort-up";
			}
		}

		public static string FaSoundcloud
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-soundcloud";
			}
		}

		public static string FaSpaceShuttle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-space-shuttle";
			}
		}

		public static string FaSpinner
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-spinner";
			}
		}

		public static string FaSpoon
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-spoon";
			}
		}

		public static string FaSpotify
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-spotify";
			}
		}

		public static string FaSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-square";
			}
		}

		public static string FaSquareO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-square-o";
			}
		}

		public static string FaStackExchange
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-stack-exchange";
			}
		}

		public static string FaStackOverflow
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-stack-overflow";
			}
		}

		public static string FaStar
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-star";
			}
		}

		public static string FaStarHalf
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-star-half";
			}
		}

		/// <summary>
		/// FaStarHalf, FaStarHalfEmpty, FaStarHalfFull and FaStarHalfO each return their own
		/// distinct text.
		/// </summary>
		public static string FaStarHalfEmpty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-star-half-empty";
			}
		}

		public static string FaStarHalfFull
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-star-half-full";
			}
		}

		public static string FaStarHalfO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-star-half-o";
			}
		}

		public static string FaStarO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-star-o";
			}
		}

		public static string FaSteam
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-steam";
			}
		}

		public static string FaSteamSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-steam-square";
			}
		}

		public static string FaStepBackward
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-step-backward";
			}
		}

		public static string FaStepForward
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-step-forward";
			}
		}

		public static string FaStethoscope
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-stethoscope";
			}
		}

		public static string FaStickyNote
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sticky-note";
			}
		}

		public static string FaStickyNoteO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sticky-note-o";
			}
		}

		public static string FaStop
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-stop";
			}
		}

		public static string FaStreetView
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-street-view";
			}
		}

		public static string FaStrikethrough
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-strikethrough";
			}
		}

		public static string FaStumbleupon
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-stumbleupon";
			}
		}

		public static string FaStumbleuponCircle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-stumbleupon-circle";
			}
		}

		public static string FaSubscript
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-subscript";
			}
		}

		public static string FaSubway
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-subway";
			}
		}

		public static string FaSuitcase
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-suitcase";
			}
		}

		public static string FaSunO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sun-o";
			}
		}

		public static string FaSuperscript
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-superscript";
			}
		}

		public static string FaTable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-table";
			}
		}

		public static string FaTablet
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-tablet";
			}
		}

		public static string FaTachometer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-tachometer";
			}
		}

		public static string FaTag
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-tag";
			}
		}

		public static string FaTags
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-tags";
			}
		}

		public static string FaTasks
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-tasks";
			}
		}

		public static string FaTaxi
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-taxi";
			}
		}

		/// <summary>
		/// This is the main entry for "fa-television". FaTv returns the same string, so changing
		/// this value without changing FaTv splits the pair.
		/// </summary>
		public static string FaTelevision
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-television";
			}
		}

		public static string FaTencentWeibo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-tencent-weibo";
			}
		}

		public static string FaTerminal
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-terminal";
			}
		}

		public static string FaTextHeight
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-text-height";
			}
		}

		public static string FaTextWidth
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-text-width";
			}
		}

		public static string FaTh
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-th";
			}
		}

		public static string FaThLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-th-large";
			}
		}

		public static string FaThList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-th-list";
			}
		}

		public static string FaThermometer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-thermometer";
			}
		}

		public static string FaThermometerEmpty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-thermometer-empty";
			}
		}

		public static string FaThermometerFull
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-thermometer-full";
			}
		}

		public static string FaThermometerQuarter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-thermometer-quarter";
			}
		}

		public static string FaThermometerThreeQuarters
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-thermometer-three-quarters";
			}
		}

		public static string FaThumbTack
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-thumb-tack";
			}
		}

		public static string FaThumbsDown
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-thumbs-down";
			}
		}

		public static string FaThumbsODown
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-thumbs-o-down";
			}
		}

		public static string FaThumbsOUp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-thumbs-o-up";
			}
		}

		public static string FaThumbsUp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-thumbs-up";
			}
		}

		public static string FaTicket
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-ticket";
			}
		}

		public static string FaTimes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-times";
			}
		}

		public static string FaTimesCircle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-times-circle";
			}
		}

		public static string FaTimesCircleO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-times-circle-o";
			}
		}

		public static string FaTint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-tint";
			}
		}

		/// <summary>
		/// The directional FaToggle entries (down, left, right, up) and the on/off pair each return
		/// their own "fa-toggle-" value.
		/// </summary>
		public static string FaToggleDown
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-toggle-down";
			}
		}

		public static string FaToggleLeft
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-toggle-left";
			}
		}

		public static string FaToggleOff
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-toggle-off";
			}
		}

		public static string FaToggleOn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-toggle-on";
			}
		}

		public static string FaToggleRight
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-toggle-right";
			}
		}

		public static string FaToggleUp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-toggle-up";
			}
		}

		public static string FaTrademark
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-trademark";
			}
		}

		public static string FaTrain
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-train";
			}
		}

		public static string FaTramsubway
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The value is "fa-tram", which does not follow the property name the way the
				// other entries do. Callers receive "fa-tram", and any lookup keyed on the
				// returned text must use that value.
				return "fa-tram";
			}
		}

		public static string FaTransgender
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-transgender";
			}
		}

		public static string FaTransgenderAlt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-transgender-alt";
			}
		}

		public static string FaTrash
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-trash";
			}
		}

		public static string FaTrashO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-trash-o";
			}
		}

		public static string FaTree
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-tree";
			}
		}

		public static string FaTrello
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-trello";
			}
		}

		public static string FaTripadvisor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-tripadvisor";
			}
		}

		public static string FaTrophy
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-trophy";
			}
		}

		public static string FaTruck
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-truck";
			}
		}

		/// <summary>
		/// This is the main entry for "fa-try". FaTurkishLira returns the same text.
		/// </summary>
		public static string FaTry
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-try";
			}
		}

		public static string FaTty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-tty";
			}
		}

		public static string FaTumblr
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-tumblr";
			}
		}

		public static string FaTumblrSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-tumblr-square";
			}
		}

		public static string FaTurkishLira
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Alias: returns "fa-try", the same value as FaTry. Both properties must be edited
				// together to stay in step.
				return "fa-try";
			}
		}

		public static string FaTv
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Alias: returns "fa-television", the same value as FaTelevision, not "fa-tv". A
				// string comparison against FaTelevision is true for this value.
				return "fa-television";
			}
		}

		public static string FaTwitch
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-twitch";
			}
		}

		public static string FaTwitter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-twitter";
			}
		}

		public static string FaTwitterSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-twitter-square";
			}
		}

		public static string FaUmbrella
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-umbrella";
			}
		}

		public static string FaUnderline
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-underline";
			}
		}

		public static string FaUndo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-undo";
			}
		}

		public static string FaUniversalAccess
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-universal-access";
			}
		}

		public static string FaUniversity
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-university";
			}
		}

		public static string FaUnlink
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-unlink";
			}
		}

		public static string FaUnlock
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-unlock";
			}
		}

		public static string FaUnlockAlt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-unlock-alt";
			}
		}

		public static string FaUnsorted
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-unsorted";
			}
		}

		public static string FaUpload
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-upload";
			}
		}

		public static string FaUsb
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-usb";
			}
		}

		public static string FaUsd
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-usd";
			}
		}

		public static string FaUser
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-user";
			}
		}

		public static string FaUserCircle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-user-circle";
			}
		}

		public static string FaUserCircleO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-user-circle-o";
			}
		}

		public static string FaUserMd
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-user-md";
			}
		}

		public static string FaUserO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-user-o";
			}
		}

		public static string FaUserPlus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-user-plus";
			}
		}

		public static string FaUserSecret
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-user-secret";
			}
		}

		public static string FaUserTimes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-user-times";
			}
		}

		public static string FaUsers
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-users";
			}
		}

		/// <summary>
		/// FaVcard and FaIdCard return different strings, "fa-vcard" and "fa-id-card". The same
		/// holds for the "-o" variants of each.
		/// </summary>
		public static string FaVcard
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-vcard";
			}
		}

		public static string FaVcardO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-vcard-o";
			}
		}

		public static string FaVenus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-venus";
			}
		}

		public static string FaVenusDouble
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-venus-double";
			}
		}

		public static string FaVenusMars
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-venus-mars";
			}
		}

		public static string FaViacoin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-viacoin";
			}
		}

		public static string FaViadeo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-viadeo";
			}
		}

		public static string FaViadeoSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-viadeo-square";
			}
		}

		public static string FaVideoCamera
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-video-camera";
			}
		}

		public static string FaVimeo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-vimeo";
			}
		}

		public static string FaVimeoSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-vimeo-square";
			}
		}

		public static string FaVine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-vine";
			}
		}

		public static string FaVk
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-vk";
			}
		}

		public static string FaVolumeControlPhone
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-volume-control-phone";
			}
		}

		public static string FaVolumeDown
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-volume-down";
			}
		}

		public static string FaVolumeOff
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-volume-off";
			}
		}

		public static string FaVolumeUp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-volume-up";
			}
		}

		/// <summary>
		/// FaWarning returns "fa-warning" and is its own entry. No other property in this class
		/// returns that string.
		/// </summary>
		public static string FaWarning
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-warning";
			}
		}

		/// <summary>
		/// This is the main entry for "fa-wechat". FaWeixin returns the same text.
		/// </summary>
		public static string FaWechat
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-wechat";
			}
		}

		public static string FaWeibo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-weibo";
			}
		}

		public static string FaWeixin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Alias: returns "fa-wechat", the same value as FaWechat, not "fa-weixin".
				return "fa-wechat";
			}
		}

		public static string FaWhatsapp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-whatsapp";
			}
		}

		public static string FaWheelchair
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-wheelchair";
			}
		}

		public static string FaWheelchairAlt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-wheelchair-alt";
			}
		}

		public static string FaWifi
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-wifi";
			}
		}

		public static string FaWikipediaW
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-wikipedia-w";
			}
		}

		public static string FaWindowClose
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-window-close";
			}
		}

		/// <summary>
		/// The property name stands as written. The value it returns is "fa-window-close-o", paired
		/// with FaWindowClose's "fa-window-close".
		/// </summary>
		public static string FaWindwoCloseO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-window-close-o";
			}
		}

		public static string FaWindowMaximize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-window-maximize";
			}
		}

		public static string FaWindowMinimize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-window-minimize";
			}
		}

		public static string FaWindowRestore
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-window-restore";
			}
		}

		public static string FaWindows
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-windows";
			}
		}

		public static string FaWon
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Alias: returns "fa-krw", the same value as FaKrw, not "fa-won".
				return "fa-krw";
			}
		}

		public static string FaWordpress
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-wordpress";
			}
		}

		public static string FaWpbeginner
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-wpbeginner";
			}
		}

		public static string FaWpexplorer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-wpexplorer";
			}
		}

		public static string FaWpforms
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-wpforms";
			}
		}

		public static string FaWrench
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-wrench";
			}
		}

		public static string FaXing
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-xing";
			}
		}

		public static string FaXingSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-xing-square";
			}
		}

		/// <summary>
		/// This is the main entry for "fa-y-combinator". FaYc returns the same text.
		/// </summary>
		public static string FaYCombinator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-y-combinator";
			}
		}

		public static string FaYCombinatorSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Alias: returns "fa-yc-square", the same value as FaYcSquare. Its text does not
				// follow the property name in the way FaYCombinator's does.
				return "fa-yc-square";
			}
		}

		public static string FaYahoo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-yahoo";
			}
		}

		public static string FaYc
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Alias: returns "fa-y-combinator", the same value as FaYCombinator, not "fa-yc".
				return "fa-y-combinator";
			}
		}

		/// <summary>
		/// This is the main entry for "fa-yc-square". FaYCombinatorSquare returns the same text.
		/// </summary>
		public static string FaYcSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-yc-square";
			}
		}

		public static string FaYelp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-yelp";
			}
		}

		public static string FaYen
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Alias: returns "fa-jpy", the same value as FaJpy, not "fa-yen".
				return "fa-jpy";
			}
		}

		public static string FaYoast
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-yoast";
			}
		}

		public static string FaYoutube
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-youtube";
			}
		}

		public static string FaYoutubePlay
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-youtube-play";
			}
		}

		public static string FaYoutubeSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-youtube-square";
			}
		}

		/// <summary>
		/// The constructor is empty and public. All catalogue members are static, so an instance
		/// adds no state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FontAwesome()
		{
		}
	}
}
