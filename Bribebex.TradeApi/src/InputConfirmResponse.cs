/*
 * Holds a server reply describing one security: its codes and name, price limits and latest price,
 * how much may be ordered, trade units, eligibility and risk flags, notice text, and an error
 * number and message. Each value sits in a private field behind a plain get/set property, and a
 * doc comment on each ties it to a wire key, an alias, a required flag and a type code. The class
 * itself does no parsing, checking or converting, so readers get back exactly what was stored. It
 * is partial and derives from Response, and it ends with four auto-properties that carry no field
 * annotation.
 */
namespace Bribebex.TradeApi
{
    public partial class InputConfirmResponse : Response
    {
        /// <summary>
        /// StockCode is the only entry marked required=true, but neither the constructor nor the
        /// setter enforces it, so a new instance holds null here until something assigns it, and
        /// code reading it must handle null.
        /// </summary>
        private string stockCode;
        /// <summary>
        /// 标的代码
        /// BRIBEBEX_FIELD(key="stock_code",alias="标的代码",required=true,type="C12")
        /// </summary>
        public string StockCode { get { return stockCode; } set { stockCode = value; } }

        private string stockName;
        /// <summary>
        /// 标的名称
        /// BRIBEBEX_FIELD(key="stock_name",alias="标的名称",required=false,type="C16")
        /// </summary>
        public string StockName { get { return stockName; } set { stockName = value; } }

        private string exchangeType;
        /// <summary>
        /// 交易市场
        /// BRIBEBEX_FIELD(key="exchange_type",alias="交易市场",required=false,type="C4")
        /// </summary>
        public string ExchangeType { get { return exchangeType; } set { exchangeType = value; } }

        private string marketCode;
        /// <summary>
        /// 板块
        /// BRIBEBEX_FIELD(key="market_code",alias="板块",required=false,type="C4")
        /// </summary>
        public string MarketCode { get { return marketCode; } set { marketCode = value; } }

        private string stockType;
        /// <summary>
        /// 标的类别
        /// BRIBEBEX_FIELD(key="stock_type",alias="标的类别",required=false,type="C4")
        /// </summary>
        public string StockType { get { return stockType; } set { stockType = value; } }

        /// <summary>
        /// Int fields like this one start at 0, and nothing records whether they were ever set, so
        /// an unset EnableAmount and a real zero look the same. The I6 type code is not checked
        /// either, so any int value can be stored.
        /// </summary>
        private int enableAmount;
        /// <summary>
        /// 可委托数量
        /// BRIBEBEX_FIELD(key="enable_amount",alias="可委托数量",required=false,type="I6")
        /// </summary>
        public int EnableAmount { get { return enableAmount; } set { enableAmount = value; } }

        /// <summary>
        /// Prices and amounts are double, so a value with two or three decimals is held as the
        /// nearest binary fraction. For example 10.15 is not exact, so comparing UpPrice or
        /// DownPrice with a computed price should round to the stated decimals or allow a small
        /// tolerance.
        /// </summary>
        private double upPrice;
        /// <summary>
        /// 价格上限
        /// BRIBEBEX_FIELD(key="up_price",alias="价格上限",required=false,type="N11.3")
        /// </summary>
        public double UpPrice { get { return upPrice; } set { upPrice = value; } }

        private double downPrice;
        /// <summary>
        /// 价格下限
        /// BRIBEBEX_FIELD(key="down_price",alias="价格下限",required=false,type="N11.3")
        /// </summary>
        public double DownPrice { get { return downPrice; } set { downPrice = value; } }

        private double lastPrice;
        /// <summary>
        /// 市场最新价
        /// BRIBEBEX_FIELD(key="last_price",alias="市场最新价",required=false,type="N11.3")
        /// </summary>
        public double LastPrice { get { return lastPrice; } set { lastPrice = value; } }

        /// <summary>
        /// EnableBalance and EnableAmount are independent fields; this class never derives one from
        /// the other or from LastPrice.
        /// </summary>
        private double enableBalance;
        /// <summary>
        /// 可委托金额
        /// BRIBEBEX_FIELD(key="enable_balance",alias="可委托金额",required=false,type="N12.2")
        /// </summary>
        public double EnableBalance { get { return enableBalance; } set { enableBalance = value; } }

        private double highAmount;
        /// <summary>
        /// 申报上限
        /// BRIBEBEX_FIELD(key="high_amount",alias="申报上限",required=false,type="N12.2")
        /// </summary>
        public double HighAmount { get { return highAmount; } set { highAmount = value; } }

        /// <summary>
        /// Flag fields of type char default to '\0', not to '0' or any letter. A test such as
        /// EnableFlag == '1' is therefore false both for an explicit other value and for a flag
        /// that was never filled.
        /// </summary>
        private char enableFlag;
        /// <summary>
        /// 业务是否可委托
        /// BRIBEBEX_FIELD(key="enable_flag",alias="业务是否可委托",required=false,type="C1")
        /// </summary>
        public char EnableFlag { get { return enableFlag; } set { enableFlag = value; } }

        private char needVideoFlag;
        /// <summary>
        /// 需视频见证
        /// BRIBEBEX_FIELD(key="need_video_flag",alias="需视频见证",required=false,type="C1")
        /// </summary>
        public char NeedVideoFlag { get { return needVideoFlag; } set { needVideoFlag = value; } }

        private char eligRiskFlag;
        /// <summary>
        /// 满足投资者风险承受力要求
        /// BRIBEBEX_FIELD(key="elig_risk_flag",alias="满足投资者风险承受力要求",required=false,type="C1")
        /// </summary>
        public char EligRiskFlag { get { return eligRiskFlag; } set { eligRiskFlag = value; } }

        private char eligInvestkindFlag;
        /// <summary>
        /// 满足投资者品种要求
        /// BRIBEBEX_FIELD(key="elig_investkind_flag",alias="满足投资者品种要求",required=false,type="C1")
        /// </summary>
        public char EligInvestkindFlag { get { return eligInvestkindFlag; } set { eligInvestkindFlag = value; } }

        private char eligTermFlag;
        /// <summary>
        /// 满足投资组合的期限要求
        /// BRIBEBEX_FIELD(key="elig_term_flag",alias="满足投资组合的期限要求",required=false,type="C1")
        /// </summary>
        public char EligTermFlag { get { return eligTermFlag; } set { eligTermFlag = value; } }

        private char busiRiskLevel;
        /// <summary>
        /// 业务的风险程度
        /// BRIBEBEX_FIELD(key="busi_risk_level",alias="业务的风险程度",required=false,type="C1")
        /// </summary>
        public char BusiRiskLevel { get { return busiRiskLevel; } set { busiRiskLevel = value; } }

        /// <summary>
        /// BondTerm and FundUsedDays are plain ints with no unit attached in code, and both read 0
        /// when unset.
        /// </summary>
        private int bondTerm;
        /// <summary>
        /// 回购期限
        /// BRIBEBEX_FIELD(key="bond_term",alias="回购期限",required=false,type="I3")
        /// </summary>
        public int BondTerm { get { return bondTerm; } set { bondTerm = value; } }

        private int fundUsedDays;
        /// <summary>
        /// 资金占用天数
        /// BRIBEBEX_FIELD(key="fund_used_days",alias="资金占用天数",required=false,type="I4")
        /// </summary>
        public int FundUsedDays { get { return fundUsedDays; } set { fundUsedDays = value; } }

        private int transmitAmount;
        /// <summary>
        /// 传输金额
        /// BRIBEBEX_FIELD(key="transmit_amount",alias="传输金额",required=false,type="I6")
        /// </summary>
        public int TransmitAmount { get { return transmitAmount; } set { transmitAmount = value; } }

        private string moneyType;
        /// <summary>
        /// 币种
        /// BRIBEBEX_FIELD(key="money_type",alias="币种",required=false,type="C3")
        /// </summary>
        public string MoneyType { get { return moneyType; } set { moneyType = value; } }

        private double costPrice;
        /// <summary>
        /// 当前股份摊薄成本
        /// BRIBEBEX_FIELD(key="cost_price",alias="当前股份摊薄成本",required=false,type="N13.3")
        /// </summary>
        public double CostPrice { get { return costPrice; } set { costPrice = value; } }

        private double lowAmount;
        /// <summary>
        /// 交易限制金额
        /// BRIBEBEX_FIELD(key="low_amount",alias="交易限制金额",required=false,type="N15.2")
        /// </summary>
        public double LowAmount { get { return lowAmount; } set { lowAmount = value; } }

        /// <summary>
        /// BuyUnit and SellUnit default to 0 when unset, so any division by them or rounding to
        /// them must check for zero first.
        /// </summary>
        private int buyUnit;
        /// <summary>
        /// 买入单位
        /// BRIBEBEX_FIELD(key="buy_unit",alias="买入单位",required=false,type="I6")
        /// </summary>
        public int BuyUnit { get { return buyUnit; } set { buyUnit = value; } }

        private int sellUnit;
        /// <summary>
        /// 卖出单位
        /// BRIBEBEX_FIELD(key="sell_unit",alias="卖出单位",required=false,type="I6")
        /// </summary>
        public int SellUnit { get { return sellUnit; } set { sellUnit = value; } }

        private char delistFlag;
        /// <summary>
        /// 退市标志
        /// BRIBEBEX_FIELD(key="delist_flag",alias="退市标志",required=false,type="C1")
        /// </summary>
        public char DelistFlag { get { return delistFlag; } set { delistFlag = value; } }

        /// <summary>
        /// DelistDate is a plain int with no date type or format applied in code. Unset it reads 0,
        /// so any conversion to a date must handle 0 before parsing.
        /// </summary>
        private int delistDate;
        /// <summary>
        /// 退市日期
        /// BRIBEBEX_FIELD(key="delist_date",alias="退市日期",required=false,type="I8")
        /// </summary>
        public int DelistDate { get { return delistDate; } set { delistDate = value; } }

        private double parValue;
        /// <summary>
        /// 标的面值
        /// BRIBEBEX_FIELD(key="par_value",alias="标的面值",required=false,type="N10.7")
        /// </summary>
        public double ParValue { get { return parValue; } set { parValue = value; } }

        private char underlyFlag;
        /// <summary>
        /// 标准券
        /// BRIBEBEX_FIELD(key="underly_flag",alias="标准券",required=false,type="C1")
        /// </summary>
        public char UnderlyFlag { get { return underlyFlag; } set { underlyFlag = value; } }

        /// <summary>
        /// ErrorNo and ErrorInfo sit among the data fields with the same optional flag. An ErrorNo
        /// of 0 is also the unset default, so that value alone does not show that a code was
        /// actually received.
        /// </summary>
        private int errorNo;
        /// <summary>
        /// 错误号
        /// BRIBEBEX_FIELD(key="error_no",alias="错误号",required=false,type="I4")
        /// </summary>
        public int ErrorNo { get { return errorNo; } set { errorNo = value; } }

        private string errorInfo;
        /// <summary>
        /// 错误信息
        /// BRIBEBEX_FIELD(key="error_info",alias="错误信息",required=false,type="C256")
        /// </summary>
        public string ErrorInfo { get { return errorInfo; } set { errorInfo = value; } }

        /// <summary>
        /// Control strings such as this and ConstractctrlStr are stored whole. Nothing here splits
        /// or interprets them, and the C50 length in the annotation is not enforced on assignment.
        /// </summary>
        private string stkcodeCtrlStr;
        /// <summary>
        /// 标的级控制字符串
        /// BRIBEBEX_FIELD(key="stkcode_ctrl_str",alias="标的级控制字符串",required=false,type="C50")
        /// </summary>
        public string StkcodeCtrlStr { get { return stkcodeCtrlStr; } set { stkcodeCtrlStr = value; } }

        private int amountPerHand;
        /// <summary>
        /// 面额单位
        /// BRIBEBEX_FIELD(key="amount_per_hand",alias="面额单位",required=false,type="I6")
        /// </summary>
        public int AmountPerHand { get { return amountPerHand; } set { amountPerHand = value; } }

        private char needRegisteFlag;
        /// <summary>
        /// 需要签署质押登记申请书标志
        /// BRIBEBEX_FIELD(key="need_registe_flag",alias="需要签署质押登记申请书标志",required=false,type="C1")
        /// </summary>
        public char NeedRegisteFlag { get { return needRegisteFlag; } set { needRegisteFlag = value; } }

        private string constractctrlStr;
        /// <summary>
        /// 合约级控制字符串
        /// BRIBEBEX_FIELD(key="constractctrl_str",alias="合约级控制字符串",required=false,type="C50")
        /// </summary>
        public string ConstractctrlStr { get { return constractctrlStr; } set { constractctrlStr = value; } }

        private char constractFlag;
        /// <summary>
        /// 合约级可操作标志
        /// BRIBEBEX_FIELD(key="constract_flag",alias="合约级可操作标志",required=false,type="C1")
        /// </summary>
        public char ConstractFlag { get { return constractFlag; } set { constractFlag = value; } }

        private string stbtransType;
        /// <summary>
        /// 客户质押转换业务类型码
        /// BRIBEBEX_FIELD(key="stbtrans_type",alias="客户质押转换业务类型码",required=false,type="C3")
        /// </summary>
        public string StbtransType { get { return stbtransType; } set { stbtransType = value; } }

        private int noticeNo;
        /// <summary>
        /// 公告信息序号
        /// BRIBEBEX_FIELD(key="notice_no",alias="公告信息序号",required=false,type="I5")
        /// </summary>
        public int NoticeNo { get { return noticeNo; } set { noticeNo = value; } }

        /// <summary>
        /// NoticeInfo has the widest type code in the class (C1024), and NoticeNo beside it
        /// defaults to 0 when no notice number was set.
        /// </summary>
        private string noticeInfo;
        /// <summary>
        /// 公告信息
        /// BRIBEBEX_FIELD(key="notice_info",alias="公告信息",required=false,type="C1024")
        /// </summary>
        public string NoticeInfo { get { return noticeInfo; } set { noticeInfo = value; } }

        /// <summary>
        /// StkcodeStatus has the single-character type code C1, like the char flags above, yet it
        /// is declared as a string. Unset it is null rather than '\0', and tests must compare it
        /// with string literals, not char literals.
        /// </summary>
        private string stkcodeStatus;
        /// <summary>
        /// 标的是否可交易
        /// BRIBEBEX_FIELD(key="stkcode_status",alias="标的是否可交易",required=false,type="C1")
        /// </summary>
        public string StkcodeStatus { get { return stkcodeStatus; } set { stkcodeStatus = value; } }

        private string enTradeType;
        /// <summary>
        /// 标的交易细分类别
        /// BRIBEBEX_FIELD(key="en_trade_type",alias="标的交易细分类别",required=false,type="C3")
        /// </summary>
        public string EnTradeType { get { return enTradeType; } set { enTradeType = value; } }

        private string stockAccount;
        /// <summary>
        /// 证券帐户
        /// BRIBEBEX_FIELD(key="stock_account",alias="证券帐户",required=false,type="C11")
        /// </summary>
        public string StockAccount { get { return stockAccount; } set { stockAccount = value; } }

        private string subStockType;
        /// <summary>
        /// 细分证券类别
        /// BRIBEBEX_FIELD(key="sub_stock_type",alias="细分证券类别",required=false,type="C3")
        /// </summary>
        public string SubStockType { get { return subStockType; } set { subStockType = value; } }

        /// <summary>
        /// PtradePromptType is an int although its type code is I1. It defaults to 0, so 0 cannot
        /// be told apart from an unset prompt type.
        /// </summary>
        private int ptradePromptType;
        /// <summary>
        /// 交易提示类型
        /// BRIBEBEX_FIELD(key="ptrade_prompt_type",alias="交易提示类型",required=false,type="I1")
        /// </summary>
        public int PtradePromptType { get { return ptradePromptType; } set { ptradePromptType = value; } }

        private char riskSignFlag;
        /// <summary>
        /// 创新企业提示类型
        /// BRIBEBEX_FIELD(key="risk_sign_flag",alias="创新企业提示类型",required=false,type="C1")
        /// </summary>
        public char RiskSignFlag { get { return riskSignFlag; } set { riskSignFlag = value; } }

        private char fundSignFlag;
        /// <summary>
        /// 基金签订协议类型
        /// BRIBEBEX_FIELD(key="fund_sign_flag",alias="基金签订协议类型",required=false,type="C1")
        /// </summary>
        public char FundSignFlag { get { return fundSignFlag; } set { fundSignFlag = value; } }

        private string fundSignBusiness;
        /// <summary>
        /// 基金签订协议内容
        /// BRIBEBEX_FIELD(key="fund_sign_business",alias="基金签订协议内容",required=false,type="C4")
        /// </summary>
        public string FundSignBusiness { get { return fundSignBusiness; } set { fundSignBusiness = value; } }

        private char reductionType;
        /// <summary>
        /// 折算类别
        /// BRIBEBEX_FIELD(key="reduction_type",alias="折算类别",required=false,type="C1")
        /// </summary>
        public char ReductionType { get { return reductionType; } set { reductionType = value; } }

        private string reitsExpandType;
        /// <summary>
        /// REITS出借类别
        /// BRIBEBEX_FIELD(key="reits_expand_type",alias="REITS出借类别",required=false,type="C2")
        /// </summary>
        public string ReitsExpandType { get { return reitsExpandType; } set { reitsExpandType = value; } }

        /// <summary>
        /// The constructor sets nothing itself, so every field starts at its language default:
        /// strings null, ints and doubles 0, chars '\0'.
        /// </summary>
        public InputConfirmResponse()
        {
        }
        /// <summary>
        /// CreditID, MarketNo, RetCode and RetMsg have no field annotation and so no wire key in
        /// their doc comments. RetCode defaults to 0 and the three strings to null. No code here
        /// links RetCode or RetMsg to ErrorNo or ErrorInfo, so each pair must be read on its own.
        /// </summary>
        public string CreditID { get; set; }
        public string MarketNo { get; set; }
        public int RetCode { get; set; }
        public string RetMsg { get; set; }
    }
}
