/*
 * Gives names to the integer function codes that the trade API's callers use, as one flat table of
 * public int constants on a single class. The class holds no state and no methods, so any order of
 * use is fine. Every value but one lies between 330017 and 339650, and the entries are not sorted
 * by value, so finding a given code means scanning the whole list.
 */
namespace Bribebex.TradeApi
{
  /// <summary>
  /// The class is not static and has no members besides constants, so creating an instance gives
  /// access to nothing extra; refer to the codes as UFTFunctionKey.NAME.
  /// </summary>
  public class UFTFunctionKey
  {
    /// <summary>
    /// Each member is a public const, so the C# compiler copies its value into every assembly that
    /// uses it; after changing a number here, rebuild all callers or they keep the old value.
    /// </summary>
    public const int FUNC_NEW_STKCODE_QRY = 330303;

    public const int FUNC_ETFCODE_QRY = 330400;

    public const int FUNC_ETFCOMPONENT_QRY = 330401;

    public const int FUNC_OFPRICE_QRY = 330403;

    public const int FUNC_CLIENT_LOGIN = 331100;

    public const int FUNC_FUTU_PWD_MOD = 331101;

    public const int FUNC_CLIENT_PWD_MOD = 331131;

    public const int FUNC_FUNDACCOUNT_QRY = 331155;

    public const int FUNC_CLIENT_BANKACCT_QRY = 331157;

    public const int FUNC_CLIENT_STKACCT_QRY = 331300;

    public const int FUNC_COST_PRICE_SET = 331301;

    public const int FUNC_OFSTOCKHOLDER_QRY = 331450;

    public const int FUNC_SECU_BANK_TRANSFER = 332200;

    public const int FUNC_BANKTRANSFER_QRY = 332250;

    public const int FUNC_FUNDJOUR_QRY = 332252;

    public const int FUNC_FUNDDAMT_QRY = 332253;

    public const int FUNC_CLIENT_EXACT_FUND_ALL_QRY = 332255;

    public const int FUNC_UFTCLIENT_FUND_TRANSFER = 332507;

    public const int FUNC_EXTCBP_LOF_MERGESPLIT_AMOUNT_GET = 332635;

    public const int FUNC_ASSET_SECUPRT_ENABLEBALANCE_GET = 332700;

    public const int FUNC_ASSET_SECUPRT_TRADE = 332702;

    public const int FUNC_ASSET_SECUPRT_TRADE_WITHDRAW = 332703;

    public const int FUNC_ASSET_SECUPRT_TRADE_QRY = 332704;

    public const int FUNC_ASSET_SECUPRT_REALTIME_QRY = 332705;

    public const int FUNC_SECU_CODE_ENTER = 333000;

    public const int FUNC_SECU_EN_BUY = 333001;

    public const int FUNC_SECU_ENTRUST = 333002;

    public const int FUNC_SECU_ETFFUND_SUB = 333010;

    public const int FUNC_SECU_ETFSTOCK_SUB = 333011;

    /// <summary>
    /// These two codes (332630 and 332631) sit after 333011 even though they are smaller, because
    /// the table follows a grouping by name rather than by number.
    /// </summary>
    public const int FUNC_ASSET_SECUETF_APPLY = 332630;

    public const int FUNC_ASSET_SECUETF_REDEEM = 332631;

    public const int FUNC_SECU_ENTRUST_WITHDRAW = 333017;

    public const int FUNC_SECU_OF_MER_SPLIT_QRY = 333033;

    public const int FUNC_SECU_OF_MERGE = 333034;

    public const int FUNC_SECU_OF_SPLIT = 333035;

    public const int FUNC_SECU_OF_TRANS = 333036;

    public const int FUNC_SECU_AFOF_ENT_WITH = 333037;

    public const int FUNC_SECUSUBEQUITY_QRY = 333039;

    public const int FUNC_SECU_ENTRUST_QRY = 333101;

    public const int FUNC_SECU_REALTIME_QRY = 333102;

    public const int FUNC_SECU_STOCK_QRY = 333104;

    public const int FUNC_SECU_IMPAWN_AMT_QRY = 333105;

    public const int FUNC_SECU_AFOF_ENTRUST_QRY = 333111;

    public const int FUNC_SECU_ETF_SUB_QRY = 333113;

    public const int FUNC_SECUFAST_FUND_QRY = 333612;

    public const int FUNC_SECU_BATCH_ENTRUST_WITHDRAW = 333626;

    public const int FUNC_SECUFAST_COMBO_ORDER_STR = 333628;

    public const int FUNC_OFUND_SUB = 334000;

    public const int FUNC_OFUND_APPLY = 334001;

    public const int FUNC_OFUND_REDEEM = 334002;

    public const int FUNC_OFUND_ENT_WITH = 334003;

    public const int FUNC_OFUND_TRANS = 334004;

    public const int FUNC_OFUND_DIVIDEND_SET = 334005;

    public const int FUNC_OFUND_ENTRUST_QRY = 334100;

    public const int FUNC_OFUND_STOCK_QRY = 334101;

    public const int FUNC_SECUM_PRODCODE_QRY = 337400;

    public const int FUNC_HIS_FUNDJOUR_QRY = 339200;

    /// <summary>
    /// 339300 is also the value of FUNC_HIS_HKDEAL_QYR further down. A C# switch cannot list both
    /// constants as separate case labels, since duplicate case values do not compile, and a reverse
    /// lookup from number to name cannot tell them apart.
    /// </summary>
    public const int FUNC_HIS_DELIVER_QRY = 339300;

    public const int FUNC_HIS_MATCHINFO_QRY = 339301;

    public const int FUNC_HIS_LUCKYINFO_QRY = 339302;

    public const int FUNC_HIS_ENTRUST_QRY = 339303;

    public const int FUNC_HIS_BUSINESS_QRY = 339304;

    public const int FUNC_HIS_FUNDSTOCK_QRY = 339305;

    public const int FUNC_HIS_AFOFENTRUST_QRY = 339308;

    public const int FUNC_HIS_DATASTOCK_QRY = 339321;

    public const int FUNC_HIS_OFENTRUST_QRY = 339400;

    public const int FUNC_HIS_OFCONFIRM_QRY = 339401;

    public const int FUNC_HIS_SECUPRT_TRADE_QRY = 339650;

    /// <summary>
    /// From here the 3326xx block continues, although the list had already passed into the 333xxx
    /// and higher ranges; for example, 332647 comes after 339650.
    /// </summary>
    public const int FUNC_EXTCBP_ASSET_QUOTA_QRY = 332675;

    public const int FUNC_EXTCBP_SECU_BOND_TRADE_CONSULT = 332647;

    public const int FUNC_EXTCBP_SECU_BOND_TRADE_CONSULT_CONFIRM = 332648;

    public const int FUNC_EXTCBP_SECU_BOND_TRADE_CLICK = 332649;

    public const int FUNC_EXTCBP_SECU_BOND_TRADE_CLICK_RSP = 332650;

    public const int FUNC_EXTCBP_SECU_BOND_TRADE_WITHDRAE_ENTER = 332651;

    public const int FUNC_EXTCBP_SECU_BOND_TRADE_ENTRUST_QRY = 332652;

    public const int FUNC_EXTCBP_SECU_BOND_TRADE_BTTRANSINFO_QRY = 332653;

    public const int FUNC_EXTUSER_AGENCY_QRY = 330418;

    public const int FUNC_EXTUSER_BOND_TRADER_QRY = 330419;

    public const int FUNC_EXTUSER_BOND_INVESTOR_INFO_QRY = 330420;

    /// <summary>
    /// At 386 this is the one value with three digits instead of six, so any check that assumes
    /// codes fall in the 330000 to 339999 range would reject it.
    /// </summary>
    public const int FUNC_ASSET_SECU_BOND_TRADE_ENTRUST_HQ_QRY = 386;

    /// <summary>
    /// 330017 is the smallest six-digit code in the table.
    /// </summary>
    public const int FUNC_USER_SYSTEM_CONFIG_GET = 330017;

    public const int FUNC_CRDT_CRDTQUOTA_APPLY = 331501;

    public const int FUNC_CRDT_ASSURE_COMMIT = 332502;

    public const int FUNC_SECU_BATCH_ENTRUST_BUY = 333019;

    public const int FUNC_SECU_BATCH_ENTRUST_SALE = 333020;

    public const int FUNC_SECU_TRADE_CODE_ENTER = 335000;

    public const int FUNC_SECU_MAX_BUY_QRY = 335001;

    public const int FUNC_SECU_RZRZQ_ENTRUST = 335002;

    public const int FUNC_SECU_RZRQ_ENTRUST_WITHDRAW = 335004;

    public const int FUNC_CRDT_SUBEQUITY_QRY = 335039;

    public const int FUNC_CLIENT_FUND_ALL_QRY = 335101;

    public const int FUNC_SECU_RZRQ_STOCK_QRY = 335102;

    public const int FUNC_SECU_ENTRUST_SERIAL_QRY = 335103;

    public const int FUNC_SECU_RZRQ_REALTIME_QRY = 335104;

    public const int FUNC_CRDT_STOCKINFO_QRY = 335501;

    public const int FUNC_CRDT_TARGET_STOCKINFO_QRY = 335502;

    public const int FUNC_CRDT_ENSLOSECU_QRY = 335503;

    public const int FUNC_CRDT_CREDIT_ASSET_GET = 335504;

    public const int FUNC_CRDT_COMPACT_GET = 335505;

    public const int FUNC_CRDT_COMPACTREAL_QRY = 335506;

    public const int FUNC_CRDT_ENFINFUND_QRY = 335507;

    public const int FUNC_CRDT_CASH_RETURN = 335510;

    public const int FUNC_CRDT_SECU_RETURN = 335511;

    public const int FUNC_CRDT_ENTRANS_AMOUNT_GET = 335512;

    /// <summary>
    /// The 3393xx values here sit between 3355xx codes, so this stretch is not in numeric order
    /// either.
    /// </summary>
    public const int FUNC_CRDT_HISENTRUST_QRY = 339313;

    public const int FUNC_CRDT_HISCOMPACTJOUR_QRY = 339314;

    public const int FUNC_EXCRDT_COMPACTAPPLY_REG = 335514;

    public const int FUNC_CRDT_ASSUREENABLE_GET = 332515;

    /// <summary>
    /// The codes from here on mix 330xxx, 331xxx and 332xxx values without sorting, so check the
    /// full table for a clash before adding a new number.
    /// </summary>
    public const int FUNC_OFCODE_TABLE_QRY = 330318;

    public const int FUNC_QUERY_VOTEINFO = 332877;

    public const int FUNC_SECU_EN_VOTEINFO_GET = 332879;

    public const int FUNC_SECU_HKCODE_ENTER = 332710;

    public const int FUNC_HKTRADE_EN_BUY = 332711;

    public const int FUNC_HSTRADE_SECUPRT_TRADE = 332712;

    public const int FUNC_HSTRADE_SECUPRT_WITHDRAW = 332713;

    public const int FUNC_ASSET_HSSECUPRT_TRADE_QRY = 332772;

    public const int FUNC_HSTRADE_SECUPRT_REALTIME_QRY = 332773;

    public const int FUNC_SECU_HKSTOCK_QRY = 332770;

    public const int FUNC_HKTRADE_BALANCE_GET = 332771;

    public const int FUNC_SECU_HKPRICE_QRY = 330351;

    public const int FUNC_HIS_HKSECUPRT_TRADE_QYR = 339604;

    /// <summary>
    /// This constant has the same value, 339300, as FUNC_HIS_DELIVER_QRY, so comparing a received
    /// code against either name gives the same result.
    /// </summary>
    public const int FUNC_HIS_HKDEAL_QYR = 339300;

    public const int FUNC_ELIG_QUESTION_QRY = 331010;

    public const int FUNC_ELIG_ANSWER_QRY = 331011;

    public const int FUNC_ELIG_SURVEY_SET = 331012;

    public const int FUNC_APPROPRIATE_ENJOY_QRY = 331018;

    public const int FUNC_PRODELIG_TRADECHECK = 331261;

    public const int FUNC_APPROPRIATE_INFORMATION_RECORD = 331279;

    /// <summary>
    /// This is the last entry. A new constant can go anywhere in the class, because position has no
    /// effect on any value.
    /// </summary>
    public const int FUNC_APPROPRIATE_SECUTEADE_JOUR = 331282;
  }
}
