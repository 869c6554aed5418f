using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券意向委托请求
    /// </summary>
    public class IntentionEntrustRequest: Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public IntentionEntrustRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 股东账户
        /// </summary>
        public string StockAccount
        {
            // Unset strings stay null; no values are checked in this class.
            get;
            set;
        }

        /// <summary>
        /// 席位编号
        /// </summary>
        public string SeatNo
        {
            get;
            set;
        }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            get;
            set;
        }

        /// <summary>
        /// 证券编码
        /// </summary>
        public string StockCode
        {
            get;
            set;
        }

        /// <summary>
        /// 手机短号 
        /// </summary>
        public string Phonecode
        {
            // Free text; no length or digit check is done here.
            get;
            set;
        }

        /// <summary>
        /// 融资融券交易类型 
        /// </summary>
        public char TradeType
        {
            // This is a char here, while the contract query request carries its trade type as a
            // string.
            get;
            set;
        }

        /// <summary>
        /// 委托有效期
        /// </summary>
        public int ValidityTerm
        {
            // An int; unset it is 0, with no range enforced here.
            get;
            set;
        }

        /// <summary>
        /// 委托方向 
        /// </summary>
        public int OrderSide
        {
            // Side is a plain int, so any value, including 0 when unset, is accepted.
            get;
            set;
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount
        {
            // Whole quantities only; zero or negative amounts are not rejected here.
            get;
            set;
        }

        /// <summary>
        /// 委托期限
        /// </summary>
        public int EntrustTerm
        {
            get;
            set;
        }

        /// <summary>
        /// 委托利率 
        /// </summary>
        public double EntrustRate
        {
            // Rate is a double, so decimal fractions may not be exact.
            get;
            set;
        }

        /// <summary>
        /// 委托开始日期 
        /// </summary>
        public int ValidDate
        {
            // Dates are ints rather than DateTime; 0 means unset.
            get;
            set;
        }

        /// <summary>
        /// 委托终止日期
        /// </summary>
        public int StartDate
        {
            // Dates are ints; no check ties this to ValidDate.
            get;
            set;
        }
        public string OrderId { get; set; }
    }
}
