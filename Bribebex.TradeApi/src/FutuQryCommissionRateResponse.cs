namespace Bribebex.TradeApi
{
    /// <summary>
    /// One commission-rate record for a fund account, keyed by exchange, buy/sell, hedge flag,
    /// security type and future kind.
    /// </summary>
    public class FutuQryCommissionRateResponse : Response
    {
        /// <summary>
        /// 资金账号
        /// </summary>
        private string _fundAccount;

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount
        {
            get { return _fundAccount; }
            set { _fundAccount = value; }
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
        /// 委托买卖类别
        /// </summary>
        private char _entrustBs;

        /// <summary>
        /// 委托买卖类别
        /// </summary>
        public char EntrustBS
        {
            // Single char code; its default value is '\0' when the field is never set.
            get { return _entrustBs; }
            set { _entrustBs = value; }
        }

        /// <summary>
        /// 期货投保标志
        /// </summary>
        private char _futuresDirection;

        /// <summary>
        /// 期货投保标志
        /// </summary>
        public char FuturesDirection
        {
            // Also a char code defaulting to '\0'; unset and a real code must not be confused.
            get { return _futuresDirection; }
            set { _futuresDirection = value; }
        }

        /// <summary>
        /// 证券类型
        /// </summary>
        private string _stockType;

        /// <summary>
        /// 证券类型
        /// </summary>
        public string StockType
        {
            get { return _stockType; }
            set { _stockType = value; }
        }

        /// <summary>
        /// 期货种类
        /// </summary>
        private string _futureKind;

        /// <summary>
        /// 期货种类
        /// </summary>
        public string FutureKind
        {
            get { return _futureKind; }
            set { _futureKind = value; }
        }

        /// <summary>
        /// 费用类型
        /// </summary>
        private char _feeType;

        /// <summary>
        /// 费用类型
        /// </summary>
        public char FeeType
        {
            // FeeType and FeeCalcType are char codes that decide how FeeRatio is applied.
            get { return _feeType; }
            set { _feeType = value; }
        }

        /// <summary>
        /// 费用计算方式
        /// </summary>
        private char _feeCalcType;

        /// <summary>
        /// 费用计算方式
        /// </summary>
        public char FeeCalcType
        {
            get { return _feeCalcType; }
            set { _feeCalcType = value; }
        }

        /// <summary>
        /// 费用比例
        /// </summary>
        private double _feeRatio;

        /// <summary>
        /// 费用比例
        /// </summary>
        public double FeeRatio
        {
            // Stored as double, so ratios carry binary rounding; compare with a tolerance rather
            // than equality.
            get { return _feeRatio; }
            set { _feeRatio = value; }
        }

        /// <summary>
        /// 费用比例(卖开)
        /// </summary>
        private double _feeRatioShort;

        /// <summary>
        /// 费用比例(卖开)
        /// </summary>
        public double FeeRatioShort
        {
            // Separate ratio for opening short positions; it is not derived from FeeRatio.
            get { return _feeRatioShort; }
            set { _feeRatioShort = value; }
        }

        /// <summary>
        /// 岗位
        /// </summary>
        private string _positionStr;

        /// <summary>
        /// 岗位
        /// </summary>
        public string PositionStr
        {
            // Position string returned by the query; it is kept as sent and never parsed here.
            get { return _positionStr; }
            set { _positionStr = value; }
        }

        /// <summary>
        /// 股东代码
        /// </summary>
        private string _accountCode;

        /// <summary>
        /// 股东代码
        /// </summary>
        public string AccountCode
        {
            // AccountCode and AssetNo are independent strings; none is derived from another.
            get { return _accountCode; }
            set { _accountCode = value; }
        }

        /// <summary>
        /// 会员代码
        /// </summary>
        private string _assetNo;

        /// <summary>
        /// 会员代码
        /// </summary>
        public string AssetNo
        {
            get { return _assetNo; }
            set { _assetNo = value; }
        }
    }
}
