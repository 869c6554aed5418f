/*
 * Holds the fields of one entrust request as plain mutable state. The constructor hands the IUser
 * to the Request base, and each property reads or writes one private field with no conversion or
 * check. Properties can be set in any order. Any left unset keeps its default: null for strings, 0
 * for EntrustAmount, and '\0' for EntrustBs and AnonymousFlag. Every accessor and the constructor
 * carry NoInlining, so the JIT keeps each as a separate call instead of folding it into the
 * caller.
 */
using System.Runtime.CompilerServices;
namespace Bribebex.TradeApi
{
    /// <summary>
    ///  。集中报价确定成交请求,成交类型是匿名X和公开F
    /// </summary>
    public partial class BondInquiryEntrustRequest : Request
    {
 

		/// <summary>
        /// 对手方码
		/// </summary>
        private string _agencyNo;

		/// <summary>
        /// 交易场所
		/// </summary>
        private string _exchangeType;

		/// <summary>
        /// 股东账户
		/// </summary>
        private string _stockAccount;

		/// <summary>
        /// 交易方式
		/// </summary>
        private string _entrustProp;

		/// <summary>
        /// 交易品种
		/// </summary>
        private string _stockCode;

		/// <summary>
        /// 交易量
		/// </summary>
        private int _entrustAmount;

		/// <summary>
        /// 买卖方向 G-买 S-卖
		/// </summary>
        private char _entrustBs;

		/// <summary>
        /// 交易员Id
		/// </summary>
        private string _traderId;

		/// <summary>
        /// 投资者账户
		/// </summary>
        private string _bondInvestorId;

		/// <summary>
        /// 投资者类别
		/// </summary>
        private string _bondInvestorType;

		/// <summary>
        /// 投资者全称
		/// </summary>
        private string _brpInvestorName;

		/// <summary>
        /// 对手方机构
		/// </summary>
        private string _oppoAgencyStr;

		/// <summary>
        /// 对手方投资者类别
		/// </summary>
        private string _oppoBondInvestorTypeStr;

		/// <summary>
        /// 备注
		/// </summary>
        private string _remark;

		/// <summary>
        /// 是否匿名成交 X-匿名 F-公开
		/// </summary>
        private char _anonymousFlag;

		/// <summary>
        /// 结算方式的值 0券款对付 1见券付款 2见款付券 3纯券过户 4轧差过户 5免券过户
		/// </summary>
        private string _settleType;
    /// <summary>
    /// Passes the user straight to the Request base and assigns no field here, so a fresh request
    /// has every property at its default until set.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]       
        public BondInquiryEntrustRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 对手方码
        /// </summary>
        public string AgencyNo
        {
            // Returns the counterparty code exactly as last stored, or null if the setter has
            // never run.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _agencyNo; }
            // Each set overwrites the previous value; null and empty strings are stored as they
            // come.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _agencyNo = value; }
        }

        /// <summary>
        /// 交易场所
        /// </summary>
        public string ExchangeType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _exchangeType; }
            // Stored without trimming or case change, so whatever string is set here is what later
            // reads return.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _exchangeType = value; }
        }

        /// <summary>
        /// 股东账户
        /// </summary>
        public string StockAccount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _stockAccount; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _stockAccount = value; }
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
        /// 交易品种
        /// </summary>
        public string StockCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _stockCode; }
            // Accepts any string, including null, and replaces the earlier code outright.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _stockCode = value; }
        }

        /// <summary>
        /// 交易量
        /// </summary>
        public int EntrustAmount
        {
            // Reads 0 until a value is set, since int fields start at zero.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _entrustAmount; }
            // Any int is kept, zero and negatives included; no bound is applied here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _entrustAmount = value; }
        }

        /// <summary>
        /// 买卖方向 G-买 S-卖
        /// </summary>
        public char EntrustBs
        {
            // Yields '\0' on a request whose direction was never set.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _entrustBs; }
            // Stores whatever char arrives; a value other than G or S, such as 'B', is kept
            // unchanged.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _entrustBs = value; }
        }

        /// <summary>
        /// 交易员Id
        /// </summary>
        public string TraderId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _traderId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _traderId = value; }
        }

        /// <summary>
        /// 投资者账户
        /// </summary>
        public string BondInvestorId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _bondInvestorId; }
            // Replaces the investor account on every call, with no link to BondInvestorType or
            // BrpInvestorName; each of the three must be set on its own.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _bondInvestorId = value; }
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
        /// 投资者全称
        /// </summary>
        public string BrpInvestorName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _brpInvestorName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _brpInvestorName = value; }
        }

        /// <summary>
        /// 对手方机构
        /// </summary>
        public string OppoAgencyStr
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _oppoAgencyStr; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _oppoAgencyStr = value; }
        }

        /// <summary>
        /// 对手方投资者类别
        /// </summary>
        public string OppoBondInvestorTypeStr
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _oppoBondInvestorTypeStr; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _oppoBondInvestorTypeStr = value; }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _remark; }
            // The remark is kept verbatim, with no length limit applied here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _remark = value; }
        }

        /// <summary>
        /// 是否匿名成交 X-匿名 F-公开
        /// </summary>
        public char AnonymousFlag
        {
            // Returns '\0' until set, which matches neither X nor F.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _anonymousFlag; }
            // Any char is accepted; nothing here ties this flag to the other fields.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _anonymousFlag = value; }
        }

        /// <summary>
        /// 结算方式的值        0券款对付              1见券付款              2见款付券              3纯券过户              4轧差过户              5免券过户
        /// </summary>
        public string SettleType
        {
            // The settlement value is a string, so code 0 is read back as "0", not as a number.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _settleType; }
            // Stores the text as given; a string outside 0 to 5, such as "7", is kept just the
            // same.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _settleType = value; }
        }
    }
}
