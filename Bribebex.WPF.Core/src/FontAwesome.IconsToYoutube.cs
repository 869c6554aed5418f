/*
 * Supplies fixed icon-name strings for an icon font as static, get-only properties of FontAwesome,
 * each getter returning one string literal and nothing else. The properties hold no fields and
 * share no state, so they can be read in any order and need no instance of the class. A value is
 * usually the property name split at each capital letter, lower-cased and joined with hyphens.
 * Several properties return the same literal as another property, and a few return text that is
 * not built from their own name. The using directive brings in MethodImplAttribute, which every
 * getter here and the constructor carry with NoInlining.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.WPF.Core
{
	/// <summary>
	/// Static catalogue of icon-name strings for the icon font. Every entry is a get-only static
	/// property that returns a fixed string literal. Most values follow the property name:
	/// FaIcons returns "fa-icons". Alias properties return their main entry's text, so
	/// code comparing icon strings treats an alias and its main entry as equal. Any new entry
	/// should keep the "fa-" prefix and the lower-case, hyphen-separated form that the other values
	/// use.
	/// </summary>
	public partial class FontAwesome
	{
		/// <summary>
		/// Worked example of the name-to-text rule: FaIcons splits at its capitals into Fa and
		/// Icons, which are lower-cased and joined by a hyphen to give fa-icons.
		/// </summary>
		public static string FaIcons
		{
			// NoInlining stops the JIT from copying this getter's body into its callers, so each
			// read is a real method call. Removing the attribute would not change the returned
			// value, only how the call is compiled.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// C# string literals are interned, so every read returns the same string instance.
				// Another getter that returns an identical literal gives that same instance, so
				// reference comparison and ordinal comparison both match.
				return "fa-icons";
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

		public static string FaInvision
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-invision";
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

		public static string FaMattonbank
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-mattonbank";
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

		/// <summary>
		/// Page and Lines are two capitalised words, so the value has one hyphen after the prefix:
		/// fa-page-lines.
		/// </summary>
		public static string FaPageLines
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-page-lines";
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

		public static string FaQq
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-qq";
			}
		}

		/// <summary>
		/// FaScreenMinus and FaScreenPlus differ only in their last segment. Matching on a prefix
		/// such as fa-screen cannot tell them apart; only a comparison of the whole string can.
		/// </summary>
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

		public static string FaSignalWaves
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-signal-waves";
			}
		}

		/// <summary>
		/// Slideshare has no inner capital, so the value is one segment, fa-slideshare, with no
		/// hyphen inside it. FaSoundcloud and FaStumbleupon follow the same pattern.
		/// </summary>
		public static string FaSlideshare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-slideshare";
			}
		}

		/// <summary>
		/// The trailing Square becomes its own segment, giving fa-snapchat-square. The same suffix
		/// rule produces the other -square values in this file.
		/// </summary>
		public static string FaSnapchatSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-snapchat-square";
			}
		}

		/// <summary>
		/// Worked example with a one-letter word: Soccer, Ball and O become three segments, giving
		/// fa-soccer-ball-o.
		/// </summary>
		public static string FaSoccerBallO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-soccer-ball-o";
			}
		}

		/// <summary>
		/// fa-sort is a prefix of every fa-sort-… value that follows, so a StartsWith test on this
		/// text also matches FaSortAsc, FaSortDown and the rest. Compare whole strings to tell
		/// these entries apart.
		/// </summary>
		public static string FaSort
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-sort";
			}
		}

		/// <summary>
		/// The alpha, amount and numeric sort entries each come as an asc and desc pair. The two
		/// values in a pair differ only in their final segment.
		/// </summary>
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

		/// <summary>
		/// FaSortDown, FaSortUp, FaSortAsc and FaSortDesc return four distinct strings. No property
		/// here returns another one's text, so an equality check between any two of them is false.
		/// </summary>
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

		/// <summary>
		/// The trailing O in the name becomes a separate -o segment, giving fa-square-o. The same
		/// rule produces FaStarO, FaTrashO and the other names that end in O.
		/// </summary>
		public static string FaSquareO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-square-o";
			}
		}

		/// <summary>
		/// FaStackExchange and FaStackOverflow share the fa-stack- prefix and differ only after it.
		/// </summary>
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

		/// <summary>
		/// The star entries return six different strings: fa-star, fa-star-half,
		/// fa-star-half-empty, fa-star-half-full, fa-star-half-o and fa-star-o. None of these
		/// properties returns another one's text.
		/// </summary>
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

		public static string FaStarHalfEmpty
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-star-half-empty";
			}
		}

		/// <summary>
		/// fa-star-half-full and fa-star-half-empty are separate literals. Changing either one
		/// leaves the other as it is.
		/// </summary>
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

		/// <summary>
		/// fa-stumbleupon, returned by the property above, is a prefix of this value, so prefix
		/// matching on it hits both.
		/// </summary>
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

		/// <summary>
		/// FaSubscript and FaSuperscript are single-segment names, so neither value has a hyphen
		/// after the prefix.
		/// </summary>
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

		/// <summary>
		/// fa-table, returned by the property above, is a prefix of fa-tablet with no hyphen
		/// between them, so StartsWith or Contains on fa-table matches both.
		/// </summary>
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

		/// <summary>
		/// fa-tag is a prefix of fa-tags, so a Contains test on fa-tag also finds this value.
		/// </summary>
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
		/// Main entry for fa-television. FaTv returns the same literal, so changing the text here
		/// alone would make the two properties differ.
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

		/// <summary>
		/// fa-th is a prefix of fa-th-large and fa-th-list, and also of every thermometer and thumb
		/// value below. Prefix matching on it therefore reaches far beyond the three grid entries.
		/// </summary>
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

		/// <summary>
		/// Worked example: Thermometer, Three and Quarters each start with a capital, so each
		/// becomes its own segment, giving fa-thermometer-three-quarters.
		/// </summary>
		public static string FaThermometerThreeQuarters
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-thermometer-three-quarters";
			}
		}

		/// <summary>
		/// Thumb is singular here, unlike the plural thumbs in the four entries that follow. A
		/// prefix test on fa-thumbs therefore does not catch fa-thumb-tack.
		/// </summary>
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

		/// <summary>
		/// The O sits in the middle of the name, so the value puts -o- between thumbs and down:
		/// fa-thumbs-o-down, not fa-thumbs-down-o.
		/// </summary>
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

		/// <summary>
		/// fa-times is a prefix of fa-times-circle and fa-times-circle-o.
		/// </summary>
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
		/// The toggle group has six distinct values: down, left, off, on, right and up. None of
		/// them is returned by another property.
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

		/// <summary>
		/// Returns fa-tram, which is not formed from every word of the property name. String
		/// comparisons against this property must use fa-tram, and no other property here returns
		/// that text.
		/// </summary>
		public static string FaTramsubway
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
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
		/// fa-try is returned by both FaTry and FaTurkishLira. Being the same interned literal, the
		/// two compare equal by value and by reference.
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

		/// <summary>
		/// Alias of FaTry. Applying the hyphen rule to this name would give fa-turkish-lira, which
		/// no property here returns; the actual value is fa-try.
		/// </summary>
		public static string FaTurkishLira
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-try";
			}
		}

		/// <summary>
		/// Returns fa-television, the same text as FaTelevision, and not fa-tv. A string derived
		/// from the name FaTv would not match it.
		/// </summary>
		public static string FaTv
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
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

		/// <summary>
		/// fa-unlock, returned by the property above, is a prefix of fa-unlock-alt.
		/// </summary>
		public static string FaUnlockAlt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-unlock-alt";
			}
		}

		/// <summary>
		/// fa-unsorted is its own literal and shares no value with FaSort, so an equality check
		/// between them is false.
		/// </summary>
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

		/// <summary>
		/// fa-user is a prefix of fa-users and of the user-circle, user-md, user-o, user-plus,
		/// user-secret and user-times values. Only a comparison of the whole string separates these
		/// entries.
		/// </summary>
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

		/// <summary>
		/// fa-venus is a prefix of this value and of fa-venus-mars.
		/// </summary>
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

		/// <summary>
		/// Worked example with three words: Volume, Control and Phone give fa-volume-control-phone.
		/// </summary>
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

		public static string FaWarning
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-warning";
			}
		}

		/// <summary>
		/// FaWeixin returns this same literal. Edit the two properties together if they must stay
		/// equal.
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

		/// <summary>
		/// Returns fa-wechat, the same literal as FaWechat, so either property yields that string.
		/// </summary>
		public static string FaWeixin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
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

		/// <summary>
		/// The trailing single capital W becomes its own segment, giving fa-wikipedia-w.
		/// </summary>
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
		/// Its value is the -o form of FaWindowClose's text: fa-window-close-o.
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

		/// <summary>
		/// fa-windows begins with fa-window, so a StartsWith test on fa-window matches it as well
		/// as the five fa-window-… values above.
		/// </summary>
		public static string FaWindows
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-windows";
			}
		}

		/// <summary>
		/// Returns fa-krw, text that is not formed from the property name. String matching must use
		/// fa-krw.
		/// </summary>
		public static string FaWon
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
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

		/// <summary>
		/// fa-xing, returned by the property above, is a prefix of fa-xing-square.
		/// </summary>
		public static string FaXingSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-xing-square";
			}
		}

		/// <summary>
		/// The single letter Y becomes its own segment: fa-y-combinator. FaYc returns the same
		/// literal.
		/// </summary>
		public static string FaYCombinator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-y-combinator";
			}
		}

		/// <summary>
		/// Returns fa-yc-square, the same text as FaYcSquare, and not fa-y-combinator-square. Its
		/// value therefore does not share the fa-y-combinator prefix with FaYCombinator.
		/// </summary>
		public static string FaYCombinatorSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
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

		/// <summary>
		/// Alias returning fa-y-combinator, the same literal as FaYCombinator.
		/// </summary>
		public static string FaYc
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "fa-y-combinator";
			}
		}

		/// <summary>
		/// Here the name and the value agree. FaYCombinatorSquare is the property that returns this
		/// same text.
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

		/// <summary>
		/// Returns fa-jpy, which is not derived from the property name. Compare against that text,
		/// not against a name-derived form.
		/// </summary>
		public static string FaYen
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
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

		/// <summary>
		/// fa-youtube is a prefix of both fa-youtube-play and fa-youtube-square.
		/// </summary>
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
		/// Public instance constructor with an empty body, also marked NoInlining. Every property
		/// in this file is static, so reading icon names needs no instance, and creating one sets
		/// nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FontAwesome()
		{
		}
	}
}
