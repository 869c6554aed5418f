/*
 * Bindable record for one contract row under the name MarginBelt: trade unit, contract number,
 * market, security, quantity, status, deposit ratio, amounts paid, interest, and two dates. Every
 * property reads and writes through the base class's GetValue and SetValue pair, keyed by a lambda
 * naming the property itself, so there are no backing fields. The class has no methods and no
 * validation of its own; whatever fills it must supply consistent values.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.Models
{
    /// <summary>
    /// All members are plain get/set pairs, so a new instance carries only what the base class
    /// returns before any value has been set.
    /// </summary>
    public class MarginBeltInfo : BindableBase
    {
        ///<summary>
        ///交易单元
        ///</summary>
        public string TradeUnit
        {
            // The string fields, like this one, accept null or empty text, and nothing here trims
            // or checks them.
            get { return GetValue(() => TradeUnit); }
            set { SetValue(() => TradeUnit, value); }
        }
        ///<summary>
        ///合同编号
        ///</summary>
        public string ContractNum
        {
            get { return GetValue(() => ContractNum); }
            set { SetValue(() => ContractNum, value); }
        }
        ///<summary>
        ///交易市场
        ///</summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        ///<summary>
        ///证券代码
        ///</summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        ///<summary>
        ///证券简称
        ///</summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }                
        ///<summary>
        ///交割数量
        ///</summary>
        public decimal BeltAmount
        {
            // Quantity is held as decimal rather than an integer, so fractional amounts are not
            // rejected, and negative values pass through unchecked.
            get { return GetValue(() => BeltAmount); }
            set { SetValue(() => BeltAmount, value); }
        }
        ///<summary>
        ///合约状态
        ///</summary>
        public char ContractStatus
        {
            // Status is a single char; no set of allowed codes is enforced here, so any character
            // is stored as given.
            get { return GetValue(() => ContractStatus); }
            set { SetValue(() => ContractStatus, value); }
        }
        /// <summary>
        /// 借券保证金比例
        /// </summary>
        public decimal DepositPercent
        {
            // The ratio is stored exactly as received; this class does not fix whether 0.5 or 50
            // means half.
            get { return GetValue(() => DepositPercent); }
            set { SetValue(() => DepositPercent, value); }
        }
        /// <summary>
        /// 已交履约金额，融资融券交易等可能发生出借的业务履约金额
        /// </summary>
        public decimal PayedMoney
        {
            // PayedMoney and PayedInterest are independent values; nothing here sums them or
            // compares them with InterestAmount.
            get { return GetValue(() => PayedMoney); }
            set { SetValue(() => PayedMoney, value); }
        }

        /// <summary>
        /// 已交履约利息，融资融券交易等可能发生出借的业务履约金额
        /// </summary>
        public decimal PayedInterest
        {
            get { return GetValue(() => PayedInterest); }
            set { SetValue(() => PayedInterest, value); }
        }

        ///<summary>
        ///出借利息
        ///</summary>
        public decimal InterestAmount
        {
            get { return GetValue(() => InterestAmount); }
            set { SetValue(() => InterestAmount, value); }
        }
        /// <summary>
        /// 归还日期
        /// </summary>
        public string PayDeadLine
        {
            // Dates are kept as raw strings with no parsing or format check, so sorting or
            // comparing them relies on whatever format the source used.
            get { return GetValue(() => PayDeadLine); }
            set { SetValue(() => PayDeadLine, value); }
        }
        /// <summary>
        /// 有效期截至日
        /// </summary>
        public string ExpireDate
        {
            // Like PayDeadLine, the expiry date is not checked to fall after any other date.
            get { return GetValue(() => ExpireDate); }
            set { SetValue(() => ExpireDate, value); }
        }
    }
}
