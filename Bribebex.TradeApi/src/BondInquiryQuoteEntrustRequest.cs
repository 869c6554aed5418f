/*
 * Carries the fields of a click-quote entrust request as plain mutable state. The constructor
 * gives the IUser to the Request base, and each property reads or writes one private field with no
 * conversion or check. Properties can be set in any order. Any left unset keeps its default: null
 * for strings, 0 for EntrustAmount, 0.0 for EntrustPrice and '\0' for EntrustBS. Every accessor
 * and the constructor are marked NoInlining, so each runs as its own call.
 */
using System.Runtime.CompilerServices;
namespace Bribebex.TradeApi
{
    /// <summary>
    ///  。点击式报价确认定成交委托请求对象
    /// </summary>
    public class BondInquiryQuoteEntrustRequest : Request
    {
 

		/// <summary>
        /// 交易所
		/// </summary>
        private string _exchangeType;

		/// <summary>
        /// 投标量
		/// </summary>
        private int _entrustAmount;

		/// <summary>
        /// 点击式报价ID
		/// </summary>
        private string _stockCode;

		/// <summary>
        /// 投标收益率(真实报价)
		/// </summary>
        private double _entrustPrice;

		/// <summary>
        /// 交易方式
		/// </summary>
        private string _entrustProp;

		/// <summary>
        /// 交易员Id
		/// </summary>
        private string _traderId;

		/// <summary>
        /// 对手方机构
		/// </summary>
        private string _agencyNo;

		/// <summary>
        /// 交易方向
		/// </summary>
        private char _entrustBS;

		/// <summary>
        /// 投资者类别
		/// </summary>
        private string _bondInvestorType;

		/// <summary>
        /// 对手方投资者账户
		/// </summary>
        private string _bondInvestorId;

		/// <summary>
        /// 对手方投资者姓名
		/// </summary>
        private string _brpInvestorName;

		/// <summary>
        /// 请求报价ID
		/// </summary>
        private string _quoteReqId;

		/// <summary>
        /// 备注
		/// </summary>
        private string _remark;

		/// <summary>
        /// 点击报价返回的成交标志，可以来查询成交单
		/// </summary>
        private string _execId;

        /// <summary>
        /// Hands the user to the Request base and touches none of the fields declared here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BondInquiryQuoteEntrustRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 交易所
        /// </summary>
        public string ExchangeType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _exchangeType; }
            // Replaces the exchange value with no check against any known set.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _exchangeType = value; }
        }

        /// <summary>
        /// 投标量
        /// </summary>
        public int EntrustAmount
        {
            // Reads 0 until set, as int fields start at zero.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _entrustAmount; }
            // Takes any int, including zero or negatives, with no bound applied.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _entrustAmount = value; }
        }

        /// <summary>
        /// 点击式报价ID
        /// </summary>
        public string StockCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _stockCode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _stockCode = value; }
        }

        /// <summary>
        /// 投标收益率(真实报价)
        /// </summary>
        public double EntrustPrice
        {
            // Reads 0.0 until set; because the value is a double, a rate such as 2.1 has no exact
            // binary form and is held only approximately.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _entrustPrice; }
            // Stores any double as given, NaN and infinities included.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _entrustPrice = value; }
        }

        /// <summary>
        /// 交易方式
        /// </summary>
        public string EntrustProp
        {
            // The trading method is free text here; any string is held as given.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _entrustProp; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _entrustProp = value; }
        }

        /// <summary>
        /// 交易员Id
        /// </summary>
        public string TraderId
        {
            // Reads back the trader ID exactly as it was set, or null.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _traderId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _traderId = value; }
        }

        /// <summary>
        /// 对手方机构
        /// </summary>
        public string AgencyNo
        {
            // Returns the counterparty agency string last stored, or null.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _agencyNo; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _agencyNo = value; }
        }

        /// <summary>
        /// 交易方向
        /// </summary>
        public char EntrustBS
        {
            // Returns '\0' while no direction has been set.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _entrustBS; }
            // Keeps any char; this class defines no list of allowed directions.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _entrustBS = value; }
        }

        /// <summary>
        /// 投资者类别
        /// </summary>
        public string BondInvestorType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _bondInvestorType; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _bondInvestorType = value; }
        }

        /// <summary>
        /// 对手方投资者账户
        /// </summary>
        public string BondInvestorId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _bondInvestorId; }
            // Overwrites the account string outright; null is stored as is.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _bondInvestorId = value; }
        }

        /// <summary>
        /// 对手方投资者姓名
        /// </summary>
        public string BrpInvestorName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _brpInvestorName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _brpInvestorName = value; }
        }

        /// <summary>
        /// 请求报价ID
        /// </summary>
        public string QuoteReqId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _quoteReqId; }
            // The quote request ID is an independent string; setting it does not change StockCode
            // or ExecId.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _quoteReqId = value; }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _remark; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _remark = value; }
        }

        /// <summary>
        /// 点击报价返回的成交标志，可以来查询成交单
        /// </summary>
        public string ExecId
        {
            // Returns null until a value is assigned.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _execId; }
            // This ID is writable through the same plain setter as every other field.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _execId = value; }
        }
    }
}
