/*
 * Holds one row of a fund-flow query result as a set of typed properties, and implements
 * IResponse. It declares no fields and no methods. Most properties keep their values through the
 * base class's GetValue and SetValue, each keyed by a lambda naming the property itself.
 * FundAccount, AssetProp and AccountCode are plain auto-properties, so they bypass those base
 * methods. Dates and times are packed into ints. Properties can be set in any order.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 流水查询
    /// </summary>
    public class CapitalFlowQryResponse : BindableBase, IResponse
    {

        /// <summary>
        /// 可用经纪商流水号:塑 交易返回的成功的经纪商流水号
        /// </summary>
        public string SerialNo
        {
            // Both accessors pass a lambda naming this same property, and that lambda is the only
            // argument telling the base class which value to use, so a copied accessor must have
            // its lambda renamed too.
            get { return GetValue(() => SerialNo); }
            set { SetValue(() => SerialNo, value); }
        }
        
        /// <summary>
        /// 可用业务名称(翻译后):字符 流水类型描述
        /// </summary>
        public string BusinessName
        {
            get { return GetValue(() => BusinessName); }
            set { SetValue(() => BusinessName, value); }
        }

        /// <summary>
        /// 可用业务标志:字符 流水标志
        /// </summary>
        public string BusinessFlag
        {
            get { return GetValue(() => BusinessFlag); }
            set { SetValue(() => BusinessFlag, value); }
        }

        /// <summary>
        /// 可用业务日期:日期 YYYYMMDD
        /// </summary>
        public int BusinessDate
        {
            // The date is a plain int, so numeric comparison orders dates correctly, but
            // arithmetic does not: adding 1 to a value ending in 0131 gives day 32, not the next
            // month.
            get { return GetValue(() => BusinessDate); }
            set { SetValue(() => BusinessDate, value); }
        }

        /// <summary>
        /// 可用业务时间:Time HHMMSS
        /// </summary>
        public int BusinessTime
        {
            // An int drops leading zeros, so 09:30:05 is stored as 93005. Split it arithmetically:
            // 93005 / 10000 = 9 hours, 93005 / 100 % 100 = 30 minutes, 93005 % 100 = 5 seconds.
            // Splitting by string position would fail.
            get { return GetValue(() => BusinessTime); }
            set { SetValue(() => BusinessTime, value); }
        }


        /// <summary>
        /// 可用货币:塑 CNY
        /// </summary>
        public string MoneyType
        {
            get { return GetValue(() => MoneyType); }
            set { SetValue(() => MoneyType, value); }
        }
                
        /// <summary>
        /// 可用发生金额:塑 发生货币金额(清算资金)
        /// </summary>
        public double OccurBalance
        {
            // Amounts are doubles, so decimal currency values carry binary rounding, and a sum
            // over many rows can differ from the exact decimal total in its last places.
            get { return GetValue(() => OccurBalance); }
            set { SetValue(() => OccurBalance, value); }
        }

        /// <summary>
        /// 可用货币戴斯:塑 后该货币账户余额(清算资金)
        /// </summary>
        public double PostBalance
        {
            // PostBalance is stored independently of OccurBalance; nothing here checks that one
            // row's balance follows from the previous row plus this amount.
            get { return GetValue(() => PostBalance); }
            set { SetValue(() => PostBalance, value); }
        }

        /// <summary>
        /// 可用备注:字符 备注
        /// </summary>
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        /// <summary>
        /// 可用头寸信息:字符 头寸信息
        /// </summary>
        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }

        /// <summary>
        /// 资金账号:字符 资金账号
        /// </summary>
        public string FundAccount{ get; set; }

        /// <summary>
        /// 起始日期:日期 YYYYMMDD
        /// </summary>
        public int InitDate
        {
            // InitDate uses the same packed YYYYMMDD int encoding as BusinessDate.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        /// <summary>
        /// 可用截至日期:日期 YYYMMDD
        /// </summary>
        public int DateBack
        {
            get { return GetValue(() => DateBack); }
            set { SetValue(() => DateBack, value); }
        }


        /// <summary>
        /// 资金账户类型:字符 A股\H股,股票等
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }


        /// <summary>
        /// 可用发生数量:塑 发生的流水数量(清算数量)
        /// </summary>
        public int PostAmount
        {
            // PostAmount and OccurAmount carry identical descriptions but are separate stored
            // values; setting one leaves the other unchanged.
            get { return GetValue(() => PostAmount); }
            set { SetValue(() => PostAmount, value); }
        }

        /// <summary>
        /// 可用证券代码:塑 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 可用中文名称:字符 证券中文名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 可用买卖方向:字符 买卖方向
        /// </summary>
        public char EntrustBS
        {
            // A single char holds the direction, so the code must be one character and is compared
            // as a char literal.
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// 可用成交价格:浮点数 成交价格(单位:元)
        /// </summary>
        public double BusinessPrice
        {
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }

        /// <summary>
        /// 可用成交数量:塑 成交数量
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 可用发生数量:塑 发生的流水数量(清算数量)
        /// </summary>
        public int OccurAmount
        {
            // OccurAmount is kept apart from PostAmount and BusinessAmount; none of the three is
            // derived from another here.
            get { return GetValue(() => OccurAmount); }
            set { SetValue(() => OccurAmount, value); }
        }


        /// <summary>
        /// 可用发生金额:塑 发生货币金额(清算资金)
        /// </summary>
        public double BusinessBalance
        {
            // BusinessBalance shares OccurBalance's description but is its own value; a consumer
            // reading one does not see writes to the other.
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }


        /// <summary>
        /// 可用证券类别:字符 股票类别常量对应表
        /// </summary>
        public char AssetProp { get; set; }

        // <summary>
        // 可用合同序号:塑 合同序号(默认为1)
        // </summary>
        public int ContractId
        {
            // ContractId uses the same base-class storage as its neighbours; the default of 1 in
            // its description is not set anywhere in this class.
            get { return GetValue(() => ContractId); }
            set { SetValue(() => ContractId, value); }
        }


        /// <summary>
        /// 存管银行号:字符 存管银行
        /// </summary>
        public string BankNo
        {
            get { return GetValue(() => BankNo); }
            set { SetValue(() => BankNo, value); }
        }

        /// <summary>
        /// 加：取消信息
        /// </summary>
        public string CancelInfo
        {
            get { return GetValue(() => CancelInfo); }
            set { SetValue(() => CancelInfo, value); }
        }

        /// <summary>
        /// 资金账户:字符 为取消交易时使用，取消交易会返回取消的对应的账户代码
        /// </summary>
        public string AccountCode { get; set; }

        /// <summary>
        /// 可用实际业务标志:字符 0：正常：1：冲正 ，2：红冲
        /// </summary>
        public char RealAction
        {
            // RealAction is a char, so its codes must be compared as '0', '1' and '2'; comparing
            // with the int 1 would test against the character with code 1, while '1' is 49.
            get { return GetValue(() => RealAction); }
            set { SetValue(() => RealAction, value); }
        }
        
        /// <summary>
        /// 可用当前的时间:Time HHMMSS
        /// </summary>
        public int CurrTime
        {
            // CurrTime uses the same HHMMSS int encoding as BusinessTime, so its values run from 0
            // up to at most 235959 and can be compared with BusinessTime numerically.
            get { return GetValue(() => CurrTime); }
            set { SetValue(() => CurrTime, value); }
        }

        /// <summary>
        /// 可用银行名称:字符 转入银行名称
        /// </summary>
        public string BankName
        {
            get { return GetValue(() => BankName); }
            set { SetValue(() => BankName, value); }
        }

        /// <summary>
        /// 资金:浮点数 转入金额
        /// </summary>
        public double BankBalance
        {
            // BankBalance is a double like the other money fields and is independent of
            // OccurBalance and PostBalance.
            get { return GetValue(() => BankBalance); }
            set { SetValue(() => BankBalance, value); }
        }


        /// <summary>
        /// The properties from here on use the same GetValue and SetValue pattern, each written on
        /// one line, and have no doc comments of their own.
        /// </summary>
        public int BranchNo { get { return GetValue(() => BranchNo); } set { SetValue(() => BranchNo, value); } }
        public int FareCode { get { return GetValue(() => FareCode); } set { SetValue(() => FareCode, value); } }
        public char FareType { get { return GetValue(() => FareType); } set { SetValue(() => FareType, value); } }
        public double MarginRate { get { return GetValue(() => MarginRate); } set { SetValue(() => MarginRate, value); } }
        public int OccurTime { get { return GetValue(() => OccurTime); } set { SetValue(() => OccurTime, value); } }
        /// <summary>
        /// Occurdate keeps its lowercase d in both the property name and its lambda key, so it must
        /// be referenced exactly as spelled.
        /// </summary>
        public int Occurdate { get { return GetValue(() => Occurdate); } set { SetValue(() => Occurdate, value); } }
        public int OpBranchNo { get { return GetValue(() => OpBranchNo); } set { SetValue(() => OpBranchNo, value); } }
        public char OpEntrustWay { get { return GetValue(() => OpEntrustWay); } set { SetValue(() => OpEntrustWay, value); } }
        public string OpStation { get { return GetValue(() => OpStation); } set { SetValue(() => OpStation, value); } }
        public string OperatorNo { get { return GetValue(() => OperatorNo); } set { SetValue(() => OperatorNo, value); } }
        /// <summary>
        /// OtherSerialNo is an int, while SerialNo above is a string; the two are stored and
        /// compared by different rules.
        /// </summary>
        public int OtherSerialNo { get { return GetValue(() => OtherSerialNo); } set { SetValue(() => OtherSerialNo, value); } }
        /// <summary>
        /// PostEnableBalance and PostFrozeBalance are separate doubles, and nothing in the class
        /// keeps them consistent with PostBalance or with each other.
        /// </summary>
        public double PostEnableBalance { get { return GetValue(() => PostEnableBalance); } set { SetValue(() => PostEnableBalance, value); } }
        public double PostFrozeBalance { get { return GetValue(() => PostFrozeBalance); } set { SetValue(() => PostFrozeBalance, value); } }
    }
}
