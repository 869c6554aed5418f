namespace Bribebex.WPF.Core
{
    public partial class FontAwesome
    {

        /// <summary>icon: building | Building </summary>
        public static string FaBuilding => char.ConvertFromUtf32(0XF1AD);
        /// <summary>icon: building-o | Building (alt) </summary>
        public static string FaBuildingO => char.ConvertFromUtf32(0XF0F7);
        /// <summary>icon: bullhorn | Bullhorn </summary>
        public static string FaBullhorn => char.ConvertFromUtf32(0XF0A1);
        /// <summary>icon: bullseye | Bullseye </summary>
        public static string FaBullseye => char.ConvertFromUtf32(0XF140);
        /// <summary>icon: bus | Bus </summary>
        public static string FaBus => char.ConvertFromUtf32(0XF207);
        /// <summary>icon: buysellads | BuySellAds </summary>
        public static string FaBuysellads => char.ConvertFromUtf32(0XF20D);
        /// <summary>icon: cab | Cab, Taxi </summary>
        public static string FaCab => char.ConvertFromUtf32(0XF1BA);
        /// <summary>icon: calculator | Calculator </summary>
        public static string FaCalculator => char.ConvertFromUtf32(0XF1EC);
        /// <summary>icon: calendar | Calendar </summary>
        public static string FaCalendar => char.ConvertFromUtf32(0XF073);
        /// <summary>icon: calendar-check-o | Calendar (alt-check) </summary>
        public static string FaCalendarCheckO => char.ConvertFromUtf32(0XF274);
        /// <summary>icon: calendar-minus-o | Calendar (alt-minus) </summary>
        public static string FaCalendarMinusO => char.ConvertFromUtf32(0XF272);
        /// <summary>icon: calendar-o | Calendar (alt) </summary>
        public static string FaCalendarO => char.ConvertFromUtf32(0XF133);
        /// <summary>icon: calendar-plus-o | Calendar (alt-plus) </summary>
        public static string FaCalendarPlusO => char.ConvertFromUtf32(0XF271);
        /// <summary>icon: calendar-times-o | Calendar (alt-times) </summary>
        public static string FaCalendarTimesO => char.ConvertFromUtf32(0XF273);
        /// <summary>icon: camera | Camera </summary>
        public static string FaCamera => char.ConvertFromUtf32(0XF030);
        /// <summary>icon: camera-retro | Camera Retro </summary>
        public static string FaCameraRetro => char.ConvertFromUtf32(0XF083);
        /// <summary>icon: car | Car </summary>
        public static string FaCar => char.ConvertFromUtf32(0XF1B9);
        /// <summary>icon: caret-down | Caret Down </summary>
        public static string FaCaretDown => char.ConvertFromUtf32(0XF0D7);
        /// <summary>icon: caret-left | Caret Left </summary>
        public static string FaCaretLeft => char.ConvertFromUtf32(0XF0D9);
        /// <summary>icon: caret-right | Caret Right </summary>
        public static string FaCaretRight => char.ConvertFromUtf32(0XF0DA);
        /// <summary>icon: caret-square-o-down | Caret Square (o-down) </summary>
        public static string FaCaretSquareODwon => char.ConvertFromUtf32(0XF150);
        /// <summary>icon: caret-square-o-left | Caret Square (o-left) </summary>
        public static string FaCaretSquareOLeft => char.ConvertFromUtf32(0XF191);
        /// <summary>icon: caret-square-o-right | Caret Square (o-right) </summary>
        public static string FaCaretSquareORight => char.ConvertFromUtf32(0XF152);
        /// <summary>icon: caret-square-o-up | Caret Square (o-up) </summary>
        public static string FaCaretSquareOUp => char.ConvertFromUtf32(0XF151);
        /// <summary>icon: caret-up | Caret Up </summary>
        public static string FaCaretUp => char.ConvertFromUtf32(0XF0D8);
        /// <summary>icon: cart-arrow-down | Shopping Cart (alt-arrow-down) </summary>
        public static string FaCartArrowDown => char.ConvertFromUtf32(0XF218);
        /// <summary>icon: cart-plus | Shopping Cart (alt-plus) </summary>
        public static string FaCartPlus => char.ConvertFromUtf32(0XF217);
        /// <summary>icon: cc | CC (alt) </summary>
        public static string FaCc => char.ConvertFromUtf32(0XF20A);
        /// <summary>icon: cc-amex | American Express Credit Card </summary>
        public static string FaCcAmex => char.ConvertFromUtf32(0XF1F3);
        /// <summary>icon: cc-diners-club | Diners Club Credit Card </summary>
        public static string FaCcDinersClub => char.ConvertFromUtf32(0XF24C);
        /// <summary>icon: cc-discover | Discover Credit Card </summary>
        public static string FaCcDiscover => char.ConvertFromUtf32(0XF1F2);
        /// <summary>icon: cc-jcb | Japan Credit Bureau (JCB) Credit Card </summary>
        public static string FaCcJcb => char.ConvertFromUtf32(0XF24B);
        /// <summary>icon: cc-mastercard | MasterCard Credit Card </summary>
        public static string FaCcMastercard => char.ConvertFromUtf32(0XF1F1);
        /// <summary>icon: cc-paypal | PayPal Credit Card </summary>
        public static string FaCcPaypal => char.ConvertFromUtf32(0XF1F4);
        /// <summary>icon: cc-stripe | Stripe Credit Card </summary>
        public static string FaCcStripe => char.ConvertFromUtf32(0XF1F5);
        /// <summary>icon: cc-visa | Visa Credit Card </summary>
        public static string FaCcVisa => char.ConvertFromUtf32(0XF1F0);
        /// <summary>icon: certificate | Certificate </summary>
        public static string FaCertificate => char.ConvertFromUtf32(0XF0A3);
        /// <summary>icon: chain | Chain (Link) </summary>
        public static string FaChain => char.ConvertFromUtf32(0XF0C1);
        /// <summary>icon: chain-broken | Chain Broken (Unlink) </summary>
        public static string FaChainBroken => char.ConvertFromUtf32(0XF127);
        /// <summary>icon: check | Check </summary>
        public static string FaCheck => char.ConvertFromUtf32(0XF00C);
        /// <summary>icon: check-circle | Check Circle </summary>
        public static string FaCheckCircle => char.ConvertFromUtf32(0XF058);
        /// <summary>icon: check-circle-o | Check Circle (alt) </summary>
        public static string FaCheckCircleO => char.ConvertFromUtf32(0XF05D);
        /// <summary>icon: check-square | Check Square </summary>
        public static string FaCheckSquare => char.ConvertFromUtf32(0XF14A);
        /// <summary>icon: check-square-o | Check Square (alt) </summary>
        public static string FaCheckSquareO => char.ConvertFromUtf32(0XF046);
        /// <summary>icon: chevron-circle-down | Chevron Circle Down </summary>
        public static string FaChevronCircleDown => char.ConvertFromUtf32(0XF13A);
        /// <summary>icon: chevron-circle-left | Chevron Circle Left </summary>
        public static string FaChevronCircleLeft => char.ConvertFromUtf32(0XF137);
        /// <summary>icon: chevron-circle-right | Chevron Circle Right </summary>
        public static string FaChevronCircleRight => char.ConvertFromUtf32(0XF138);
        /// <summary>icon: chevron-circle-up | Chevron Circle Up </summary>
        public static string FaChevronCircleUp => char.ConvertFromUtf32(0XF139);
        /// <summary>icon: chevron-down | Chevron Down </summary>
        public static string FaChevronDown => char.ConvertFromUtf32(0XF078);
        /// <summary>icon: chevron-left | Chevron Left </summary>
        public static string FaChevronLeft => char.ConvertFromUtf32(0XF053);
        /// <summary>icon: chevron-right | Chevron Right </summary>
        public static string FaChevronRight => char.ConvertFromUtf32(0XF054);
        /// <summary>icon: chevron-up | Chevron Up </summary>
        public static string FaChevronUp => char.ConvertFromUtf32(0XF077);
        /// <summary>icon: child | Child </summary>
        public static string FaChild => char.ConvertFromUtf32(0XF1AE);
        /// <summary>icon: chrome | Chrome </summary>
        public static string FaChrome => char.ConvertFromUtf32(0XF268);
        /// <summary>icon: circle | Circle </summary>
        public static string FaCircle => char.ConvertFromUtf32(0XF111);
        /// <summary>icon: circle-o | Circle (alt) </summary>
        public static string FaCircleO => char.ConvertFromUtf32(0XF10C);
        /// <summary>icon: circle-o-notch | Circle (o-notch) </summary>
        public static string FaCircleONotch => char.ConvertFromUtf32(0XF1CE);
        /// <summary>icon: circle-thin | Circle (thin) </summary>
        public static string FaCircleThin => char.ConvertFromUtf32(0XF1DB);
        /// <summary>icon: clipboard | Clipboard </summary>
        public static string FaClipboard => char.ConvertFromUtf32(0XF0EA);
        /// <summary>icon: clock-o | Clock (alt) </summary>
        public static string FaClockO => char.ConvertFromUtf32(0XF017);
        /// <summary>icon: clone | Clone </summary>
        public static string FaClone => char.ConvertFromUtf32(0XF24D);
        /// <summary>icon: close | Close (alias) </summary>
        public static string FaClose => char.ConvertFromUtf32(0XF00D);
        /// <summary>icon: cloud | Cloud </summary>
        public static string FaCloud => char.ConvertFromUtf32(0XF0C2);
        /// <summary>icon: cloud-download | Cloud Download </summary>
        public static string FaCloudDownload => char.ConvertFromUtf32(0XF0ED);
        /// <summary>icon: cloud-upload | Cloud Upload </summary>
        public static string FaCloudUpload => char.ConvertFromUtf32(0XF0EE);
        /// <summary>icon: cny | Chinese Yuan </summary>
        public static string FaCny => char.ConvertFromUtf32(0XF157);
        /// <summary>icon: code | Code </summary>
        public static string FaCode => char.ConvertFromUtf32(0XF121);
        /// <summary>icon: code-fork | Code Fork </summary>
        public static string FaCodeFork => char.ConvertFromUtf32(0XF126);
        /// <summary>icon: codepen | Codepen </summary>
        public static string FaCodepen => char.ConvertFromUtf32(0XF1CB);
        /// <summary>icon: codiepie | Codie Pie </summary>
        public static string FaCodiepie => char.ConvertFromUtf32(0XF284);
        /// <summary>icon: coffee | Coffee </summary>
        public static string FaCoffee => char.ConvertFromUtf32(0XF0F4);
        /// <summary>icon: cog | Cog </summary>
        public static string FaCog => char.ConvertFromUtf32(0XF013);
        /// <summary>icon: cogs | Cogs </summary>
        public static string FaCogs => char.ConvertFromUtf32(0XF085);
        /// <summary>icon: columns | Columns </summary>
        public static string FaColumns => char.ConvertFromUtf32(0XF0DB);
        /// <summary>icon: comment | Comment </summary>
        public static string FaComment => char.ConvertFromUtf32(0XF075);
        /// <summary>icon: comment-o | Comment (alt) </summary>
        public static string FaCommentO => char.ConvertFromUtf32(0XF0E5);
        /// <summary>icon: commenting | Commenting </summary>
        public static string FaCommenting => char.ConvertFromUtf32(0XF27A);
        /// <summary>icon: commenting-o | Commenting (alt) </summary>
        public static string FaCommentingO => char.ConvertFromUtf32(0XF27B);
        /// <summary>icon: comments | Comments </summary>
        public static string FaComments => char.ConvertFromUtf32(0XF086);
        /// <summary>icon: comments-o | Comments (alt) </summary>
        public static string FaCommentsO => char.ConvertFromUtf32(0XF0E6);
        /// <summary>icon: compass | Compass </summary>
        public static string FaCompass => char.ConvertFromUtf32(0XF14E);
        /// <summary>icon: compress | Compress </summary>
        public static string FaCompress => char.ConvertFromUtf32(0XF066);
        /// <summary>icon: connectdevelop | Connect Develop </summary>
        public static string FaConnectdevelop => char.ConvertFromUtf32(0XF20E);
        /// <summary>icon: contao | Contao </summary>
        public static string FaContao => char.ConvertFromUtf32(0XF26D);
        /// <summary>icon: copy | Copy (alias) </summary>
        public static string FaCopy => char.ConvertFromUtf32(0XF0C5);
        /// <summary>icon: copyright | Copyright </summary>
        public static string FaCopyright => char.ConvertFromUtf32(0XF1F9);
        /// <summary>icon: creative-commons | Creative Commons </summary>
        public static string FaCreativeCommons => char.ConvertFromUtf32(0XF25E);
        /// <summary>icon: credit-card | Credit Card </summary>
        public static string FaCreditCard => char.ConvertFromUtf32(0XF09D);
        /// <summary>icon: credit-card-alt | Credit Card (alt) </summary>
        public static string FaCreditCardAlt => char.ConvertFromUtf32(0XF283);
        /// <summary>icon: crop | Crop </summary>
        public static string FaCrop => char.ConvertFromUtf32(0XF125);
        /// <summary>icon: crosshairs | Crosshairs </summary>
        public static string FaCrosshairs => char.ConvertFromUtf32(0XF05B);
        /// <summary>icon: css3 | CSS3 </summary>
        public static string FaCss3 => char.ConvertFromUtf32(0XF13C);
        /// <summary>icon: cube | Cube </summary>
        public static string FaCube => char.ConvertFromUtf32(0XF1B2);
        /// <summary>icon: cubes | Cubes </summary>
        public static string FaCubes => char.ConvertFromUtf32(0XF1B3);
        /// <summary>icon: cut | Cut (alias) </summary>
        public static string FaCut => char.ConvertFromUtf32(0XF0C4);
        /// <summary>icon: cutlery | Cutlery </summary>
        public static string FaCutlery => char.ConvertFromUtf32(0XF0F5);
        /// <summary>icon: dashboard | Dashboard (alias) </summary>
        public static string FaDashboard => char.ConvertFromUtf32(0XF0E4);
        /// <summary>icon: dashcube | DashCube </summary>
        public static string FaDashcube => char.ConvertFromUtf32(0XF210);
        /// <summary>icon: database | Database </summary>
        public static string FaDatabase => char.ConvertFromUtf32(0XF1C0);
        /// <summary>icon: deaf | Deaf </summary>
        public static string FaDeaf => char.ConvertFromUtf32(0XF2A4);
     
    }
}
