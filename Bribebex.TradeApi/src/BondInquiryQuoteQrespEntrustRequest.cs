/*
 * Holds the fields of a quote-response entrust request as plain mutable state. The constructor
 * hands the IUser to the Request base, and each property reads or writes one private field with no
 * conversion or check. It carries two separate identifiers, QuotereqId and QuoteIdStr, beside the
 * code, amount, price, direction and counterparty fields. Unset properties keep their defaults:
 * null for strings, 0 for EntrustAmount, 0.0 for EntrustPrice and '\0' for EntrustBS. Every
 * accessor and the constructor are marked NoInlining.
 */
using System.Runtime.CompilerServices;
namespace Bribebex.TradeApi
{
    /// <summary>
    ///  。点击式报价方成交确认确认连续报价响应成交
    /// </summary>
    public class BondInquiryQuoteQrespEntrustRequest : Request
    {
 

		/// <summary>
        /// 交易所
		/// </summary>
        private string _exchangeType;

		/// <summary>
        /// 请求报价ID
		/// </summary>
        private string _quotereqId;

		/// <summary>
        /// 点击式报价ID
		/// </summary>
        private string _quoteIdStr;

		/// <summary>
        /// 交易编码
		/// </summary>
        private string _stockCode;

		/// <summary>
        /// 委托数量
		/// </summary>
        private int _entrustAmount;

		/// <summary>
        /// 投标收益率(真实报价)
		/// </summary>
        private double _entrustPrice;

		/// <summary>
        /// 交易方式
		/// </summary>
        private string _entrustProp;

		/// <summary>
        /// 报价方向
		/// </summary>
        private char _entrustBS;

		/// <summary>
        /// 交易员
		/// </summary>
        private string _traderId;

		/// <summary>
        ///  对手方机构
		/// </summary>
        private string _agencyNo;

		/// <summary>
        /// 对手方投资者账户
		/// </summary>
        private string _bondInvestorId;

		/// <summary>
        /// 对手方投资者类别
		/// </summary>
        private string _bondInvestorType;

        /// <summary>
        /// Passes the user to the Request base; no field declared here is assigned, so all start at
        /// default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BondInquiryQuoteQrespEntrustRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 交易所
        /// </summary>
        public string ExchangeType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _exchangeType; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _exchangeType = value; }
        }

        /// <summary>
        /// 请求报价ID
        /// </summary>
        public string QuotereqId
        {
            // Returns the request ID last stored, or null.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _quotereqId; }
            // Independent of QuoteIdStr: setting one leaves the other as it was, so both must be
            // set where both are needed.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _quotereqId = value; }
        }

        /// <summary>
        /// 点击式报价ID
        /// </summary>
        public string QuoteIdStr
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _quoteIdStr; }
            // Stores the click quote ID string unchanged, null included.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _quoteIdStr = value; }
        }

        /// <summary>
        /// 交易编码
        /// </summary>
        public string StockCode
        {
            // Returns the code string last stored, or null.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _stockCode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _stockCode = value; }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _entrustAmount; }
            // Any int is accepted, zero and negatives too.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _entrustAmount = value; }
        }

        /// <summary>
        /// 投标收益率(真实报价)
        /// </summary>
        public double EntrustPrice
        {
            // Reads 0.0 until set; as a double, a decimal rate like 2.1 is held only
            // approximately.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _entrustPrice; }
            // Keeps any double as given, NaN included.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _entrustPrice = value; }
        }

        /// <summary>
        /// 交易方式
        /// </summary>
        public string EntrustProp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _entrustProp; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _entrustProp = value; }
        }

        /// <summary>
        /// 报价方向
        /// </summary>
        public char EntrustBS
        {
            // Returns '\0' if no direction was set.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _entrustBS; }
            // Stores any char; no allowed set of directions is defined in this class.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _entrustBS = value; }
        }

        /// <summary>
        /// 交易员
        /// </summary>
        public string TraderId
        {
            // Reads back the trader string as last set, or null.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _traderId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _traderId = value; }
        }

        /// <summary>
        ///  对手方机构
        /// </summary>
        public string AgencyNo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _agencyNo; }
            // Overwrites the counterparty agency string on every call.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _agencyNo = value; }
        }

        /// <summary>
        /// 对手方投资者账户
        /// </summary>
        public string BondInvestorId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _bondInvestorId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _bondInvestorId = value; }
        }

        /// <summary>
        /// 对手方投资者类别
        /// </summary>
        public string BondInvestorType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _bondInvestorType; }
            // Kept apart from BondInvestorId; setting the type does not check or change the
            // account.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _bondInvestorType = value; }
        }
    }
}
