/*
 * Gives integer function codes names, as public const fields of one class that has no methods and
 * no state. Each constant is a compile-time value, so code that reads one has the number built in
 * when it is compiled, and a changed value only reaches other assemblies after they are rebuilt.
 * Most values lie in the 362000–362999 range; others sit at 360xxx, 363xxx, 369999, 3100000 and in
 * a seven-digit 56xxxxx group. The #region blocks and summaries only label and fold text, and
 * declaration order follows neither number nor name. C# accepts two constants with the same value,
 * so a new number has to be searched for across the whole class before it is added.
 */
namespace Bribebex.TradeApi
{
/// <summary>
/// The class is neither static nor sealed, but every member is const, so each code is reached
/// through the type name, as in PTradeFunctionKey.FUNC_SECU_ENTRUST. These are plain int constants
/// rather than enum members, so the compiler does not tie them to a type: any int parameter that
/// takes one of them takes any other integer just as well.
/// </summary>
public class PTradeFunctionKey
{
/// <summary>
/// FUNC_ENTRUST_RETURN and FUNC_DEAL_RETURN are 360003 and 360004, below the 3621xx–3629xx block
/// that holds most codes here. Nothing in the class links a code to its numeric neighbours.
/// </summary>
public const int FUNC_ENTRUST_RETURN = 360003;
public const int FUNC_DEAL_RETURN = 360004;
/// <summary>
/// FUNC_CLIENT_PTRADE_LOGIN is 362100, while FUNC_CLIENT_PTRADE_LOGOUT further down is 362614. That
/// is 514 apart, so codes whose names pair up can still be far apart in value.
/// </summary>
public const int FUNC_CLIENT_PTRADE_LOGIN = 362100;
/// <summary>
/// Declaration order does not follow value here: 362799 sits between 362100 and 362101.
/// </summary>
public const int FUNC_QUERY_BRANCH_INFO = 362799;
public const int FUNC_CLIENT_PWD_MOD = 362101;
/// <summary>
/// FUNC_CLIENT_PWD_MOD and FUNC_CLIENT_PWD_MOD_UFX differ only by the suffix and by one in value
/// (362101 and 362102). Picking the wrong name still compiles and yields the other number.
/// </summary>
public const int FUNC_CLIENT_PWD_MOD_UFX = 362102;
/// <summary>
/// In this run an action is often followed by its withdraw name at the next number, such as 362200
/// and 362201, 362209 and 362210, 362213 and 362214, and 362220 and 362221. This is only a
/// numbering habit and nothing enforces it.
/// </summary>
public const int FUNC_SECU_ENTRUST = 362200;
public const int FUNC_SECU_ENTRUST_WITHDRAW = 362201;
public const int FUNC_ASSET_SECUETF_APPLY = 362202;
public const int FUNC_ASSET_SECUETF_REDEEM = 362203;
/// <summary>
/// FUNC_ASSET_SECUETF_WITHDRAW is declared beside apply (362202) and redeem (362203) but carries
/// 362228, next to 362227 and 362229 declared further down. Taken numbers in 3622xx can only be
/// seen by reading the whole run.
/// </summary>
public const int FUNC_ASSET_SECUETF_WITHDRAW = 362228;
public const int FUNC_SECU_OFUND_ISSUE = 362204;
public const int FUNC_SECU_OF_MERGE = 362205;
public const int FUNC_SECU_OF_SPLIT = 362206;
public const int FUNC_SECU_OF_TRANS = 362207;
public const int FUNC_SECU_AFOF_ENT_WITH = 362208;
public const int FUNC_ASSET_SECUPRT_TRADE = 362209;
public const int FUNC_ASSET_SECUPRT_TRADE_WITHDRAW = 362210;
public const int FUNC_SECU_STB_ENTRUST = 362213;
public const int FUNC_SECU_STB_ENTRUST_WITH = 362214;
/// <summary>
/// FUNC_SECU_STB_ENTRUST_QRY (362855) and FUNC_STBSTKCODE_QRY (362921) sit by name beside the
/// 362213/362214 pair, but their values fall in the 3628xx and 3629xx ranges used further down.
/// </summary>
public const int FUNC_SECU_STB_ENTRUST_QRY = 362855;
public const int FUNC_STBSTKCODE_QRY = 362921;
public const int FUNC_INCOME_ENTRUST = 362220;
public const int FUNC_INCOME_WITHDRAW = 362221;
public const int FUNC_EXTFINBPN_ENTRUST = 362222;
public const int FUNC_EXTFINBPR_ENTRUST = 362223;
public const int FUNC_EXTFIN_WITHDRAW = 362224;
public const int FUNC_SECU_BPR_ENTRUST = 362225;
public const int FUNC_SECU_BPR_WITHDRAW = 362226;
public const int FUNC_EXTFINCBS_ENTRUST = 362227;
public const int FUNC_EXTFINCBS_BPRBPU_ENTRUST = 362229;
/// <summary>
/// FUNC_EXTFINCBS_CONFIRM at 362232 leaves 362230 and 362231 unnamed in this class.
/// </summary>
public const int FUNC_EXTFINCBS_CONFIRM = 362232;
public const int FUNC_SECU_BATCH_ENTRUST = 362245;
public const int FUNC_INCOME_BOND_ENTRUST = 362250;
public const int FUNC_INCOME_BOND_WITHDRAW = 362251;
public const int FUNC_INCOME_BOND_PUTBACK_ENTRUST = 362252;
public const int FUNC_INCOME_BOND_PUTBACK_WITHDRAW= 362253;
/// <summary>
/// The vote queries use 362897–362899 and then jump to 362988. A further code cannot simply take
/// 362900, because that is already FUNC_HIS_DELIVER_QRY.
/// </summary>
public const int FUNC_QUERY_VOTEINFO = 362897;
public const int FUNC_QUERY_VOTELIST = 362898;
public const int FUNC_QUERY_VOTERESULT = 362899;
public const int FUNC_QUERY_HIS_VOTERESULT = 362988;
/// <summary>
/// FUNC_MARGIN_CASH_RETURN breaks the 3623xx run with 362828. The quota codes below are declared in
/// the order 362711, 362710, 362712, 362713, 362709, not numerically.
/// </summary>
public const int FUNC_MARGIN_ENTRUST = 362300;
public const int FUNC_MARGIN_ENTRUST_WITHDRAW = 362301;
public const int FUNC_MARGIN_ASSURE_COMMIT = 362302;
public const int FUNC_MARGIN_SECU_RETURN = 362303;
public const int FUNC_MARGIN_CASH_RETURN = 362828;
public const int FUNC_MARGIN_QUOTA_ADJUST_QRY = 362711;
public const int FUNC_MARGIN_QUOTA_ADJUST = 362710;
public const int FUNC_MARGIN_QUOTA_ADJUST_WITHDRAW = 362712;
public const int FUNC_MARGIN_QUOTA_CAL = 362713;
public const int FUNC_MARGIN_CASH_FLOW_QRY = 362709;
/// <summary>
/// The 3626xx numbers are spread over this run, the night-entrust codes (362615–362617), the OTC
/// region, the permission and strategy codes after it, and the risk-warning region at the end.
/// FUNC_SECU_HEARTBEAT, declared much later, takes 362600, one below this code.
/// </summary>
public const int FUNC_AGREEMENT_FILE_QRY = 362601;
public const int FUNC_AGREEMENT_FILE_SIGN = 362602;
public const int FUNC_AGREEMENT_FILE_WITHDRAW = 362622;
public const int FUNC_AGREEMENT_FILE_SIGN_RECORD_QRY = 362623;
public const int FUNC_CLIENT_PTRADE_OPMENU_ACQUIRE = 362603;
public const int FUNC_EXCHANGE_DATE_QRY = 362604;
public const int FUNC_MAJOR_SHAREHOLDER_ADD = 362607;
public const int FUNC_MAJOR_SHAREHOLDER_QRY = 362608;
public const int FUNC_MAJOR_SHAREHOLDER_DELETE = 362609;
public const int FUNC_NETVALUE_ANALYSIS = 362610;
public const int FUNC_NETVALUE_QRY = 362612;
public const int FUNC_TERMINAL_CONFIG_QRY = 362613;
public const int FUNC_CLIENT_PTRADE_LOGOUT = 362614;
public const int FUNC_TERMINAL_NOTICE_CONFIRM = 362619;
public const int FUNC_TERMINAL_NOTICE_QRY = 362620;
public const int FUNC_STRATEGY_MALL_MENU_QRY = 362621;
#region OTC业务操作员
/// <summary>
/// The OTC operator region is one unbroken run from 362624 to 362640, continuing from
/// FUNC_AGREEMENT_FILE_SIGN_RECORD_QRY at 362623. The next number, 362641, is FUNC_RISK_SETTING_QRY
/// in the last region of the class.
/// </summary>
public const int FUNC_OTC_OPERATOR_QRY = 362624;
public const int FUNC_OTC_OPERATOR_ADD = 362625;
public const int FUNC_OTC_OPERATOR_MOD = 362626;
public const int FUNC_OTC_OPERATOR_DEL = 362627;
public const int FUNC_OTC_OPERATOR_STATION_QRY = 362628;
public const int FUNC_OTC_OPERATOR_STATION_SET = 362629;
public const int FUNC_OTC_OPERATOR_LOGIN = 362630;
public const int FUNC_OTC_OPERATOR_PWD_MOD = 362631;
public const int FUNC_OTC_DIRECT_QRY = 362632;
public const int FUNC_OTC_DIRECT_ENTRUST = 362633;
public const int FUNC_OTC_DIRECT_WITHDRAW = 362634;
public const int FUNC_OTC_DIRECT_AUDIT = 362635;
public const int FUNC_OTC_HIS_DIRECT_QRY = 362636;
public const int FUNC_OTC_DIRECT_EXCUTE = 362637;
public const int FUNC_OTC_OPERATOR_PWD_RESET = 362638;
public const int FUNC_OTC_OPERATOR_FREEZE = 362639;
public const int FUNC_OTC_OPERATOR_UNFREEZE = 362640;
#endregion OTC业务操作员
#region 一站式策略部分
/// <summary>
/// The doubled prefix is part of this identifier and must be written as declared. Its value 362500
/// opens a 3625xx block that is not declared in numeric order: 362538 is followed by 362506.
/// </summary>
public const int FUNC_FUNC_STRATEGY_INFO_QRY = 362500;
public const int FUNC_STRATEGY_SCHEME_INFO_QRY = 362502;
public const int FUNC_STRATEGY_SCHEME_DETAIL_QRY = 362503;
public const int FUNC_STRATEGY_SCHEME_ENTRUST = 362504;
public const int FUNC_STRATEGY_SCHEME_DETAIL_WITHDRAW = 362505;
/// <summary>
/// The day-trade codes jump from 362505 to 362523, then run 362525–362527, leaving 362524 unnamed
/// here.
/// </summary>
public const int FUNC_DAY_TRADE_STRATEGY_SCHEME_INCOME_QRY = 362523;
public const int FUNC_DAY_TRADE_STRATEGY_FLOAT_INCOME_QRY = 362525;
public const int FUNC_DAY_TRADE_STRATEGY_SISK_SET = 362526;
public const int FUNC_DAY_TRADE_STRATEGY_SISK_INFO_QRY = 362527;
public const int FUNC_STRATEGY_SIGNAL_MNG_QRY = 362533;
public const int FUNC_STRATEGY_SIGNAL_STOCK_QRY = 362534;
public const int FUNC_STRATEGY_SCHEME_PAUSE = 362535;
public const int FUNC_STRATEGY_SCHEME_BUILD = 362536;
public const int FUNC_STRATEGY_SCHEME_DELETE = 362537;
public const int FUNC_STRATEGY_SCHEME_DETAIL_BUILD = 362538;
public const int FUNC_STRATEGY_SCHEME_DETAIL_PAUSE = 362506;
/// <summary>
/// 362540 is followed by 362542 and 362543, so 362541 has no name here. 362544, 362546 and 362549
/// come next, with 362545, 362547 and 362548 also unused in this class.
/// </summary>
public const int FUNC_DAY_TRADE_STRATEGY_HIS_FLOAT_INCOME_QRY = 362540;

public const int FUNC_STRATEGY_SCHEME_ENTRUST_QRY = 362542;
public const int FUNC_STRATEGY_SCHEME_DEAL_QRY = 362543;
public const int FUNC_STRATEGY_SCHEME_UPDATE = 362544;
public const int FUNC_STRATEGY_STOCK_CHECK = 362549;
/// <summary>
/// 策略撤单
/// </summary>
public const int FUNC_STRATEGY_SCHEME_WITHDRAW = 362546;

/// <summary>
/// 权限管理用户组账户权限查询。其中用户组编号为资讯端生成，全局唯一。
/// </summary>
public const int FUNC_USER_GROUP_ACCOUNT_QRY = 362646;
/// <summary>
///  用户信息查询，其包括用户状态，是否为模拟户或红名单用户
/// </summary>
public const int FUNC_USER_INFO_QRY = 362647;
/// <summary>
/// 算法、帐务独立服务器地址查询
/// </summary>
public const int FUNC_ALGO_BUS_IP_ADDRESS_QRY = 362554;
/// <summary>
/// 362648 and 362649 continue the 36264x numbers of the summaries above. 362650 and 362651 are used
/// by the swap entrust and deal queries declared elsewhere, and this run picks up again at 362652.
/// </summary>
public const int FUNC_MULTI_STRATEGY_DATA_SET = 362648;
public const int FUNC_MULTI_STRATEGY_DATA_QRY = 362649;
public const int FUNC_RISK_STOCK_PROMPT_INFO_QRY = 362652;
public const int FUNC_STRATEGY_SUBSCRIBE = 362653;
/// <summary>
/// 策略收藏
/// </summary>
public const int FUNC_STRATEGY_FAVORITE = 362654;
public const int FUNC_UPLOAD_MENU_OPERATION = 362655;
/// <summary>
/// 账户所属机构配置查询
/// </summary>
public const int FUNC_PARTTION_QRY = 362656;
/// <summary>
/// 362657 is the top of the unbroken 362652–362657 run, which includes FUNC_PARTTION_QRY at 362656.
/// </summary>
public const int FUNC_OP_STATION_FORMAT_QRY = 362657;
#endregion

// 基础服务
/// <summary>
/// 外部服务心跳
/// </summary>
public const int FUNC_SECU_HEARTBEAT              = 362600;
/// <summary>
/// 业务服务心跳
/// </summary>
public const int FUNC_SECU_BIZ_HEARTBEAT          = 369999;
/// <summary>
/// 证券股东代码输入
/// </summary>
public const int FUNC_SECU_CODE_ENTER			 =362805;
/// <summary>
/// 股票败给录入买卖
/// </summary>
public const int FUNC_SECU_EN_BUY				 =362806;
/// <summary>
/// 债券股票代码输入
/// </summary>
public const int FUNC_INCOME_EN_BUY 			 =362885;
/// <summary>
/// FUNC_EXTCBP_ASSET_QUOTA_QRY (362715) sits under the basic-services heading, while its nearest
/// values, 362709–362713, are the margin quota codes near the top of the class.
/// </summary>
public const int FUNC_EXTCBP_ASSET_QUOTA_QRY = 362715;

// 查询服务
public const int FUNC_SECU_ENTRUST_QRY         =   362800;
/// <summary>
/// The 3628xx query codes that start at 362800 are interleaved with other groups. 362805 and 362806
/// are declared above under the basic-services summaries, and 362807 is FUNC_ONEKEY_TRANSFER much
/// further down.
/// </summary>
public const int FUNC_SECU_REALTIME_QRY        =   362801;
public const int FUNC_SECU_STOCK_QRY           =   362802;
public const int FUNC_CLIENT_EXACT_FUND_ALL_QRY =  362803;
/// <summary>
/// 银证转账流水查询
/// </summary>
public const int FUNC_FUNDJOUR_QRY				=362804;
/// <summary>
/// 银证转账流水查询(DSP)
/// </summary>
public const int FUNC_FUNDJOUR_QRY_UF20			=362928;
/// <summary>
/// 362808 and 362809 follow straight on from the one-key transfer's 362807, so the region headings
/// tell nothing about the number sequence.
/// </summary>
public const int FUNC_ETFCODE_QRY				=362808;
public const int FUNC_ETFCOMPONENT_QRY			=362809;
public const int FUNC_SECUSUBEQUITY_QRY			=362810;
/// <summary>
/// 362851 breaks into the middle of the 36281x run. 362852, 362854, 362855 and 362857 are also used
/// elsewhere, so all of 36285x has to be checked before it is extended.
/// </summary>
public const int FUNC_ASSET_SECUPRT_ENABLEBALANCE_GET = 362851;
public const int FUNC_SECU_IMPAWN_AMT_QRY 		=362811;
public const int FUNC_ASSET_SECUPRT_TRADE_QRY		=362812;
public const int FUNC_ASSET_SECUPRT_REALTIME_QRY  = 362813;
/// <summary>
/// 查询上交所合分拆最大可操作数量
/// </summary>
public const int FUNC_EXTCBP_LOF_MERGESPLIT_AMOUNT_GET = 362814;
/// <summary>
/// 362815 and 362816 follow FUNC_EXTCBP_LOF_MERGESPLIT_AMOUNT_GET at 362814 just above.
/// </summary>
public const int FUNC_SECU_AFOF_ENTRUST_QRY = 362815;
public const int FUNC_SECU_OF_MER_SPLIT_QRY = 362816;
/// <summary>
/// 股东代码查询
/// </summary>
public const int FUNC_CLIENT_STKACCT_QRY = 362817;
/// <summary>
/// FUNC_UFTCLIENT_FUND_TRANSFER (362818) and FUNC_UFTCLIENT_SECU_TRANSFER (362890) share a prefix
/// but are 72 apart, with FUNC_UST_EXCHANGE_TRANSFER at 362842 between them.
/// </summary>
public const int FUNC_UFTCLIENT_FUND_TRANSFER = 362818;
public const int FUNC_UST_EXCHANGE_TRANSFER = 362842;
public const int FUNC_FUNDACCOUNT_QRY = 362857;
/// <summary>
/// This block uses 362900 and then 362905–362913. 362901–362904 belong to the bank-transfer region
/// further down, so a new code here has to skip those four.
/// </summary>
public const int FUNC_HIS_DELIVER_QRY		=362900;
public const int FUNC_HIS_FUNDJOUR_QRY		=362905;
public const int FUNC_HIS_ENTRUST_QRY		=362906;
public const int FUNC_HIS_BUSINESS_QRY		=362907;
public const int FUNC_HIS_LUCKYINFO_QRY		=362908;
public const int FUNC_NEW_STKCODE_QRY		=362909;
public const int FUNC_HIS_MATCHINFO_QRY		=362910;
public const int FUNC_HIS_SECUPRT_TRADE_QRY    = 362911;
public const int FUNC_HIS_AFOFENTRUST_QRY      = 362912;
public const int FUNC_HIS_FUNDSTOCK_QRY              =362913;
/// <summary>
/// 362616 lies between FUNC_NIGHT_ENTRUST (362615) and FUNC_NIGHT_ENTRUST_DELETE (362617), which
/// are declared far below among the credit codes.
/// </summary>
public const int FUNC_NIGHT_ENTRUST_QRY		=362616;
/// <summary>
/// These codes use 362880–362882, 362884 and 362887. 362883 is unnamed, and 362885 and 362886
/// belong to codes declared in other sections.
/// </summary>
public const int FUNC_EXTFIN_ENTRUST_QRY		=362880;
public const int FUNC_EXTFIN_CONTRACT_QRY		=362881;
public const int FUNC_SECU_BPR_ENTRUST_QRY		=362882;
public const int FUNC_EXTFIN_CBS_BPR_BPT_QRY	=362884;
public const int FUNC_EXTFIN_TRANS_INFO_QRY		=362887;
public const int FUNC_UFTCLIENT_SECU_TRANSFER	=362890;
/// <summary>
/// 362989 and 362990 are the highest 3629xx values. 362985–362988, just below them, are spread over
/// four separate places in the class.
/// </summary>
public const int FUNC_EXTSECU_LIMIT_STOCK_QRY	=362989;
public const int FUNC_HIS_DATASTOCK_QRY	=362990;
#region 证券股东相关基础功能

#region 基金公告展示查询
/// <summary>
/// OF代码表查询
/// </summary>
public const int FUNC_OFCODE_TABLE_QRY = 362700;
#endregion

#region 基金公告与风险提示
/// <summary>
/// 股票交易/基金申赎交易界面：增加“基金投票”菜单，查询投票主题（股票投票主题、基金投票主题）
/// </summary>
public const int FUNC_SECU_EN_VOTEINFO_GET = 362701;
/// <summary>
/// 适当性风险协议
/// </summary>
public const int FUNC_RISK_AGREEMENT_CHECK = 362702;
/// <summary>
/// 风险协议
/// </summary>
public const int FUNC_RISK_AGREEMENT_FILE_GET = 362703;
/// <summary>
/// 记录风险协议签署流程
/// </summary>
public const int FUNC_RECORD_RISK_AGREEMENT_SIGN_FLOW = 362704;
/// <summary>
/// 指定签署编号记录风险协议签署流程
/// </summary>
public const int FUNC_RECORD_RISK_AGREEMENT_SIGN_FLOW_BY_SIGN_NO = 362705;
/// <summary>
/// 基金协议
/// </summary>
public const int FUNC_FUND_AGREEMENT_FILE_GET = 362706;
#endregion

#region 大额申赎
/// <summary>
/// 转大额查询
/// </summary>
public const int FUNC_QUERY_TRANSFER_CAPITAL = 362707;
/// <summary>
/// 转大额操作
/// </summary>
public const int FUNC_UPDATE_TRANSFER_CAPITAL = 362708;
#endregion

#region 机构债券业务
/// <summary>
/// 债券交易咨询
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_TRADE_CONSULT = 362215;
/// <summary>
/// 债券交易（机构）
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_TRADE_CONSULT_CONFIRM = 362216;
/// <summary>
/// 债券交易点击成交申请/应答预校验
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_TRADE_CLICK = 362217;
/// <summary>
/// 债券交易点击成交应答/申请
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_TRADE_CLICK_RSP = 362218;
/// <summary>
/// 债券交易撤单
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_TRADE_WITHDRAE_ENTER = 362219;


/// <summary>
/// 债券交易发起询价
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_TRADE_INQUIRY = 362233;
/// <summary>
/// 债券交易点价报价
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_TRADE_INQUIRY_QUOTE = 362234;
/// <summary>
/// 询价点价报价应答(TS侧)
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_TRADE_INQUIRY_QUOTE_QRESP = 362235;
/// <summary>
/// 债券交易上报报盘
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_BID_BOOK = 362236;
/// <summary>
/// 报盘报价状态查询
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_BID_ASK = 362237;
/// <summary>
/// 报盘报价确认
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_BID_ANS = 362238;
/// <summary>
/// 询价点价成交结果确认
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_TRADE_RELCONFIRM = 362248;
/// <summary>
/// 询价点价流程终止
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_TRADE_CANCEL = 362249;
/// <summary>
/// 债券信息查询
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_TRADE_ENTRUST_QRY = 362964;
/// <summary>
/// 债券交易成交查询
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_TRADE_BTTRANSINFO_QRY = 362965;
/// <summary>
/// 债券交易代理人查询
/// </summary>
public const int FUNC_EXTUSER_AGENCY_QRY = 362966;
/// <summary>
/// 债券交易交易员查询
/// </summary>
public const int FUNC_EXTUSER_BOND_TRADER_QRY = 362967;
/// <summary>
/// 机构投资者及产品查询
/// </summary>
public const int FUNC_EXTUSER_BOND_INVESTOR_INFO_QRY = 362968;
/// <summary>
/// 债券交易申报查询
/// </summary>
public const int FUNC_ASSET_SECU_BOND_TRADE_ENTRUST_HQ_QRY = 362969;
/// <summary>
/// 采价价格查询
/// </summary>
public const int FUNC_BOND_BID_CBP_PRICE_QRY = 362974;
/// <summary>
/// 报盘流水查询
/// </summary>
public const int FUNC_BOND_BID_BOOK_INFO_QRY = 362975;
/// <summary>
/// This is the only code in the bond region without a summary. Its 362986 stands well above the
/// 362964–362975 bond queries listed before it.
/// </summary>
public const int FUNC_EXTCBP_SECU_BOND_TRADE_BTJREALTIME_QRY = 362986;
#endregion

#region 常规银证转账
/// <summary>
/// 银行账号查询
/// </summary>
public const int FUNC_CLIENT_BANKACCT_QRY = 362901;		
/// <summary>
/// 查询银行账户余额
/// </summary>
public const int FUNC_FUNDDAMT_QRY             =362902;	
/// <summary>
/// 银行调账记录查询
/// </summary>
public const int FUNC_BANKTRANSFER_QRY		=362903;	
/// <summary>
/// 银行转账
/// </summary>
public const int FUNC_SECU_BANK_TRANSFER		=362904;
#endregion

#region 智能理财账户
#region v2.0
/// <summary>
/// 资金账户余额查询（快速服务）
/// </summary>
public const int FUNC_SECUFAST_FUND_QRY		=362917;
/// <summary>
/// 一键转账
/// </summary>
public const int FUNC_ONEKEY_TRANSFER		=362807;
/// <summary>
/// 支持一键转账的证券账户查询
/// </summary>
public const int FUNC_SECUFAST_STOCK_QRY		=362985;
/// <summary>
/// 362819–362833 run almost in order, but 362828 is FUNC_MARGIN_CASH_RETURN near the top, and
/// 362834 is unnamed before the HK codes take 362835 and 362836.
/// </summary>
public const int FUNC_MARGIN_FUND_QRY = 362819;
public const int FUNC_SECU_RZRQ_STOCK_QRY = 362820;
public const int FUNC_CRDT_ENTRUST_QRY = 362821;
public const int FUNC_CRED_DEAL_QRY = 362822;
public const int FUNC_SECU_TRADE_CODE_ENTER = 362823;
public const int FUNC_SECU_MAX_BUY_QRY = 362824;
public const int FUNC_CRDT_CREDIT_ASSET_GET = 362825;
public const int FUNC_MARGIN_EN_FIN_FUND_QRY = 362826;
public const int FUNC_CRDT_ENTRANS_AMOUNT_GET = 362827;
public const int FUNC_CRDT_COMPACT_GET = 362829;
public const int FUNC_CRDT_COMPACTREAL_QRY = 362830;
public const int FUNC_CREDSUBEQUITY_QRY = 362831;
public const int FUNC_CRDT_STOCKINFO_QRY = 362832;
public const int FUNC_CRDT_TARGET_STOCKINFO_QRY = 362833;
/// <summary>
/// 362872 is declared before 362871. The 362869 and 362870 just under them are
/// FUNC_MESSAGE_HEARTBEAT and FUNC_AM_ASSET_QUERY, in the margin-business region further down.
/// </summary>
public const int FUNC_CRDT_ENSLOSECU_QRY = 362872;
public const int FUNC_EXCRDT_COMPACTAPPLY_REG = 362852;
/// <summary>
/// 362914–362916 come directly after the history block's 362913. 362917 is FUNC_SECUFAST_FUND_QRY,
/// declared just above in this same sub-region.
/// </summary>
public const int FUNC_CRDT_HISENTRUST_QRY = 362914;
public const int FUNC_CRDT_CREDIT_FRO = 362915;
public const int FUNC_CRDT_CREDIT_UNFRO = 362916;
public const int FUNC_CRDT_ASSUREENABLE_GET = 362920;
public const int FUNC_CRDT_CLIENTRATE_QRY = 362871;
public const int FUNC_NIGHT_ENTRUST = 362615;
public const int FUNC_NIGHT_ENTRUST_DELETE = 362617;
/// <summary>
/// The HK-named codes do not form one range: they mix 362211 and 362212 with 36283x–36284x queries
/// and with 362918, 362919 and 362935.
/// </summary>
public const int FUNC_SECU_HKCODE_ENTER = 362835;
public const int FUNC_HKTRADE_EN_BUY = 362836;
public const int FUNC_HSTRADE_SECUPRT_TRADE = 362211;
public const int FUNC_HSTRADE_SECUPRT_WITHDRAW = 362212;
public const int FUNC_ASSET_HSSECUPRT_TRADE_QRY = 362837;
public const int FUNC_HSTRADE_SECUPRT_REALTIME_QRY = 362838;
public const int FUNC_SECU_HKSTOCK_QRY = 362839;
public const int FUNC_HKTRADE_BALANCE_GET = 362840;
public const int FUNC_SECU_HKPRICE_QRY = 362918;
public const int FUNC_HIS_HKSECUPRT_TRADE_QYR = 362919;
public const int FUNC_HIS_HKDEAL_QYR = 362935;
/// <summary>
/// The eligibility and appropriateness codes run 362922–362927 without a break. 362928, right after
/// them, is FUNC_FUNDJOUR_QRY_UF20 in the query section.
/// </summary>
public const int FUNC_ELIG_QUESTION_QRY = 362922;
public const int FUNC_ELIG_ANSWER_QRY = 362923;
public const int FUNC_ELIG_SURVEY_SET = 362924;
public const int FUNC_APPROPRIATE_ENJOY_QRY = 362925;
public const int FUNC_APPROPRIATE_SECUTRADE_JOUR = 362926;
public const int FUNC_APPROPRIATE_INFORMATION_RECORD = 362927;
public const int FUNC_EXTEILG_OFAGREEMENTMODEL_QRY = 362933;
public const int FUNC_EXTEILG_OFAGREEMENT_SIGN = 362934;
public const int FUNC_EXTEILG_OFAGREEMENT_QRY = 362958;
/// <summary>
/// The swap codes open a 3630xx range: 363000 to 363003 for heartbeat, login, logout and password,
/// then queries from 363010. They are not declared in numeric order (363026 comes before 363011).
/// Batch entrust and withdraw drop back to 360016 and 360017, and the entrust and deal queries use
/// 362650 and 362651.
/// </summary>
public const int FUNC_SWAP_HEARTBEAT = 363000;
public const int FUNC_SWAP_LOGIN = 363001;
public const int FUNC_SWAP_LOGOUT = 363002;
public const int FUNC_SWAP_CONTRACT_QRY = 363010;
public const int FUNC_SWAP_CONTRACT_RELATION_QRY = 363026;
public const int FUNC_SWAP_POSITION_QRY = 363011;
public const int FUNC_SWAP_ENTRUST_QRY = 363012;
public const int FUNC_SWAP_DEAL_QRY = 363013;
public const int FUNC_SWAP_FUND_QRY = 363014;
public const int FUNC_SWAP_SECU_ENTRUST = 363017;
public const int FUNC_SWAP_SECU_ENTRUST_WITHDRAW = 363018;
public const int FUNC_SWAP_CODE_QRY = 363019;
public const int FUNC_SWAP_OPTI_VALUE_TABLE_QRY = 363020;
public const int FUNC_SWAP_OPTI_DEAL_DETAIL_QRY = 363021;
public const int FUNC_SWAP_OPTI_PREPAY_QRY = 363022;
public const int FUNC_SWAP_OPTI_PREPAY_FLOW_QRY = 363023;
public const int FUNC_SWAP_OPTI__STRU_DETAIL_QRY = 363024;
public const int FUNC_SWAP_PASSWORD_MOD = 363003;
/// <summary>
/// After 363027 the swap numbers skip to 363032–363035 and 363037, leaving 363028–363031 and 363036
/// unnamed here.
/// </summary>
public const int FUNC_SWAP_SPLIT_FINISH_QRY = 363027;
public const int FUNC_SWAP_BATCH_ENTRUST = 360016;
public const int FUNC_SWAP_BATCH_WITHDRAW = 360017;
public const int FUNC_SWAP_PTRADE_ENTRUST_QRY = 362650;
public const int FUNC_SWAP_PTRADE_DEAL_QRY = 362651;
public const int FUNC_SWAP_SUB_CONTRACT_TYPE_QRY = 363032;
public const int FUNC_SWAP_UPDATE_ENTRUST = 363033;
public const int FUNC_SWAP_ULTRA_CONTRACT_ID = 363034;
public const int FUNC_SWAP_SPLIT_ENTRUST = 363037;
public const int FUNC_SWAP_UNSPLIT_QRY = 363035;
/// <summary>
/// 362936 and 362937 fill the span between the HK deal-history code 362935 and the product codes
/// that start at 362938.
/// </summary>
public const int FUNC_CLIENT_ALL_QRY = 362936;
public const int FUNC_EXTASSET_AGREEMENT_SIGN = 362937;
/// <summary>
/// 产品开户信息查询
/// </summary>
public const int FUNC_SECUM_ACCT_QRY		=362947;
/// <summary>
/// 产品查询(私募）
/// </summary>
public const int FUNC_SECUM_PRODCODE_QRY	=362938;
/// <summary>
/// 产品认购（私募）
/// </summary>
public const int FUNC_SECUM_SUB			=362939;
/// <summary>
/// 产品申购（私募）
/// </summary>
public const int FUNC_SECUM_APPLY			=362940;
/// <summary>
/// 产品赎回（私募）
/// </summary>
public const int FUNC_SECUM_REDEEM			=362941;
/// <summary>
/// 产品撤单（私募）
/// </summary>
public const int FUNC_SECUM_WITHDRAW		=362942;
/// <summary>
/// 产品调仓（私募）
/// </summary>
public const int FUNC_SECUM_EXCHANGE		=362943;
/// <summary>
/// 产品分红查询（私募）
/// </summary>
public const int FUNC_SECUM_DIVIDEND_QRY	=362944;
/// <summary>
/// 分红方式设置
/// </summary>
public const int FUNC_SECUM_BONUSTPE_ADD	=362945;
/// <summary>
/// 私募开户
/// </summary>
public const int FUNC_SECUM_ACCT_OPEN		=362946;

/// <summary>
/// 产品份额（私募）
/// </summary>
public const int FUNC_SECUM_SHARE_QRY	 	=362948;


/// <summary>
///  资管产品成交查询（私募）
/// </summary>
public const int FUNC_SECUM_ENTRUST_QRY		=362949;
/// <summary>
/// 资管产品历史成交查询（私募）
/// </summary>
public const int FUNC_SECUM_HISENTRUST_QRY	=362950;


/// <summary>
///  资管产品历史成交查询（私募）
/// </summary>
public const int FUNC_SECUM_HISDEALINFO_QRY	=362951;




/// <summary>
///  产品适当性需求查询
/// </summary>
public const int FUNC_EXTPROD_ELIGINFO_GET	=362952;

/// <summary>
///  衍生产品转换关系查询
/// </summary>
public const int FUNC_EXTPROD_SUPERTRANSRELA_QRY	=362953;
/// <summary>
///  资产超级转换
/// </summary>
public const int FUNC_SECUM_SUPERTRANSFER	=362954;
/// <summary>
///  资产超级快速转换
/// </summary>
public const int FUNC_SECUM_FASTSUPERTRANSFER	=362955;

/// <summary>
///  模板查询
/// </summary>
public const int FUNC_EXTEILG_TEMPLATE_QRY	=362956;
/// <summary>
///  协议查询
/// </summary>
public const int FUNC_EXTEILG_AGREEMENT_QRY	=362957;

/// <summary>
///  衍生产品转换操作
/// </summary>
public const int FUNC_EXTPROD_TRANSRELA_QRY	=362959;
/// <summary>
///  数据字典查询(协议)
/// </summary>
public const int FUNC_DICT_QRY	=362960;

/// <summary>
///  协议签署
/// </summary>
public const int FUNC_OF_ECONTRACT_SIGN	=362961;
/// <summary>
///  电子协议查询
/// </summary>
public const int FUNC_OF_ECONTRACT_QRY		=362962;

/// <summary>
///  量化查询
/// </summary>
public const int FUNC_EXTP_ROD_PROD_ARG_QRY	=362963;

/// <summary>
///  权益列表
/// </summary>
public const int FUNC_CLIENT_RIGHT_QRY		=362970;
/// <summary>
///  权益领取
/// </summary>
public const int FUNC_CLIENT_RIGHT_ADD		=362971;


#endregion
#endregion

/// <summary>
/// The OTCSWAP codes have seven digits, in the 5621xxx and 5623xxx ranges; apart from
/// FUNC_STRATEGY_SIGNAL_QRY, every other code has six. The largest, 5623212, fits easily in an int,
/// whose maximum is 2147483647.
/// </summary>
public const int FUNC_OTCSWAP_LOGIN = 5621750;
public const int FUNC_OTCSWAP_MOD_PASSWORD = 5621754;
public const int FUNC_OTCSWAP_BANK_CARD_QRY = 5621766;
/// <summary>
/// IN (5621823) is declared before OUT (5621822). The 56218xx ask-price and contract codes count
/// down in declaration order, from 5621898 to 5621893.
/// </summary>
public const int FUNC_OTCSWAP_IN_BALANCE_APPLY = 5621823;
public const int FUNC_OTCSWAP_OUT_BALANCE_APPLY = 5621822;
/// <summary>
/// 5623208–5623212 form a separate unbroken run, held in numeric order by the balance-apply,
/// contract, entrust, ask-price and quoted-price queries.
/// </summary>
public const int FUNC_OTCSWAP_BALANCE_APPLY_QRY = 5623208;
public const int FUNC_OTCSWAP_ASSET_QRY = 5621763;
public const int FUNC_OTCSWAP_UNDERLY_CODE_QRY = 5621701;
public const int FUNC_OTCSWAP_QUOTED_PRICE_QRY = 5623212;
public const int FUNC_OTCSWAP_ASK_PRICE_APPLY = 5621898;
public const int FUNC_OTCSWAP_ASK_PRICE_QRY = 5623211;
public const int FUNC_OTCSWAP_ASK_PRICE_WITHDRAW = 5621896;
public const int FUNC_OTCSWAP_TURN_TO_DEAL_SIGN = 5621895;
public const int FUNC_OTCSWAP_CONTRACT_SIGN = 5621894;
public const int FUNC_OTCSWAP_CONTRACT_STOP_APPLY = 5621893;
public const int FUNC_OTCSWAP_ENTRUST_QRY = 5623210;
public const int FUNC_OTCSWAP_CONTRACT_QRY = 5623209;

#region 沪市跨市场产品记录
/// <summary>
/// 沪市ETF代码查询
/// </summary>
public const int FUNC_SHREDUCTION_QRY		=362972;
/// <summary>
/// 深市减持ETF代码查询
/// </summary>
public const int FUNC_SZREDUCTION_QRY			=362973;
/// <summary>
/// 跨市场产品申赎
/// </summary>
public const int FUNC_SECU_ETF_COMPONENTCODE_REALTIME_QRY = 362854;
#endregion
#endregion

#region 预约下单
/// <summary>
/// 预约委托查询
/// </summary>
public const int FUNC_PRE_SECUPRT_ENTRUST_QRY  = 362889;
#endregion

#region 两融业务
/// <summary>
/// 消息服务
/// </summary>
public const int FUNC_MESSAGE_HEARTBEAT		=362869;
/// <summary>
/// 分级账户查询
/// </summary>
public const int FUNC_AM_ASSET_QUERY		=362870;
/// <summary>
/// 客户整体授信额度查询
/// </summary>
public const int FUNC_MARGIN_COMPACT_APPLY_QRY		=362886;
/// <summary>
/// 融资融券授信规则查询
/// </summary>
public const int FUNC_MARGIN_COMPACT_RULE_QRY = 362888;
/// <summary>
/// 查询负债预警及平仓线
/// </summary>
public const int FUNC_CRDT_DEBTS_CHANGE_QRY = 362891;
/// <summary>
/// 查询负债预警及平仓线历史
/// </summary>
public const int FUNC_CRDT_DEBTS_CHANGE_HIS_QRY = 362987;
/// <summary>
/// 查询股东的额度受限信息
/// </summary>
public const int FUNC_LIMIT_SHARE_HOLDER_QUOTE_QRY = 362892;
/// <summary>
/// 查询合约额度受限信息
/// </summary>
public const int FUNC_LIMIT_INFO_QRY = 362893;
/// <summary>
/// 意向申报
/// </summary>
public const int FUNC_INTENTION_ENTRUST		=363100;
/// <summary>
/// 意向申报撤单
/// </summary>
public const int FUNC_INTENTION_WITHDRAW		=363101;
/// <summary>
/// 意向转成交出价确认
/// </summary>
public const int FUNC_INTENTION_OFFER_CONFIRM		=363102;
/// <summary>
/// 意向展期申报委托
/// </summary>
public const int FUNC_INTENTION_EXTEND_ENTRUST		=363103;
/// <summary>
/// 意向展期申请撤单
/// </summary>
public const int FUNC_INTENTION_EXTEND_WITHDRAW		=363104;
/// <summary>
/// 意向合约成交确认
/// </summary>
public const int FUNC_INTENTION_CONTRACT_CONFIRM		=363105;
/// <summary>
/// 券种信息查询
/// </summary>
public const int FUNC_INTENTION_CODE_INFO_GET		=363110;
/// <summary>
/// 意向申报可融比例查询
/// </summary>
public const int FUNC_INTENTION_CODE_RATE_GET	 =363111;
/// <summary>
/// 意向申报汇率查询
/// </summary>
public const int FUNC_INTENTION_EXCHANGE_RATE_GET =363112;
/// <summary>
/// 标的券种意向申报金额情况查询
/// </summary>
public const int FUNC_INTENTION_CODE_SUMMARY_QRY =363113;
/// <summary>
/// 客户意向申报金额情况查询
/// </summary>
public const int FUNC_INTENTION_TARGET_SUMMARY_QRY =363114;
/// <summary>
/// 意向申报查询
/// </summary>
public const int FUNC_INTENTION_ENTRUST_QRY	=363115;
/// <summary>
/// 意向展期申报查询
/// </summary>
public const int FUNC_INTENTION_EXTEND_ENTRUST_QRY	=363116;
/// <summary>
/// 意向成交查询
/// </summary>
public const int FUNC_INTENTION_DEAL_QRY	=363117;
/// <summary>
/// 意向合约查询
/// </summary>
public const int FUNC_INTENTION_CONTRACT_QRY	=363118;

/// <summary>
/// 融资融券专用功能。此功能只能由融资融券提供外部组件调用
/// </summary>
public const int FUNC_INTENTION_LOGIN = 363120;

/// <summary>
/// 意向融出券种查询
/// </summary>
public const int FUNC_INTENTION_LEND_CODE_QRY	=363121;
/// <summary>
/// 意向转让查询
/// </summary>
public const int FUNC_INTENTION_CONFER_QRY 		=363122;
/// <summary>
/// 意向融入券种查询
/// </summary>
public const int FUNC_INTENTION_BORROW_CODE_QRY	=363123;
/// <summary>
/// 意向申报出价确认查询
/// </summary>
public const int FUNC_INTENTION_OFFER_CONFIRM_QRY	=363124;
/// <summary>
/// 三板意向申报未确认查询
/// </summary>
public const int FUNC_INTENTION_UNCONFIRMED_CODE_QRY = 363125;
/// <summary>
/// 363126 and 363127 extend the 3631xx intention range. That range leaves 363106–363109 and 363119
/// unnamed, so it is not contiguous.
/// </summary>
public const int FUNC_INTENTION_ACTUAL_TERM_QRY     = 363126;
public const int FUNC_INTENTION_EXTEND_ACTUAL_TERM_QRY = 363127;
/// <summary>
/// 约定购回融出券委托
/// </summary>
public const int FUNC_REFSTK_LEND		=362239;
/// <summary>
/// 约定购回融出券撤单
/// </summary>
public const int FUNC_REFSTK_WITHDRAW		=362240;
/// <summary>
/// 转让融券申请提前对冲操作（证券账户）
/// </summary>
public const int FUNC_REF_APPLY_SLO		=362241;
/// <summary>
/// 转让融券申请提前撤销操作（证券账户）
/// </summary>
public const int FUNC_REF_APPLY_WITHDRAW		=362244;
/// <summary>
/// 标的证券交易/融资融券业务：展期融出申请（证券账户）
/// </summary>
public const int FUNC_REF_APPLY_EXT		=362242;
/// <summary>
/// 标的证券交易/融资融券业务：提前归还合约操作（证券账户）
/// </summary>
public const int FUNC_REF_APPLY_RETURN		=362243;

/// <summary>
/// 约定购回/转融券交易历史委托查询（证券账户）
/// </summary>
public const int FUNC_REFENTRUST_QRY		=362976;
/// <summary>
/// 转让融券申请史委托查询（大富翁交易历史表）
/// </summary>
public const int FUNC_REF_APPLY_ENTRUST_QRY              =362977;
/// <summary>
/// 合约归还/出让历史查询（大富翁交易历史表）
/// </summary>
public const int FUNC_REF_APPLY_COMPACT_QRY              =362978;
/// <summary>
/// 负债明细查询
/// </summary>
public const int FUNC_REF_APPLY_AMOUNT_QRY              =362979;
/// <summary>
/// 用户标的证券可用性校验
/// </summary>
public const int FUNC_REF_CODE_CHECK              =362980;
/// <summary>
/// 融出合约查询（证券账户）
/// </summary>
public const int FUNC_REF_LEND_COMPACT_QRY		=362981;
/// <summary>
/// 融出可用数量查询（证券账户）
/// </summary>
public const int FUNC_REF_LEND_AMOUNT_QRY		=362982;

/// <summary>
/// 展期融出申报确认（证券账户）
/// </summary>
public const int FUNC_REF_EXT_CONFIRM		=362246;
/// <summary>
/// 资金头寸申报确认（证券账户）
/// </summary>
public const int FUNC_REF_ADVANCE_REPORT		=362247;
/// <summary>
/// FUNC_STRATEGY_SIGNAL_QRY is the round seven-digit 3100000, unlike the 3625xx strategy codes, and
/// it is declared inside the margin-business region rather than with them.
/// </summary>
public const int FUNC_STRATEGY_SIGNAL_QRY = 3100000;
#endregion
/// <summary>
/// 无优先级挑战
/// </summary>
public const int FUNC_CHALLENGE = 362002;
#region 风险预警
/// <summary>
/// 风险预警设置查询（客户参数服务&投资顾问）
/// </summary>
public const int FUNC_RISK_SETTING_QRY = 362641;
/// <summary>
/// 监控股票池查询（客户参数服务）
/// </summary>
public const int FUNC_RISK_MONITOR_STOCK_QRY = 362642;
/// <summary>
/// 预警股票记录保存（投资顾问）
/// </summary>
public const int FUNC_RISK_TRIGGER_INFO_SAVE = 362643;
/// <summary>
/// 预警股票查询（投资顾问）
/// </summary>
public const int FUNC_RISK_TRIGGER_INFO_QRY = 362644;
/// <summary>
/// 预警股票历史查询（投资顾问）
/// </summary>
public const int FUNC_RISK_TRIGGER_INFO_HIS_QRY = 362645;
#endregion
}
}
