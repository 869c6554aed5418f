using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    ///     头寸归还请求
    /// </summary>
    public class MarginAssureCommitRequest : Request
    {
        /// <summary>
        ///     构造一个头寸归还请求。
        /// </summary>
        /// <param name="user">交易账户指示</param>
        public MarginAssureCommitRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        ///     股东账户，沪市不能为空
        /// </summary>
        public string StockAccount
        {
            // Required for the Shanghai market per the summary, yet nothing here enforces it; a
            // null value reaches the request as is.
            get;
            set;
        }

        /// <summary>
        ///     交易所类别(担保证券)
        /// </summary>
        public string ExchangeType
        {
            get;
            set;
        }

        /// <summary>
        ///     担保证券代码
        /// </summary>
        public string StockCode
        {
            get;
            set;
        }

        /// <summary>
        ///     委托数量
        /// </summary>
        public int EntrustAmount
        {
            get;
            set;
        }

        /// <summary>
        ///     直接还款是资金账户,否则为空
        /// </summary>
        public string FundAccountCrdt
        {
            // Set only for direct cash repayment; leave null or empty otherwise, per the summary.
            get;
            set;
        }

        /// <summary>
        ///     直接还券是信用证券账户，否则为空
        /// </summary>
        public string StockAccountCrdt
        {
            // Set only for direct share return; leave null or empty otherwise, so at most one of
            // this and FundAccountCrdt is expected to be filled.
            get;
            set;
        }

        /// <summary>
        ///     委托属性
        /// </summary>
        public string EntrustProp
        {
            get;
            set;
        }

        /// <summary>
        ///     买卖类型买1卖2
        /// </summary>
        public char EntrustBs
        {
            // Char '1' buy or '2' sell; default '\0' if unset.
            get;
            set;
        }

        /// <summary>
        ///     股票价格
        /// </summary>
        public double CostPrice
        {
            // A double, so prices like 10.01 are not exact in binary.
            get;
            set;
        }


        /// <summary>
        ///     委托类别
        /// </summary>
        public char EntrustType
        {
            // Char field; default '\0' if never assigned.
            get;
            set;
        }

        /// <summary>
        ///     客户代码
        /// </summary>
        public string ClientIdCrdt
        {
            get;
            set;
        }

        /// <summary>
        ///     机构号-
        /// </summary>
        public int BranchNoCrdt
        {
            get;
            set;
        }

        /// <summary>
        ///     流水号
        /// </summary>
        public int SerialNo
        {
            // Int defaults to 0 when not set.
            get;
            set;
        }

        /// <summary>
        ///     席位代码
        /// </summary>
        public string SeatNo
        {
            get;
            set;
        }

        /// <summary>
        ///     信用席位代码
        /// </summary>
        public string SeatNoCrdt
        {
            get;
            set;
        }

        /// <summary>
        ///     报价编号
        /// </summary>
        public string QuoteNo
        {
            get;
            set;
        }
        public string EntrustNo { get; set; }
    }
}
