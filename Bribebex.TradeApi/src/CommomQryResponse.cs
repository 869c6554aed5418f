/*
 * Defines five reply types for trade API queries and login, and each of them implements IResponse
 * so it can be handled through that type. Three of them (exchange date, fund account and
 * historical capital flow) derive from BindableBase. Those three send every property read and
 * write through GetValue and SetValue and declare no fields of their own. The other two use plain
 * auto-properties. No type here calls another; each is only a shape that other code fills from a
 * reply and reads back.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Holds one exchange-date query reply. Each accessor hands BindableBase a lambda naming its
    /// own property, and that lambda is the only thing linking a property's getter to its setter.
    /// So a copied line must pass the same property in both calls.
    /// </summary>
    public class ExchangeDateQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 净值法接口返回类型
        /// </summary>
        public char FinanceType { get => GetValue(() => FinanceType); set => SetValue(() => FinanceType, value); }
        /// <summary>
        /// 交易参数回应类型
        /// </summary>
        public string ExchangeType { get => GetValue(() => ExchangeType); set => SetValue(() => ExchangeType, value); }
        /// <summary>
        /// 当前系统初始化日期
        /// </summary>
        public int InitDate { get => GetValue(() => InitDate); set => SetValue(() => InitDate, value); }

    }

    /// <summary>
    /// Holds one fund-account query reply row. It exposes both Account and FundAccount as separate
    /// values, and nothing here relates them. Which one is set, or whether both are, is up to the
    /// code that fills the object.
    /// </summary>
    public class FundAccountQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 资金账号
        /// </summary>
        public string Account { get => GetValue(() => Account); set => SetValue(() => Account, value); }
        /// <summary>
        /// 股东账号
        /// </summary>
        public string StockAccount { get => GetValue(() => StockAccount); set => SetValue(() => StockAccount, value); }
        /// <summary>
        /// 基金公司代码
        /// </summary>
        public string FundCompanyCode { get => GetValue(() => FundCompanyCode); set => SetValue(() => FundCompanyCode, value); }
        /// <summary>
        /// 基金公司名称
        /// </summary>
        public string CompanyName { get => GetValue(() => CompanyName); set => SetValue(() => CompanyName, value); }
        /// <summary>
        /// 投资者姓名
        /// </summary>
        public string HolderName { get => GetValue(() => HolderName); set => SetValue(() => HolderName, value); }
        /// <summary>
        ///持仓串
        /// </summary>
        public string PositionStr { get => GetValue(() => PositionStr); set => SetValue(() => PositionStr, value); }
        /// <summary>
        /// The members from here down use block-bodied accessors but follow the same
        /// GetValue/SetValue pattern as those above. Balance, BusinessBalance and SumBalance are
        /// double, so amounts are binary floating point and decimal cents may not be held exactly.
        /// Nothing here derives SumBalance from the other two.
        /// </summary>
        public double Balance { get { return GetValue(() => Balance); } set { SetValue(() => Balance, value); } }
        public double BusinessBalance { get { return GetValue(() => BusinessBalance); } set { SetValue(() => BusinessBalance, value); } }
        /// <summary>
        /// ClasstypeCnt and PtradePromptType are int while RealrateFlag and the code fields are
        /// string. Values from the reply must be converted to these types before they are assigned.
        /// </summary>
        public int ClasstypeCnt { get { return GetValue(() => ClasstypeCnt); } set { SetValue(() => ClasstypeCnt, value); } }
        public string ExchangeType { get { return GetValue(() => ExchangeType); } set { SetValue(() => ExchangeType, value); } }
        public string FundAccount { get { return GetValue(() => FundAccount); } set { SetValue(() => FundAccount, value); } }
        public string MarketCode { get { return GetValue(() => MarketCode); } set { SetValue(() => MarketCode, value); } }
        public string OfundCode { get { return GetValue(() => OfundCode); } set { SetValue(() => OfundCode, value); } }
        public int PtradePromptType { get { return GetValue(() => PtradePromptType); } set { SetValue(() => PtradePromptType, value); } }
        public string RealrateFlag { get { return GetValue(() => RealrateFlag); } set { SetValue(() => RealrateFlag, value); } }
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }
        public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }
        public string StockType { get { return GetValue(() => StockType); } set { SetValue(() => StockType, value); } }
        public double SumBalance { get { return GetValue(() => SumBalance); } set { SetValue(() => SumBalance, value); } }
    }

    /// <summary>
    /// Unlike the BindableBase types, this one uses auto-properties, so a set goes through no
    /// base-class call. All share amounts are int, so fractional shares cannot be held. An amount
    /// the reply never sets reads 0, which looks the same as a real zero.
    /// </summary>
    public class LOFMergeSplitAmountQryResponse : IResponse 
    {
        /// <summary>
        /// 可合并份额
        /// </summary>
        public int MergeAmount { get; set; }
        /// <summary>
        /// 可拆分份额
        /// </summary>
        public int SplitAmount { get; set; }
        /// <summary>
        /// 可使用份额
        /// </summary>
        public int EnableAmount { get; set; }
        /// <summary>
        /// EntrustNo and MaxQty have no documentation comment. Like the amounts, they are int and
        /// read 0 when left unset.
        /// </summary>
        public int EntrustNo { get; set; }
        public int MaxQty { get; set; }
    }

    /// <summary>
    /// Login reply holding session identifiers alongside the result code. ErrorNo and ErrorInfo sit
    /// in the same object as BrokerId, SessionId and the other session fields, and the class checks
    /// nothing itself. A reader must look at ErrorNo to tell a failed login from a successful one.
    /// The char fields AssetProp and TabConfirmFlag read '\0' when never set.
    /// </summary>
    public class FutuLoginResponse : IResponse
    {
        /// <summary>
        /// InitDate has no documentation comment and, like LastDate, is a plain int. MaxOrderRef is
        /// kept as a string while FrontId and SessionId are int, so these session keys are compared
        /// in different ways.
        /// </summary>
        public int InitDate { get; set; }
        /// <summary>
        /// 券商代码
        /// </summary>
        public string BrokerId { get; set; }
        /// <summary>
        /// 用户编码
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 前置编号
        /// </summary>
        public int FrontId { get; set; }
        /// <summary>
        /// 会话编号
        /// </summary>
        public int SessionId { get; set; }
        /// <summary>
        /// 最大本地委托编号
        /// </summary>
        public string MaxOrderRef { get; set; }
        /// <summary>
        /// 分支机构编码
        /// </summary>
        public int BranchNo { get; set; }
        /// <summary>
        /// 客户代码
        /// </summary>
        public string ClientId { get; set; }
        /// <summary>
        /// 投资者姓名
        /// </summary>
        public string ClientName { get; set; }
        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount { get; set; }
        /// <summary>
        /// 客户内部资产编码
        /// </summary>
        public string UserToken { get; set; }
        /// <summary>
        /// 港股通交易通道
        /// </summary>
        public char AssetProp { get; set; }
        /// <summary>
        /// 操作站点
        /// </summary>
        public string OpStation { get; set; }
        /// <summary>
        /// 是否需要终端确认
        /// </summary>
        public char TabConfirmFlag { get; set; }
        /// <summary>
        /// 最新工作日期
        /// </summary>
        public int LastDate { get; set; }
        /// <summary>
        /// 错误代码
        /// </summary>
        public int ErrorNo { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorInfo { get; set; }
    }

    /// <summary>
    /// Holds one row of a historical capital-flow reply. It pairs a numeric code with a display
    /// name twice: BusinessFlag with BusinessName, and BusinessFlagTrans with BusinessNameTrans.
    /// Nothing here keeps either pair consistent, so each pair should be set from the same reply
    /// row. Amounts are double, and the date and time fields are plain numbers whose format is
    /// decided by the code that fills them.
    /// </summary>
    public class HisCapitalFlowQryResponse:BindableBase,IResponse
    {       
        /// <summary>
        /// 交易账号
        /// </summary>
        public string OpAccount { get => GetValue(() => OpAccount); set => SetValue(() => OpAccount, value); }
        /// <summary>
        /// 初始化的日期
        /// </summary>
        public int InitDate { get => GetValue(() => InitDate); set => SetValue(() => InitDate, value); }
        /// <summary>
        /// 资金流水号
        /// </summary>
        public int SerialNo { get => GetValue(() => SerialNo); set => SetValue(() => SerialNo, value); }
        /// <summary>
        /// 业务标识
        /// </summary>
        public int BusinessFlag { get => GetValue(() => BusinessFlag); set => SetValue(() => BusinessFlag, value); }
        /// <summary>
        /// 业务标识名称
        /// </summary>
        public string BusinessName { get => GetValue(() => BusinessName); set => SetValue(() => BusinessName, value); }
        /// <summary>
        /// 发生金额
        /// </summary>
        public double OccurBalance { get => GetValue(() => OccurBalance); set => SetValue(() => OccurBalance, value); }
        /// <summary>
        /// 账户资金
        /// </summary>
        public double PostBalance { get => GetValue(() => PostBalance); set => SetValue(() => PostBalance, value); }
        /// <summary>
        /// 币种
        /// </summary>
        public string MoneyType { get => GetValue(() => MoneyType); set => SetValue(() => MoneyType, value); }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Remark { get => GetValue(() => Remark); set => SetValue(() => Remark, value); }
        /// <summary>
        /// 持仓串
        /// </summary>
        public string PositionStr { get => GetValue(() => PositionStr); set => SetValue(() => PositionStr, value); }
        /// <summary>
        /// 业务发生日期
        /// </summary>
        public double BusinessDate { get => GetValue(() => BusinessDate); set => SetValue(() => BusinessDate, value); }
        /// <summary>
        /// 工作日期
        /// </summary>
        public int CurrDate { get => GetValue(() => CurrDate); set => SetValue(() => CurrDate, value); }
        /// <summary>
        /// 业务发生时间
        /// </summary>
        public int BusinessTime { get => GetValue(() => BusinessTime); set => SetValue(() => BusinessTime, value); }
        /// <summary>
        /// 投资者资金状态
        /// </summary>
        public int BusinessFlagTrans { get => GetValue(() => BusinessFlagTrans); set => SetValue(() => BusinessFlagTrans, value); }
        /// <summary>
        /// 投资者资金状态名称
        /// </summary>
        public string BusinessNameTrans { get => GetValue(() => BusinessNameTrans); set => SetValue(() => BusinessNameTrans, value); }
    }

}
