/*
 * Describes a margin-trading intention extension entrust: which account, contract and security to
 * extend, and on what amount, term and rate. It only stores values for the IUser-bound Request
 * base, with nothing validated or derived.
 */
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券意向展期委托请求
    /// </summary>
    public class IntentionExtendEntrustRequest: Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public IntentionExtendEntrustRequest(IUser user)
            : base(user)
        {
        }
        /// <summary>
        /// 股东账户
        /// </summary>
        public string StockAccount
        {
            get;
            set;
        }
        /// <summary>
        /// 合同展期编号
        /// </summary>
        public string ContractNoS
        {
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
        /// 申请业务类型
        /// </summary>
        public char BusinessType
        {
            // BusinessType is a char, so an unset value is '\0', not an empty string.
            get;
            set;
        }
        /// <summary>
        /// 约定归还日期
        /// </summary>
        public int RecoverDate
        {
            get;
            set;
        }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount
        {
            // EntrustAmount, EntrustTerm and EntrustRate are typed as int, int and double, while
            // ExtendAmount, ExtendTerm and ExtendRate are strings; the two sets are separate
            // fields, and setting one leaves the other at its default.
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
            get;
            set;
        }
        public string StockCode { get; set; }
        public int ExchangeType { get; set; }
        public string LogNo { get; set; }
        public string TradeType { get; set; }
        public string ExtendAmount { get; set; }
        public string ExtendTerm { get; set; }
        public string ExtendRate { get; set; }
    }
}
