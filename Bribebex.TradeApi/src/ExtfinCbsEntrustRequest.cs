/*
 * Holds the parameters for one entrust order on the fixed-income platform as a plain settable
 * object, built for a given IUser and typed as a Request. Each value sits in its own private field
 * behind a get/set property with no checks, conversions or cross-field rules, so whatever the
 * caller assigns is exactly what is read back. Fields left unset keep their .NET defaults: null
 * for strings, 0 for int and double, and '\0' for the char. The class has no method that sends or
 * validates the order.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 上海固定收益平台委托委托
    /// </summary>
    public class ExtfinCbsEntrustRequest : Request
    {
        /// <summary>
        /// 股东账号
        /// </summary>
        private string _stockAccount;
        /// <summary>
        /// 交易所类型
        /// </summary>       
        private string _exchangeType;
        /// <summary>
        /// 交易金额
        /// </summary>
        private double _entrustBalance;
        /// <summary>
        /// Single-character code with no summary or check; if never assigned it stays '\0'.
        /// </summary>
        private char _entrustBs;
        /// <summary>
        /// 约定购回日或提前购回日
        /// </summary>
        private int _dateBack;
        /// <summary>
        /// 年预期收益率
        /// </summary>
        private double _expireYearRate;
        /// <summary>
        /// 订单编号(上一笔订单的唯一标识)
        /// </summary>
        private string _origReportId;

        /// <summary>
        /// Integer with no summary and no documented unit; like the other ints it defaults to 0, so
        /// an unset value cannot be told apart from an explicit zero.
        /// </summary>
        private int _backTerm;
        /// <summary>
        /// 原始日期
        /// </summary>
        private int _originalDate;
        /// <summary>
        /// 交易子类型
        /// </summary>
        private string _trdSubtype;
        /// <summary>
        /// 交易员编码
        /// </summary>
        private string _traderId;
        /// <summary>
        /// 交易对手编号
        /// </summary>
        private string _oppoAgency;
        /// <summary>
        /// 交易对手资质
        /// </summary>
        private string _oppoBondInvestorId;
        /// <summary>
        /// 交易对手交易员
        /// </summary>
        private string _oppoTraderId;
        /// <summary>
        /// 处理方式
        /// </summary>
        private int _disposalFlag;
        /// <summary>
        /// 开放天数
        /// </summary>
        private int _graceDays;


        /// <summary>
        /// Only constructor: it takes an IUser and forwards it to the Request base, leaving every
        /// field below at its default. The NoInlining attribute, repeated on every accessor, keeps
        /// the JIT from inlining the method into its callers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public ExtfinCbsEntrustRequest(IUser user) : base(user) { }
        /// <summary>
        /// Same pattern for every property below: the getter returns the backing field and the
        /// setter overwrites it with no trimming, null check or format check.
        /// </summary>
        public string StockAccount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _stockAccount; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _stockAccount = value; }
        }

        public string ExchangeType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _exchangeType; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _exchangeType = value; }
        }

        /// <summary>
        /// Amount kept as a double, so it carries binary floating-point rounding (0.1 has no exact
        /// representation); nothing here rounds it, and negative values or NaN are stored as given.
        /// </summary>
        public double EntrustBalance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _entrustBalance; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _entrustBalance = value; }
        }

        public char EntrustBs
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _entrustBs; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _entrustBs = value; }
        }

        /// <summary>
        /// Date kept as a plain int, alongside OriginalDate below; no calendar check is made, so
        /// any integer, including 0 or a negative, is stored.
        /// </summary>
        public int DateBack
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _dateBack; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _dateBack = value; }
        }

        /// <summary>
        /// Rate stored as a double exactly as given; nothing here converts between a percentage and
        /// a fraction.
        /// </summary>
        public double ExpireYearRate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _expireYearRate; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _expireYearRate = value; }
        }

        public string OrigReportId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _origReportId; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _origReportId = value; }
        }

        public int BackTerm
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _backTerm; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _backTerm = value; }
        }

        public int OriginalDate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _originalDate; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _originalDate = value; }
        }

        public string TrdSubtype
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _trdSubtype; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _trdSubtype = value; }
        }

        /// <summary>
        /// TraderId and the three counterparty values below are independent strings: setting one
        /// neither fills nor clears another, so keeping them consistent is up to the caller.
        /// </summary>
        public string TraderId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _traderId; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _traderId = value; }
        }

        public string OppoAgency
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _oppoAgency; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _oppoAgency = value; }
        }

        public string OppoBondInvestorId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _oppoBondInvestorId; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _oppoBondInvestorId = value; }
        }

        public string OppoTraderId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _oppoTraderId; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _oppoTraderId = value; }
        }

        /// <summary>
        /// Flag kept as an int rather than an enum, so any integer is accepted; its valid values
        /// are not defined in this class.
        /// </summary>
        public int DisposalFlag
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _disposalFlag; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _disposalFlag = value; }
        }

        /// <summary>
        /// Day count stored as an int; a negative value is accepted, and 0 is also the unset
        /// default.
        /// </summary>
        public int GraceDays
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _graceDays; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _graceDays = value; }
        }
    }
}
