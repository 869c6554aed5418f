/*
 * Holds the program's shared fixed values in one static class: dictionary codes compared against
 * back-office data, slash-separated settings keys, message topic names, view-model names, relative
 * file paths with String.Format placeholders, back-office function numbers and function group
 * numbers. Most members are const and need no set-up. The menu, tool and trade identifiers
 * declared as plain static strings are the exception: they stay null until XCConstantInit copies
 * them from LicenseServiceEx.CurrentLicense, so that method has to run, with a licence in place,
 * before anything reads them. Several constants are defined as other constants (LOCAL,
 * TOOL_CHIGU_ALL, TOOL_WEITUO, SETTING_DEFAULT_MENU_TRADCATION), so changing the source value
 * changes them too. Some character-set strings near the end must also stay in step with the DICT_*
 * char codes they are built from.
 */
using HSCloud.Ptrade.Component.LicenseEx;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Shared table of fixed values. The const members are compiled into every assembly that reads
    /// them, so changing one means rebuilding those assemblies as well. The static string fields
    /// are read at run time and are filled from the licence by XCConstantInit.
    /// </summary>
    public static partial class Constant
	{
		/// <summary>
		/// Copies menu and tool identifiers from the current licence into the static fields below.
		/// It must run before any code reads those fields, because until then they hold null. It
		/// reads LicenseServiceEx.CurrentLicense once per field, so a licence swapped in halfway
		/// through would leave a mix of old and new values. Calling it again simply overwrites
		/// every field with the current licence's values.
		/// </summary>
		public static void XCConstantInit()
		{
			// MENU_PATH is the only path-like field in this class that comes from the licence.
			// Every other path is a compile-time constant.
			Constant.MENU_PATH = LicenseServiceEx.CurrentLicense.PBOXFASTMenu;
			// The licence member is read again for every assignment rather than held in a local.
			// If it were null, the first dereference would throw a NullReferenceException and
			// every field after that point would keep its old value, which is null on a first
			// call.
			Constant.MENU_QUOTE = LicenseServiceEx.CurrentLicense.PBOXFASTquote;
			Constant.MENU_TRADE = LicenseServiceEx.CurrentLicense.PBOXFASTtrade;
			Constant.MENU_INSTRUMENT = LicenseServiceEx.CurrentLicense.PBOXFASTtool;
			Constant.PC_SECU_TRADE = LicenseServiceEx.CurrentLicense.PBOXFASTstocktrade;
			Constant.PC_MARGIN_TRADE = LicenseServiceEx.CurrentLicense.PBOXFASTmargintrade;
			Constant.PC_FUTU_TRADE = LicenseServiceEx.CurrentLicense.PBOXFASTfuturestrade;
			Constant.PC_OPTION_TRADE = LicenseServiceEx.CurrentLicense.PBOXFASToptiontrade;
			// PC_SECU_TRADE_VOTE carries the PC_ prefix like the four trade identifiers above it,
			// but it reads PBOXFASTvote. Field names and licence member names do not follow one
			// naming rule, so each pair has to be copied exactly as it stands.
			Constant.PC_SECU_TRADE_VOTE = LicenseServiceEx.CurrentLicense.PBOXFASTvote;
			// TOOL_ETF_TREND reads PBOXFASTetfbreaktrade, while TOOL_ETF_AUTO_ARBITRAGE further
			// down reads PBOXFASTetftrend. When adding or moving a line, choose the licence member
			// by what it holds, not by the nearest-looking name.
			Constant.TOOL_ETF_TREND = LicenseServiceEx.CurrentLicense.PBOXFASTetfbreaktrade;
			Constant.TOOL_STRATEGY_MONITOR = LicenseServiceEx.CurrentLicense.PBOXFASTstrategymonitor;
			Constant.TOOL_GRID_TRADE_PLUS = LicenseServiceEx.CurrentLicense.PBOXFASTgridtrade;
			Constant.TOOL_BASKET_TRADE = LicenseServiceEx.CurrentLicense.PBOXFASTbaskettrade;
			Constant.TOOL_BASKET_AUTO_IMPORT = LicenseServiceEx.CurrentLicense.PBOXFASTbasketfileimport;
			Constant.TOOL_GRAB_TRADE = LicenseServiceEx.CurrentLicense.PBOXFASTgrabtrade;
			Constant.TOOL_CONVERTIBLE_ARBITRAGE = LicenseServiceEx.CurrentLicense.PBOXFASTconvertiblebondmanualarbitrage;
			// TOOL_CHASE_LIMIT_UP_TWO and TOOL_SWERVE_TRADE also read licence members whose names
			// do not resemble the field names. Swapping two right-hand sides compiles without
			// error, because every source is a string, and the mistake only shows at run time.
			Constant.TOOL_CHASE_LIMIT_UP_TWO = LicenseServiceEx.CurrentLicense.PBOXFASTputintothelimitmonitor;
			Constant.TOOL_SWERVE_TRADE = LicenseServiceEx.CurrentLicense.PBOXFASTdominant;
			Constant.TOOL_MUL_ACCOUNT = LicenseServiceEx.CurrentLicense.PBOXFASTmultiaccounttrading;
			Constant.TOOL_CONVERTIBLE_AUTO_ARBITRAGE = LicenseServiceEx.CurrentLicense.PBOXFASTconvertiblebondautoarbitrage;
			// The two HANDICP tools read PBOXFASTdiskarbitrage and PBOXFASTdisksweeping. As with
			// the other pairs, the compiler cannot catch crossed sources, since every member
			// involved is a string.
			Constant.TOOL_HANDICP_SPREAD_TRADE = LicenseServiceEx.CurrentLicense.PBOXFASTdiskarbitrage;
			Constant.TOOL_HANDICP_SWEEP = LicenseServiceEx.CurrentLicense.PBOXFASTdisksweeping;
			Constant.TOOL_BURY_BUY_ENTRUST = LicenseServiceEx.CurrentLicense.PBOXFASTburialpurchase;
			Constant.TOOL_TIME_MOMENTUM_TRADE = LicenseServiceEx.CurrentLicense.PBOXFASTtimingtrade;
			Constant.TOOL_QUICK_ENTRUST = LicenseServiceEx.CurrentLicense.PBOXFASTfasttradecutting;
			Constant.TOOL_WEEK_KLINE_MONITOR = LicenseServiceEx.CurrentLicense.PBOXFASTweekkline;
			Constant.TOOL_THIRD_BOARD_PURCHASE = LicenseServiceEx.CurrentLicense.PBOXFASTneeqstarget;
			// The T0 variant of the convertible arbitrage tool reads PBOXFASTatimet0, not a member
			// named after convertible bonds. Keep it apart from TOOL_CONVERTIBLE_AUTO_ARBITRAGE,
			// which reads PBOXFASTconvertiblebondautoarbitrage.
			Constant.TOOL_CONVERTIBLE_AUTO_ARBITRAGE_T0 = LicenseServiceEx.CurrentLicense.PBOXFASTatimet0;
			Constant.TOOL_ETF_AUTO_ARBITRAGE = LicenseServiceEx.CurrentLicense.PBOXFASTetftrend;
			Constant.TOOL_GRID_STRATEGY = LicenseServiceEx.CurrentLicense.PBOXFASTgridquantification;
			// TOOL_MKC_STRATEGY_MONITOR and TOOL_STRATEGY_MONITOR are separate fields filled from
			// different licence members, PBOXFASTkweaselling and PBOXFASTstrategymonitor.
			Constant.TOOL_MKC_STRATEGY_MONITOR = LicenseServiceEx.CurrentLicense.PBOXFASTkweaselling;
			Constant.TOOL_BASKET_SIMPLE = LicenseServiceEx.CurrentLicense.PBOXFASTsimplebasket;
			Constant.TOOL_ALGO_BAR = LicenseServiceEx.CurrentLicense.PBOXFASTalgorithmbar;
			Constant.TOOL_GRAB_LIMIT_UP = LicenseServiceEx.CurrentLicense.PBOXFASTsnatchingsurface;
			Constant.TOOL_FAST_ENTRUST_TRADE = LicenseServiceEx.CurrentLicense.PBOXFASTfastorder;
			Constant.TOOL_PYTHON_STRATEGY = LicenseServiceEx.CurrentLicense.PBOXFASTpythonstrategy;
			Constant.TOOL_FILE_AUTO_IMPORT = LicenseServiceEx.CurrentLicense.PBOXFASTfileimport;
			Constant.TOOL_MULTI_ENTRUST = LicenseServiceEx.CurrentLicense.PBOXFASTmultiaccountstockholding;
			// A new licence-driven identifier needs three things: a static string field in the
			// class, an assignment in this method, and a matching member on the licence type. A
			// field with no assignment here keeps whatever value it already had.
			Constant.TOOL_MULIT_STRATEGY_TRADE = LicenseServiceEx.CurrentLicense.PBOXFASTmultipoolstrategy;
			// The quantization menu takes its value from QTOpMenu, while its neighbours read
			// PBOXFAST-prefixed licence members.
			Constant.MENU_QUANTIZATION = LicenseServiceEx.CurrentLicense.QTOpMenu;
			Constant.MENU_ALPHA_MIND = LicenseServiceEx.CurrentLicense.PBOXFASTalpha;
			Constant.MENU_SRTATEGY_MALL = LicenseServiceEx.CurrentLicense.PBOXFASTstrategymarket;
			Constant.MENU_AIROBOT = LicenseServiceEx.CurrentLicense.PBOXFASTai;
			// The research, backtest, trade and RSI quantization menus are filled here.
			// MENU_QUANTIZATION_HELP is declared beside them but has no assignment in this method.
			Constant.MENU_QUANTIZATION_RESEARCH = LicenseServiceEx.CurrentLicense.PBOXFASTstrategyresearch;
			Constant.MENU_QUANTIZATION_BACKTEST = LicenseServiceEx.CurrentLicense.PBOXFASTbacktest;
			Constant.MENU_QUANTIZATION_TRADE = LicenseServiceEx.CurrentLicense.PBOXFASTtransaction;
			Constant.MENU_QUANTIZATION_RSI = LicenseServiceEx.CurrentLicense.PBOXFASTtrustedstrategy;
			// The last four assignments read THSAPI-prefixed licence members rather than PBOXFAST
			// ones.
			Constant.MENU_QUOTE_MONITOR = LicenseServiceEx.CurrentLicense.THSAPIstockfutureanalysis;
			// MENU_SPECIAL_TOOL and the two SPECIAL_TOOL_* identifiers come last. Nothing later in
			// the method reads them, so their position only matters if an earlier read throws and
			// stops the method part-way.
			Constant.MENU_SPECIAL_TOOL = LicenseServiceEx.CurrentLicense.THSAPIspecialtool;
			Constant.SPECIAL_TOOL_QUOTA_DISTRIBUTION = LicenseServiceEx.CurrentLicense.THSAPIquotaallocationtool;
			Constant.SPECIAL_TOOL_BASKET_CHANGE_POSITION = LicenseServiceEx.CurrentLicense.THSAPIchangepositoncompany;
		}
		/// <summary>
		/// Service names for entrust plugins. Other code matches them as plain strings, so renaming
		/// one breaks that match.
		/// </summary>
		public const string PLUGIN_ENTRUST_SERVICE_DAYTRADE = "DayTrade";
		/// <summary>
		/// These five values are the only link between a plugin and its service name. Each new name
		/// must differ from all of them, or two services would become indistinguishable.
		/// </summary>
		public const string PLUGIN_ENTRUST_SERVICE_HANDICAPSPREADTRADE = "HandicapSpreadTrade";
		/// <summary>
		/// This value is "WeekKlineMonitor" with a lower-case l, while PARAM_WEEK_KLINE_MONITOR and
		/// WEEK_KLINE_MONITOR_DEFAULT_TEMPLATE use "WeekKLineMonitor". An ordinal comparison
		/// between these strings fails, so do not use one in place of the other.
		/// </summary>
		public const string PLUGIN_ENTRUST_SERVICE_WEEKKLINEMONITOR = "WeekKlineMonitor";
		public const string PLUGIN_ENTRUST_SERVICE_CONVERTIBLEAUTOARBITRAGET0 = "ConvertibleAutoArbitrageT0";
		public const string PLUGIN_ENTRUST_SERVICE_CHASELIMITUPTWO = "ChaseLimitUpTwo";
		/// <summary>
		/// DICT_FALSE and DICT_ENTRUST_USERDEFINED are both '0'. A switch over chars cannot list
		/// both as case labels, because duplicate case values do not compile.
		/// </summary>
		public const char DICT_TRUE = '1';
		/// <summary>
		/// These flags are chars, and C# rejects == between a char and a string. A flag held as the
		/// string "1" has to be indexed ([0]) or the char turned into a string before it can be
		/// compared.
		/// </summary>
		public const char DICT_FALSE = '0';
		/// <summary>
		/// The entrust direction codes are chars. They match the string forms used by
		/// ENTRUSTBS_TYPE_* only through code elsewhere, not by value.
		/// </summary>
		public const char DICT_ENTRUST_USERDEFINED = '0';
		/// <summary>
		/// Buy '1' and sell '2' are the same characters as DICT_BANK_SECU, DICT_SECU_BANK and
		/// DICT_FUTURES_DIRECTION_1 and _2. A bare '1' only has a meaning next to the field it was
		/// read from.
		/// </summary>
		public const char DICT_ENTRUST_BUY = '1';
		public const char DICT_ENTRUST_SELL = '2';
		/// <summary>
		/// Exchange type codes are strings, not chars. SH_EXCHANGE_TYPE and SZ_EXCHANGE_TYPE
		/// further down carry the same values "1" and "2", so a change here must be made there too.
		/// </summary>
		public const string DICT_EXCHANGE_TYPE_1 = "1";
		public const string DICT_EXCHANGE_TYPE_2 = "2";
		/// <summary>
		/// G, S and 9 are one-character strings like "1" and "2", and this class has no char form
		/// of them. Code testing an exchange type should therefore compare strings throughout.
		/// </summary>
		public const string DICT_EXCHANGE_TYPE_G = "G";
		public const string DICT_EXCHANGE_TYPE_S = "S";
		public const string DICT_EXCHANGE_TYPE_9 = "9";
		/// <summary>
		/// Stock type codes are case-sensitive single characters. "u" and "U", or "z" and "Z", are
		/// different codes, so comparisons must be ordinal and must not ignore case.
		/// </summary>
		public const string DICT_STOCK_TYPE_0 = "0";
		/// <summary>
		/// Each stock type is a one-character string, so [0] gives its char form. This is what lets
		/// a per-character set such as DAYTRADE_ALLOW_STOCK_TYPE stand in for a list of these
		/// values.
		/// </summary>
		public const string DICT_STOCK_TYPE_L = "L";
		public const string DICT_STOCK_TYPE_9 = "9";
		public const string DICT_STOCK_TYPE_Y = "Y";
		public const string DICT_STOCK_TYPE_A = "A";
		public const string DICT_STOCK_TYPE_Z = "Z";
		/// <summary>
		/// Lower-case code. Do not normalise its case.
		/// </summary>
		public const string DICT_STOCK_TYPE_u = "u";
		/// <summary>
		/// "T" and "N" are also used as entrust property and other codes elsewhere in this class. A
		/// stock type value has to be read from the stock type field to mean a stock type.
		/// </summary>
		public const string DICT_STOCK_TYPE_T = "T";
		public const string DICT_STOCK_TYPE_N = "N";
		public const string DICT_STOCK_TYPE_e = "e";
		public const string DICT_STOCK_TYPE_g = "g";
		public const string DICT_STOCK_TYPE_f = "f";
		public const string DICT_STOCK_TYPE_c = "c";
		public const string DICT_STOCK_TYPE_p = "p";
		public const string DICT_STOCK_TYPE_q = "q";
		public const string DICT_STOCK_TYPE_3 = "3";
		public const string DICT_STOCK_TYPE_7 = "7";
		public const string DICT_STOCK_TYPE_z = "z";
		/// <summary>
		/// This is the only STBTRANS code in this class. Its letter "B" is also used by
		/// DICT_ASSET_PROP_B and DICT_AGREE_TYPE_B, which are chars rather than strings.
		/// </summary>
		public const string DICT_STBTRANS_TYPE_B = "B";
		/// <summary>
		/// Entrust status codes. DAYTRADE_TRADED_ENTRUST_STATUS, DAYTRADE_FROZEN_ENTRUST_STATUS,
		/// ENABLE_WITHDRAW_ENTRUST_STATUS and NEED_HIGHLIGHT_ENTRUST_STATUS are built from these
		/// characters, so a change here must be reflected in those strings.
		/// </summary>
		public const char DICT_ENTRUST_STATUS_0 = '0';
		/// <summary>
		/// Status '7' appears in five status sets: DAYTRADE_TRADED_ENTRUST_STATUS "4578",
		/// DAYTRADE_FROZEN_ENTRUST_STATUS "012347", ENABLE_WITHDRAW_ENTRUST_STATUS "0127",
		/// NEED_HIGHLIGHT_ENTRUST_STATUS "27" and WITHDRAW_ESTATUS "25967". Changing its meaning
		/// affects all five checks at once.
		/// </summary>
		public const char DICT_ENTRUST_STATUS_1 = '1';
		public const char DICT_ENTRUST_STATUS_2 = '2';
		public const char DICT_ENTRUST_STATUS_3 = '3';
		public const char DICT_ENTRUST_STATUS_4 = '4';
		/// <summary>
		/// Status '5' is in the traded set "4578" and in WITHDRAW_ESTATUS "25967", but not in the
		/// frozen or withdraw-allowed sets. Status '4' is in both the traded set and the frozen
		/// set.
		/// </summary>
		public const char DICT_ENTRUST_STATUS_5 = '5';
		public const char DICT_ENTRUST_STATUS_6 = '6';
		public const char DICT_ENTRUST_STATUS_7 = '7';
		public const char DICT_ENTRUST_STATUS_8 = '8';
		/// <summary>
		/// Among the status strings here, '9' and '6' appear only in WITHDRAW_ESTATUS, '8' only in
		/// the traded set, and '3' only in the frozen set.
		/// </summary>
		public const char DICT_ENTRUST_STATUS_9 = '9';
		/// <summary>
		/// The '+' and '-' statuses are non-digit codes. A numeric parse of the status would fail
		/// on them.
		/// </summary>
		public const char DICT_ENTRUST_STATUS_PLUS = '+';
		/// <summary>
		/// None of '+', '-' or 'C' occurs in any status string in this class. A membership test
		/// against those strings is therefore false for these three statuses, and they fall outside
		/// every day-trade category.
		/// </summary>
		public const char DICT_ENTRUST_STATUS_MINUS = '-';
		public const char DICT_ENTRUST_STATUS_C = 'C';
		/// <summary>
		/// The entrust type codes '0', '6' and '9' are the characters that make up
		/// DAYTRADE_ALLOW_ENTRUST_TYPE.
		/// </summary>
		public const char DICT_ENTRUST_TYPE_0 = '0';
		/// <summary>
		/// Types '2' and '7' are not in DAYTRADE_ALLOW_ENTRUST_TYPE "069", so a per-character check
		/// against that string rejects them.
		/// </summary>
		public const char DICT_ENTRUST_TYPE_2 = '2';
		public const char DICT_ENTRUST_TYPE_6 = '6';
		public const char DICT_ENTRUST_TYPE_7 = '7';
		public const char DICT_ENTRUST_TYPE_9 = '9';
		/// <summary>
		/// Only '0', '2' and '4' are defined as real statuses here. They share characters with the
		/// real types and entrust statuses, so keep each value tied to its own field.
		/// </summary>
		public const char DICT_REAL_STATUS_0 = '0';
		public const char DICT_REAL_STATUS_2 = '2';
		public const char DICT_REAL_STATUS_4 = '4';
		/// <summary>
		/// The real type codes '0', '6' and '9' are the characters that make up
		/// DAYTRADE_ALLOW_REAL_TYPE.
		/// </summary>
		public const char DICT_REAL_TYPE_0 = '0';
		/// <summary>
		/// As with the entrust types, '2' and '7' are absent from DAYTRADE_ALLOW_REAL_TYPE "069".
		/// DEAL_REALTYPE, further down, repeats the value '0'.
		/// </summary>
		public const char DICT_REAL_TYPE_2 = '2';
		public const char DICT_REAL_TYPE_6 = '6';
		public const char DICT_REAL_TYPE_7 = '7';
		public const char DICT_REAL_TYPE_9 = '9';
		/// <summary>
		/// Each DICT_ENTRUST_PROP_x is followed by a named alias with the same value, for example
		/// DEAL_ENTRUST_PROP and DICT_ENTRUST_PROP_0 are both "0". Editing one of a pair without
		/// the other makes them disagree.
		/// </summary>
		public const string DICT_ENTRUST_PROP_0 = "0";
		public const string DEAL_ENTRUST_PROP = "0";
		public const string DICT_ENTRUST_PROP_3 = "3";
		public const string PURCHASE_ENTRUST_PROP = "3";
		public const string DICT_ENTRUST_PROP_4 = "4";
		public const string BUYBACK_ENTRUST_PROP = "4";
		public const string DICT_ENTRUST_PROP_7 = "7";
		public const string CONVERESION_ENTRUST_PROP = "7";
		public const string DICT_ENTRUST_PROP_8 = "8";
		public const string RESALE_ENTRUST_PROP = "8";
		public const string DICT_ENTRUST_PROP_f = "f";
		public const string IMPAWN_ENTRUST_PROP = "f";
		public const string DICT_ENTRUST_PROP_N = "N";
		public const string REDEMPTION_ENTRUST_PROP = "N";
		public const string DICT_ENTRUST_PROP_U = "U";
		/// <summary>
		/// The paired prop codes mix cases: "f" is lower case, and "N" and "U" are upper case. No
		/// code in this list differs from another only by case, so today a case-insensitive match
		/// would not merge two props, but ordinal comparison keeps it that way.
		/// </summary>
		public const string MARKET_ENTRUST_PROP = "U";
		/// <summary>
		/// From here the entrust property codes run from one to three characters. They are strings,
		/// not chars, so they cannot be checked by single-character membership the way the status
		/// sets are.
		/// </summary>
		public const string DICT_ENTRUST_PROP_R1 = "R1";
		/// <summary>
		/// These codes are strings of one to three characters compared as whole values. A
		/// single-character test such as "1" against a longer code is false even when the
		/// characters overlap.
		/// </summary>
		public const string DICT_ENTRUST_PROP_OTE = "OTE";
		public const string DICT_ENTRUST_PROP_PFP = "PFP";
		public const string DICT_ENTRUST_PROP_L = "L";
		/// <summary>
		/// LFS, LFC and LFR also appear, comma-separated, in OPENED_FUND_ENABLE_ENTRUST_PROP.
		/// Renaming one of them here needs the same change there.
		/// </summary>
		public const string DICT_ENTRUST_PROP_LFS = "LFS";
		public const string DICT_ENTRUST_PROP_LFC = "LFC";
		public const string DICT_ENTRUST_PROP_LFR = "LFR";
		public const string DICT_ENTRUST_PROP_LFT = "LFT";
		public const string DICT_ENTRUST_PROP_LFP = "LFP";
		public const string DICT_ENTRUST_PROP_LFM = "LFM";
		public const string DICT_ENTRUST_PROP_OFM = "OFM";
		public const string DICT_ENTRUST_PROP_OFP = "OFP";
		public const string DICT_ENTRUST_PROP_HKN = "HKN";
		public const string DICT_ENTRUST_PROP_HKO = "HKO";
		/// <summary>
		/// "1" as an entrust property has the same text as DICT_EXCHANGE_TYPE_1 and
		/// SH_EXCHANGE_TYPE. It only means a property when read from the entrust_prop field.
		/// </summary>
		public const string DICT_ENTRUST_PROP_1 = "1";
		public const string DICT_ENTRUST_PROP_OFS = "OFS";
		public const string DICT_ENTRUST_PROP_OFC = "OFC";
		public const string DICT_ENTRUST_PROP_OFR = "OFR";
		/// <summary>
		/// "d" is declared here, beside OML, while "a", "b", "c" and "e" come further down. Search
		/// the whole list before adding another lower-case letter.
		/// </summary>
		public const string DICT_ENTRUST_PROP_d = "d";
		public const string DICT_ENTRUST_PROP_OML = "OML";
		public const string DICT_ENTRUST_PROP_OCE = "OCE";
		/// <summary>
		/// The BT codes run from BTA to BTI without a gap, nine codes in all. A tenth would be BTJ
		/// if the pattern is kept.
		/// </summary>
		public const string DICT_ENTRUST_PROP_BTA = "BTA";
		public const string DICT_ENTRUST_PROP_BTB = "BTB";
		public const string DICT_ENTRUST_PROP_BTC = "BTC";
		public const string DICT_ENTRUST_PROP_BTD = "BTD";
		public const string DICT_ENTRUST_PROP_BTE = "BTE";
		public const string DICT_ENTRUST_PROP_BTF = "BTF";
		public const string DICT_ENTRUST_PROP_BTG = "BTG";
		public const string DICT_ENTRUST_PROP_BTH = "BTH";
		public const string DICT_ENTRUST_PROP_BTI = "BTI";
		/// <summary>
		/// Lower-case "c" and "e" here share their letters with DICT_STOCK_TYPE_c and
		/// DICT_STOCK_TYPE_e. The field a value is read from decides which list it belongs to.
		/// </summary>
		public const string DICT_ENTRUST_PROP_a = "a";
		public const string DICT_ENTRUST_PROP_b = "b";
		public const string DICT_ENTRUST_PROP_c = "c";
		public const string DICT_ENTRUST_PROP_e = "e";
		public const string DICT_ENTRUST_PROP_AFC = "AFC";
		public const string DICT_ENTRUST_PROP_AFW = "AFW";
		public const string DICT_ENTRUST_PROP_FI1 = "FI1";
		public const string DICT_ENTRUST_PROP_FI3 = "FI3";
		public const string DICT_ENTRUST_PROP_FI9 = "FI9";
		/// <summary>
		/// The BP letters skip around (A, B, C, F, D, H, N, R, T) and are not in alphabetical
		/// order, BPF coming before BPD. Do not assume a contiguous range when testing them.
		/// </summary>
		public const string DICT_ENTRUST_PROP_BPA = "BPA";
		public const string DICT_ENTRUST_PROP_BPB = "BPB";
		public const string DICT_ENTRUST_PROP_BPC = "BPC";
		public const string DICT_ENTRUST_PROP_BPF = "BPF";
		public const string DICT_ENTRUST_PROP_BPD = "BPD";
		public const string DICT_ENTRUST_PROP_BPH = "BPH";
		public const string DICT_ENTRUST_PROP_BPN = "BPN";
		public const string DICT_ENTRUST_PROP_BPR = "BPR";
		public const string DICT_ENTRUST_PROP_BPT = "BPT";
		/// <summary>
		/// "P" and "H" are single upper-case letters. "P" also starts PFP and the BP codes, so use
		/// a whole-value comparison, not StartsWith.
		/// </summary>
		public const string DICT_ENTRUST_PROP_P = "P";
		public const string DICT_ENTRUST_PROP_H = "H";
		public const string DICT_ENTRUST_PROP_VTE = "VTE";
		public const string DICT_ENTRUST_PROP_IPS = "IPS";
		/// <summary>
		/// Transfer direction codes. '1' and '2' are paired with DICT_SECU_BANK and must stay
		/// distinct.
		/// </summary>
		public const char DICT_BANK_SECU = '1';
		public const char DICT_SECU_BANK = '2';
		/// <summary>
		/// Only the value '2' is declared for the password type and for the bank transfer status.
		/// Other values of those fields have no named constant here.
		/// </summary>
		public const char DICT_PASSWORD_TYPE_2 = '2';
		public const char DICT_BKTRANS_STATUS_2 = '2';
		/// <summary>
		/// DICT_MONEY_TYPE_0 is a string, while the compact, withdraw and asset prop codes around
		/// it are chars. Match the type of the field being compared.
		/// </summary>
		public const string DICT_MONEY_TYPE_0 = "0";
		/// <summary>
		/// Compact types '0' and '1' and compact statuses '0' to '5' use the same characters. A
		/// bare value cannot be read without knowing which field it came from.
		/// </summary>
		public const char DICT_COMPACT_TYPE_0 = '0';
		public const char DICT_COMPACT_TYPE_1 = '1';
		public const char DICT_COMPACT_STATUS_0 = '0';
		public const char DICT_COMPACT_STATUS_1 = '1';
		public const char DICT_COMPACT_STATUS_2 = '2';
		public const char DICT_COMPACT_STATUS_3 = '3';
		public const char DICT_COMPACT_STATUS_4 = '4';
		public const char DICT_COMPACT_STATUS_5 = '5';
		/// <summary>
		/// The withdraw flag has only '0' and '1' here, the same characters as DICT_FALSE and
		/// DICT_TRUE.
		/// </summary>
		public const char DICT_WITHDRAW_FLAG_0 = '0';
		public const char DICT_WITHDRAW_FLAG_1 = '1';
		/// <summary>
		/// Asset props mix a digit pair ('0', '7'), upper-case 'B' and lower-case 'a'. Char
		/// comparison is case-sensitive, so 'A' would not match 'a'.
		/// </summary>
		public const char DICT_ASSET_PROP_0 = '0';
		public const char DICT_ASSET_PROP_7 = '7';
		public const char DICT_ASSET_PROP_B = 'B';
		public const char DICT_ASSET_PROP_a = 'a';
		/// <summary>
		/// ASSURE_DIRECTION values are ints while most other dictionary codes are chars. Compare
		/// them as numbers.
		/// </summary>
		public const int ASSURE_DIRECTION_1 = 1;
		/// <summary>
		/// Because ASSURE_DIRECTION_1 and _2 are ints, a char such as '1' compared with them
		/// converts to its code 49 rather than 1, and the comparison is false.
		/// </summary>
		public const int ASSURE_DIRECTION_2 = 2;
		public const char DICT_FIN_SLO_STATUS_0 = '0';
		/// <summary>
		/// The four futures directions are chars '1' to '4'. '1' and '2' here are the same
		/// characters as the entrust buy and sell codes.
		/// </summary>
		public const char DICT_FUTURES_DIRECTION_1 = '1';
		public const char DICT_FUTURES_DIRECTION_2 = '2';
		public const char DICT_FUTURES_DIRECTION_3 = '3';
		public const char DICT_FUTURES_DIRECTION_4 = '4';
		/// <summary>
		/// The option type 'C' has the same value as DICT_OPT_ENTRUST_OC_C and
		/// DICT_ENTRUST_STATUS_C. They are different fields and should not be used interchangeably.
		/// </summary>
		public const char DICT_OPT_TYPE_C = 'C';
		public const char DICT_OPT_TYPE_P = 'P';
		/// <summary>
		/// Open, close and 'X' are the entrust open/close codes. 'C' repeats DICT_OPT_TYPE_C.
		/// </summary>
		public const char DICT_OPT_ENTRUST_OC_O = 'O';
		public const char DICT_OPT_ENTRUST_OC_C = 'C';
		public const char DICT_OPT_ENTRUST_OC_X = 'X';
		/// <summary>
		/// Hold types '0' to '2' are chars like the neighbouring option codes.
		/// </summary>
		public const char DICT_OPT_HOLD_TYPE_0 = '0';
		public const char DICT_OPT_HOLD_TYPE_1 = '1';
		public const char DICT_OPT_HOLD_TYPE_2 = '2';
		/// <summary>
		/// The combination buy/sell codes '1' and '2' reuse the entrust direction characters.
		/// </summary>
		public const char DICT_OPT_COMB_BS_1 = '1';
		public const char DICT_OPT_COMB_BS_2 = '2';
		/// <summary>
		/// Combination strategy codes are multi-character strings and are compared as whole values.
		/// </summary>
		public const string DICT_OPT_COMB_CODE_CNSJC = "CNSJC";
		/// <summary>
		/// "KS" is contained in "KKS", so a Contains or EndsWith test for "KS" would also match
		/// "KKS". Compare the whole string.
		/// </summary>
		public const string DICT_OPT_COMB_CODE_PXSJC = "PXSJC";
		public const string DICT_OPT_COMB_CODE_PNSJC = "PNSJC";
		public const string DICT_OPT_COMB_CODE_CXSJC = "CXSJC";
		public const string DICT_OPT_COMB_CODE_KS = "KS";
		public const string DICT_OPT_COMB_CODE_KKS = "KKS";
		public const string DICT_OPT_COMB_CODE_ZBD = "ZBD";
		public const string DICT_OPT_COMB_CODE_ZXJ = "ZXJ";
		/// <summary>
		/// The six confirm types run '0' to '5' with no gap.
		/// </summary>
		public const char DICT_OPT_COMFIRM_TYPE_0 = '0';
		public const char DICT_OPT_COMFIRM_TYPE_1 = '1';
		public const char DICT_OPT_COMFIRM_TYPE_2 = '2';
		public const char DICT_OPT_COMFIRM_TYPE_3 = '3';
		public const char DICT_OPT_COMFIRM_TYPE_4 = '4';
		public const char DICT_OPT_COMFIRM_TYPE_5 = '5';
		/// <summary>
		/// DICT_COVERED_FLAG is '1'. DICT_COVERED_LOCK_DIRECTION below is also '1', so the two
		/// cannot be told apart by value alone.
		/// </summary>
		public const char DICT_COVERED_FLAG = '1';
		/// <summary>
		/// The market code is a string with a dot-separated suffix, while STOCK_CODE_MIC below
		/// holds only the part before the dot.
		/// </summary>
		public const string DICT_STAR_MARKETCODE = "XSHG.KSH";
		/// <summary>
		/// Lock is '1' and unlock is '2'. They are separate from the GROUP_OPTION_COVERED_LOCK and
		/// _UNLOCK ints, which are 136 and 137.
		/// </summary>
		public const char DICT_COVERED_LOCK_DIRECTION = '1';
		public const char DICT_COVERED_UNLOCK_DIRECTION = '2';
		/// <summary>
		/// Highlight is '0' and overlay is '1'. They are chars like the other flags here.
		/// </summary>
		public const char DICT_HIGH_LIGHT_EFFECT = '0';
		public const char DICT_OVERLYING_EFFECT = '1';
		/// <summary>
		/// Only spread types '2', '5', '8' and '9' are named. A numeric range check would accept
		/// the undeclared values between them.
		/// </summary>
		public const char DICT_SPREAD_TYPE_2 = '2';
		public const char DICT_SPREAD_TYPE_5 = '5';
		public const char DICT_SPREAD_TYPE_8 = '8';
		public const char DICT_SPREAD_TYPE_9 = '9';
		/// <summary>
		/// Config identifiers run from 1001 to 1006 and then jump to 1009. A new identifier must
		/// not reuse an existing value, because each number picks out one setting.
		/// </summary>
		public const int CONFIG_ID_IS_SUPPORT_MUL_ACCOUNT_MANAGE = 1001;
		public const int CONFIG_ID_IS_SUPPORT_SECU_ENTRUST_SPLIT = 1002;
		public const int CONFIG_ID_IS_SUPPORT_CREDIT_ENTRUST_SPLIT = 1003;
		public const int CONFIG_ID_IS_SUPPORT_ALGORITHM_AUTO = 1004;
		public const int CONFIG_ID_QUANTIZATION_TRADE_RIGHTS_STR = 1005;
		public const int CONFIG_ID_IS_SUPPORT_AIROBOT_BACKTEST = 1006;
		/// <summary>
		/// The config identifiers are ints, so look them up by number. Give a new identifier a
		/// value not already used by any CONFIG_ID_* constant.
		/// </summary>
		public const int CONFIG_ID_ISENABLE_OTC_INVEST_PROCESS = 1009;
		/// <summary>
		/// Cash group props '0' to '2' and delist flags '0' and '1' are chars.
		/// </summary>
		public const char DICT_CASH_GROUP_PROP_0 = '0';
		public const char DICT_CASH_GROUP_PROP_1 = '1';
		public const char DICT_CASH_GROUP_PROP_2 = '2';
		public const char DICT_DELIST_FLAG_0 = '0';
		public const char DICT_DELIST_FLAG_1 = '1';
		/// <summary>
		/// Scheme statuses run from '0' to '4', then 'h' and 'e', then '6' to '8'; '5' is not
		/// named. A range check c &gt;= '0' &amp;&amp; c &lt;= '8' would accept '5' and reject 'h'
		/// and 'e'.
		/// </summary>
		public const char DICT_STRATEGY_SCHEMES_STATUS_0 = '0';
		public const char DICT_STRATEGY_SCHEMES_STATUS_1 = '1';
		public const char DICT_STRATEGY_SCHEMES_STATUS_2 = '2';
		public const char DICT_STRATEGY_SCHEMES_STATUS_3 = '3';
		public const char DICT_STRATEGY_SCHEMES_STATUS_4 = '4';
		public const char DICT_STRATEGY_SCHEMES_STATUS_h = 'h';
		public const char DICT_STRATEGY_SCHEMES_STATUS_e = 'e';
		public const char DICT_STRATEGY_SCHEMES_STATUS_6 = '6';
		public const char DICT_STRATEGY_SCHEMES_STATUS_7 = '7';
		public const char DICT_STRATEGY_SCHEMES_STATUS_8 = '8';
		/// <summary>
		/// 'E' and 'e' are both agree types and differ only by case. As chars they compare unequal,
		/// but char.ToUpper('e') gives 'E' and would merge them, so do not change their case.
		/// </summary>
		public const char DICT_AGREE_TYPE_9 = '9';
		public const char DICT_AGREE_TYPE_B = 'B';
		public const char DICT_AGREE_TYPE_E = 'E';
		public const char DICT_AGREE_TYPE_w = 'w';
		public const char DICT_AGREE_TYPE_o = 'o';
		public const char DICT_AGREE_TYPE_e = 'e';
		/// <summary>
		/// Only '2' and '3' are named as trade report types.
		/// </summary>
		public const char DICT_TRADE_REPORT_TYPE_2 = '2';
		public const char DICT_TRADE_REPORT_TYPE_3 = '3';
		/// <summary>
		/// Rule codes are built as a letter, a lower-case letter and three digits, for example
		/// "Aa001". The first two characters group the rules, so "Aa" codes belong together, as do
		/// "Ab" codes and so on. Keep new codes in the matching group.
		/// </summary>
		public const string DICT_FALSEREPORT_OPENCALLAUCTION_DEVIATIONRATE = "Aa001";
		public const string DICT_FALSEREPORT_OPENCALLAUCTION_TOTALREPORT = "Aa002";
		public const string DICT_FALSEREPORT_OPENCALLAUCTION_MARKETRATE = "Aa003";
		public const string DICT_FALSEREPORT_OPENCALLAUCTION_WITHDRAWRATE = "Aa004";
		public const string DICT_FALSEREPORT_OPENCALLAUCTION_BUYHIGHSELLLOW = "Aa005";
		public const string DICT_FALSEREPORT_OPENCALLAUCTION_UPDOWNPERCENT = "Aa006";
		public const string DICT_FALSEREPORT_CONTINUOUSAUCTION_FIVEGEARSTRADE = "Ab001";
		public const string DICT_FALSEREPORT_CONTINUOUSAUCTION_TOTALREPORT = "Ab002";
		public const string DICT_FALSEREPORT_CONTINUOUSAUCTION_HASWITHDRAWED = "Ab003";
		public const string DICT_FALSEREPORT_CONTINUOUSAUCTIONLIMIT_KEEPLIMIT = "Ac001";
		public const string DICT_FALSEREPORT_CONTINUOUSAUCTIONLIMIT_TOTALREPORT = "Ac002";
		public const string DICT_FALSEREPORT_CONTINUOUSAUCTIONLIMIT_WITHDRAWRATE = "Ac003";
		public const string DICT_FALSEREPORT_CONTINUOUSAUCTIONLIMIT_OCCURTIMES = "Ac004";
		/// <summary>
		/// In these codes, the group letter is "B" for the lift-to-pull-down rules. The second
		/// letter, a, b or c, matches opening call auction, continuous auction and closing call
		/// auction in the constant names.
		/// </summary>
		public const string DICT_LIFTTOPULLDOWN_OPENCALLAUCTION_UPDOWNPERCENT = "Ba001";
		public const string DICT_LIFTTOPULLDOWN_OPENCALLAUCTION_BUSINESS = "Ba002";
		public const string DICT_LIFTTOPULLDOWN_OPENCALLAUCTION_MARKETRATE = "Ba003";
		public const string DICT_LIFTTOPULLDOWN_CONTINUOUSAUCTION_UPDOWNPERCENT = "Bb001";
		public const string DICT_LIFTTOPULLDOWN_CONTINUOUSAUCTION_THREEMINBUSINESS = "Bb002";
		public const string DICT_LIFTTOPULLDOWN_CONTINUOUSAUCTION_THREEMINMARKETRATE = "Bb003";
		public const string DICT_LIFTTOPULLDOWN_CLOSECALLAUCTION_UPDOWNPERCENT = "Bc001";
		public const string DICT_LIFTTOPULLDOWN_CLOSECALLAUCTION_BUSINESS = "Bc002";
		public const string DICT_LIFTTOPULLDOWN_CLOSECALLAUCTION_MARKETRATE = "Bc003";
		/// <summary>
		/// This group starts at Ca002; no Ca001 is defined here.
		/// </summary>
		public const string DICT_KEEPLIMIT_CONTINUOUSAUCTION_TOTALREPORT = "Ca002";
		public const string DICT_KEEPLIMIT_CLOSECALLAUCTION_CONTINUEENDLIMIT = "Cb001";
		public const string DICT_KEEPLIMIT_CLOSECALLAUCTION_CONTINUEEND_MARKETTOTALREPORT = "Cb002";
		public const string DICT_KEEPLIMIT_CLOSECALLAUCTION_CLOSEEND_MARKETTOTALREPORT = "Cb003";
		public const string DICT_KEEPLIMIT_CLOSECALLAUCTION_MARKETRATE = "Cb004";
		/// <summary>
		/// "Da001" is the only D code, and the last rule code in this class.
		/// </summary>
		public const string DICT_ABNORMALFLUCTUATIONS_REPORTSPEED_BALANCELIMIT = "Da001";
		/// <summary>
		/// Abnormal behaviour confirm types '1' and '2' are chars.
		/// </summary>
		public const char DICT_ABNORMAL_BEHAVIOR_COMFIRM_TYPE_1 = '1';
		public const char DICT_ABNORMAL_BEHAVIOR_COMFIRM_TYPE_2 = '2';
		/// <summary>
		/// Menu operation names are kebab-case strings, probably used for recording operations.
		/// Changing them changes what gets recorded.
		/// </summary>
		public const string DICT_MENU_OPERATION_AI_OPEN = "ai-open";
		/// <summary>
		/// The five AI operations all start "ai-". A prefix test for "ai-" selects all of them and
		/// excludes "quantization-open".
		/// </summary>
		public const string DICT_MENU_OPERATION_AI_GUESS = "ai-guess";
		public const string DICT_MENU_OPERATION_AI_SWITCH = "ai-switch";
		public const string DICT_MENU_OPERATION_AI_HISTORY = "ai-history";
		public const string DICT_MENU_OPERATION_AI_CHAT = "ai-chat";
		public const string DICT_MENU_OPERATION_QUANTIZATION_OPEN = "quantization-open";
		/// <summary>
		/// Parameter keys are slash-separated paths. The part before the first slash is the group
		/// and the rest is the item. Renaming a key orphans any value already stored under the old
		/// path.
		/// </summary>
		public const string PARAM_DEMO_TOOL = "InstrumentParameter/DemoTool";
		/// <summary>
		/// The stored segment is "ThirdBoardPurchase". Lookups use the value, not the constant
		/// name.
		/// </summary>
		public const string PARAM_THIRD_BORAD_PURCHASE = "InstrumentParameter/ThirdBoardPurchase";
		public const string PARAM_CONVERTIBLE_AUTO_ARBITRAGE_T0 = "InstrumentParameter/ConvertibleAutoArbitrageT0";
		/// <summary>
		/// The segment here is "WeekKLineMonitor" with a capital L. The plugin service name
		/// "WeekKlineMonitor" differs in case.
		/// </summary>
		public const string PARAM_WEEK_KLINE_MONITOR = "InstrumentParameter/WeekKLineMonitor";
		public const string PARAM_CHASE_LIMIT_UP_TWO = "InstrumentParameter/ChaseLimitUpTwo";
		public const string PARAM_GRAB_TRADE = "InstrumentParameter/GrabTrade";
		public const string PARAM_HANDICAP_SPREAD_TRADE = "InstrumentParameter/HandicapSpreadTrade";
		public const string PARAM_ALGO_BAR = "InstrumentParameter/AlgoBar";
		public const string PARAM_GRID_TRADE_PLUS = "InstrumentParameter/GridTradePlus";
		public const string PARAM_GRAB_LIMIT_UP = "InstrumentParameter/GrabLimitUp";
		public const string PARAM_CYZT_BROWSER_PAGE = "InstrumentParameter/CYZTBrowserPage";
		public const string PARAM_MUL_ACCOUNT = "InstrumentParameter/MulAccount";
		public const string PARAM_ENHANCE_WEB_BROWSER_PAGE = "InstrumentParameter/EnhanceWebBrowserPage";
		/// <summary>
		/// This key is under the StrategyMall group, not InstrumentParameter.
		/// </summary>
		public const string STRATEGYMALL_IS_SHOW_EXPERTADVISOR = "StrategyMall/IsShowExpertAdvisor";
		/// <summary>
		/// SystemSetting keys. Values saved by earlier runs are looked up by these exact strings,
		/// so keep the spelling as it is, including "Precent" and "Exoprt".
		/// </summary>
		public const string IS_LOCKING_TRADE = "SystemSetting/IsLockingTrade";
		public const string IS_EXPIRED_CONFIRM_BEFORE_ALL_WITHDRAW = "SystemSetting/IsExpiredConfirmBeforeAllWithdraw";
		/// <summary>
		/// TIME_OUT and LOCKING_TRADE_TIME are separate keys. IS_LOCKING_TRADE above holds only the
		/// on/off flag.
		/// </summary>
		public const string TIME_OUT = "SystemSetting/TimeOut";
		public const string LOCKING_TRADE_TIME = "SystemSetting/LockingTradeTime";
		public const string WINDOW_SCALE = "SystemSetting/WindowScale";
		public const string FONT_SIZE = "SystemSetting/FontSize";
		public const string FONT_FAMILY = "SystemSetting/FontFamily";
		public const string ENTRUST_NUMBER_LIMIT = "SystemSetting/EntrustNumberLimit";
		public const string IS_CLEAR_STOCK_INFO = "SystemSetting/IsClearStockInfo";
		public const string IS_CLEAR_STOCK_CODE = "SystemSetting/IsClearStockCode";
		public const string IS_ADD_OPTIONAL_STOCK = "SystemSetting/IsAddOptionalStock";
		public const string IS_CLICK_POSITION_TO_SELL = "SystemSetting/IsClickPositionToSell";
		public const string IS_ENTRUST_CONFIRM = "SystemSetting/IsEntrustConfirm";
		public const string IS_ENTRUST_SUCCESS = "SystemSetting/IsEntrustSuccess";
		public const string IS_CANCEL_ORDER_CONFIRM = "SystemSetting/IsCancelOrderConfirm";
		public const string IS_CANCEL_ORDER_SUCCESS = "SystemSetting/IsCancelOrderSuccess";
		public const string IS_DEAL_RETURN = "SystemSetting/IsDealReturn";
		public const string IS_TRADE_MARKER = "SystemSetting/IsTradeMarker";
		public const string IS_NEW_STOCK_POPUP = "SystemSetting/IsNewStockPopup";
		public const string IS_UPDATE_FUNDHOLD = "SystemSetting/IsUpdateFundHold";
		public const string IS_GO_TO_LATEST = "SystemSetting/IsGoToLatest";
		public const string IS_QUABERIX_QUOTE_KEYBOARD_WIZARD = "SystemSetting/IsQuaberixQuoteKeyboardWizard";
		public const string IS_AUTO_FILL_ENTRUSTAMOUNT = "SystemSetting/IsAutoFillEntrustAmount";
		public const string IS_TRADE_RELATION = "SystemSetting/IsTradeRelation";
		/// <summary>
		/// DEFAULT_PRICE is the general default price. DEFAULT_SH_PRICE and DEFAULT_SZ_PRICE,
		/// further down, are separate per-exchange keys.
		/// </summary>
		public const string DEFAULT_PRICE = "SystemSetting/DefaultPrice";
		public const string CLEAR_POSITION_PRICE = "SystemSetting/ClearPositionPrice";
		/// <summary>
		/// The stored key keeps the spelling "Precent"; correcting it would stop earlier values
		/// from being found.
		/// </summary>
		public const string CLEAR_POSITION_PRECENT = "SystemSetting/ClearPositionPrecent";
		public const string CLEAR_POSITION_BALANCE = "SystemSetting/ClearPositionBalance";
		public const string CLEAR_POSITION_INDEX = "SystemSetting/ClearPositionIndex";
		/// <summary>
		/// The amount settings come in three sets, general (DEFAULT_*), buy (DEFAULT_BUY_*) and
		/// sell (DEFAULT_SELL_*). Each set has an amount type, a fixed amount, a position ratio and
		/// a fixed money key, so a new amount option needs a key in all three sets.
		/// </summary>
		public const string DEFAULT_AMOUNT_TYPE = "SystemSetting/DefaultAmountType";
		public const string DEFAULT_FIXED_AMOUNT = "SystemSetting/DefaultFixedAmount";
		public const string DEFAULT_POSITION_RATIO = "SystemSetting/DefaultPositionRatio";
		public const string DEFAULT_FIXED_MONEY = "SystemSetting/DefaultFixedMoney";
		public const string DEFAULT_BUY_PRICE = "SystemSetting/DefaultBuyPrice";
		public const string DEFAULT_SELL_PRICE = "SystemSetting/DefaultSellPrice";
		public const string DEFAULT_BUY_AMOUNT_TYPE = "SystemSetting/DefaultBuyAmountType";
		public const string DEFAULT_BUY_FIXED_AMOUNT = "SystemSetting/DefaultBuyFixedAmount";
		public const string DEFAULT_BUY_POSITION_RATIO = "SystemSetting/DefaultBuyPositionRatio";
		public const string DEFAULT_BUY_FIXED_MONEY = "SystemSetting/DefaultBuyFixedMoney";
		public const string DEFAULT_SELL_AMOUNT_TYPE = "SystemSetting/DefaultSellAmountType";
		public const string DEFAULT_SELL_FIXED_AMOUNT = "SystemSetting/DefaultSellFixedAmount";
		public const string DEFAULT_SELL_POSITION_RATIO = "SystemSetting/DefaultSellPositionRatio";
		public const string DEFAULT_SELL_FIXED_MONEY = "SystemSetting/DefaultSellFixedMoney";
		/// <summary>
		/// The step lengths and the price and amount limits are separate keys. Each limit has its
		/// own Is* flag, IS_PRICE_LIMIT and IS_AMOUNT_LIMIT.
		/// </summary>
		public const string PRICE_STEP_LENGTH = "SystemSetting/PriceStepLength";
		public const string AMOUNT_STEP_LENGTH = "SystemSetting/AmountStepLength";
		public const string IS_PRICE_LIMIT = "SystemSetting/IsPriceLimit";
		public const string PRICE_BUY_LIMIT = "SystemSetting/PriceBuyLimit";
		public const string PRICE_SELL_LIMIT = "SystemSetting/PriceSellLimit";
		public const string IS_AMOUNT_LIMIT = "SystemSetting/IsAmountLimit";
		public const string AMOUNT_LIMIT = "SystemSetting/AmountLimit";
		/// <summary>
		/// Six sound keys cover entrust success and failure, cancel success and failure, and
		/// entrust and deal pushes.
		/// </summary>
		public const string ENTRUST_SUCCESS_SOUND = "SystemSetting/EntrustSuccessSound";
		public const string ENTRUST_FAIL_SOUND = "SystemSetting/EntrustFailSound";
		public const string CANCEL_ORDER_SUCCESS_SOUND = "SystemSetting/CancelOrderSuccessSound";
		public const string CANCEL_ORDER_FAIL_SOUND = "SystemSetting/CancelOrderFailSound";
		public const string ENTRUST_PUSH_SOUND = "SystemSetting/EntrustPushSound";
		public const string DEAL_PUSH_SOUND = "SystemSetting/DealPushSound";
		/// <summary>
		/// The split settings come as amount keys, then balance keys, then option amount keys. The
		/// balance set has no FixedQuantity minimum, and the option set has no balance keys.
		/// </summary>
		public const string QUANTITYDECLINE_MAX_AMOUNT = "SystemSetting/QuantityDeclineMaxAmount";
		public const string QUANTITYDECLINE_STEP = "SystemSetting/QuantityDeclineStep";
		public const string RANDOM_MAX_AMOUNT = "SystemSetting/RandomMaxAmount";
		public const string RANDOM_MIN_AMOUNT = "SystemSetting/RandomMinAmount";
		public const string FIXEDQUANTITY_MAX_AMOUNT = "SystemSetting/FixedQuantityMaxAmount";
		public const string QUANTITYDECLINE_MAX_BALANCE = "SystemSetting/QuantityDeclineMaxBalance";
		public const string QUANTITYDECLINE_BALANCE_STEP = "SystemSetting/QuantityDeclineBalanceStep";
		public const string RANDOM_MAX_BALANCE = "SystemSetting/RandomMaxBalance";
		public const string RANDOM_MIN_BALANCE = "SystemSetting/RandomMinBalance";
		public const string FIXEDQUANTITY_MAX_BALANCE = "SystemSetting/FixedQuantityMaxBalance";
		public const string OPTION_QUANTITYDECLINE_MAX_AMOUNT = "SystemSetting/OptionQuantityDeclineMaxAmount";
		public const string OPTION_QUANTITYDECLINE_STEP = "SystemSetting/OptionQuantityDeclineStep";
		public const string OPTION_RANDOM_MAX_AMOUNT = "SystemSetting/OptionRandomMaxAmount";
		public const string OPTION_RANDOM_MIN_AMOUNT = "SystemSetting/OptionRandomMinAmount";
		public const string OPTION_FIXEDQUANTITY_MAX_AMOUNT = "SystemSetting/OptionFixedQuantityMaxAmount";
		/// <summary>
		/// SPLIT_TOP_LIMIT is shared, while the default split type has separate stock and option
		/// keys.
		/// </summary>
		public const string SPLIT_TOP_LIMIT = "SystemSetting/SplitTopLimit";
		public const string DEFAULT_SPLIT_TYPE = "SystemSetting/DefaultSplitType";
		public const string DEFAULT_OPTION_SPLIT_TYPE = "SystemSetting/DefaultOptionSplitType";
		/// <summary>
		/// The SH and SZ keys are separate, so a default entrust type is stored per exchange.
		/// </summary>
		public const string SH_ENTRUST_BUY_TYPE = "SystemSetting/SHEntrustBuyType";
		public const string SH_ENTRUST_SELL_TYPE = "SystemSetting/SHEntrustSellType";
		public const string SZ_ENTRUST_BUY_TYPE = "SystemSetting/SZEntrustBuyType";
		public const string SZ_ENTRUST_SELL_TYPE = "SystemSetting/SZEntrustSellType";
		/// <summary>
		/// IS_SUPPORT_MARKET_ENTRUST is one flag, not split per exchange like the entrust type keys
		/// above.
		/// </summary>
		public const string IS_SUPPORT_MARKET_ENTRUST = "SystemSetting/IsSupportMarketEntrust";
		public const string IS_CLICK_POSITION_FILL_SELL = "SystemSetting/IsClickPositionFillSell";
		public const string IS_RELATION_STOCKCODE = "SystemSetting/IsRelateStockCode";
		/// <summary>
		/// The stored segments are "DefaultSHPrice" and "DefaultSZPrice", with no slash between the
		/// exchange and the word Price.
		/// </summary>
		public const string DEFAULT_SH_PRICE = "SystemSetting/DefaultSHPrice";
		public const string DEFAULT_SZ_PRICE = "SystemSetting/DefaultSZPrice";
		/// <summary>
		/// The basket buy and sell keys mirror each other: entrust price type, overprice type and
		/// overprice value.
		/// </summary>
		public const string BASKET_DEFAULT_BUY_ENTRUSTPRICE_TYPE = "SystemSetting/BasketDefaultBuyEntrustPriceType";
		public const string BASKET_DEFAULT_BUY_OVERPRICE_TYPE = "SystemSetting/BasketDefaultBuyOverPriceType";
		public const string BASKET_DEFAULT_BUY_OVERPRICE_VALUE = "SystemSetting/BasketDefaultBuyOverPriceValue";
		public const string BASKET_DEFAULT_SELL_ENTRUSTPRICE_TYPE = "SystemSetting/BasketDefaultSellEntrustPriceType";
		public const string BASKET_DEFAULT_SELL_OVERPRICE_TYPE = "SystemSetting/BasketDefaultSellOverPriceType";
		public const string BASKET_DEFAULT_SELL_OVERPRICE_VALUE = "SystemSetting/BasketDefaultSellOverPriceValue";
		public const string BASKET_DEFAULT_ENTRUST_TYPE = "SystemSetting/BasketDefaultEntrustType";
		public const string BASKET_DEFAULT_ENTRUST_BALANCE = "SystemSetting/BasketDefaultEntrustBalance";
		public const string BASKET_DEFAULT_ENTRUST_AMOUNT = "SystemSetting/BasketDefaultEntrustAmount";
		/// <summary>
		/// The stored segment ends in "EntrustProp". The constant name is spelled differently, so
		/// lookups must go by the value.
		/// </summary>
		public const string BASKET_HKBUY_DEFAULT_ENTRUST_RPOP = "SystemSetting/BasketHKBuyDefaultEntrustProp";
		public const string BASKET_HKBUY_DEFAULT_PRICELEVEL = "SystemSetting/BasketHKBuyDefaultPriceLevel";
		public const string BASKET_HKSELL_DEFAULT_ENTRUST_RPOP = "SystemSetting/BasketHKSellDefaultEntrustProp";
		public const string BASKET_HKSELL_DEFAULT_PRICELEVEL = "SystemSetting/BasketHKSellDefaultPriceLevel";
		public const string BASKET_IS_AUTO_FILTER_CODE = "SystemSetting/BasketIsAutoFilterCode";
		/// <summary>
		/// IS_MONITOR_QUOTE goes with MAX_QUOTE_LATER_TIME, and IS_RELOGIN with RELOGIN_TIME.
		/// </summary>
		public const string IS_MONITOR_QUOTE = "SystemSetting/IsMonitorQuote";
		public const string MAX_QUOTE_LATER_TIME = "SystemSetting/MaxQuoteLaterTime";
		public const string IS_RELOGIN = "SystemSetting/IsReLogin";
		public const string RELOGIN_TIME = "SystemSetting/ReLoginTime";
		public const string REQUERY_TIME = "SystemSetting/ReQueryTime";
		/// <summary>
		/// The day-trade keys share the DayTrade prefix in the segment but sit directly under
		/// SystemSetting, not in a subgroup.
		/// </summary>
		public const string DAYTRADE_DEFAULT_AMOUNT = "SystemSetting/DayTradeDefaultAmount";
		public const string TRADE_FARE_RATE = "SystemSetting/TradeFareRate";
		public const string IS_FILL_WITH_POSITION = "SystemSetting/IsFillWithPosition";
		public const string DAYTRADE_LIMIT_AUTO_SPLIT = "SystemSetting/DayTradeLimitAutoSplit";
		public const string DAYTRADE_ONLY_QUERY_DAYTRADE = "SystemSetting/DayTradeOnlyQueryDayTrade";
		public const string DAYTRADE_DISABLE_NEW_BUY_STOCK = "SystemSetting/DayTradeDisableNewBuyStock";
		public const string DAYTRADE_CREDIT_BUY_TYPE = "SystemSetting/DayTradeCreditBuyType";
		public const string DAYTRADE_CREDIT_SELL_TYPE = "SystemSetting/DayTradeCreditSellType";
		public const string DAYTRADE_FINANCE_BUY_FIRST = "SystemSetting/DayTradeFinanceBuyFirst";
		public const string DAYTRADE_ENABLE_CREDIT = "SystemSetting/DayTradeEnableCredit";
		/// <summary>
		/// DAYTRADE_T0_STOCKS is one key, and whatever it holds is stored under that single path.
		/// </summary>
		public const string DAYTRADE_T0_STOCKS = "SystemSetting/DayTradeT0Stocks";
		public const string DAYTRADE_MARKET_RELATION = "SystemSetting/DayTradeMarketRelation";
		public const string DAYTRADE_DELAY_WITHDRAW = "SystemSetting/DayTradeDelayWithdraw";
		public const string DAYTRADE_QUOTA_DISTRIBUTION_DEFAULT_AMOUNT = "SystemSetting/DayTradeQuotaDistributionDefaultAmount";
		/// <summary>
		/// These keys sit one level deeper, under FuturesSetting.
		/// </summary>
		public const string FUTU_NEED_PROMPT = "SystemSetting/FuturesSetting/NeedPrompt";
		/// <summary>
		/// The five futures keys are the only ones under FuturesSetting here. A new futures setting
		/// should keep this three-level path.
		/// </summary>
		public const string FUTU_HEDGE_FLAG = "SystemSetting/FuturesSetting/HedgeFlag";
		public const string FUTU_HANDICAP = "SystemSetting/FuturesSetting/Handicap";
		public const string FUTU_PRICE_OFFSET = "SystemSetting/FuturesSetting/PriceOffset";
		public const string FUTU_TODAY_POSITION_FIRST = "SystemSetting/FuturesSetting/TodayPositionFirst";
		/// <summary>
		/// Repo keys are grouped under RepoSetting, which sits inside SystemSetting.
		/// </summary>
		public const string IS_SUPPORT_REPO = "SystemSetting/RepoSetting/IsSupportRepo";
		public const string IS_CHECKED_REPOTYPE = "SystemSetting/RepoSetting/IsCheckedRepoType";
		public const string REPO_TYPE = "SystemSetting/RepoSetting/RepoType";
		public const string IS_REPO_TIME = "SystemSetting/RepoSetting/IsRepoTime";
		public const string REPO_TIME = "SystemSetting/RepoSetting/RepoTime";
		public const string IS_MPERCENT = "SystemSetting/RepoSetting/IsMPercent";
		public const string MPERCENT = "SystemSetting/RepoSetting/MPercent";
		public const string IS_MONEY_LIMIT = "SystemSetting/RepoSetting/IsMoneyLimit";
		public const string MONEY_LIMIT = "SystemSetting/RepoSetting/MoneyLimit";
		public const string DEFAULT_MONEY_TYPE = "SystemSetting/RepoSetting/DefaultMoneyType";
		/// <summary>
		/// ADD_DATELIST and the interest monitor keys (IS_MONITOR_INTEREST, CHANGE_PCT, DETA_PCT,
		/// MONITOR_TIME) share the RepoSetting group with the order settings.
		/// </summary>
		public const string ADD_DATELIST = "SystemSetting/RepoSetting/AddDateList";
		public const string REPO_STATUS = "SystemSetting/RepoSetting/RepoStatus";
		public const string IS_POPWINDOW = "SystemSetting/RepoSetting/IsPopWindow";
		public const string IS_MONITOR_INTEREST = "SystemSetting/RepoSetting/IsMonitorInterest";
		public const string CHANGE_PCT = "SystemSetting/RepoSetting/ChangePct";
		public const string DETA_PCT = "SystemSetting/RepoSetting/DetaPct";
		public const string MONITOR_TIME = "SystemSetting/RepoSetting/MonitorTime";
		/// <summary>
		/// Basket auto-import keys live under their own top-level BasketAutoImport path rather than
		/// SystemSetting. IS_ANALYSIS_MODE skips the ParaSetting level.
		/// </summary>
		public const string IS_MONITOR_FILE = "BasketAutoImport/ParaSetting/IsMonitorFile";
		/// <summary>
		/// BASTKET_AUTO_IMPORT__PARA, further down, holds "BasketAutoImport", the top segment of
		/// these keys.
		/// </summary>
		public const string IS_DEFAULT_CHECKED = "BasketAutoImport/ParaSetting/IsDefaultChecked";
		public const string IS_FILTER_PRICE = "BasketAutoImport/ParaSetting/IsFilterPrice";
		public const string IS_TRANS_SWAPEXCHANGETYPE = "BasketAutoImport/ParaSetting/IsTransSwapExchangeType";
		public const string IS_ANALYSIS_MODE = "BasketAutoImport/IsAnalysisMode";
		public const string IS_CHECK_WITHDRAW = "BasketAutoImport/ParaSetting/IsCheckWithdraw";
		public const string IS_DISABLE_ALGOTYPE0 = "BasketAutoImport/ParaSetting/DisableAlgoType0";
		public const string IS_SHOW_LOCAL_ALGO = "BasketAutoImport/ParaSetting/IsShowLocalAlgo";
		/// <summary>
		/// TIME_MOMENT_BEGIN_END holds the end-time key despite its name. It points to
		/// EndTradeTime.
		/// </summary>
		public const string TIME_MOMENT_BEGIN_TIME = "TimeMomentumTrade/ParaSetting/BeginTradeTime";
		public const string TIME_MOMENT_BEGIN_END = "TimeMomentumTrade/ParaSetting/EndTradeTime";
		/// <summary>
		/// The three TimeMomentumTrade keys share their top segment with TIME_MOMENTUM_TRADE,
		/// further down, which is "TimeMomentumTrade".
		/// </summary>
		public const string TIME_MOMENT_WITHDRAW_INTERVAL = "TimeMomentumTrade/ParaSetting/WithdrawInterval";
		/// <summary>
		/// FILE_EXPORT is the parent node of every key below that carries the FileExoprtSetting
		/// path. The misspelled segment is part of the stored path.
		/// </summary>
		public const string FILE_EXPORT = "SystemSetting/FileExoprtSetting";
		/// <summary>
		/// Every key from here to SWAP_STOCK_EXPORTPATH starts with FILE_EXPORT followed by a
		/// slash. For example, EXPORT_TYPE equals FILE_EXPORT + "/ExportType". The values are
		/// written out in full rather than built from FILE_EXPORT, so the parent and its children
		/// have to be edited together.
		/// </summary>
		public const string EXPORT_TYPE = "SystemSetting/FileExoprtSetting/ExportType";
		public const string EXPORT_IS_MONITOR_TIME = "SystemSetting/FileExoprtSetting/IsMonitorTime";
		public const string EXPORT_IS_INCCREATEPUSH = "SystemSetting/FileExoprtSetting/IsIncCreatePush";
		public const string EXPORT_CONTRACT_TYPE = "SystemSetting/FileExoprtSetting/ExportContractType";
		public const string EXPORT_EXCHANGE_TYPE = "SystemSetting/FileExoprtSetting/CurrExchangeType";
		public const string EXPORT_START_TIME = "SystemSetting/FileExoprtSetting/StartTime";
		public const string EXPORT_STOP_TIME = "SystemSetting/FileExoprtSetting/StopTime";
		/// <summary>
		/// StartA and EndA, and StartU and EndU, are stored as two pairs of separate keys.
		/// </summary>
		public const string EXPORT_STARTA = "SystemSetting/FileExoprtSetting/StartA";
		public const string EXPORT_ENDA = "SystemSetting/FileExoprtSetting/EndA";
		public const string EXPORT_STARTU = "SystemSetting/FileExoprtSetting/StartU";
		public const string EXPORT_ENDU = "SystemSetting/FileExoprtSetting/EndU";
		public const string IS_EXPORT_ENTRUST = "SystemSetting/FileExoprtSetting/IsExportEntrust";
		/// <summary>
		/// Each exported data set follows the same pattern: an enable flag, an interval, a minimum
		/// interval, a file name prefix and an export path. A new data set should supply all of
		/// them.
		/// </summary>
		public const string ENTRUST_INTERVAL = "SystemSetting/FileExoprtSetting/EntrustInterval";
		public const string ENTRUST_INTERVAL_MIN = "SystemSetting/FileExoprtSetting/EntrustIntervalMin";
		public const string ENTRUST_PREFIX = "SystemSetting/FileExoprtSetting/EntrustPrefix";
		public const string ENTRUST_EXPORT_PATH = "SystemSetting/FileExoprtSetting/EntrustExportPath";
		public const string IS_EXPORT_DEAL = "SystemSetting/FileExoprtSetting/IsExportDeal";
		public const string DEAL_INTERVAL = "SystemSetting/FileExoprtSetting/DealInterval";
		public const string DEAL_INTERVAL_MIN = "SystemSetting/FileExoprtSetting/DealIntervalMin";
		public const string DEAL_PREFIX = "SystemSetting/FileExoprtSetting/DealPrefix";
		public const string DEAL_EXPORT_PATH = "SystemSetting/FileExoprtSetting/DealExportPath";
		public const string IS_EXPORT_HOLD = "SystemSetting/FileExoprtSetting/IsExportHold";
		public const string HOLD_INTERVAL = "SystemSetting/FileExoprtSetting/HoldInterval";
		public const string HOLD_INTERVAL_MIN = "SystemSetting/FileExoprtSetting/HoldIntervalMin";
		public const string HOLD_PREFIX = "SystemSetting/FileExoprtSetting/HoldPrefix";
		public const string HOLD_EXPORT_PATH = "SystemSetting/FileExoprtSetting/HoldExportPath";
		public const string IS_EXPORT_FUND = "SystemSetting/FileExoprtSetting/IsExportFund";
		public const string FUND_INTERVAL = "SystemSetting/FileExoprtSetting/FundInterval";
		public const string FUND_INTERVAL_MIN = "SystemSetting/FileExoprtSetting/FundIntervalMin";
		public const string FUND_PREFIX = "SystemSetting/FileExoprtSetting/FundPrefix";
		public const string FUND_EXPORT_PATH = "SystemSetting/FileExoprtSetting/FundExportPath";
		public const string IS_EXPORT_FUND_FLOW = "SystemSetting/FileExoprtSetting/IsExportFundFlow";
		/// <summary>
		/// FUND_FLOW_TIME points to the "FundFlowInterval" segment and FUND_FLOW_TIME_MIN to
		/// "FundFlowIntervalMin". Go by the values, which follow the Interval pattern.
		/// </summary>
		public const string FUND_FLOW_TIME = "SystemSetting/FileExoprtSetting/FundFlowInterval";
		public const string FUND_FLOW_TIME_MIN = "SystemSetting/FileExoprtSetting/FundFlowIntervalMin";
		public const string FUND_FLOW_PREFIX = "SystemSetting/FileExoprtSetting/FundFlowPrefix";
		public const string FUND_FLOW_EXPORT_PATH = "SystemSetting/FileExoprtSetting/FundFlowExportPath";
		public const string IS_EXPORT_PURCHASE = "SystemSetting/FileExoprtSetting/IsExportPurchase";
		/// <summary>
		/// Some data sets use a single Time key instead of Interval and IntervalMin.
		/// </summary>
		public const string PURCHASE_TIME = "SystemSetting/FileExoprtSetting/PurchaseTime";
		public const string PURCHASE_PREFIX = "SystemSetting/FileExoprtSetting/PurchasePrefix";
		public const string PURCHASE_EXPORT_PATH = "SystemSetting/FileExoprtSetting/PurchaseExportPath";
		public const string IS_EXPORT_CONTRACT = "SystemSetting/FileExoprtSetting/IsExportContract";
		/// <summary>
		/// Contract and finance each carry a Time key as well as Interval and IntervalMin.
		/// CONTRACT_TIME_MIN and FINANCE_TIME_MIN point to the IntervalMin segment, not to a
		/// TimeMin one.
		/// </summary>
		public const string CONTRACT_TIME = "SystemSetting/FileExoprtSetting/ContractTime";
		public const string CONTRACT_INTERVAL = "SystemSetting/FileExoprtSetting/ContractInterval";
		public const string CONTRACT_TIME_MIN = "SystemSetting/FileExoprtSetting/ContractIntervalMin";
		public const string CONTRACT_PREFIX = "SystemSetting/FileExoprtSetting/ContractPrefix";
		public const string CONTRACT_EXPORT_PATH = "SystemSetting/FileExoprtSetting/ContractExportPath";
		public const string IS_EXPORT_FINANCE = "SystemSetting/FileExoprtSetting/IsExportFinance";
		public const string FINANCE_TIME = "SystemSetting/FileExoprtSetting/FinanceTime";
		public const string FINANCE_INTERVAL = "SystemSetting/FileExoprtSetting/FinanceInterval";
		public const string FINANCE_TIME_MIN = "SystemSetting/FileExoprtSetting/FinanceIntervalMin";
		public const string FINANCE_PREFIX = "SystemSetting/FileExoprtSetting/FinancePrefix";
		public const string FINANCE_EXPORT_PATH = "SystemSetting/FileExoprtSetting/FinanceExportPath";
		public const string IS_EXPORT_CRDT_RATE = "SystemSetting/FileExoprtSetting/IsExportCrdtRate";
		/// <summary>
		/// Credit rate, credit stock, collateral, future rate, future deposit, deliver, historical
		/// capital flow, new stock, credit enable stock and contract relation use a single Time
		/// key, with no interval.
		/// </summary>
		public const string CRDT_RATE_TIME = "SystemSetting/FileExoprtSetting/CrdtRateTime";
		public const string CRDT_RATE_PREFIX = "SystemSetting/FileExoprtSetting/CrdtRatePrefix";
		public const string CRDT_RATE_EXPORT_PATH = "SystemSetting/FileExoprtSetting/CrdtRateExportPath";
		public const string IS_EXPORT_CRDT_STOCK = "SystemSetting/FileExoprtSetting/IsExportCrdtStock";
		public const string CRDT_STOCK_TIME = "SystemSetting/FileExoprtSetting/CrdtStockTime";
		public const string CRDT_STOCK_PREFIX = "SystemSetting/FileExoprtSetting/CrdtStockPrefix";
		public const string CRDT_STOCK_EXPORT_PATH = "SystemSetting/FileExoprtSetting/CrdtStockExportPath";
		public const string IS_EXPORT_CRDT_ASSET = "SystemSetting/FileExoprtSetting/IsExportCrdtAsset";
		/// <summary>
		/// The credit asset and compact flow keys are declared in alternating order. Each is still
		/// a complete set of flag, interval, minimum interval, prefix and path.
		/// </summary>
		public const string IS_EXPORT_COMPACT_FLOW = "SystemSetting/FileExoprtSetting/IsExportCompactFlow";
		public const string CRDT_ASSET_INTERVAL = "SystemSetting/FileExoprtSetting/CrdtAssetInterval";
		public const string COMPACT_FLOW_INTERVAL = "SystemSetting/FileExoprtSetting/CompactFlowInterval";
		public const string CRDT_ASSET_INTERVAL_MIN = "SystemSetting/FileExoprtSetting/CrdtAssetIntervalMin";
		public const string COMPACT_FLOW_INTERVAL_MIN = "SystemSetting/FileExoprtSetting/CompactFlowIntervalMin";
		public const string CRDT_ASSET_PREFIX = "SystemSetting/FileExoprtSetting/CrdtAssetPrefix";
		public const string COMPACT_FLOW_PREFIX = "SystemSetting/FileExoprtSetting/CompactFlowPrefix";
		public const string CRDT_ASSET_EXPORT_PATH = "SystemSetting/FileExoprtSetting/CrdtAssetExportPath";
		public const string COMPACT_FLOW_EXPORT_PATH = "SystemSetting/FileExoprtSetting/CompactFlowExportPath";
		public const string IS_EXPORT_COLLATERAL = "SystemSetting/FileExoprtSetting/IsExportCollateral";
		public const string COLLATERAL_TIME = "SystemSetting/FileExoprtSetting/CollateralTime";
		public const string COLLATERAL_PREFIX = "SystemSetting/FileExoprtSetting/CollateralPrefix";
		public const string COLLATERAL_EXPORT_PATH = "SystemSetting/FileExoprtSetting/CollateralExportPath";
		public const string IS_EXPORT_FUTURE_RATE = "SystemSetting/FileExoprtSetting/IsExportFutureRate";
		public const string FUTURE_RATE_TIME = "SystemSetting/FileExoprtSetting/FutureRateTime";
		public const string FUTURE_RATE_PREFIX = "SystemSetting/FileExoprtSetting/FutureRatePrefix";
		public const string FUTURE_RATE_EXPORT_PATH = "SystemSetting/FileExoprtSetting/FutureRateExportPath";
		public const string IS_EXPORT_FUTURE_DEPOSIT = "SystemSetting/FileExoprtSetting/IsExportFutureDeposit";
		public const string FUTURE_DEPOSIT_TIME = "SystemSetting/FileExoprtSetting/FutureDepositTime";
		public const string FUTURE_DEPOSIT_PREFIX = "SystemSetting/FileExoprtSetting/FutureDepositPrefix";
		public const string FUTURE_DEPOSIT_EXPORT_PATH = "SystemSetting/FileExoprtSetting/FutureDepositExportPath";
		public const string IS_EXPORT_DELIVER = "SystemSetting/FileExoprtSetting/IsExportDeliver";
		public const string DELIVER_TIME = "SystemSetting/FileExoprtSetting/DeliverTime";
		public const string DELIVER_PREFIX = "SystemSetting/FileExoprtSetting/DeliverPrefix";
		public const string DELIVER_EXPORT_PATH = "SystemSetting/FileExoprtSetting/DeliverExportPath";
		public const string IS_EXPORT_HISCAPITALFLOW = "SystemSetting/FileExoprtSetting/IsExportHisCapitalFlow";
		public const string HISCAPITALFLOW_TIME = "SystemSetting/FileExoprtSetting/HisCapitalFlowTime";
		public const string HISCAPITALFLOW_PREFIX = "SystemSetting/FileExoprtSetting/HisCapitalFlowPrefix";
		public const string HISCAPITALFLOW_EXPORT_PATH = "SystemSetting/FileExoprtSetting/HisCapitalFlowExportPath";
		public const string IS_EXPORT_NEWSTOCKGET = "SystemSetting/FileExoprtSetting/IsExportNewStockGet";
		public const string NEWSTOCKGET_TIME = "SystemSetting/FileExoprtSetting/NewStockGetTime";
		public const string NEWSTOCKGET_PREFIX = "SystemSetting/FileExoprtSetting/NewStockGetPrefix";
		public const string NEWSTOCKGET_EXPORT_PATH = "SystemSetting/FileExoprtSetting/NewStockGetExportPath";
		/// <summary>
		/// The algo entrust and algo deal sets follow the interval pattern of entrust and deal.
		/// </summary>
		public const string IS_EXPORT_ALGOENTRUST = "SystemSetting/FileExoprtSetting/IsExportAlgoEntrust";
		public const string ALGOENTRUST_INTERVAL = "SystemSetting/FileExoprtSetting/AlgoEntrustInterval";
		public const string ALGOENTRUST_INTERVAL_MIN = "SystemSetting/FileExoprtSetting/AlgoEntrustIntervalMin";
		public const string ALGOENTRUST_PREFIX = "SystemSetting/FileExoprtSetting/AlgoEntrustPrefix";
		public const string ALGOENTRUST_EXPORT_PATH = "SystemSetting/FileExoprtSetting/AlgoEntrustExportPath";
		public const string IS_EXPORT_ALGODEAL = "SystemSetting/FileExoprtSetting/IsExportAlgoDeal";
		public const string ALGODEAL_INTERVAL = "SystemSetting/FileExoprtSetting/AlgoDealInterval";
		public const string ALGODEAL_INTERVAL_MIN = "SystemSetting/FileExoprtSetting/AlgoDealIntervalMin";
		public const string ALGODEAL_PREFIX = "SystemSetting/FileExoprtSetting/AlgoDealPrefix";
		public const string ALGODEAL_EXPORT_PATH = "SystemSetting/FileExoprtSetting/AlgoDealExportPath";
		public const string IS_EXPORT_CRDT_ENABLE_STOCK = "SystemSetting/FileExoprtSetting/IsExportCrdtEnableStock";
		public const string CRDT_ENABLE_STOCK_TIME = "SystemSetting/FileExoprtSetting/CrdtEnableStockTime";
		public const string CRDT_ENABLE_STOCK_PREFIX = "SystemSetting/FileExoprtSetting/CrdtEnableStockPrefix";
		public const string CRDT_ENABLE_STOCK_EXPORT_PATH = "SystemSetting/FileExoprtSetting/CrdtEnableStockExportPath";
		public const string IS_EXPORT_CONTRACT_RELATION = "SystemSetting/FileExoprtSetting/IsExportContractRelation";
		public const string CONTRACT_RELATION_TIME = "SystemSetting/FileExoprtSetting/ContractRelationTime";
		public const string CONTRACT_RELATION_PREFIX = "SystemSetting/FileExoprtSetting/ContractRelationPrefix";
		public const string CONTRACT_RELATION_EXPORT_PATH = "SystemSetting/FileExoprtSetting/ContractRelationExportPath";
		/// <summary>
		/// In the swap sets, the constant names end in EXPORTPATH, while the stored segments end in
		/// "ExportPath".
		/// </summary>
		public const string IS_EXPORT_SWAP_OPTI_VALUETABLE = "SystemSetting/FileExoprtSetting/IsExportSwapOptiValueTable";
		public const string SWAP_OPTI_VALUETABLE_INTERVAL = "SystemSetting/FileExoprtSetting/SwapOptiValueTableInterval";
		public const string SWAP_OPTI_VALUETABLE_INTERVAL_MIN = "SystemSetting/FileExoprtSetting/SwapOptiValueTableIntervalMin";
		public const string SWAP_OPTI_VALUETABLE_PREFIX = "SystemSetting/FileExoprtSetting/SwapOptiValueTablePrefix";
		public const string SWAP_OPTI_VALUETABLE_EXPORTPATH = "SystemSetting/FileExoprtSetting/SwapOptiValueTableExportPath";
		public const string IS_EXPORT_SWAP_DEAL_DETAIL = "SystemSetting/FileExoprtSetting/IsExportSwapDealDetail";
		public const string SWAP_DEAL_DETAIL_INTERVAL = "SystemSetting/FileExoprtSetting/SwapDealDetailInterval";
		public const string SWAP_DEAL_DETAIL_INTERVAL_MIN = "SystemSetting/FileExoprtSetting/SwapDealDetailIntervalMin";
		public const string SWAP_DEAL_DETAIL_PREFIX = "SystemSetting/FileExoprtSetting/SwapDealDetailPrefix";
		public const string SWAP_DEAL_DETAIL_EXPORTPATH = "SystemSetting/FileExoprtSetting/SwapDealDetailExportPath";
		public const string IS_EXPORT_SWAP_OPTI_PREPAY = "SystemSetting/FileExoprtSetting/IsExportSwapOptiPrePay";
		public const string SWAP_OPTI_PREPAY_INTERVAL = "SystemSetting/FileExoprtSetting/SwapOptiPrePayInterval";
		public const string SWAP_OPTI_PREPAY_INTERVAL_MIN = "SystemSetting/FileExoprtSetting/SwapOptiPrePayIntervalMin";
		public const string SWAP_OPTI_PREPAY_PREFIX = "SystemSetting/FileExoprtSetting/SwapOptiPrePayPrefix";
		public const string SWAP_OPTI_PREPAY_EXPORTPATH = "SystemSetting/FileExoprtSetting/SwapOptiPrePayExportPath";
		public const string IS_EXPORT_SWAP_OPTI_PREPAYFLOW = "SystemSetting/FileExoprtSetting/IsExportSwapOptiPrepayFlow";
		public const string SWAP_OPTI_PREPAYFLOW_INTERVAL = "SystemSetting/FileExoprtSetting/SwapOptiPrepayFlowInterval";
		public const string SWAP_OPTI_PREPAYFLOW_INTERVAL_MIN = "SystemSetting/FileExoprtSetting/SwapOptiPrepayFlowIntervalMin";
		public const string SWAP_OPTI_PREPAYFLOW_PREFIX = "SystemSetting/FileExoprtSetting/SwapOptiPrepayFlowPrefix";
		public const string SWAP_OPTI_PREPAYFLOW_EXPORTPATH = "SystemSetting/FileExoprtSetting/SwapOptiPrepayFlowExportPath";
		public const string IS_EXPORT_SWAP_OPTI_STRUDETAIL = "SystemSetting/FileExoprtSetting/IsExportSwapOptiStruDetail";
		/// <summary>
		/// This constant's name has an extra underscore compared with its neighbours, but its value
		/// follows the same SwapOptiStruDetail pattern.
		/// </summary>
		public const string SWAP_OPTI_STRU_DETAIL_INTERVAL = "SystemSetting/FileExoprtSetting/SwapOptiStruDetailInterval";
		public const string SWAP_OPTI_STRUDETAIL_INTERVAL_MIN = "SystemSetting/FileExoprtSetting/SwapOptiStruDetailIntervalMin";
		public const string SWAP_OPTI_STRUDETAIL_PREFIX = "SystemSetting/FileExoprtSetting/SwapOptiStruDetailPrefix";
		public const string SWAP_OPTI_STRUDETAIL_EXPORTPATH = "SystemSetting/FileExoprtSetting/SwapOptiStruDetailExportPath";
		public const string IS_EXPORT_SWAP_SPLIT_DEAL = "SystemSetting/FileExoprtSetting/IsExportSwapSplitDeal";
		public const string SWAP_SPLIT_DEAL_INTERVAL = "SystemSetting/FileExoprtSetting/SwapSplitDealInterval";
		public const string SWAP_SPLIT_DEAL_INTERVAL_MIN = "SystemSetting/FileExoprtSetting/SwapSplitDealIntervalMin";
		public const string SWAP_SPLIT_DEAL_PREFIX = "SystemSetting/FileExoprtSetting/SwapSplitDealPrefix";
		public const string SWAP_SPLIT_DEAL_EXPORTPATH = "SystemSetting/FileExoprtSetting/SwapSplitDealExportPath";
		public const string IS_EXPORT_SWAP_STOCK = "SystemSetting/FileExoprtSetting/IsExportSwapStock";
		public const string SWAP_STOCK_INTERVAL = "SystemSetting/FileExoprtSetting/SwapStockInterval";
		public const string SWAP_STOCK_INTERVAL_MIN = "SystemSetting/FileExoprtSetting/SwapStockIntervalMin";
		/// <summary>
		/// The swap stock set has Interval, IntervalMin and Time keys together.
		/// </summary>
		public const string SWAP_STOCK_TIME = "SystemSetting/FileExoprtSetting/SwapStockTime";
		public const string SWAP_STOCK_PREFIX = "SystemSetting/FileExoprtSetting/SwapStockPrefix";
		public const string SWAP_STOCK_EXPORTPATH = "SystemSetting/FileExoprtSetting/SwapStockExportPath";
		/// <summary>
		/// Quick entrust keys are grouped under QuickEntrustSetting.
		/// </summary>
		public const string IS_BUY_ALL = "SystemSetting/QuickEntrustSetting/IsBuyAll";
		public const string QUICK_ENTRUST_FIXEDMONEY = "SystemSetting/QuickEntrustSetting/QuickEntrustFixedMoney";
		public const string QUICK_ENTRUST_FIXEDAMOUNT_BUY = "SystemSetting/QuickEntrustSetting/QuickEntrustFixedAmountBuy";
		public const string QUICK_ENTRUST_FIXEDAMOUNT_SELL = "SystemSetting/QuickEntrustSetting/QuickEntrustFixedAmountSell";
		public const string QUICK_ENTRUST_BUY_PRICE = "SystemSetting/QuickEntrustSetting/QuickEntrustBuyPrice";
		public const string QUICK_ENTRUST_SELL_PRICE = "SystemSetting/QuickEntrustSetting/QuickEntrustSellPrice";
		public const string QUICK_ENTRUST_PRICE_SELECT_MODE = "SystemSetting/QuickEntrustSetting/QuickEntrustPriceSelectMode";
		public const string IS_AUTO_FILL_PRICE = "SystemSetting/QuickEntrustSetting/IsAutoFillPrice";
		public const string IS_AUTO_REFRESH_PRICE = "SystemSetting/QuickEntrustSetting/IsAutoRefreshPrice";
		public const string IS_CAN_STOCK_ENTRUST = "SystemSetting/QuickEntrustSetting/IsCanStockEntrust";
		public const string IS_AUTO_ENTRUST_AFTER_PRICE = "SystemSetting/QuickEntrustSetting/IsAutoEntrustAfterPrice";
		/// <summary>
		/// The stored segment is "EnableBuyRadio".
		/// </summary>
		public const string QUICK_ENTRUST_ENABLE_BUY_RADIO = "SystemSetting/QuickEntrustSetting/EnableBuyRadio";
		public const string IS_CHECKED_ENABLED_BUY_AMOUNT = "SystemSetting/QuickEntrustSetting/IsCheckedEnableBuyAmount";
		public const string IS_CHANGE_FOCUS_AFTER_WITHDRAW = "SystemSetting/QuickEntrustSetting/IsChangeFocusAfterWithdraw";
		public const string IS_AUTO_PANEL_FOCUS = "SystemSetting/QuickEntrustSetting/IsAutoPanelFocus";
		public const string QUICK_IS_FILTER_SELF_ENTRUST = "SystemSetting/QuickEntrustSetting/IsFilterSelfEntrust";
		public const string IS_FOCUS_PRICE_AFTER_WITHDRAW = "SystemSetting/QuickEntrustSetting/IsFocusPriceAfterWithdraw";
		public const string IS_FOCUS_PRICE_ON_SWITCH_PANEL = "SystemSetting/QuickEntrustSetting/IsFocusPriceOnSwitchPanel";
		/// <summary>
		/// ETF trend settings and ETF auto-arbitrage settings live in separate groups.
		/// </summary>
		public const string ETF_TRADE_AUTOWITHDRAW_TIME = "SystemSetting/ETFTrendSetting/ETFTradeAutoWithdrawTime";
		public const string ETF_TREND_SETTING_IS_ENABLE_MONITOR = "SystemSetting/ETFTrendSetting/IsEnableMonitor";
		public const string ETF_AUTO_ARBITRAGE_IS_ENABLE_TRADE = "SystemSetting/ETFAutoArbitrageSetting/IsEnableTrade";
		public const string ETF_AUTO_ARBITRAGE_ETF_BUY_HANDICAP_TYPE = "SystemSetting/ETFAutoArbitrageSetting/ETFBuyHandicapType";
		public const string ETF_AUTO_ARBITRAGE_ETF_SELL_HANDICAP_TYPE = "SystemSetting/ETFAutoArbitrageSetting/ETFSellHandicapType";
		public const string ETF_AUTO_ARBITRAGE_STOCK_BUY_HANDICAP_TYPE = "SystemSetting/ETFAutoArbitrageSetting/StockBuyHandicapType";
		public const string ETF_AUTO_ARBITRAGE_STOCK_SELL_HANDICAP_TYPE = "SystemSetting/ETFAutoArbitrageSetting/StockSellHandicapType";
		public const string ETF_AUTO_ARBITRAGE_COMPONENT_ENTRUST_UNIT = "SystemSetting/ETFAutoArbitrageSetting/ComponentEntrustUnit";
		/// <summary>
		/// The premium and discount thresholds are separate keys. REPLACE_RADIO, further down,
		/// closes the group.
		/// </summary>
		public const string ETF_AUTO_ARBITRAGE_PREMIUM_PROFIT_RADIO = "SystemSetting/ETFAutoArbitrageSetting/PremiumProfitRadio";
		public const string ETF_AUTO_ARBITRAGE_DISCOUNT_PROFIT_RADIO = "SystemSetting/ETFAutoArbitrageSetting/DiscountProfitRadio";
		public const string ETF_AUTO_ARBITRAGE_AUTOWITHDRAW_TIME = "SystemSetting/ETFAutoArbitrageSetting/AutoWithdrawTime";
		public const string ETF_AUTO_ARBITRAGE_TRIGGER_INTERVAL = "SystemSetting/ETFAutoArbitrageSetting/TriggerInterval";
		public const string ETF_AUTO_ARBITRAGE_MONITOR_START_TIME = "SystemSetting/ETFAutoArbitrageSetting/MonitorStartTime";
		public const string ETF_AUTO_ARBITRAGE_MONITOR_END_TIME = "SystemSetting/ETFAutoArbitrageSetting/MonitorEndTime";
		/// <summary>
		/// Four rate keys cover buying and selling stock and buying and selling the ETF.
		/// </summary>
		public const string ETF_AUTO_ARBITRAGE_BUY_STOCK_RATE = "SystemSetting/ETFAutoArbitrageSetting/BuyStockRate";
		public const string ETF_AUTO_ARBITRAGE_SELL_STOCK_RATE = "SystemSetting/ETFAutoArbitrageSetting/SellStockRate";
		public const string ETF_AUTO_ARBITRAGE_BUY_ETF_RATE = "SystemSetting/ETFAutoArbitrageSetting/BuyETFRate";
		public const string ETF_AUTO_ARBITRAGE_SELL_ETF_RATE = "SystemSetting/ETFAutoArbitrageSetting/SellETFRate";
		public const string ETF_AUTO_ARBITRAGE_REPLACE_RADIO = "SystemSetting/ETFAutoArbitrageSetting/ReplaceRadio";
		/// <summary>
		/// IS_ENABLE_DEFAULT_PERCENT sits under StrategyMonitor and IS_ENABLE_BIG_FONTSIZE under
		/// GrabTrade. Neither is under SystemSetting.
		/// </summary>
		public const string IS_ENABLE_DEFAULT_PERCENT = "StrategyMonitor/IsEnableDefaultPercent";
		public const string IS_ENABLE_BIG_FONTSIZE = "GrabTrade/IsEnableBigFontSize";
		/// <summary>
		/// These three keys are group-level nodes under SystemSetting with no item segment.
		/// </summary>
		public const string QT_DOWNLOAD_SETTING = "SystemSetting/QtDownloadSetting";
		public const string AI_TOOL_SETTING = "SystemSetting/AIToolSetting";
		public const string SWAP_SPLIT_MODE = "SystemSetting/SwapSplitMode";
		/// <summary>
		/// The Default keys hold the last-used user, node and station. Renaming them loses the
		/// remembered selection.
		/// </summary>
		public const string DEFAULT_USER = "Default/CurrentUser";
		/// <summary>
		/// The ordinary and credit cloud nodes are remembered separately.
		/// </summary>
		public const string DEFAULT_CLOUDNODE = "Default/CurrentCloudNode";
		public const string DEFAULT_CRDT_CLOUDNODE = "Default/CurrentCrdtCloudNode";
		/// <summary>
		/// This key has no group prefix, so it sits at the root of its store.
		/// </summary>
		public const string HISTORY_USER = "UserList";
		/// <summary>
		/// Each account kind has its own remembered user key, so switching one kind does not
		/// overwrite another.
		/// </summary>
		public const string DEFAULT_FUTU_USER = "Default/CurrentFutuUser";
		public const string DEFAULT_OPTION_USER = "Default/CurrentOptionUser";
		public const string DEFAULT_SWAP_USER = "Default/CurrentSwapUser";
		public const string DEFAULT_OTC_SWAP_USER = "Default/CurrentOTCSwapUser";
		public const string DEFAULT_CREDIT_USER = "Default/CurrentCreditUser";
		public const string DEFAULT_OTC_OPERATOR = "Default/CurrentOTCOperator";
		/// <summary>
		/// The trade, quote, level-2, future and swap stations are separate keys.
		/// </summary>
		public const string DEFAULT_TRADE_STATION = "Default/TradeStation";
		public const string DEFAULT_TRADE_GROUP = "Default/TradeGroup";
		public const string DEFAULT_SWAP_GROUP = "Default/SwapGroup";
		public const string DEFAULT_QUOTE_STATION = "Default/QuoteStation";
		/// <summary>
		/// The L1 and L2 real-connect stations are stored apart from DEFAULT_QUOTE_STATION and
		/// DEFAULT_LEVEL2_STATION.
		/// </summary>
		public const string L1_REAL_CONNECT_QUOTE_STATION = "Default/L1RealConnectQuoteStation";
		public const string L2_REAL_CONNECT_QUOTE_STATION = "Default/L2RealConnectQuoteStation";
		public const string DEFAULT_LEVEL2_STATION = "Default/Level2Station";
		public const string DEFAULT_FUTURE_STATION = "Default/FutureStation";
		public const string DEFAULT_SWAP_STATION = "Default/SwapStation";
		public const string DEFAULT_TRADE_STYLE = "Default/TradeStyle";
		public const string DEFAULT_MENUID = "Default/MenuID";
		public const string DEFAULT_THEME = "Default/Theme";
		/// <summary>
		/// LOCAL, further down, is defined as this constant. Changing this value also changes LOCAL
		/// and every key formatted with it through USERTYPE_ACCOUNT.
		/// </summary>
		public const string DEFAULT_ACCOUNT_GROUP = "Default/AccountGroup";
		/// <summary>
		/// This key also has no group prefix.
		/// </summary>
		public const string DEFAULT_AM_ASSET_INFO = "AmAssetInfo";
		/// <summary>
		/// Message topic names. Publishers and subscribers must use the same string, so rename both
		/// sides together.
		/// </summary>
		public const string TOPIC_ENTRUST_RETURN = "Topic/EntrustReturnTopic";
		/// <summary>
		/// Every topic here starts with "Topic/". A topic declared without that prefix would not
		/// match a subscriber that uses the prefixed form.
		/// </summary>
		public const string TOPIC_DEAL_RETURN = "Topic/DealReturnTopic";
		public const string TOPIC_FUTU_ENTRUST_DEAL_RETURN = "Topic/FutuEntrustDealReturnTopic";
		public const string TOPIC_OPTION_ENTRUST_RETURN = "Topic/OptionEntrustReturnTopic";
		public const string TOPIC_OPTION_DEAL_RETURN = "Topic/OptionDealReturnTopic";
		public const string TOPIC_HOLDING_CHANGE_RETURN = "Topic/HoldingChangeReturnTopic";
		public const string TOPIC_CLIENT_LOGOUT_RETURN = "Topic/ClientLogoutReturnTopic";
		public const string TOPIC_AUTO_SETT_RETURN = "Topic/AutoSettReturnTopic";
		/// <summary>
		/// The stored topic is "NoticePushTopic", without the Return that the constant name
		/// carries.
		/// </summary>
		public const string TOPIC_NOTICE_PUSH_RETURN = "Topic/NoticePushTopic";
		public const string TOPIC_RISK_WARN_PUSH = "Topic/RiskWarnPushTopic";
		public const string TOPIC_SCHEME_STATUS_PUSH = "Topic/SchemeStatusPushTopic";
		public const string TOPIC_SCHEME_DETAIL_STATUS_PUSH = "Topic/SchemeDetailStatusPushTopic";
		public const string TOPIC_SCHEME_DATE_PUSH = "Topic/SchemeDatePushTopic";
		public const string TOPIC_SCHEME_DETAIL_DATE_PUSH = "Topic/SchemeDetailDatePushTopic";
		public const string TOPIC_SCHEME_DETAIL_ENTRUST_PUSH = "Topic/SchemeDetailEntrustPushTopic";
		public const string TOPIC_SCHEME_ENTRUST_PUSH = "Topic/SchemeEntrustPushTopic";
		/// <summary>
		/// The algo bar topics come in entrust, withdraw and scheme families. The waste and confirm
		/// topics are separate strings from the plain entrust and withdraw topics.
		/// </summary>
		public const string TOPIC_ALGO_BAR_ENTRUST_WASTE = "Topic/AlgoBarEntrustWasteTopic";
		public const string TOPIC_ALGO_BAR_ENTRUST = "Topic/AlgoBarEntrustTopic";
		public const string TOPIC_ALGO_BAR_ENTRUST_CONFIRM = "Topic/AlgoBarEntrustConfirmTopic";
		public const string TOPIC_ALGO_BAR_WITHDRAW_SUCCESS = "Topic/AlgoBarWithdrawSuccessTopic";
		public const string TOPIC_ALGO_BAR_WITHDRAW = "Topic/AlgoBarWithdrawTopic";
		public const string TOPIC_ALGO_BAR_WITHDRAW_WASTE = "Topic/AlgoBarWithdrawWasteTopic";
		public const string TOPIC_ALGO_BAR_REAL_DEAL = "Topic/AlgoBarRealDealTopic";
		public const string TOPIC_ALGO_BAR_SCHEME = "Topic/AlgoBarSchemeTopic";
		public const string TOPIC_ALGO_BAR_SCHEME_NEW = "Topic/AlgoBarSchemeNewTopic";
		public const string TOPIC_ALGO_BAR_SCHEME_FINISH_RATIO = "Topic/AlgoBarSchemeFinishRatioTopic";
		public const string TOPIC_ALGO_BAR_SCHEME_STOCK_SUM = "Topic/AlgoBarSchemeStockSumTopic";
		public const string TOPIC_OTC_DIRECT_STATUS_PUSH = "Topic/OTCDirectStatusPushTopic";
		public const string TOPIC_SWAP_ENTRUST_RETURN = "Topic/SwapEntrustReturnTopic";
		public const string TOPIC_SWAP_DEAL_RETURN = "Topic/SwapDealReturnTopic";
		/// <summary>
		/// This value ends in "StrategySignalTopic". TOPIC_QUANT_SERVER_CHANGE below ends in
		/// "QuantServerChange", without the Topic suffix.
		/// </summary>
		public const string TOPIC_STRATEGY_SIGNAL_RETURN = "Topic/StrategySignalTopic";
		public const string TOPIC_RISK_STOCK_NOTICE_PUSH = "Topic/RiskStockNoticeTopic";
		public const string TOPIC_QUANT_SERVER_CHANGE = "Topic/QuantServerChange";
		/// <summary>
		/// Module names are bare, with no group prefix, except the ones under System and
		/// Dictionary.
		/// </summary>
		public const string MODULE_TRADE_STATION = "TradeStation";
		public const string MODULE_QUOTE_STATION = "QuoteStation";
		public const string MODULE_LEVEL2_STATION = "Level2Station";
		public const string MODULE_LEVEL2_CONFIG = "Level2Config";
		public const string MODULE_AGW_ACCOUNT_CONFIG = "AGWAccountConfig";
		/// <summary>
		/// This module name starts with digits and a dot and contains non-ASCII text, unlike its
		/// neighbours. Any file or store that holds it must keep the encoding of that text intact.
		/// </summary>
		public const string MODULE_FUTURE_STATION = "141.期货开户服务器";
		public const string MODULE_SWAP_STATION = "SwapStation";
		/// <summary>
		/// The two System modules and Dictionary/MoneyType carry a group prefix.
		/// DICTIONARY_TRADE_FREQUENCY, further down, shares the Dictionary prefix.
		/// </summary>
		public const string MODULE_SKIN_THEME_STYLE = "System/SkinThemeStyle";
		public const string MODULE_TRADE_STYLE = "System/TradeStyle";
		public const string MODULE_SHORTCUT = "Shortcut";
		public const string MODULE_MONEY_TYPE = "Dictionary/MoneyType";
		/// <summary>
		/// The Limit keys hold the end-date mode and the default and maximum day counts under a
		/// Limit group.
		/// </summary>
		public const string SYSTEM_LIMIT_ENDDATE = "Limit/EndDateMode";
		public const string SYSTEM_LIMIT_DEFAULT = "Limit/DefaultDays";
		public const string SYSTEM_LIMIT_MAXDAYS = "Limit/MaxDays";
		/// <summary>
		/// DefaultConfig keys. Some keys keep a non-standard spelling or case, such as
		/// "isPromptEnterUrgent", "Approprate" and "Reporting", and must stay exactly as written to
		/// match the stored keys.
		/// </summary>
		public const string SYSTEM_CONFIG_RISKCHECK = "DefaultConfig/EnableRiskCheck";
		/// <summary>
		/// The first four DefaultConfig constants use a SYSTEM_CONFIG_ prefix, but their values sit
		/// under DefaultConfig like the DEFAULT_CONFIG_* keys.
		/// </summary>
		public const string SYSTEM_CONFIG_ONE_KEY_TRANSFER = "DefaultConfig/EnableOneKeyTransfer";
		public const string SYSTEM_CONFIG_DAYTRADE_ENABLE_ACCOUNT_EXCHANGE = "DefaultConfig/DayTradeEnableAccountExchange";
		public const string SYSTEM_CONFIG_LOGIN_NEED_SECTION_NO = "DefaultConfig/LoginNeedSectionNo";
		public const string DEFAULT_CONFIG_MARKET_SIMULATION_KEY = "DefaultConfig/MarketSimulationKey";
		public const string DEFAULT_CONFIG_ENABLE_CAPTCHA_CHECK = "DefaultConfig/EnableCaptchaCheck";
		public const string DEFAULT_CONFIG_ENABLE_APPROPRATE_CHECK = "DefaultConfig/EnableApproprateCheck";
		public const string DEFAULT_CONFIG_ENABLE_FUND_APPROPRATE_CHECK = "DefaultConfig/EnableFundApproprateCheck";
		public const string DEFAULT_CONFIG_ISCHECKACCOUNTRELATION = "DefaultConfig/IsCheckAccountRelation";
		/// <summary>
		/// The stored segment is "IsSignAppropriateness", which does not follow the constant name.
		/// Lookups use the value.
		/// </summary>
		public const string DEFAULT_CONFIG_REGISTE_SURE_FLAG = "DefaultConfig/IsSignAppropriateness";
		public const string DEFAULT_CONFIG_IS_SUPPORT_BUYREPO = "DefaultConfig/IsSupportBuyRepo";
		public const string DEFAULT_CONFIG_SUGGEST_FEEDBACK = "DefaultConfig/SuggestFeedback";
		public const string DEFAULT_CONFIG_SECURITY_INFO = "DefaultConfig/SecurityInfo";
		public const string DEFAULT_CONFIG_CLIENT_INFO = "DefaultConfig/ClientInfo";
		public const string DEFAULT_CONFIG_ISCHECKLOGINMANAGER = "DefaultConfig/IsCheckLoginManager";
		public const string DEFAULT_CONFIG_QUERY_REQUEST_NUM = "DefaultConfig/QueryRequestNum";
		public const string DEFAULT_CONFIG_IS_SUPPORT_USER_TOKEN = "DefaultConfig/IsSupportUserToken";
		/// <summary>
		/// The UFX password-modify and heartbeat switches are separate keys.
		/// </summary>
		public const string DEFAULT_CONFIG_IS_ENABLE_UFX_PWD_MOD = "DefaultConfig/IsEnableUfxPwdMod";
		public const string DEFAULT_CONFIG_IS_ENABLE_UFX_HEART_BEAT = "DefaultConfig/IsEnableUfxHeartbeat";
		public const string DEFAULT_CONFIG_IS_FORCE_UPDATE = "DefaultConfig/IsForceUpdate";
		public const string DEFAULT_CONFIG_IS_SECU_ENTRUST_AUTO_SPLIT = "DefaultConfig/IsSecuEntrustAutoSplit";
		public const string DEFAULT_CONFIG_IS_MARGIN_ENTRUST_AUTO_SPLIT = "DefaultConfig/IsMarginEntrustAutoSplit";
		public const string DEFAULT_CONFIG_IS_SHOW_IPV6 = "DefaultConfig/IsShowIPv6";
		public const string DEFAULT_CONFIG_IS_SHOW_QRYMODE = "DefaultConfig/IsShowQryMode";
		public const string DEFAULT_CONFIG_ENABLE_CHALLENGE = "DefaultConfig/EnableChallenge";
		/// <summary>
		/// The stored segment is "IsCaluCurrentAmount".
		/// </summary>
		public const string DEFAULT_CONFIG_IS_CALU_CURR_AMOUNT = "DefaultConfig/IsCaluCurrentAmount";
		public const string DEFAULT_CONFIG_IS_SHOW_FILE_EXPORT = "DefaultConfig/IsShowFileExport";
		public const string DEFAULT_CONFIG_LOGIN_OPERATOR_TEXT = "DefaultConfig/LoginOperatorText";
		public const string DEFAULT_CONFIG_IS_SUBSCRIPT_RISK = "DefaultConfig/IsSubScriptRisk";
		/// <summary>
		/// The stored segment ends in "FundAccount", spelled differently from the constant name.
		/// </summary>
		public const string DEFAULT_CONFIG_IS_AUTO_LOGIN_BIND_FUNDACCOUTN = "DefaultConfig/IsAutoLoginBindFundAccount";
		public const string DEFAULT_CONFIG_IS_USER_KEY_BOARD = "DefaultConfig/IsUseKeyboard";
		public const string DEFAULT_CONFIG_IS_WITHOUT_DATABASE = "DefaultConfig/IsWithoutDataBase";
		public const string DEFAULT_CONFIG_IS_OTC_SWAP_MODE = "DefaultConfig/IsOTCSwapMode";
		/// <summary>
		/// The OTC server and fast-transfer keys sit next to DEFAULT_CONFIG_IS_OTC_SWAP_MODE but
		/// are separate settings.
		/// </summary>
		public const string DEFAULT_CONFIG_OTC_HTTP_SERVER = "DefaultConfig/OTCFundHttpServer";
		public const string DEFAULT_CONFIG_OTC_ENABLE_FASTTRANSFER = "DefaultConfig/OTCFundEnableFastTransfer";
		public const string DEFAULT_MUL_CONTROL_TEXT = "DefaultConfig/MulControlText";
		public const string DEFAULT_CONFIG_ENABLE_QUERY_AGREEMENT = "DefaultConfig/EnableQueryAgreement";
		public const string DEFAULT_CONFIG_IS_OTC_DIRECT_MODE = "DefaultConfig/IsOTCDirectMode";
		public const string DEFAULT_CONFIG_IS_KCXP_AUTO_GET_COMPACT_APPLY_DAYS = "DefaultConfig/IsKCXPAutoGetCompactApplyDays";
		public const string DEFAULT_CONFIG_IS_CHECK_ACCOUNT_IDNO = "DefaultConfig/IsCheckAccountIdNo";
		public const string DEFAULT_CONFIG_IS_UPDATE_FUND_HOLD_BY_RETURN = "DefaultConfig/IsUpdateFundHoldByReturn";
		public const string DEFAULT_CONFIG_IS_ENABLE_RISK_WARN_NOTICE = "DefaultConfig/IsEnableRiskWarnNotice";
		/// <summary>
		/// The key name begins with digits; it is still just a path segment.
		/// </summary>
		public const string DEFAULT_CONFIG_362963_REQUEST_PRAM = "DefaultConfig/362963RequestPram";
		public const string DEFAULT_CONFIG_OTC_FUND_EN_PRODCODE_KIND = "DefaultConfig/OTCFundEnProdcodeKind";
		public const string DEFAULT_CONFIG_MARGIN_COMPACT_RIGHT_STR = "DefaultConfig/MarginCompactRightStr";
		public const string DEFAULT_CONFIG_IS_DATA_SERVICE_MODE = "DefaultConfig/IsDataServiceMode";
		public const string DEFAULT_CONFIG_IS_SWAP_MODE = "DefaultConfig/IsSwapMode";
		public const string DEFAULT_CONFIG_IS_SHOW_HELP_DOCUMENT = "DefaultConfig/IsShowHelpDocument";
		/// <summary>
		/// The stored segment is "IsEncryPW".
		/// </summary>
		public const string DEFAULT_CONFIG_IS_ISENCRYPW = "DefaultConfig/IsEncryPW";
		public const string DEFAULT_CONFIG_IS_SECU_BATCH_ENTRUST = "DefaultConfig/IsSecuBatchEntrust";
		public const string DEFAULT_CONFIG_IS_CHECK_USER_GROUP = "DefaultConfig/IsCheckUserGroup";
		public const string DEFAULT_CONFIG_SUPPORT_DELIVER_QUERY = "DefaultConfig/SupportDeliverQuery";
		public const string DEFAULT_CONFIG_NOTIFICATION_COUNT_DOWN = "DefaultConfig/NotificationCountDown";
		public const string DEFAULT_CONFIG_AGREEMENT_CHECK_CONFIRM_MESSAGE = "DefaultConfig/AgreementCheckConfirmMessage";
		public const string DEFAULT_CONFIG_IS_QUOTE_REOPRTING = "DefaultConfig/IsQuoteReporting";
		public const string DEFAULT_CONFIG_ENABLE_CHECK_REGISTRATION_AGREEMENT = "DefaultConfig/EnableCheckRegistrationAgreement";
		public const string DEFAULT_CONFIG_STOCK_RISK_NOTICE = "DefaultConfig/StockRiskNotice";
		public const string DEFAULT_CONFIG_NOTICE_CONFIRM_MESSAGE = "DefaultConfig/NoticeConfirmMessage";
		public const string DEFAULT_CONFIG_IS_ENABLE_ONEKEY_NEWSTOCK = "DefaultConfig/IsEnableOneKeyNewStock";
		public const string DEFAULT_CONFIG_IS_COMFIRM_NOTICE_INFO = "DefaultConfig/IsComfirmNoticeInfo";
		public const string DEFAULT_CONFIG_IS_ALGO_T0_HIDE_CREDIT = "DefaultConfig/IsAlgoT0HideCredit";
		/// <summary>
		/// RobinCheckInterval is one key under DefaultConfig. Its value's unit is decided by
		/// whatever reads it.
		/// </summary>
		public const string DEFAULT_CONFIG_ROBIN_CHECK_INTERVAL = "DefaultConfig/RobinCheckInterval";
		public const string DEFAULT_CONFIG_IS_XC_MODE = "DefaultConfig/IsXCMode";
		public const string DEFAULT_CONFIG_MS_API_MODE = "DefaultConfig/MSApiMode";
		public const string DEFAULT_CONFIG_IS_CLOUD_UNITY_MODE = "DefaultConfig/IsCloudUnityMode";
		public const string DEFAULT_CONFIG_IS_VALNORA_CLIENT = "DefaultConfig/IsVALNORAClient";
		public const string DEFAULT_CONFIG_SUPPORT_ETF_SUBSCRIBE = "DefaultConfig/SupportETFSubscribe";
		public const string DEFAULT_CONFIG_SUPPORT_OFCODE_QUERY = "DefaultConfig/SupportOfCodeQuery";
		public const string DEFAULT_CONFIG_IS_IMPORT_CUSTOM_QUOTECODE = "DefaultConfig/IsImportCustomQuoteCode";
		public const string DEFAULT_CONFIG_IS_ENABLE_UP_DOWN_PRICE = "DefaultConfig/IsEnableUpDownPrice";
		public const string DEFAULT_CONFIG_ENABLE_MOVE_MESSAGE_WINDOW = "DefaultConfig/EnableMoveMessageWindow";
		/// <summary>
		/// The path segment starts with a lower-case "is", unlike its neighbours. Lookups are
		/// exact, so keep the case.
		/// </summary>
		public const string DEFAULT_CONFIG_IS_PROMPT_ENTER_URGENT = "DefaultConfig/isPromptEnterUrgent";
		public const string DEFAULT_CONFIG_CLEAR_BUTTON_LOCATION = "DefaultConfig/ClearButtonLocation";
		public const string DEFAULT_CONFIG_BOND_RISK_NOTICE = "DefaultConfig/BondRiskNotice";
		/// <summary>
		/// Keep the capitalisation of the stored segment exactly, because lookups are exact.
		/// </summary>
		public const string DEFAULT_CONFIG_LDPUST_HKCAPITAL_BY_QUERYAMOUNT = "DefaultConfig/LDPUSTHKCapitalByQueryAmount";
		public const string DEFAULT_CONFIG_IS_ENABLE_RISK_AGREEMENT_SIGN = "DefaultConfig/IsEnableRiskAgreementSign";
		public const string DEFAULT_CONFIG_IS_ENABLE_BALANCE_SPLIT = "DefaultConfig/IsEnableBalanceSplit";
		public const string DEFAULT_CONFIG_IS_ENABLE_REQUERY = "DefaultConfig/IsEnableReQuery";
		public const string DEFAULT_CONFIG_IS_SHOW_SECURITY_TIME = "DefaultConfig/IsShowSecurityTime";
		/// <summary>
		/// SecuritiesCompanyName is a text setting among mostly boolean Is* keys.
		/// </summary>
		public const string DEFAULT_CONFIG_SECURITIES_COMPANY_NAME = "DefaultConfig/SecuritiesCompanyName";
		public const string DEFAULT_CONFIG_LOGFILE_BACKUP = "DefaultConfig/LogFileBackup";
		public const string DEFAULT_CONFIG_IS_RECORD_MENU_OPERATION = "DefaultConfig/IsRecordMenuOperation";
		public const string DEFAULT_CONFIG_IS_BANKTRANSFER_NEED_BANKPW = "DefaultConfig/IsBankTransferNeedBankPW";
		public const string DEFAULT_CONFIG_IS_ENABLE_EYES_BUTTON = "DefaultConfig/IsEnableEyesButton";
		public const string DEFAULT_CONFIG_IS_NEWSHARE_POPUP_GROUP = "DefaultConfig/IsNewSharePopupGroup";
		public const string DEFAULT_CONFIG_IS_HIDE_NEWSTOCK_SUPPORT_BZ = "DefaultConfig/IsHideNewStockSupportBZ";
		public const string DEFAULT_CONFIG_IS_CHECK_TERMINAL_NOTICE_URL = "DefaultConfig/IsCheckTerminalNoticeUrl";
		/// <summary>
		/// System keys. Nested keys repeat their parent's path, for example LoginSetting and then
		/// LoginSetting/ChildLoginPlugin.
		/// </summary>
		public const string SYSTEM_LOG_LEVEL = "System/LogLevel";
		/// <summary>
		/// Four login plugin keys sit directly under LoginSetting. ChildLoginOperatorText goes one
		/// level deeper.
		/// </summary>
		public const string SYSTEM_LOGINSETTING_LOGIN_LOAD_PLUGIN = "System/LoginSetting/LoginLoadPlugin";
		public const string SYSTEM_LOGINSETTING_LOGIN_PLUGIN = "System/LoginSetting/LoginPlugin";
		public const string SYSTEM_LOGINSETTING_CHILD_LOGIN_PLUGIN = "System/LoginSetting/ChildLoginPlugin";
		public const string SYSTEM_LOGINSETTING_LOGINSETTING_THEME_KEY = "System/LoginSetting/LoginSettingThemeKey";
		/// <summary>
		/// This key is a child of SYSTEM_LOGINSETTING_CHILD_LOGIN_PLUGIN's path. Changing the
		/// parent path requires changing this one too.
		/// </summary>
		public const string SYSTEM_LOGINSETTING_CHILD_LOGIN_OPERATOR_TEXT = "System/LoginSetting/ChildLoginPlugin/ChildLoginOperatorText";
		public const string SYSTEM_LOGINSETTING_IS_AUTO_LOGIN = "System/LoginSetting/IsAutoLogin";
		/// <summary>
		/// The login window's title, topmost flag and password maximum length are stored under
		/// LoginSetting.
		/// </summary>
		public const string SYSTEM_LOGINSETTING_PROGRAM_TITLE = "System/LoginSetting/ProgramTitle";
		public const string SYSTEM_LOGINSETTING_IS_TOPMOST = "System/LoginSetting/IsTopmost";
		public const string SYSTEM_LOGINSETTING_PASSWORD_MAX_LENGTH = "System/LoginSetting/PasswordMaxLength";
		public const string SYSTEM_LOGINSETTING_IS_QUANTIZATION_OFFLINE_LOGIN = "System/LoginSetting/IsQuantizationOfflineLogin";
		public const string SYSTEM_LOGINSETTING_IS_ENABLE_AGWCONFIG = "System/LoginSetting/IsEnableAGWConfig";
		public const string SYSTEM_LOGINSETTING_IS_ENABLE_ACCOUNT_LEVEL_MATCH = "System/LoginSetting/IsEnableAccountLevelMatch";
		public const string SYSTEM_LOGINSETTING_IS_ENABLE_PRIVACY_AGREEMENT = "System/LoginSetting/IsEnablePrivacyAgreement";
		public const string SYSTEM_LOGINSETTING_IS_ENABLE_SIMULATION_LOGO = "System/LoginSetting/IsEnableSimulationLogo";
		/// <summary>
		/// The three Livermore keys sit under System/Livermore.
		/// </summary>
		public const string SYSTEM_LIVERMORE_QUOTE_SERVER = "System/Livermore/QuoteServer";
		public const string SYSTEM_LIVERMORE_TRADE_SERVER = "System/Livermore/TradeServer";
		public const string SYSTEM_LIVERMORE_TRADE_INDEX = "System/Livermore/TradeIndex";
		public const string SYSTEM_QUOTE_BLOCK_PANEL = "System/QuoteBlockPanel";
		/// <summary>
		/// These System keys sit directly under System with no subgroup.
		/// </summary>
		public const string SYSTEM_VERSION_MARK = "System/VersionMark";
		public const string SYSTEM_FUTURE_API_TYPE = "System/FutureApiType";
		public const string SYSTEM_BROKER_ID = "System/BrokerId";
		public const string SYSTEM_ENABLE_CLIENT_AUTH = "System/EnableClientAuth";
		public const string SYSTEM_USER_PRODUCT_INFO = "System/UserProductInfo";
		public const string SYSTEM_AUTH_CODE = "System/AuthCode";
		public const string SYSTEM_OPTION_INDEPENDENT = "System/OptionIndependent";
		/// <summary>
		/// The Server, License, LicensePassword and SysNodeId keys sit under
		/// SYSTEM_OPTION_INDEPENDENT and must share its prefix.
		/// </summary>
		public const string SYSTEM_OPTION_SERVER = "System/OptionIndependent/Server";
		public const string SYSTEM_OPTION_LICENSE = "System/OptionIndependent/License";
		public const string SYSTEM_OPTION_LICENSE_PASSWORD = "System/OptionIndependent/LicensePassword";
		public const string SYSTEM_OPTION_SYSNODEID = "System/OptionIndependent/SysNodeId";
		public const string SYSTEM_OTC_INDEPENDENT = "System/OTCIndependent";
		/// <summary>
		/// The OTC keys sit under SYSTEM_OTC_INDEPENDENT and must share its prefix.
		/// </summary>
		public const string SYSTEM_OTC_SERVER = "System/OTCIndependent/Server";
		public const string SYSTEM_OTC_LICENSE = "System/OTCIndependent/License";
		public const string SYSTEM_OTC_LICENSE_PASSWORD = "System/OTCIndependent/LicensePassword";
		/// <summary>
		/// SafeLevel, CertFile and CertPwd are three keys, each stored under its own name.
		/// </summary>
		public const string SYSTEM_OTC_SAFELEVEL = "System/OTCIndependent/SafeLevel";
		public const string SYSTEM_OTC_CERTFILE = "System/OTCIndependent/CertFile";
		public const string SYSTEM_OTC_CERTPWD = "System/OTCIndependent/CertPwd";
		public const string SYSTEM_OTC_OP_ENTRUST_WAY = "System/OTCIndependent/OpEntrustWay";
		/// <summary>
		/// Server and AuthCode sit directly under Quantization, and the four ports one level deeper
		/// under InterfaceService.
		/// </summary>
		public const string SYSTEM_QUANTIZATION_SERVER = "System/Quantization/Server";
		public const string SYSTEM_QUANTIZATION_AUTH_CODE = "System/Quantization/AuthCode";
		/// <summary>
		/// The request and publish ports each have a local counterpart, making four port keys.
		/// </summary>
		public const string SYSTEM_QUANTIZATION_SERVICE_REQUEST_MODE_PORT = "System/Quantization/InterfaceService/RequestModePort";
		public const string SYSTEM_QUANTIZATION_SERVICE_PUBLISH_MODE_PORT = "System/Quantization/InterfaceService/PublishModePort";
		public const string SYSTEM_QUANTIZATION_SERVICE_LOCAL_REQUEST_MODE_PORT = "System/Quantization/InterfaceService/LocalRequestModePort";
		public const string SYSTEM_QUANTIZATION_SERVICE_LOCAL_PUBLISH_MODE_PORT = "System/Quantization/InterfaceService/LocalPublishModePort";
		public const string SYSTEM_QUANTIZATION_IS_USE_QUERYSERVICE = "System/Quantization/IsUseQueryService";
		public const string SYSTEM_QUANTIZATION_HOSTING_STRATEGY_URL = "System/Quantization/HostingStrategyUrl";
		/// <summary>
		/// The stored path segment is spelled "Verson".
		/// </summary>
		public const string SYSTEM_QUANTIZATION_IS_QUERYPYTHONVERSION = "System/Quantization/IsQueryPythonVerson";
		public const string SYSTEM_QUANTIZATION_IS_SMARTINVEST_POP_MODEL_PARAM = "System/Quantization/IsSmartInvestPopModelParam";
		public const string SYSTEM_QUANTIZATION_IS_SMARTINVEST_SHOW_MODEL_ID = "System/Quantization/IsSmartInvestShowModelId";
		public const string SYSTEM_QUANTIZATION_SMARTINVEST_CHECK_RIGHT_MODE = "System/Quantization/SmartInvestCheckRightMode";
		/// <summary>
		/// The stored segment is "IsQtOpStationMACWithColon".
		/// </summary>
		public const string SYSTEM_QUANTIZATION_IS_OPSTATION_MAC_WITH_COLON = "System/Quantization/IsQtOpStationMACWithColon";
		public const string SYSTEM_QUANTIZATION_STRATEGY_DOWNLOAD_TIME = "System/Quantization/StrategyDownloadTime";
		public const string SYSTEM_QUANTIZATION_AI_TOOL_ADDRESS = "System/Quantization/AIToolAddress";
		public const string SYSTEM_QUANTIZATION_WQUANT_IMPORT_MAX = "System/Quantization/WQuantImportMax";
		public const string SYSTEM_QUANTIZATION_IS_ENABLE_SM34_ENCRYPT = "System/Quantization/IsEnableSM34Encrypt";
		public const string SYSTEM_QUANTIZATION_QT_LOGIN_OP_ENTRUST_WAY = "System/Quantization/QTLoginOpEntrustWay";
		/// <summary>
		/// Each market has its own op entrust way key. OP_ENTRUST_WAY, further down, is a fixed
		/// char '7'.
		/// </summary>
		public const string SYSTEM_OP_ENTRUST_WAY_SECU = "System/OpEntrustWay/Secu";
		public const string SYSTEM_OP_ENTRUST_WAY_CREDIT = "System/OpEntrustWay/Credit";
		public const string SYSTEM_OP_ENTRUST_WAY_FUTU = "System/OpEntrustWay/Futu";
		public const string SYSTEM_OP_ENTRUST_WAY_OPTION = "System/OpEntrustWay/Option";
		/// <summary>
		/// The OpStationFormat children below must keep SYSTEM_OP_STATION_FORMAT as their prefix.
		/// </summary>
		public const string SYSTEM_OP_STATION_FORMAT = "System/OpStationFormat";
		public const string SYSTEM_DISK_PARTITION_FORMAT = "System/OpStationFormat/DiskPartitionFormat";
		public const string SYSTEM_IS_DISK_CPATH = "System/OpStationFormat/IsDiskCPath";
		/// <summary>
		/// The path segment is spelled "Contian".
		/// </summary>
		public const string SYSTEM_IS_CONTAIN_SERIAL_NUMBER = "System/OpStationFormat/IsContianSerialNumber";
		public const string SYSTEM_DISK_VOLUME_SERIAL_NUMBER_FORMAT = "System/OpStationFormat/DiskVolumeSerialNumberFormat";
		/// <summary>
		/// EntrustExtra, Securities and MaxLengthLimit are also children of OpStationFormat.
		/// </summary>
		public const string SYSTEM_ENTRUST_EXTRA = "System/OpStationFormat/EntrustExtra";
		public const string SYSTEM_OP_STATION_SECURITIES = "System/OpStationFormat/Securities";
		public const string SYSTEM_OP_STATION_MAX_LENGTH_LIMIT = "System/OpStationFormat/MaxLengthLimit";
		public const string SYSTEM_ENABLE_PTRADE = "System/EnablePTrade";
		/// <summary>
		/// The PTrade topic keys are children of SYSTEM_ENABLE_PTRADE's path.
		/// </summary>
		public const string SYSTEM_PTRADE_TOPIC_ENTRUST_RETURN = "System/EnablePTrade/EntrustReturnTopic";
		/// <summary>
		/// The last segment of each PTrade topic key matches the last segment of the corresponding
		/// TOPIC_* constant. For example, "EntrustReturnTopic" ends both TOPIC_ENTRUST_RETURN and
		/// SYSTEM_PTRADE_TOPIC_ENTRUST_RETURN.
		/// </summary>
		public const string SYSTEM_PTRADE_TOPIC_DEAL_RETURN = "System/EnablePTrade/DealReturnTopic";
		public const string SYSTEM_PTRADE_TOPIC_MARGIN_ENTRUST_RETURN = "System/EnablePTrade/MarginEntrustReturnTopic";
		public const string SYSTEM_PTRADE_TOPIC_MARGIN_DEAL_RETURN = "System/EnablePTrade/MarginDealReturnTopic";
		public const string SYSTEM_PTRADE_TOPIC_OPTION_ENTRUST_RETURN = "System/EnablePTrade/OptionEntrustReturnTopic";
		public const string SYSTEM_PTRADE_TOPIC_OPTION_DEAL_RETURN = "System/EnablePTrade/OptionDealReturnTopic";
		public const string SYSTEM_PTRADE_TOPIC_FUTU_ENTRUST_RETURN = "System/EnablePTrade/FutuEntrustReturnTopic";
		public const string SYSTEM_PTRADE_TOPIC_FUTU_DEAL_RETURN = "System/EnablePTrade/FutuDealReturnTopic";
		public const string SYSTEM_PTRADE_TOPIC_SCHEME_ENTRUST_RETURN = "System/EnablePTrade/SchemeEntrustReturnTopic";
		public const string SYSTEM_PTRADE_TOPIC_SCHEME_DEAL_RETURN = "System/EnablePTrade/SchemeDealReturnTopic";
		/// <summary>
		/// The four shell window keys sit under ShellWindowSetting.
		/// </summary>
		public const string SYSTEM_SHELL_WINDOW_MIN_WIDTH = "System/ShellWindowSetting/WindowMinWidth";
		public const string SYSTEM_SHELL_WINDOW_MIN_HEIGHT = "System/ShellWindowSetting/WindowMinHeight";
		public const string SYSTEM_SHELL_WINDOW_STATE = "System/ShellWindowSetting/WindowState";
		public const string SYSTEM_SHELL_WINDOW_BOUNDS = "System/ShellWindowSetting/WindowBounds";
		/// <summary>
		/// This key sits directly under System, not under ShellWindowSetting.
		/// </summary>
		public const string SYSTEM_MESSAGET_PROMPT_WINDOW_BOUNDS = "System/MessagePromptWindowBounds";
		/// <summary>
		/// Composite format string. Call String.Format with the user identifier as {0}, for example
		/// "UserProfile/abc/ConfirmDate".
		/// </summary>
		public const string USER_CONFIRM_DATE = "UserProfile/{0}/ConfirmDate";
		/// <summary>
		/// This key has no group prefix.
		/// </summary>
		public const string DAY_TRADE_RELATIONINFO = "RelationInfo";
		public const string CHASE_LIMIT_UP_MONITOR = "ChaseLimitUp";
		/// <summary>
		/// "ChaseLimitUp/ParaTemplate" is a child of CHASE_LIMIT_UP_MONITOR's value "ChaseLimitUp".
		/// ChaseLimitUpTwo, below, is a separate top-level group.
		/// </summary>
		public const string CHASE_LIMIT_UP_DEFAULT_TEMPLATE = "ChaseLimitUp/ParaTemplate";
		public const string CHASE_LIMIT_UP_TWO_DEFAULT_TEMPLATE = "ChaseLimitUpTwo/ParaTemplate";
		public const string CHASE_LIMIT_UP_TWO_CUSTOM_CODE = "ChaseLimitUpTwo/CustomCode";
		public const string GRAB_TRADE_DEFAULT_TEMPLATE = "GrabTrade/ParaTemplate";
		public const string GRAB_TRADE_CUSTOM_CODE = "GrabTrade/CustomCode";
		/// <summary>
		/// The convertible arbitrage and auto-arbitrage groups are separate top-level paths.
		/// </summary>
		public const string CONVERTIBLE_ARBITRAGE_UNCONVERSION = "ConvertibleArbitrage/Unconversion";
		public const string CONVERTIBLE_AUTO_ARBITRAGE_DEFAULT_TEMPLATE = "ConvertibleAutoArbitrage/ParaTemplate";
		public const string CONVERTIBLE_AUTO_ARBITRAGE_BLACK_LIST = "ConvertibleAutoArbitrage/BlackList";
		public const string HANDICAP_SPREAD_TRADE_DEFAULT_TEMPLATE = "HandicapSpreadTrade/ParaTemplate";
		public const string WEEK_KLINE_MONITOR_DEFAULT_TEMPLATE = "WeekKLineMonitor/ParaTemplate";
		/// <summary>
		/// HELP is a bare top-level name.
		/// </summary>
		public const string HELP = "Help";
		/// <summary>
		/// The custom and used instrument lists use different top segments, Custom and Used.
		/// </summary>
		public const string CUSTOM_INSTRUMENT = "Custom/Instrument";
		public const string USED_INSTRUMENT = "Used/Instrument";
		public const string MODULE_INIT_TIME = "System/InitTime";
		/// <summary>
		/// The QuoteSetting keys are spread over this region. They all share the
		/// System/QuoteSetting prefix.
		/// </summary>
		public const string SYSTEM_IS_SHOW_FUNDANALYSE = "System/QuoteSetting/IsShowFundAnalyse";
		/// <summary>
		/// The two underscores in these names are part of the identifiers. The values are plain
		/// group names.
		/// </summary>
		public const string BASTKET_AUTO_IMPORT__PARA = "BasketAutoImport";
		public const string BASTKET_SIMPLE__PARA = "BasketSimple";
		public const string TIME_MOMENTUM_TRADE = "TimeMomentumTrade";
		public const string SYSTEM_IS_SHOW_QUOTE_OPTION_MENU = "System/QuoteSetting/IsShowQuoteOptionMenu";
		public const string SYSTEM_IS_SHOW_QUOTE_NEWS_PUSH = "System/QuoteSetting/IsShowQuoteNewsPush";
		public const string SYSTEM_IS_SHOW_QUOTE_INFOMATION = "System/QuoteSetting/IsShowQuoteInfomation";
		public const string SYSTEM_QUOTE_TALTATOR_SECRET = "System/QuoteSetting/TALTATORSecret";
		public const string SYSTEM_L1_DEFAULT_BID_OFF_TYPE = "System/QuoteSetting/L1DefaultBidOfferType";
		/// <summary>
		/// The stored segment is "DefalutRecoveryMode". Keep it as written.
		/// </summary>
		public const string QUOTESETTING_DEFAULT_RECOVERY_MODE = "System/QuoteSetting/DefalutRecoveryMode";
		/// <summary>
		/// MCSubscribeTimeSet has no group prefix.
		/// </summary>
		public const string MCSUBSCRIBE_TIME = "MCSubscribeTimeSet";
		/// <summary>
		/// The stored path segment is spelled "Clinet".
		/// </summary>
		public const string LAST_LOGOUT_CLIENT_VERSION = "Default/LastLogoutClinetVersion";
		public const string SYSTEM_CONVERTIBLE_FILE_URL = "System/ConvertibleFileUrl";
		public const string DEFAULT_CONFIG_PYTHONENV_LAST_WRITE_TIME = "DefaultConfig/PythonEnvLastWriteTime";
		/// <summary>
		/// This key is the top-level group for file auto-import, separate from BasketAutoImport.
		/// </summary>
		public const string FILE_AUTO_IMPORT__PARA = "FileAutoImport";
		public const string RISK_STOCK_NOTICE = "RiskStockNotice";
		/// <summary>
		/// These two keys sit under Default with the remembered user and station settings.
		/// </summary>
		public const string MULTIACCOUNT_RELOGIN = "Default/MulAccountRelogin";
		public const string QUANTIZATION_MODE = "Default/Quantization";
		/// <summary>
		/// The stored path segments are spelled "AutoUpdat" and "T2UpdatSetting".
		/// </summary>
		public const string SYSTEM_AUTOUPDATESETTING = "System/AutoUpdatSetting";
		public const string SYSTEM_AUTOUPDATESETTING_T2_UPDATE_SETTING = "System/AutoUpdatSetting/T2UpdatSetting";
		public const string SYSTEM_AUTOUPDATESETTING_HTTP_UPDATE_SETTING = "System/AutoUpdatSetting/HttpUpdatSetting";
		/// <summary>
		/// The constant name has "ENVIRONMNET" while the stored value reads "Environment". Match
		/// the value, not the name.
		/// </summary>
		public const string SYSTEM_FORBID_ENVIRONMNET_SIGN = "System/ForbidEnvironmentSetting";
		/// <summary>
		/// NewStockPopupDate is the only key here under a top-level User group.
		/// </summary>
		public const string USER_NEW_STOCK_POPUP_DATE = "User/NewStockPopupDate";
		/// <summary>
		/// Names of login, shell and plugin view models, compared as strings. They must equal the
		/// names the other side registers.
		/// </summary>
		public const string LOGIN_DEFAULT = "LoginViewModel";
		/// <summary>
		/// The default and XC login names end in ViewModel, like the Livermore one.
		/// </summary>
		public const string LOGIN_XC = "XCLoginViewModel";
		public const string LOGIN_LIVERMORE = "LivermoreLoginViewModel";
		/// <summary>
		/// SHELL_LIVERMORE ends in "ViewModel", while ClassicShell and SelfServiceShell do not.
		/// Match each value as written.
		/// </summary>
		public const string SHELL_CLASSIC = "ClassicShell";
		public const string SHELL_SELF_SERVICE = "SelfServiceShell";
		public const string SHELL_LIVERMORE = "LivermoreShellViewModel";
		/// <summary>
		/// Each plugin constant holds a view-model type name as a plain string, so renaming the
		/// class does not update these values.
		/// </summary>
		public const string PLUGIN_CLASSIC = "ClassicViewModel";
		public const string PLUGIN_SELF_SERVICE = "SelfServiceViewModel";
		public const string PLUGIN_MARKET_EMBED = "MarketEmbedViewModel";
		public const string PLUGIN_QUABERIX_MARKET = "MarketDetailViewModel";
		public const string PLUGIN_MARKET_CHART = "MarketChartViewModel";
		public const string PLUGIN_SYSTEM_SETTING = "SystemSettingViewModel";
		public const string PLUGIN_SELF_SERVICE_SETTING = "SelfServiceSettingViewModel";
		public const string PLUGIN_PARAMETER_SETTING = "ParameterSettingViewModel";
		public const string PLUGIN_SYSTEM_SHORTCUTS = "SystemShortcutsViewModel";
		public const string PLUGIN_SETTLEMENT_CONFIRM = "SettlementConfirmViewModel";
		public const string PLUGIN_FUTURE_SPOT_ARBITRAGE = "FutureSpotArbitrageViewModel";
		public const string PLUGIN_CROSS_FUTURE_ARBITRAGE = "CrossFutureArbitrageViewModel";
		public const string PLUGIN_ALPHA_TRADE = "AlphaTradeViewModel";
		public const string PLUGIN_OPTION_GROUP_TRADE = "OptionGroupTradeViewModel";
		public const string PLUGIN_ALGORITHMIC_GROUP_TRADE = "AlgorithmicTradeViewModel";
		public const string PLUGIN_OPTION_ARBITRAGE = "OptionArbitrageViewModel";
		public const string PLUGIN_OPTION_RISK_MANAGER = "OptionRiskManagerViewModel";
		public const string PLUGIN_GRID_TRADE = "GridTradeViewModel";
		public const string PLUGIN_FUTURESPREAD_ANALYSIS = "FutureSpreadAnalysisViewModel";
		public const string PLUGIN_CORRELATION_ANALYSIS = "CorrelationAnalysisViewModel";
		public const string PLUGIN_ETF_ARBITRAGE = "ETFArbitrageViewModel";
		public const string PLUGIN_BASKET_SETTING = "BasketSettingViewModel";
		public const string PLUGIN_BASKET_PARM_SETTING = "BasketParmSettingViewModel";
		public const string PLUGIN_STOCK_SPLIT_SETTING = "StockSplitSettingViewModel";
		public const string PLUGIN_STOCK_CLEAR_SETTING = "StockClearViewModel";
		public const string PLUGIN_AGENCY_INFO_SETTING = "AgencyInfoSettingViewModel";
		public const string PLUGIN_TRADER_INFO_SETTING = "TraderInfoSettingViewModel";
		/// <summary>
		/// FASTTRADE_SETTING lacks the PLUGIN_ prefix but holds a view-model name like its
		/// neighbours.
		/// </summary>
		public const string FASTTRADE_SETTING = "FastTradeSettingViewModel";
		/// <summary>
		/// Five day-trade view-model names follow one another. The summary one spells "InCome" with
		/// a capital C.
		/// </summary>
		public const string PLUGIN_DAYTRADE_INCOME_SUMMARY = "DayTradeInComeSummaryViewModel";
		public const string PLUGIN_DAYTRADE_QUOTA_QRY = "DayTradeQuotaQryViewModel";
		public const string PLUGIN_DAYTRADE_ENTRUST_QRY = "DayTradeEntrustQryViewModel";
		public const string PLUGIN_DAYTRADE_DEAL_QRY = "DayTradeDealQryViewModel";
		public const string PLUGIN_DAYTRADE_RELATIVE_INFO = "DayTradeRelativeInfoViewModel";
		/// <summary>
		/// The stock, futures and option entrust panels have separate names.
		/// </summary>
		public const string PLUGIN_STOCK_ENTRUST = "StockEntrustViewModel";
		public const string PLUGIN_FUTU_ENTRUST = "FutuEntrustViewModel";
		public const string PLUGIN_OPTION_ENTRUST = "OptionEntrustViewModel";
		public const string PLUGIN_ACCOUNT_SETTING = "AccountSettingViewModel";
		public const string PLUGIN_MULTI_ACCOUNT_MANAGE = "MultiAccountManageViewModel";
		public const string PLUGIN_APPROPRATE_CHECK = "ApproprateCheckViewModel";
		public const string PLUGIN_STRATEGOR_MONITOR_ADD = "AddMonitorItemViewModel";
		// Contract names of the strategy monitor's two credit-login tabs; no part of the tree exports them.
		public const string PLUGIN_STRATEGOR_MONITOR_ADD_KCYD = "PLUGIN_STRATEGOR_MONITOR_ADD_KCYD";
		public const string PLUGIN_STRATEGOR_MONITOR_ADD_QUERY = "PLUGIN_STRATEGOR_MONITOR_ADD_QUERY";
		// Contract name of the flash-trade window for quotes outside the stock and futures markets; no part exports it.
		public const string FLASH_HANDLER = "FLASH_HANDLER";
		// Settings key of the market chart's trade markers: the system setting IS_TRADE_MARKER names.
		public const string SETTING_DEFAULT_MENU_TRADCATION = IS_TRADE_MARKER;
		// The user-config item under which the shell keeps the current main menu (051 ShellViewModel writes "Menu").
		public const string SETTING_DEFAULT_MENU = "Menu";
		// Settings-menu type that 018's swerve trade asks the settings window to select (own name; no shipped menu item has it).
		public const string SWERVETRADE_TOOL_MENU = "SWERVETRADE_TOOL_MENU";
		// The user-config items of 025's condition stock-picking strategies (as 025's import dialog names them).
		public const string FinanceStrategyPre = "条件选股设置-";
		public const string CurFinanceStrategyKey = "量化-条件选股设置策略配置";
		// The stopped status of a quant trade's stop reply (a compare-only token: no file gives it, so a stop never counts as done).
		public const string QuantizationWtStatusStop = "{Constant:QuantizationWtStatusStop}";
		// The entrust property that 074's reverse-repo tabs filter rows by: the one its reverse-repo panel sends (ReverseRepoEntrustPanelViewModel.InitialValues).
		public const string ENTRUSTPROP_RZMR = "100";
		// Key of the reverse-repo screen's shortcut in the program's own shortcut settings (own name).
		public const string SHORTCUT_SHUJXJYCX_CHOICE = "SHORTCUT_SHUJXJYCX_CHOICE";
		// The query group that 074's reverse-repo screen shows: 074's QueryGroupPanelViewModel, the one IQueryGroupPanel export.
		public const string MENU_VIEW_QUERYENTRUST = "QueryGroupPanel";
		// Settings key of the market chart's fund-flow pane (own name; the shipped settings hold nothing under it).
		public const string RECORD_IS_OPEN_ACCOUNT_FUND_REFLECT = "SystemSetting/RECORD_IS_OPEN_ACCOUNT_FUND_REFLECT";
		// Compare-only tokens (no file gives their values): the quote-registration right's letter, the
		// HK Connect quote MIC, the exchange type of ordinary stocks in the trade parameters, the SH index
		// market code and the warrant stock type of 018's major-shareholder order.
		public const string AUTHORIZATION_1_RIGHT_QUOTE_REGISTER = "{Constant:AUTHORIZATION_1_RIGHT_QUOTE_REGISTER}";
		public const string MIC_SEGO_HGHQ = "{Constant:MIC_SEGO_HGHQ}";
		public const string StockOfNormal = "{Constant:StockOfNormal}";
		public const string STR_BOURSE_SH_INDEX = "{Constant:STR_BOURSE_SH_INDEX}";
		public const string STR_COMMON_qz = "{Constant:STR_COMMON_qz}";
		// 018 FastTradeViewModel's query tabs, tab container and quote panel: the exports whose titles and
		// types match (全部持股 the unfiltered positions, 未成交 the order list with its cancellable-only check,
		// 可现券还券 033's open short-sale compacts; 可申赎ETF and 历史融券 018's ETF list and repaid short-sale compacts).
		public const string TOOL_CHIGU = "QueryStockPositionViewModel", TOOL_WEITUO_ALL = PLUGIN_QUERY_STOCK_ENTRUST,
			TOOL_CJ = PLUGIN_QUERY_STOCK_DEAL, TOOL_CJHZ = "QueryStockDealGroupViewModel", TOOL_TABCONTAINER = MENU_VIEW_QUERYENTRUST,
			ModuleName_Quote = "StockMarketViewModel";
		/// <summary>
		/// TOOL_CHIGU_ALL equals TOOL_CHIGU, "QueryStockPositionViewModel", and TOOL_WEITUO equals
		/// TOOL_WEITUO_ALL. Each pair resolves to one string, so code cannot tell the two names
		/// apart.
		/// </summary>
		public const string TOOL_CHIGU_ALL = TOOL_CHIGU, TOOL_WEITUO = PLUGIN_QUERY_STOCK_ENTRUST, TOOL_KXSL = "QueryETFCodeViewModel",
			TOOL_KXSPDT = "QueryUnClearSecurityViewModel", TOOL_SPDT_HISTORY = "QueryClearSecurityViewModel";
		// Settings key of 018's fast-trade "confirm and report" flag (own name; the shipped settings hold nothing under it).
		public const string CONFIRM_AND_REPORT = "CONFIRM_AND_REPORT";
		// 025 QuantizationTradePositionExViewModel: the parameter names it branches on, the contracts of the
		// position queries it embeds (no part exports them, so opening it fails at IoC.Get) and their titles; own names.
		public const string QUANTIZATION_TRADE_POSITION = "QUANTIZATION_TRADE_POSITION", QUANTIZATION_C_TRADE_POSITION = "QUANTIZATION_C_TRADE_POSITION",
			QUANTIZATION_H_TRADE_POSITION = "QUANTIZATION_H_TRADE_POSITION", INSTANCE_TRADE_POSITION = "INSTANCE_TRADE_POSITION",
			QUANTIZATION_OTC_POSITION = "QUANTIZATION_OTC_POSITION";
		/// <summary>
		/// TRADE_POSITION and the other names on these lines hold their own names as values.
		/// </summary>
		public const string TRADE_POSITION = "TRADE_POSITION", H_TRADE_POSITION = "H_TRADE_POSITION",
			INSTANCE_C_TRADE_POSITION = "INSTANCE_C_TRADE_POSITION", OTC_POSITION = "OTC_POSITION";
		/// <summary>
		/// QUANTIZATION_OTC__POSITION, with two underscores, and QUANTIZATION_OTC_POSITION are
		/// different strings. They differ only by that underscore.
		/// </summary>
		public const string QUANTIZATION_U_POSITION = "QUANTIZATION_U_POSITION", QUANTIZATION_C_POSITION = "QUANTIZATION_C_POSITION",
			QUANTIZATION_H_POSITION = "QUANTIZATION_H_POSITION", INSTANCE_POSITION = "INSTANCE_POSITION",
			QUANTIZATION_OTC__POSITION = "QUANTIZATION_OTC__POSITION";
		/// <summary>
		/// These two values are also reached through TOOL_WEITUO, TOOL_WEITUO_ALL and TOOL_CJ. A
		/// change here moves those aliases too.
		/// </summary>
		public const string PLUGIN_QUERY_STOCK_ENTRUST = "QueryStockEntrustViewModel";
		public const string PLUGIN_QUERY_STOCK_DEAL = "QueryStockDealViewModel";
		/// <summary>
		/// WINDOW_FAST_TRADE_PANEL holds "FastTradePanel", without a ViewModel suffix.
		/// </summary>
		public const string WINDOW_FAST_TRADE_PANEL = "FastTradePanel";
		public const string WINDOW_VOTEINFO_POPUP = "VoteInfoPopupViewModel";
		public const string QUANT_SET_POPUP = "QuantizationSettingViewModel";
		/// <summary>
		/// Relative path to the help file. The HELP_* labels that follow are topic names in that
		/// file and must match its entries exactly, Chinese text included.
		/// </summary>
		public const string HELP_URL = "Help\\PTradeOperationManual.chm";
		public const string HELP_FIRST_PAGE = "首页";
		public const string HELP_OVER_VIEW = "概述";
		public const string HELP_LOGIN = "登录";
		public const string HELP_MAIN_VIEW = "主界面";
		public const string HELP_MARKET = "行情";
		public const string HELP_TRADE = "交易";
		public const string HELP_TOOL = "工具";
		public const string HELP_TOOL_ETF_TREND_TRADE = "ETF趋势交易";
		public const string HELP_TOOL_ALGO_TRADE = "算法研究";
		public const string HELP_TOOL_GRID_TRADE = "网格交易";
		public const string HELP_TOOL_BASKET_TRADE = "篮子交易";
		public const string HELP_TOOL_BATCH_PAY = "算法单";
		public const string HELP_TOOL_GRAB_TRADE = "抢单交易";
		public const string HELP_TOOL_MAJOR_SHAREHOLDER = "大股东增减持";
		public const string HELP_TOOL_CONVERTIBLE_ARBITRAGE = "可转债套利";
		public const string HELP_TOOL_CHASE_LIMIT_UP = "追涨停";
		public const string HELP_TOOL_SWERVE_TRADE = "拐点交易";
		public const string HELP_TOOL_MUL_ACCOUNT_TRADE = "多账号交易";
		public const string HELP_TOOL_Handicap_Sweep = "盘口扫单";
		public const string HELP_TOOL_QUICK_TRADE = "交易快手";
		public const string HELP_PB = "PB通";
		public const string HELP_DAY_TRADE = "日内";
		public const string HELP_SYSTEM_CONFIG = "系统设置";
		/// <summary>
		/// This key shares the Dictionary/ prefix with MODULE_MONEY_TYPE.
		/// </summary>
		public const string DICTIONARY_TRADE_FREQUENCY = "Dictionary/TradeFrequency";
		/// <summary>
		/// Display text shown when a dictionary value has no entry.
		/// </summary>
		public const string DICTIONARY_UNKNOWN = "未知";
		/// <summary>
		/// The menu and tool identifiers declared as static fields are null until XCConstantInit
		/// runs. Fields it does not assign, such as MENU_INVEST and TOOL_ALGORITHMIC_TRADE, stay
		/// null unless code elsewhere assigns them. Callers should therefore expect null.
		/// </summary>
		public static string MENU_QUOTE;
		/// <summary>
		/// These fields are public, static and not readonly, so any code can overwrite them at run
		/// time. A later call to XCConstantInit resets only the fields it assigns.
		/// </summary>
		public static string MENU_TRADE;
		public static string MENU_INSTRUMENT;
		public static string MENU_QUANTIZATION;
		/// <summary>
		/// Unlike its neighbours, this menu identifier is fixed at compile time and does not come
		/// from the licence.
		/// </summary>
		public const string MENU_DAYTRADE = "50005";
		public static string MENU_ALPHA_MIND;
		public static string MENU_SRTATEGY_MALL;
		public static string MENU_AIROBOT;
		public static string MENU_INVEST;
		public static string MENU_QUOTE_MONITOR;
		/// <summary>
		/// The fixed menu identifiers are digit strings: MENU_DAYTRADE "50005", MENU_ALGO_TRADE
		/// "50008" and this one, "59998". MENU_SYSTEM_SETTING is a word instead.
		/// </summary>
		public const string MENU_QUERY = "59998";
		/// <summary>菜单配置中列出系统设置各页的模块</summary>
		public const string MENU_SYSTEM_SETTING = "systemsetting";
		/// <summary>补足 10 位的整数时间（月日时分秒）的格式</summary>
		public const string DateTimeFormatter = "MMddHHmmss";
		public static string MENU_SPECIAL_TOOL;
		public const string MENU_ALGO_TRADE = "50008";
		/// <summary>
		/// Unlike PC_SWAP_TRADE and its two siblings, these four trade identifiers are filled by
		/// XCConstantInit.
		/// </summary>
		public static string PC_SECU_TRADE;
		public static string PC_FUTU_TRADE;
		public static string PC_OPTION_TRADE;
		public static string PC_MARGIN_TRADE;
		/// <summary>
		/// The swap trade identifiers are constants; the other PC_* identifiers come from the
		/// licence.
		/// </summary>
		public const string PC_SWAP_TRADE = "502005";
		/// <summary>
		/// The swap identifiers "502005", "502006" and "502008" are six-digit strings, longer than
		/// the five-digit fixed menu identifiers.
		/// </summary>
		public const string PC_BORROW_SECU_TRADE = "502006";
		public const string PC_RETURN_SWAP_TRADE = "502008";
		public static string PC_SECU_TRADE_VOTE;
		public static string TOOL_ETF_TREND;
		public static string TOOL_STRATEGY_MONITOR;
		public static string TOOL_ALGORITHMIC_TRADE;
		public static string TOOL_GRID_TRADE_PLUS;
		public static string TOOL_BASKET_TRADE;
		public static string TOOL_BASKET_AUTO_IMPORT;
		public static string TOOL_GRAB_TRADE;
		/// <summary>
		/// XCConstantInit has no assignment for TOOL_MAJOR_SHARE_HOLDER_ENTRUST.
		/// </summary>
		public static string TOOL_MAJOR_SHARE_HOLDER_ENTRUST;
		public static string TOOL_CONVERTIBLE_ARBITRAGE;
		public static string TOOL_CHASE_LIMIT_UP_TWO;
		public static string TOOL_SWERVE_TRADE;
		public static string TOOL_MUL_ACCOUNT;
		public static string TOOL_CONVERTIBLE_AUTO_ARBITRAGE;
		public static string TOOL_HANDICP_SPREAD_TRADE;
		public static string TOOL_HANDICP_SWEEP;
		public static string TOOL_BURY_BUY_ENTRUST;
		public static string TOOL_TIME_MOMENTUM_TRADE;
		public static string TOOL_QUICK_ENTRUST;
		public static string TOOL_WEEK_KLINE_MONITOR;
		/// <summary>
		/// TOOL_NETVALUE_ANALYSIS, TOOL_DAY_TRADE_STRATEGY, TOOL_NIGHT_ENTRUST,
		/// TOOL_PROGRAMMATIC_T0, TOOL_ALGOBAR_NORTHEAST, TOOL_ABNORMAL_BEHAVIOR_RISK,
		/// TOOL_SMART_ALGO_TRADE, TOOL_ALGO_BAR_T0 and TOOL_MUL_ACCOUNT_QUERY also have no
		/// assignment in XCConstantInit.
		/// </summary>
		public static string TOOL_NETVALUE_ANALYSIS;
		public static string TOOL_THIRD_BOARD_PURCHASE;
		public static string TOOL_CONVERTIBLE_AUTO_ARBITRAGE_T0;
		public static string TOOL_DAY_TRADE_STRATEGY;
		public static string TOOL_NIGHT_ENTRUST;
		public static string TOOL_ETF_AUTO_ARBITRAGE;
		public static string TOOL_GRID_STRATEGY;
		public static string TOOL_PROGRAMMATIC_T0;
		public static string TOOL_ALGO_BAR;
		public static string TOOL_ALGOBAR_NORTHEAST;
		public static string TOOL_MKC_STRATEGY_MONITOR;
		public static string TOOL_BASKET_SIMPLE;
		public static string TOOL_ABNORMAL_BEHAVIOR_RISK;
		public static string TOOL_SMART_ALGO_TRADE;
		public static string TOOL_MULTI_ENTRUST;
		public static string TOOL_ALGO_BAR_T0;
		public static string TOOL_PYTHON_STRATEGY;
		public static string TOOL_MULIT_STRATEGY_TRADE;
		public static string TOOL_FILE_AUTO_IMPORT;
		public static string TOOL_MUL_ACCOUNT_QUERY;
		public static string TOOL_GRAB_LIMIT_UP;
		public static string TOOL_FAST_ENTRUST_TRADE;
		public static string MENU_QUANTIZATION_RSI;
		public static string MENU_QUANTIZATION_RESEARCH;
		public static string MENU_QUANTIZATION_BACKTEST;
		public static string MENU_QUANTIZATION_TRADE;
		/// <summary>
		/// MENU_QUANTIZATION_HELP has no assignment in XCConstantInit, unlike the four quantization
		/// menus around it.
		/// </summary>
		public static string MENU_QUANTIZATION_HELP;
		public static string SPECIAL_TOOL_QUOTA_DISTRIBUTION;
		public static string SPECIAL_TOOL_BASKET_CHANGE_POSITION;
		/// <summary>
		/// These are static readonly rather than const, so they are read at run time and are not
		/// copied into dependent assemblies.
		/// </summary>
		public static readonly string MENU_QUANTIZATION_BACKTEST_SERVER = "回测服务器";
		/// <summary>
		/// These four are display names for the backtest and live-trade choices, as server or
		/// local.
		/// </summary>
		public static readonly string MENU_QUANTIZATION_BACKTEST_LOCAL = "本地回测";
		public static readonly string MENU_QUANTIZATION_TRADE_SERVER = "实盘服务器";
		public static readonly string MENU_QUANTIZATION_TRADE_LOCAL = "本地实盘";
		/// <summary>
		/// Status codes: 0 means success and -1 means error.
		/// </summary>
		public const int S_OK = 0;
		/// <summary>
		/// S_OK is 0 and S_ERROR is -1. A caller testing for success should compare with S_OK,
		/// because any other value would not equal S_ERROR either.
		/// </summary>
		public const int S_ERROR = -1;
		/// <summary>
		/// DEBUG_PATH is a bare file name with no folder, so it resolves against the working
		/// directory.
		/// </summary>
		public const string DEBUG_PATH = "Debugger.exe";
		/// <summary>
		/// MENU_PATH is the only path-like field here that is static rather than const.
		/// XCConstantInit assigns it first.
		/// </summary>
		public static string MENU_PATH;
		/// <summary>
		/// Paths are relative, so they resolve against the process working directory. Files use
		/// backslash separators.
		/// </summary>
		public const string STOCKINFO_PATH = "Config\\StockInfo.xml";
		/// <summary>
		/// The Config files are XML except RISK_PATH, which is a .txt file.
		/// </summary>
		public const string SECTIONINFO_PATH = "Config\\SectionInfo.xml";
		public const string BONDTRADERINFO_PATH = "Config\\BondTraderInfo.xml";
		public const string SWAP_EXCHANGETYPE_MAP_PATH = "Config\\SwapExchangeTypeMap.xml";
		public const string BasketSimpleConfig_PATH = "Config\\BasketSimpleConfig.xml";
		public const string RISK_PATH = "Config\\Risk.txt";
		/// <summary>
		/// DEAL_REALTYPE is '0', the same value as DICT_REAL_TYPE_0.
		/// </summary>
		public const char DEAL_REALTYPE = '0';
		/// <summary>
		/// These exchange codes duplicate DICT_EXCHANGE_TYPE_1 and DICT_EXCHANGE_TYPE_2.
		/// </summary>
		public const string SH_EXCHANGE_TYPE = "1";
		/// <summary>
		/// SH_EXCHANGE_TYPE "1" and SZ_EXCHANGE_TYPE "2" are strings, so they compare with the
		/// exchange_type field as strings.
		/// </summary>
		public const string SZ_EXCHANGE_TYPE = "2";
		/// <summary>
		/// Index positions of the amount modes, 1 for fixed amount and 2 for position ratio. They
		/// have to match the order of the option list they index.
		/// </summary>
		public const int FIXED_AMOUNT_INDEX = 1;
		/// <summary>
		/// Neither index is 0, so the entry at position 0 of that list is not named here.
		/// </summary>
		public const int POSITION_RATIO_INDEX = 2;
		/// <summary>
		/// The shortcut settings live under ShortcutsSetting. Each SHORTCUT_TYPE_* names one set
		/// within it.
		/// </summary>
		public const string SHORTCUT_PATH_NAME = "ShortcutsSetting";
		public const string SHORTCUT_TYPE_SYSTEM = "SystemShortcuts";
		public const string SHORTCUT_TYPE_TRADE = "TradeShortcuts";
		public const string SHORTCUT_TYPE_DAY_TRADE = "DayTradeShortcuts";
		public const string SHORTCUT_BASKET_AUTO_IMPORT = "BasketAutoImportShortcuts";
		public const string SHORTCUT_TYPE_STOCK_CODE = "StockCodeShortcuts";
		public const string SHORTCUT_TYPE_FAST_ENTRUST = "FastEntrustShortcuts";
		public const string SHORTCUT_TYPE_QUICK_ENTRUST = "QuickEntrustShortcuts";
		/// <summary>
		/// These trade type names are plain strings compared as written.
		/// </summary>
		public const string ETFTREND_TRADE_TYPE = "EtfTrendTrade";
		public const string CLASSIC_TRADE_TYPE = "Classic";
		public const string SELF_SERVICE_TYPE = "SelfService";
		/// <summary>
		/// A single char. It cannot hold a multi-character entrust way.
		/// </summary>
		public const char OP_ENTRUST_WAY = '7';
		/// <summary>
		/// Field separator inside entrust strings. A value that itself contains '|' would split
		/// into extra fields.
		/// </summary>
		public const char ENTRUST_SEPERATOR = '|';
		/// <summary>
		/// OP_SPRIT is the separator used in every settings key here. "SystemSetting" + OP_SPRIT +
		/// "TimeOut" gives "SystemSetting/TimeOut", the value of TIME_OUT.
		/// </summary>
		public const char OP_SPRIT = '/';
		/// <summary>
		/// OP_SPACE is a string of one space, not a char.
		/// </summary>
		public const string OP_SPACE = " ";
		/// <summary>
		/// GRID_LAYOUT_DIR names a folder, not a file, so it has no extension.
		/// </summary>
		public const string GRID_LAYOUT_DIR = "Config\\GridLayout";
		public const string SYSTEM_CONFIG_PATH = "Config\\SystemConfig.xml";
		/// <summary>
		/// USER_CONFIG_PATH and USER_CONFIG_BACKUP_PATH are separate files in the same Config
		/// folder.
		/// </summary>
		public const string USER_CONFIG_PATH = "Config\\UserConfig.xml";
		public const string USER_CONFIG_BACKUP_PATH = "Config\\UserConfigBackup.xml";
		/// <summary>
		/// These account paths have no extension, unlike the other config paths.
		/// </summary>
		public const string ACCOUNT_CONFIG_PATH = "Config\\AccountConfig";
		public const string ACCOUNT_CONFIG_BACKUP_PATH = "Config\\AccountConfigBackup";
		public const string QUOTE_CONFIG_PATH = "Config\\QuoteConfig.xml";
		/// <summary>
		/// The two day-trade layout files are JSON, in the Config\Layout subfolder.
		/// </summary>
		public const string DAYTRADE_LAYOUT_PATH = "Config\\Layout\\DayTradeLayout.json";
		public const string DAYTRADE_QUOTA_DISTRIBUTION_LAYOUT_PATH = "Config\\Layout\\DayTradeQuotaDistributionLayout.json";
		/// <summary>
		/// The t2sdk file is .ini, and the h5sdk file is .xml.
		/// </summary>
		public const string T2_Config_PATH = "Config\\t2sdk.ini";
		public const string H5_Config_PATH = "Config\\h5sdk.xml";
		/// <summary>
		/// LOG_DIR is a folder name relative to the working directory.
		/// </summary>
		public const string LOG_DIR = "Logs";
		/// <summary>
		/// The quote snapshot and quote board files sit in their own subfolders of Config.
		/// </summary>
		public const string QUOTE_FIELDS_CONFIG_PATH = "Config\\QuaberixQuoteSnapshot\\FieldsConfig.xml";
		public const string PTRADE_EXTRA_CONFIG_PATH = "Config\\Extra.xml";
		public const string SYSTEMSETTING_MENU_PATH = "Config\\SystemSetMenu.xml";
		public const string HOT_SYSTEMSETTING_MENU_PATH = "Config\\HotSystemSetMenu.xml";
		public const string QUOTE_BOARD_CONFIG_PATH = "Config\\QuaberixQuoteBoard\\QuoteTableSchema.xml";
		public const string QUOTE_BOARD_EX_CONFIG_PATH = "Config\\QuaberixQuoteBoard\\QuoteTableSchemaEx.xml";
		public const string QUOTE_BOARD_T_CONFIG_PATH = "Config\\QuaberixQuoteBoard\\QuoteTableSchema_T.xml";
		public const string QUOTE_BOARD_DEFAULT_PATH = "Config\\QuaberixQuoteBoard\\QuoteTableDefault.xml";
		public const string QUOTE_BOARD_MRI_CONFIG_PATH = "Config\\QuaberixQuoteBoard\\QuoteTableSchemaMRI.xml";
		/// <summary>
		/// OPEN_API_CONFIG_PATH and PERSONAL_CONFIG_IS_ONLY_SELF_PATH are XML files directly in
		/// Config.
		/// </summary>
		public const string OPEN_API_CONFIG_PATH = "Config\\OpenApiConfig.xml";
		public const string PERSONAL_CONFIG_IS_ONLY_SELF_PATH = "Config\\PersonalConfig_IsOnlySelf.xml";
		/// <summary>
		/// This file is under Help, not Config.
		/// </summary>
		public const string INSTRUMENT_INSTRUCTION_PATH = "Help\\InstrumentInstruction.xml";
		/// <summary>
		/// Paths with {0} must go through String.Format. String.Format(MARKET_WARN_DATA_PATH,
		/// "abc") gives "Data\abc\MarketWarnData.json", and a literal brace in the argument is
		/// copied as it is.
		/// </summary>
		public const string MARKET_WARN_DATA_PATH = "Data\\{0}\\MarketWarnData.json";
		/// <summary>
		/// This path has two placeholders. String.Format(BASKET_TRADE_PATH, "abc", "x") gives
		/// "Data\abc\x_BasketTradeData.json", and passing only one argument throws a
		/// FormatException.
		/// </summary>
		public const string BASKET_TRADE_PATH = "Data\\{0}\\{1}_BasketTradeData.json";
		public const string BASKETTRADE_SETTING_PATH = "Data\\{0}\\BasketTradeSettingData.json";
		public const string ETF_TREND_TRADE_PATH = "Data\\{0}\\{1}_ETFTrendTradeData.json";
		public const string NEW_ETF_TREND_TRADE_PATH = "Data\\{0}\\{1}_NewETFTrendTradeData.json";
		public const string NEW_ETF_TREND_TRADE_SETTING_PATH = "Data\\{0}\\NewETFTrendTradeSettingData.json";
		public const string NEW_ETF_TREND_TRADE_OPTION_PATH = "Data\\{0}\\NewETFTrendTradeOptionData.json";
		public const string NEW_ETF_TREND_TRADE_MONITOR_PATH = "Data\\{0}\\NewETFTrendTradeMonitorData.json";
		public const string ETF_AUTO_ARBITRAGE_MONITOR_DATA_PATH = "Data\\{0}\\ETFAutoArbitrageMonitorData.json";
		/// <summary>
		/// ETF_AUTO_ARBITRAGE_PROCESS_DATA_PATH takes two arguments, while the monitor data path
		/// above takes one.
		/// </summary>
		public const string ETF_AUTO_ARBITRAGE_PROCESS_DATA_PATH = "Data\\{0}\\{1}_ETFAutoArbitrageProcessData.json";
		public const string MULTI_ACCOUNT_DATA_PATH = "Data\\{0}\\MultiAccountData.json";
		public const string OTC_FUND_LIMIT_DATA_PATH = "Data\\{0}\\OTCFundLimitData.json";
		public const string TRADER_INFO_DATA_PATH = "Data\\{0}\\TraderInfoData.json";
		public const string AGENCY_INFO_DATA_PATH = "Data\\{0}\\AgencyInfoData.json";
		public const string SMARTALGO_BASKE_SETTING_PATH = "Data\\{0}\\SmartAlgoBasketSettingData.json";
		public const string TRADE_UNIT_INFO_DATA_PATH = "Data\\{0}\\TradeUnitData.json";
		public const string ALGOBAR_BASKE_SETTING_PATH = "Data\\{0}\\AlgoBarBasketSettingData.json";
		public const string ALGOBAR_T0_BASKE_SETTING_PATH = "Data\\{0}\\AlgoBarT0BasketSettingData.json";
		/// <summary>
		/// These three paths name folders under Data\{0}, with no file extension.
		/// </summary>
		public const string QT_AUTO_DOWNLOAD_PATH = "Data\\{0}\\QtDownload\\AutoDownload";
		public const string QT_MANUAL_DOWNLOAD_PATH = "Data\\{0}\\QtDownload\\ManualDownload";
		public const string QT_UPLOAD_BACKTEST_STRATEGY_PATH = "Data\\{0}\\NeedUploadBackTestStrategy";
		/// <summary>
		/// Back-office function numbers sent with requests. The server interprets them, so they are
		/// fixed by the protocol and not chosen locally.
		/// </summary>
		public const int FUNC_CLIENT_LOGIN = 331100;
		/// <summary>
		/// The function numbers are six-digit ints grouped by their leading digits: 330xxx, 331xxx,
		/// 332xxx, 333xxx, 334xxx and 339xxx.
		/// </summary>
		public const int FUNC_CLIENT_PWD_MOD = 331131;
		public const int FUNC_CLIENT_STKACCT_QRY = 331300;
		public const int FUNC_SECU_CODE_ENTER = 333000;
		public const int FUNC_SECU_EN_BUY = 333001;
		public const int FUNC_SECU_ENTRUST = 333002;
		public const int FUNC_CLIENT_EXACT_FUND_ALL_QRY = 332255;
		public const int FUNC_SECU_REALTIME_QRY = 333102;
		public const int FUNC_HIS_DELIVER_QRY = 339300;
		public const int FUNC_SECU_ENTRUST_QRY = 333101;
		public const int FUNC_SECU_ENTRUST_WITHDRAW = 333017;
		public const int FUNC_HIS_FUNDJOUR_QRY = 339200;
		public const int FUNC_HIS_BUSINESS_QRY = 339304;
		public const int FUNC_HIS_ENTRUST_QRY = 339303;
		public const int FUNC_SECU_STOCK_QRY = 333104;
		public const int FUNC_NEW_STKCODE_QRY = 330303;
		public const int FUNC_FUNDJOUR_QRY = 332252;
		public const int FUNC_HIS_LUCKYINFO_QRY = 339302;
		public const int FUNC_HIS_MATCHINFO_QRY = 339301;
		public const int FUNC_SECUSUBEQUITY_QRY = 333039;
		public const int FUNC_BANKTRANSFER_QRY = 332250;
		public const int FUNC_CLIENT_BANKACCT_QRY = 331157;
		public const int FUNC_FUNDAMT_QRY = 332253;
		public const int FUNC_SECU_BANK_TRANSFER = 332282;
		public const int FUNC_SECUFAST_FUND_QRY = 333612;
		public const int FUNC_UFTCLIENT_FUND_TRANSFER = 332507;
		public const int FUNC_SECUFAST_COMBO_ORDER_STR = 333628;
		public const int FUNC_SECU_BATCH_ENTRUST_WITHDRAW = 333626;
		public const int FUNC_SECU_IMPAWN_AMT_QRY = 333105;
		public const int FUNC_OFPRICE_QRY = 330403;
		public const int FUNC_OFSTOCKHOLDER_QRY = 331450;
		public const int FUNC_HIS_OFCONFIRM_QRY = 339401;
		public const int FUNC_HIS_OFENTRUST_QRY = 339400;
		public const int FUNC_OFUND_STOCK_QRY = 334101;
		public const int FUNC_OFUND_ENTRUST_QRY = 334100;
		public const int FUNC_OFUND_ENT_WITH = 334003;
		public const int FUNC_ASSET_SECUPRT_REALTIME_QRY = 332705;
		public const int FUNC_HIS_SECUPRT_TRADE_QRY = 339650;
		public const int FUNC_ETFCODE_QRY = 330400;
		public const int FUNC_ASSET_SECUETF_APPLY = 332630;
		public const int FUNC_ASSET_SECUETF_REDEEM = 332631;
		public const int FUNC_SECU_ETF_SUB_QRY = 333113;
		public const int FUNC_ETFCOMPONENT_QRY = 330401;
		public const int FUNC_SECU_ETFSTOCK_SUB = 333011;
		public const int FUNC_SECU_ETFFUND_SUB = 333010;
		public const int FUNC_PRODELIG_TRADECHECK = 331261;
		public const int FUNC_OFUND_SUB = 334000;
		public const int FUNC_OFUND_APPLY = 334001;
		/// <summary>
		/// This function number has the same value as FUNC_OFUND_APPLY.
		/// </summary>
		public const int FUNC_OFUND_REDEEM = 334001;
		/// <summary>
		/// The transfer and dividend functions follow the subscribe, apply and redeem functions in
		/// the 334 range.
		/// </summary>
		public const int FUNC_OFUND_TRANS = 334004;
		public const int FUNC_OFUND_DIVIDEND_SET = 334005;
		public const int FUNC_ASSET_SECUPRT_TRADE = 332702;
		public const int FUNC_EXTCBP_LOF_MERGESPLIT_AMOUNT_GET = 332635;
		public const int FUNC_SECU_AFOF_ENTRUST_QRY = 333111;
		public const int FUNC_SECU_AFOF_ENT_WITH = 333037;
		public const int FUNC_HIS_AFOFENTRUST_QRY = 339308;
		public const int FUNC_SECU_OF_MER_SPLIT_QRY = 333033;
		public const int FUNC_SECU_OF_MERGE = 333034;
		public const int FUNC_SECU_OF_SPLIT = 333035;
		public const int FUNC_SECU_OF_TRANS = 333036;
		/// <summary>
		/// Function group identifiers. They run in sequence from 100 and are used as keys, so a new
		/// group takes the next unused number.
		/// </summary>
		public const int GROUP_TRADE = 100;
		/// <summary>
		/// The group numbers run from 100 to 208 with no gap. There are 110 constants because 130
		/// is used twice, so the next free number is 209.
		/// </summary>
		public const int GROUP_TRADE_BUY = 101;
		public const int GROUP_TRADE_SELL = 102;
		public const int GROUP_FAST_TRADE = 103;
		public const int GROUP_MARKET_BUY = 104;
		public const int GROUP_MARKET_SELL = 105;
		public const int GROUP_NEWSTOCK_TRADE = 106;
		public const int GROUP_BANKSECUTRANSFER_TRADE = 107;
		public const int GROUP_SECUBANKTRANSFER_TRADE = 108;
		public const int GROUP_BONDCONVERSION_TRADE = 109;
		public const int GROUP_BONDRESALE_TRADE = 110;
		public const int GROUP_BONDBUYBACK_TRADE = 111;
		public const int GROUP_BONDREVERSEREOP_TRADE = 112;
		public const int GROUP_BONDIMPAWNIN_TRADE = 113;
		public const int GROUP_BONDIMPAWNOUT_TRADE = 114;
		public const int GROUP_ETFSUBSCRIBE_TRADE = 115;
		public const int GROUP_ETFPURCHASE_TRADE = 116;
		public const int GROUP_ETFREDEEM_TRADE = 117;
		public const int GROUP_STOCKBARTER_TRADE = 118;
		public const int GROUP_CASHSUBSCEIBE_TRADE = 119;
		public const int GROUP_FUND_SUBSCRIBE = 120;
		public const int GROUP_FUND_PURCHASE = 121;
		public const int GROUP_FUND_REDEMPTION = 122;
		public const int GROUP_FUND_TRANSFER = 123;
		public const int GROUP_FUND_DIVIDEND_CHANGE = 124;
		public const int GROUP_LOF_SUBSCRIBE_TRADE = 125;
		public const int GROUP_LOF_PURCHASE_TRADE = 126;
		public const int GROUP_LOF_REDEEM_TRADE = 127;
		public const int GROUP_LOF_SPLIT_TRADE = 128;
		public const int GROUP_LOF_MERGE_TRADE = 129;
		public const int GROUP_FLOOR_PURCHASE_TRADE = 130;
		/// <summary>
		/// This group identifier has the same value as GROUP_FLOOR_PURCHASE_TRADE.
		/// </summary>
		public const int GROUP_FLOOR_REDEEM_TRADE = 130;
		public const int GROUP_ETFTREND_TRADE = 131;
		public const int GROUP_FUTU_TRADE = 132;
		public const int GROUP_OPTION_TRADE = 133;
		public const int GROUP_DAY_TRADE = 134;
		public const int GROUP_OPTION_EXERCISE_TRADE = 135;
		public const int GROUP_OPTION_COVERED_LOCK = 136;
		public const int GROUP_OPTION_COVERED_UNLOCK = 137;
		public const int GROUP_STOCK_TRADE = 138;
		public const int GROUP_BOND_RESALE_TRADE = 139;
		public const int GROUP_REVERSE_REPO_TRADE = 140;
		public const int GROUP_OPENED_FUND_TRADE = 141;
		public const int GROUP_ETF_PURCHASE_REDEEM_TRADE = 142;
		public const int GROUP_BOND_IMPAWN_TRADE = 143;
		public const int GROUP_FUND_SPLIT_TRADE = 144;
		public const int GROUP_MAJORSHAREHOLDER_ENTRUST_TRADE = 145;
		public const int GROUP_GRAB_TRADE = 146;
		public const int GROUP_CONVERTIBLE_ARBITRAGE = 147;
		public const int GROUP_MARGIN_COLLA_TRADE = 148;
		public const int GROUP_MARGIN_FINA_TRADE = 149;
		public const int GROUP_MARGIN_SECU_TRADE = 150;
		public const int GROUP_MARGIN_BELT_TRADE = 151;
		public const int GROUP_AH_STOCK_TRADE = 152;
		/// <summary>
		/// MUL_ACCOUNT_TRADE has no GROUP_ prefix but takes its place in the sequence at 153.
		/// MUL_OPENFUND_TRADE (161), NEW_STRATEGY_MALL (206) and MARGIN_QUOTE_ADJUST (207) are in
		/// the same position.
		/// </summary>
		public const int MUL_ACCOUNT_TRADE = 153;
		public const int GROUP_STOCK_FLASH_TRADE = 154;
		public const int GROUP_CONVERTIBLE_AUTO_ARBITRAGE = 155;
		public const int GROUP_HANDICAP_SPREAD_TRADE = 156;
		public const int GROUP_HANDICAP_SWEEP = 157;
		public const int GROUP_HK_TRADE = 158;
		public const int GROUP_QUICK_ENTRUST_TRADE = 159;
		public const int GROUP_MARGIN_AH_STOCK_TRADE = 160;
		public const int MUL_OPENFUND_TRADE = 161;
		public const int GROUP_WEEK_KLINE_MONITOR = 162;
		public const int GROUP_QUANTIZATION_CHOSE_STOCK = 163;
		public const int GROUP_CONVERTIBLE_AUTO_ARBITRAGE_T0 = 164;
		public const int GROUP_NIGHT_ENTRUST = 165;
		public const int GROUP_OPTION_FLASH_TRADE = 166;
		public const int GROUP_MARGIN_NEWSTOCK_TRADE = 167;
		public const int GROUP_QUANTIZATION_ZALBELIX = 168;
		public const int GROUP_OPENED_SH_LOF_TRADE = 169;
		public const int GROUP_MARGIN_COLLA_TRANSER = 170;
		public const int GROUP_OTC_FUND = 171;
		public const int GROUP_OPTION_COMB_ENTRUST_TRADE = 172;
		public const int GROUP_OTC_SWAP = 173;
		public const int GROUP_ALGO_BAR = 174;
		public const int GROUP_ALGO_NORTHEAST = 175;
		public const int GROUP_OPTION_COMB_EXERCISE_TRADE = 176;
		public const int GROUP_BOND_CONSULT_TRADE = 177;
		public const int GROUP_BOND_CLICK_TRADE = 178;
		public const int GROUP_MARGIN_RESALE_TRADE = 179;
		public const int GROUP_SECUPT_TRADE = 180;
		public const int GROUP_INCOME_ENTRUST = 181;
		public const int GROUP_BOND_REPO_SH = 182;
		public const int GROUP_BOND_REPO_SZ = 183;
		public const int GROUP_OPENED_MONEY_MARKET_FUND_ENTRUST = 184;
		public const int GROUP_BANK_TRANSFER = 185;
		public const int GROUP_ONEKEY_BANK_TRANSFER = 186;
		public const int GROUP_BOND_INQUIRY_TRADE = 187;
		public const int GROUP_BOND_BID_TRADE = 188;
		public const int GROUP_RETURN_SWAP = 189;
		public const int GROUP_SMART_ALGO = 190;
		public const int GROUP_MULTI_ENTRUST = 191;
		public const int GROUP_REF_APPLY = 192;
		public const int GROUP_STRATEGY_MONITOR = 193;
		public const int GROUP_STOCK_EXERCISE_TRADE = 194;
		public const int GROUP_REF_LEND = 195;
		public const int GROUP_MARKET_STRATEGY_MONITOR = 196;
		public const int GROUP_ALGO_BAR_T0 = 197;
		public const int GROUP_BOND_TRADE_CANCEL = 198;
		public const int GROUP_QUANTIZATION_CODELESS = 199;
		public const int GROUP_MARKET_MONITOR_STRATEGY_MONITOR = 200;
		public const int GROUP_ALGO_DAY_TRADE_STRATEGY = 201;
		public const int GROUP_ALGO_ORDINARY_STRATEGY = 202;
		public const int GROUP_GRAB_LIMIT_UP = 203;
		public const int GROUP_FAST_ENTRUST_TRADE = 204;
		public const int GROUP_ONLINE_VOTE = 205;
		public const int NEW_STRATEGY_MALL = 206;
		public const int MARGIN_QUOTE_ADJUST = 207;
		/// <summary>
		/// 208 is the highest group number in this class.
		/// </summary>
		public const int GROUP_REITS_TRADE = 208;
		/// <summary>
		/// Request and response field names are snake_case and must match the server's field names
		/// exactly.
		/// </summary>
		public const string FIELD_ERROR_NO = "error_no";
		/// <summary>
		/// error_no and error_info are the response fields for the error code and its text.
		/// </summary>
		public const string FIELD_ERROR_INFO = "error_info";
		public const string FIELD_OP_ENTRUST_WAY = "op_entrust_way";
		public const string FIELD_OP_STATION = "op_station";
		public const string FIELD_BRANCH_NO = "branch_no";
		public const string FIELD_CLIENT_ID = "client_id";
		public const string FIELD_FUND_ACCOUNT = "fund_account";
		/// <summary>
		/// "password" is a field name only. The value is supplied at run time.
		/// </summary>
		public const string FIELD_PASSWORD = "password";
		public const string FIELD_USER_TOKEN = "user_token";
		public const string FIELD_STOCK_CODE = "stock_code";
		public const string FIELD_EXCHANGE_TYPE = "exchange_type";
		public const string FIELD_STOCK_ACCOUNT = "stock_account";
		public const string FIELD_ENTRUST_BS = "entrust_bs";
		public const string FIELD_ENTRUST_PRICE = "entrust_price";
		public const string FIELD_ENTRUST_AMOUNT = "entrust_amount";
		public const string FIELD_ENTRUST_PROP = "entrust_prop";
		public const string FIELD_ENTRUST_NO = "entrust_no";
		public const string FIELD_ENABLE_AMOUNT = "enable_amount";
		public const string FIELD_ENABLE_BUY_AMOUNT = "enable_buy_amount";
		public const string FIELD_STOCK_NAME = "stock_name";
		public const string FIELD_ENABLE_BALANCE = "enable_balance";
		public const string FIELD_LAST_PRICE = "last_price";
		public const string FIELD_HIGH_AMOUNT = "high_amount";
		/// <summary>
		/// The _str fields carry batch values joined into one string, one item per order.
		/// </summary>
		public const string FIELD_STOCK_CODE_STR = "stock_code_str";
		/// <summary>
		/// The _str fields and the plain fields name the same data in two forms: single
		/// (stock_code) and batched (stock_code_str).
		/// </summary>
		public const string FIELD_EXCHANGE_TYPE_STR = "exchange_type_str";
		public const string FIELD_STOCK_ACCOUNT_STR = "stock_account_str";
		public const string FIELD_ENTRUST_BS_STR = "entrust_bs_str";
		public const string FIELD_ENTRUST_PRICE_STR = "entrust_price_str";
		public const string FIELD_ENTRUST_AMOUNT_STR = "entrust_amount_str";
		public const string FIELD_ENTRUST_PROP_STR = "entrust_prop_str";
		/// <summary>
		/// entrust_num, fail_num and success_num are counts in the batch response.
		/// </summary>
		public const string FIELD_ENTRUST_NUM = "entrust_num";
		public const string FIELD_FAIL_NUM = "fail_num";
		public const string FIELD_SUCCESS_NUM = "success_num";
		/// <summary>
		/// The field value is "entrust_errinfo_str", spelled differently from the constant name.
		/// </summary>
		public const string ENTRUST_ERRORINFO_STR = "entrust_errinfo_str";
		/// <summary>
		/// Shortcut names used as keys. They must match the names in the saved shortcut settings.
		/// </summary>
		public const string SHORTCUT_DEFAULT_ENTER = "Enter";
		/// <summary>
		/// The stored name is "SwitchAccount". Lookups use the value.
		/// </summary>
		public const string SHORTCUT_SWITCH_ACCOUT = "SwitchAccount";
		public const string SHORTCUT_LOCK_TRADE = "LockTrade";
		public const string SHORTCUT_FLASH_BUY = "FlashBuy";
		public const string SHORTCUT_FLASH_SELL = "FlashSell";
		public const string SHORTCUT_PREV_INPUT = "PrevInput";
		public const string SHORTCUT_NEXT_INPUT = "NextInput";
		public const string SHORTCUT_VALUE_UP = "ValueUp";
		public const string SHORTCUT_VALUE_DOWN = "ValueDown";
		public const string SHORTCUT_ENTRUST = "Entrust";
		public const string SHORTCUT_WITHDRAW_ALL = "WithdrawAll";
		public const string SHORTCUT_WITHDRAW_CHECKED = "WithdrawChecked";
		public const string SHORTCUT_WITHDRAW_BUY = "WithdrawBuy";
		public const string SHORTCUT_WITHDRAW_SELL = "WithdrawSell";
		public const string SHORTCUT_WITHDRAW_LAST = "WithdrawLast";
		public const string SHORTCUT_WITHDRAW_CODE = "WithdrawCode";
		public const string SHORTCUT_FOCUS_CODE = "FocusCode";
		public const string SHORTCUT_FOCUS_ENTRUST_GRID = "FocusEntrustGrid";
		public const string SHORTCUT_FOCUS_DEAL_GRID = "FocusDealGrid";
		public const string SHORTCUT_FOCUS_POSITION_GRID = "FocusPositionGrid";
		public const string SHORTCUT_FOCUS_CAPITAL_GRID = "FocusCapitalGrid";
		public const string SHORTCUT_POSITION_TO_SELL = "PositionToSell";
		public const string SHORTCUT_CHECKED_ENTRUST = "CheckedEntrust";
		public const string SHORTCUT_REFRESH = "Refresh";
		/// <summary>
		/// The DT shortcuts carry a DT prefix in their stored names as well.
		/// </summary>
		public const string SHORTCUT_DT_SWITCH_BUY_SELL = "DTSwitchBuySell";
		public const string SHORTCUT_DT_SWITCH_TRADE_VIEW = "DTSwitchTradeView";
		public const string SHORTCUT_DT_EXPAND = "DTExpand";
		public const string SHORTCUT_DT_ENTRUST_BUY = "DTEntrustBuy";
		public const string SHORTCUT_DT_ENTRUST_SELL = "DTEntrustSell";
		public const string SHORTCUT_BASKET_IMPORT = "BasketImport";
		public const string SHORTCUT_BASKET_ENTRUST = "BasketEntrust";
		public const string SHORTCUT_FOCUS_BUY_PANEL = "FocusBuyPanel";
		public const string SHORTCUT_FOCUS_SELL_PANEL = "FocusSellPanel";
		public const string SHORTCUT_BUY_ENTRUST = "BuyEntrust";
		public const string SHORTCUT_SELL_ENTRUST = "SellEntrust";
		public const string SHORTCUT_REFRESH_PRICE = "RefreshPrice";
		public const string SHORTCUT_SHOW_SETTING = "ShowSetting";
		/// <summary>
		/// The stored name is "AddOneMinute".
		/// </summary>
		public const string SHORTCUT_ADD_ONE_MINUTE = "AddOneMinute";
		/// <summary>
		/// Window message function codes fall into three ranges: 1–3, 1000–1002 and 10000–10006.
		/// Each code must be unique across all three.
		/// </summary>
		public const int FUNC_GET_NOTIFY_WINDOW = 1;
		public const int FUNC_NOTIFY_CLOSE = 2;
		public const int FUNC_HEATBEAT_PACKAGE = 3;
		public const int FUNC_EMBED_WINDOW = 1000;
		public const int FUNC_GET_WINDOW_INFO = 1001;
		public const int FUNC_SYNC_OPTIONAL = 1002;
		/// <summary>
		/// The 10000 range is the largest block, seven codes from 10000 to 10006.
		/// </summary>
		public const int FUNC_CHANGE_PAGE = 10000;
		public const int FUNC_CHANGE_CODE = 10001;
		public const int FUNC_START_TRADE = 10002;
		public const int FUNC_BACK_TO_LAST = 10003;
		public const int FUNC_REFRESH_CURRENT = 10004;
		public const int FUNC_NOTIFY_CHANGE_CODE = 10005;
		public const int FUNC_NOTIFY_NEED_TRADE = 10006;
		/// <summary>
		/// ADD_NEW_TRADE has the same value, "AddNewTrade", as STASUS_ADD_NEW_TRADE further down.
		/// </summary>
		public const string ADD_NEW_TRADE = "AddNewTrade";
		public const string ADD_SELL_TRADE = "AddSellTrade";
		/// <summary>
		/// Trade type keys for ETF arbitrage. The Chinese constants after them are display text.
		/// </summary>
		public const string TRADE_TYPE_AUTO_PURCHASE = "AutoPurchase";
		public const string TRADE_TYPE_AUTO_REDEEM = "AutoRedeem";
		public const string TRADE_TYPE_BUYBASKET_AND_PURCHASE = "BuyBasketAndPurchase";
		public const string TRADE_TYPE_SELLETF = "SellETF";
		/// <summary>
		/// Some trade type values contain others: "BuyBasketAndPurchase" contains "BuyBasket" and
		/// "Purchase", "BuyETFAndRedeem" contains "BuyETF", and "AutoPurchase" contains "Purchase".
		/// A Contains or StartsWith test would therefore match more than one type.
		/// </summary>
		public const string TRADE_TYPE_BUYBASKET = "BuyBasket";
		public const string TRADE_TYPE_PURCHASE = "Purchase";
		public const string TRADE_TYPE_BUYETF_AND_REDEEM = "BuyETFAndRedeem";
		public const string TRADE_TYPE_SELLBASKET = "SellBasket";
		public const string TRADE_TYPE_BUYETF = "BuyETF";
		public const string TRADE_TYPE_REDEEM = "Redeem";
		/// <summary>
		/// Display text for the arbitrage direction and status. These strings appear as shown in
		/// the UI, and any code comparing against them must use the same text.
		/// </summary>
		public const string DIRECTION_PREMIUM = "溢价";
		public const string DIRECTION_DISCOUNT = "折价";
		public const string DIRECTION_CLEAR_BASKET = "清篮子";
		/// <summary>
		/// Each _COMPLETE status begins with the text of its plain status and ends with the text of
		/// STATUS_COMPLETE. For example, STATUS_BUYBASKET_COMPLETE starts with STATUS_BUYBASKET, so
		/// a StartsWith or EndsWith test cannot tell the stages apart.
		/// </summary>
		public const string STATUS_ADDTRADE = "新建";
		public const string STATUS_BUYBASKET = "买篮子";
		public const string STATUS_BUYBASKET_COMPLETE = "买篮子完成";
		public const string STATUS_PURCHASE = "申购";
		public const string STATUS_PURCHASE_COMPLETE = "申购完成";
		public const string STATUS_SELLETF = "卖ETF";
		public const string STATUS_BUYETF = "买ETF";
		public const string STATUS_BUYETF_COMPLETE = "买ETF完成";
		public const string STATUS_REDEEM = "赎回";
		public const string STATUS_REDEEM_COMPLETE = "赎回完成";
		public const string STATUS_SELLBASKET = "卖篮子";
		public const string STATUS_COMPLETE = "完成";
		/// <summary>
		/// Display text for a security's trading status. UP_STATUS and DOWN_STATUS below repeat the
		/// same limit texts.
		/// </summary>
		public const string NORMAL_CODE_STATUS = "正常";
		public const string STOPT_CODE_STATUS = "停牌";
		/// <summary>
		/// UP_CODE_STATUS and DOWN_CODE_STATUS have the same text as UP_STATUS and DOWN_STATUS.
		/// </summary>
		public const string UP_CODE_STATUS = "涨停";
		public const string DOWN_CODE_STATUS = "跌停";
		/// <summary>
		/// Replace flags '0' to '6'. They are chars and are compared one character at a time.
		/// </summary>
		public const char REPLACE_FLAG_0 = '0';
		/// <summary>
		/// The replace flags '0' to '6' are chars like the DICT_* codes, with no string form here.
		/// </summary>
		public const char REPLACE_FLAG_1 = '1';
		public const char REPLACE_FLAG_2 = '2';
		public const char REPLACE_FLAG_3 = '3';
		public const char REPLACE_FLAG_4 = '4';
		public const char REPLACE_FLAG_5 = '5';
		public const char REPLACE_FLAG_6 = '6';
		/// <summary>
		/// These are button and label texts. CONTENT_STOP has the same role for the stop action.
		/// </summary>
		public const string CONTENT_AUTO_PURCHASE = "一键申购";
		public const string CONTENT_AUTO_REDEEM = "一键赎回";
		public const string CONTENT_BUYBASKET_AND_PURCHASE = "买+申购";
		public const string CONTENT_BUYETF_AND_REDEEM = "买+赎回";
		public const string CONTENT_STOP = "停止";
		/// <summary>
		/// Column names; "Colunm" is part of the stored name.
		/// </summary>
		public const string COLUNM_NAME_SCHEDULE = "ScheduleColunm";
		/// <summary>
		/// The three column names share the "Colunm" suffix in their values.
		/// </summary>
		public const string COLUNM_NAME_REPLACE = "ReplaceColunm";
		public const string COLUNM_NAME_POSITION = "PositionColunm";
		/// <summary>
		/// Price option keys. STOCKSOFFSET_PRICE and OVERPRICE_TYPE_PRICE share the value "Price",
		/// so a lookup cannot tell them apart.
		/// </summary>
		public const string BUY_ONE_PRICE = "BuyOnePrice";
		/// <summary>
		/// The buy and sell price keys run from One to Five on each side, ten keys in all.
		/// </summary>
		public const string BUY_TWO_PRICE = "BuyTwoPrice";
		public const string BUY_THREE_PRICE = "BuyThreePrice";
		public const string BUY_FOUR_PRICE = "BuyFourPrice";
		public const string BUY_FIVE_PRICE = "BuyFivePrice";
		public const string SELL_ONE_PRICE = "SellOnePrice";
		public const string SELL_TWO_PRICE = "SellTwoPrice";
		public const string SELL_THREE_PRICE = "SellThreePrice";
		public const string SELL_FOUR_PRICE = "SellFourPrice";
		public const string SELL_FIVE_PRICE = "SellFivePrice";
		public const string LAST_PRICE = "LastPrice";
		/// <summary>
		/// FREE_PRICE, MARKET_PRICE, UP_PRICE, DOWN_PRICE and PRE_CLOSE are separate price sources
		/// alongside the five levels.
		/// </summary>
		public const string FREE_PRICE = "FreePrice";
		public const string MARKET_PRICE = "MarketPrice";
		public const string UP_PRICE = "UpPrice";
		public const string DOWN_PRICE = "DownPrice";
		public const string PRE_CLOSE = "PreClose";
		public const string STOCKSOFFSET_PRICE = "Price";
		/// <summary>
		/// The four Except keys cover buy and sell against up-limit and down-limit codes.
		/// </summary>
		public const string EXCEPT_BUY_UP_CODE = "ExceptBuyUpCode";
		public const string EXCEPT_SELL_UP_CODE = "ExceptSellUpCode";
		public const string EXCEPT_BUY_DOWN_CODE = "ExceptBuyDownCode";
		public const string EXCEPT_SELL_DOWN_CODE = "ExceptSellDownCode";
		/// <summary>
		/// STASUS_ADD_NEW_TRADE equals ADD_NEW_TRADE ("AddNewTrade"). Both are compared as the same
		/// string.
		/// </summary>
		public const string STASUS_ADD_NEW_TRADE = "AddNewTrade";
		/// <summary>
		/// The stored value is "AddNewPosition", not "AddNewPositionTrade".
		/// </summary>
		public const string STASUS_ADD_POSITION_TRADE = "AddNewPosition";
		public const string STASUS_UNCOMPLETE_TRADE = "UnCompleteStatus";
		public const string STASUS_COMPLETE_TRADE = "CompleteStatus";
		/// <summary>
		/// STASUS_AUTO_WITHDRAW_AND_ADD is a status key. The two CONTENT_* strings after it are the
		/// display texts.
		/// </summary>
		public const string STASUS_AUTO_WITHDRAW_AND_ADD = "AutoWithdrawAndAdd";
		public const string CONTENT_AUTO_WITHDRAW_AND_ADD = "自动撤补";
		public const string CONTENT_CANCEL_AUTO_WITHDRAW_AND_ADD = "取消自动撤补";
		/// <summary>
		/// The BS type strings "UserDefined", "Buy" and "Sell" are words, while
		/// DICT_ENTRUST_USERDEFINED, _BUY and _SELL are chars '0', '1' and '2'. Converting between
		/// them takes explicit code.
		/// </summary>
		public const string ENTRUSTBS_TYPE_USERDEFINED = "UserDefined";
		public const string ENTRUSTBS_TYPE_BUY = "Buy";
		public const string ENTRUSTBS_TYPE_SELL = "Sell";
		/// <summary>
		/// RIVAL_PRICE and WAIT_PRICE are price option keys like the ones above.
		/// </summary>
		public const string RIVAL_PRICE = "RivalPrice";
		public const string WAIT_PRICE = "WaitPrice";
		/// <summary>
		/// The entrust type is either "Amount" or "Balance".
		/// </summary>
		public const string ENREUST_TYPE_AMOUNT = "Amount";
		public const string ENREUST_TYPE_BALANCE = "Balance";
		public const string UP_STATUS = "涨停";
		public const string DOWN_STATUS = "跌停";
		/// <summary>
		/// OVERPRICE_TYPE_PRICE has the same value, "Price", as STOCKSOFFSET_PRICE, while "Ratio"
		/// is unique.
		/// </summary>
		public const string OVERPRICE_TYPE_PRICE = "Price";
		public const string OVERPRICE_TYPE_RATIO = "Ratio";
		/// <summary>
		/// Path to the quota distribution file and the tool executable, relative to the working
		/// directory.
		/// </summary>
		public const string DAYTRADE_QUOTA_DISTRIBUTION_FILE_PATH = "Config\\quota_distribution_file.xml";
		/// <summary>
		/// The tool's executable name has no folder, so it resolves against the working directory.
		/// </summary>
		public const string QUOTA_DISTRIBUTION_TOOL_EXE_PATH = "QuotaDistributionTool.exe";
		/// <summary>
		/// Each character is one allowed stock type code, matching the DICT_STOCK_TYPE_* values
		/// "0", "c", "e", "g", "T", "Y", "p" and "q". A membership check per character works only
		/// while every code stays one character long. The check is case-sensitive.
		/// </summary>
		public const string DAYTRADE_ALLOW_STOCK_TYPE = "0cegTYpq";
		/// <summary>
		/// Allowed entrust type characters '0', '6' and '9', matching DICT_ENTRUST_TYPE_0, _6 and
		/// _9.
		/// </summary>
		public const string DAYTRADE_ALLOW_ENTRUST_TYPE = "069";
		/// <summary>
		/// Allowed real type characters '0', '6' and '9', matching DICT_REAL_TYPE_0, _6 and _9.
		/// </summary>
		public const string DAYTRADE_ALLOW_REAL_TYPE = "069";
		/// <summary>
		/// Status characters counted as traded: '4', '5', '7' and '8'.
		/// </summary>
		public const string DAYTRADE_TRADED_ENTRUST_STATUS = "4578";
		/// <summary>
		/// Status characters counted as frozen: '0', '1', '2', '3', '4' and '7'. This set overlaps
		/// the traded set on '4' and '7'.
		/// </summary>
		public const string DAYTRADE_FROZEN_ENTRUST_STATUS = "012347";
		/// <summary>
		/// Unlike the relative paths in this class, this is an absolute https address, so it does
		/// not depend on the working directory.
		/// </summary>
		public const string CONVERTIBLE_INFOS_WEB_URL = "https://www.jisilu.cn/data/cbnew/cb_list/";
		/// <summary>
		/// Status characters that still allow a withdraw: '0', '1', '2' and '7'.
		/// </summary>
		public const string ENABLE_WITHDRAW_ENTRUST_STATUS = "0127";
		/// <summary>
		/// A comma-separated list with no spaces. Splitting on ',' gives "LFS", "LFC" and "LFR".
		/// </summary>
		public const string OPENED_FUND_ENABLE_ENTRUST_PROP = "LFS,LFC,LFR";
		/// <summary>
		/// Matches the part before the dot in DICT_STAR_MARKETCODE.
		/// </summary>
		public const string STOCK_CODE_MIC = "XSHG";
		/// <summary>
		/// Status characters to highlight: '2' and '7'.
		/// </summary>
		public const string NEED_HIGHLIGHT_ENTRUST_STATUS = "27";
		/// <summary>
		/// RECONNECT_TIME sits under SystemSetting like the keys above, even though it is declared
		/// here.
		/// </summary>
		public const string RECONNECT_TIME = "SystemSetting/ReconnectTime";
		/// <summary>
		/// Each of these two values is the lower-case form of its own constant name.
		/// </summary>
		public const string CAOCANG = "caocang";
		public const string DUIJUE = "duijue";
		/// <summary>
		/// Order statuses that a later query result must not roll back (the same set the securities trade data keeps).
		/// </summary>
		public const string WITHDRAW_ESTATUS = "25967";

		/// <summary>The setting that, when set, limits the length of a broker password (read as 018's multi-account login reads it).</summary>
		public const string BROKER_PWD_LEN_KEY = "MaxPasswordLength";

		/// <summary>The user-config item of an account's linked accounts, formatted with LOCAL and the fund account, and its attributes:
		/// where 028 LoginHelper saves a linked login and its auto-login (HandleAutoLogin) reads it.</summary>
		public const string USERTYPE_ACCOUNT = "{0}/{1}";
		/// <summary>
		/// Formatting USERTYPE_ACCOUNT with LOCAL and a fund account of "12345" gives
		/// "Default/AccountGroup/12345".
		/// </summary>
		public const string LOCAL = DEFAULT_ACCOUNT_GROUP;
		/// <summary>
		/// Each of the four account kinds, futures, option, credit and swap, has a fund account key
		/// and a password key in snake_case.
		/// </summary>
		public const string FUTU_FUND_ACCOUNT_KEY = "futu_fund_account";
		public const string FUTU_PASSWORD_KEY = "futu_password";
		public const string OPTION_FUND_ACCOUNT_KEY = "option_fund_account";
		public const string OPTION_PASSWORD_KEY = "option_password";
		public const string CREDIT_FUND_ACCOUNT_KEY = "credit_fund_account";
		public const string CREDIT_PASSWORD_KEY = "credit_password";
		public const string SWAP_FUND_ACCOUNT_KEY = "swap_fund_account";
		public const string SWAP_PASSWORD_KEY = "swap_password";

		/// <summary>The WindowSign of the main window (051's status bar finds it by "MainWindow").</summary>
		public const string MENU_MAIN = "MainWindow";

		/// <summary>The settings group of 018's third-board purchase screen, which saves and reads it.</summary>
		public const string Key = "Key";

		/// <summary>The scene-menu type of 074's exercise screen (a compare-only token: no shipped scene names it).</summary>
		public const string MENU_EXERCISE = "MENU_EXERCISE";

		/// <summary>Two stock types for which 033's collateral panel turns a sell back into a buy (compare-only tokens: no file gives the counter's codes).</summary>
		public const string STOCKTYPE_GREEMON_CREDIT = "STOCKTYPE_GREEMON_CREDIT";
		/// <summary>
		/// These two values are their own constant names.
		/// </summary>
		public const string STOCKTYPE_GREEMON_OPPOSITERONG = "STOCKTYPE_GREEMON_OPPOSITERONG";

		/// <summary>Names read by 026's strategy monitor (keys into the program's own settings) and 031's embedded market (its menu file, node, attributes and placeholder); each value is its own name, and nothing is shipped under them.</summary>
		public const string SECU_USER_TYPE = "SECU_USER_TYPE";
		/// <summary>
		/// Each of these values is its own constant name. Renaming a constant does not change the
		/// stored text unless the value is changed as well.
		/// </summary>
		public const string COF_VALUE = "COF_VALUE";
		public const string PLUGIN_CON_SETTING_WINDOW = "PLUGIN_CON_SETTING_WINDOW";
		public const string CON_LOGIN_CREDIT_AUTO = "CON_LOGIN_CREDIT_AUTO";
		public const string CON_LOGIN_CLOUD_CREDIT_STOCK_ACCOUNT_SELECT = "CON_LOGIN_CLOUD_CREDIT_STOCK_ACCOUNT_SELECT";
		public const string ConfigFile = "ConfigFile";
		public const string Node_Menu = "Node_Menu";
		public const string Attr_RemoteWindowTag = "Attr_RemoteWindowTag";
		public const string Attr_RemoteWindowTagID = "Attr_RemoteWindowTagID";
		/// <summary>
		/// MarketTag_Replace is the last name in this group. Like the others, it holds its own name
		/// as its value.
		/// </summary>
		public const string MarketTag_Replace = "MarketTag_Replace";
	}
}
