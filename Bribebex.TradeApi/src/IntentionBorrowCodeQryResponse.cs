namespace Bribebex.TradeApi
{
    /// <summary>
    /// One borrowing-intention record returned by the securities-lending query.
    /// </summary>
    public class IntentionBorrowCodeQryResponse : Response
    {
        /// <summary>
        /// 岗位代码
        /// </summary>
        private string _positionStr;

        /// <summary>
        /// 岗位代码
        /// </summary>
        public string PositionStr
        {
            get { return _positionStr; }
            set { _positionStr = value; }
        }
        /// <summary>
        /// 交易所类型
        /// </summary>
        private string _exchangeType;

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            get { return _exchangeType; }
            set { _exchangeType = value; }
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        private string _stockCode;

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return _stockCode; }
            set { _stockCode = value; }
        }

        /// <summary>
        /// 业务日期
        /// </summary>
        private int _businessDate;

        /// <summary>
        /// 业务日期
        /// </summary>
        public int BusinessDate
        {
            // Business date stored as an int; zero means unset.
            get { return _businessDate; }
            set { _businessDate = value; }
        }

        /// <summary>
        /// 融入金额
        /// </summary>
        private double _totalAmount;

        /// <summary>
        /// 融入金额
        /// </summary>
        public double TotalAmount
        {
            // Amounts and rates in this type are doubles, so sums can drift by rounding; avoid
            // exact equality checks.
            get { return _totalAmount; }
            set { _totalAmount = value; }
        }

        /// <summary>
        /// 预期融券成交总额
        /// </summary>
        private double _fcstMatchAmount;

        /// <summary>
        /// 预期融券成交总额
        /// </summary>
        public double FcstMatchAmount
        {
            // FcstMatchAmount and UnMatchAmount are separate values; neither is computed from the
            // other here.
            get { return _fcstMatchAmount; }
            set { _fcstMatchAmount = value; }
        }

        /// <summary>
        /// 约定融券费率
        /// </summary>
        private double _entrustRate;

        /// <summary>
        /// 约定费率
        /// </summary>
        public double EntrustRate
        {
            // Agreed rate; its scale is not fixed by this type.
            get { return _entrustRate; }
            set { _entrustRate = value; }
        }

        /// <summary>
        /// 融券增补方式
        /// </summary>
        private int _refcArpMode;

        /// <summary>
        /// 融券增补方式
        /// </summary>
        public int RefcArpMode
        {
            // Mode held as a plain int code with no enumeration attached.
            get { return _refcArpMode; }
            set { _refcArpMode = value; }
        }

        /// <summary>
        /// 成交意向融券概率
        /// </summary>
        private double _dealProb;

        /// <summary>
        /// 成交意向（融券）概率
        /// </summary>
        public double DealProb
        {
            // Probability stored as a double; no range check is made on assignment.
            get { return _dealProb; }
            set { _dealProb = value; }
        }

        /// <summary>
        /// 约定占款天数
        /// </summary>
        private int _entrustTerm;

        /// <summary>
        /// 约定占款天数
        /// </summary>
        public int EntrustTerm
        {
            // Agreed term in days; compare with ActualTerm in IntentionActualTermQryResponse.
            get { return _entrustTerm; }
            set { _entrustTerm = value; }
        }

        /// <summary>
        /// 挂牌标志
        /// </summary>
        private string _listFlag;

        /// <summary>
        /// 挂牌标志
        /// </summary>
        public string ListFlag
        {
            // Flag kept as a string, so comparisons are exact and case-sensitive.
            get { return _listFlag; }
            set { _listFlag = value; }
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        private string _stockName;

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return _stockName; }
            set { _stockName = value; }
        }

        /// <summary>
        /// 挂牌时间
        /// </summary>
        private int _expectedListDate;

        /// <summary>
        /// 挂牌时间
        /// </summary>
        public int ExpectedListDate
        {
            // Named a date but commented as a listing time; it is an int either way, zero when
            // unset.
            get { return _expectedListDate; }
            set { _expectedListDate = value; }
        }

        /// <summary>
        /// 券商融券报价序号
        /// </summary>
        private int _refcQuotDtlId;

        /// <summary>
        /// 券商融券报价序号
        /// </summary>
        public int RefcQuotDtlId
        {
            // Quote sequence number as an int; zero is also the unset value.
            get { return _refcQuotDtlId; }
            set { _refcQuotDtlId = value; }
        }

        /// <summary>
        /// 发布机构
        /// </summary>
        private string _publishOrgName;

        /// <summary>
        /// 发布机构
        /// </summary>
        public string PublishOrgName
        {
            get { return _publishOrgName; }
            set { _publishOrgName = value; }
        }

        /// <summary>
        /// 预期未融券成交总额
        /// </summary>
        private double _unMatchAmount;

        /// <summary>
        /// 预期未融券成交总额
        /// </summary>
        public double UnMatchAmount
        {
            get { return _unMatchAmount; }
            set { _unMatchAmount = value; }
        }

        /// <summary>
        /// 预期未融出成交总额有效标志
        /// </summary>
        private string _validFlag;

        /// <summary>
        /// 预期未融出成交总额有效标志
        /// </summary>
        public string ValidFlag
        {
            // Validity flag for UnMatchAmount; read it before trusting that amount.
            get { return _validFlag; }
            set { _validFlag = value; }
        }

        /// <summary>
        /// 报价类型
        /// </summary>
        private int _iptsQuoteType;

        /// <summary>
        /// 报价类型
        /// </summary>
        public int IptsQuoteType
        {
            // Quote type as an int code; no mapping to meanings is given here.
            get { return _iptsQuoteType; }
            set { _iptsQuoteType = value; }
        }
    }
}
