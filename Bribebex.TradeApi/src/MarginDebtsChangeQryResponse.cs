/*
 * Holds one row of a margin debt change query result: the account and order context (fund and
 * stock accounts, exchange, stock code, entrust date, time and number) and the debt change itself
 * (principal, interest, amounts, rates, dates and status). No property has a backing field. Each
 * getter and setter hands an expression naming the property to the inherited GetValue and
 * SetValue, so the base class holds all storage. The class computes and checks nothing, and each
 * value reads back exactly as it was set.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class MarginDebtsChangeQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// The identifier is a string, so text from the source is kept as given, leading zeros
        /// included.
        /// </summary>
        public string CompactId
        {
            // The getter and setter of each property pass an expression naming that same property;
            // when adding or copying a property, make both lambdas name the new member.
            get { return GetValue(() => CompactId); }
            set { SetValue(() => CompactId, value); }
        }

        /// <summary>
        /// 实际资金帐号
        /// </summary>
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        /// <summary>
        /// 客户姓名
        /// </summary>
        public string ClientName
        {
            get { return GetValue(() => ClientName); }
            set { SetValue(() => ClientName, value); }
        }

        public string StockAccount
        {
            get { return GetValue(() => StockAccount); }
            set { SetValue(() => StockAccount, value); }
        }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 申报日期
        /// </summary>
        public int EntrustDate
        {
            // Date and time are two separate ints and nothing here joins them, so code that needs
            // one moment must read both.
            get { return GetValue(() => EntrustDate); }
            set { SetValue(() => EntrustDate, value); }
        }

        /// <summary>
        /// 申报时间
        /// </summary>
        public int EntrustTime
        {
            get { return GetValue(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value); }
        }

        /// <summary>
        /// Unlike the int date and time, the entrust number is text, so this class never parses it
        /// or checks its range.
        /// </summary>
        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }

        #region 拓展交易中心字段

        public string DebtSerialNo
        {
            get { return GetValue(() => DebtSerialNo); }
            set { SetValue(() => DebtSerialNo, value); }
        }

        /// <summary>
        /// Money fields are doubles, so binary rounding applies: 0.1 plus 0.2 gives
        /// 0.30000000000000004, and sums of these values may need rounding before display or
        /// comparison.
        /// </summary>
        public double DebtInterest
        {
            get { return GetValue(() => DebtInterest); }
            set { SetValue(() => DebtInterest, value); }
        }

        /// <summary>
        /// The count is stored on each row object rather than on a collection, so every row carries
        /// its own copy.
        /// </summary>
        public int RecordCount
        {
            get { return GetValue(() => RecordCount); }
            set { SetValue(() => RecordCount, value); }
        }

        public double DebtPrincipal
        {
            get { return GetValue(() => DebtPrincipal); }
            set { SetValue(() => DebtPrincipal, value); }
        }

        /// <summary>
        /// Direction, reason, type name and status are free strings; no set of allowed values is
        /// enforced here.
        /// </summary>
        public string DebtDirection
        {
            get { return GetValue(() => DebtDirection); }
            set { SetValue(() => DebtDirection, value); }
        }

        public string ChangeReason
        {
            get { return GetValue(() => ChangeReason); }
            set { SetValue(() => ChangeReason, value); }
        }

        public string ChangeTypeName
        {
            get { return GetValue(() => ChangeTypeName); }
            set { SetValue(() => ChangeTypeName, value); }
        }

        public int ChangeDate
        {
            get { return GetValue(() => ChangeDate); }
            set { SetValue(() => ChangeDate, value); }
        }

        public double ChangeAmount
        {
            get { return GetValue(() => ChangeAmount); }
            set { SetValue(() => ChangeAmount, value); }
        }

        /// <summary>
        /// RepayableAmount, RepaidAmount and DebtBalance are independent; for example, DebtBalance
        /// is not recomputed when RepaidAmount changes.
        /// </summary>
        public double RepayableAmount
        {
            get { return GetValue(() => RepayableAmount); }
            set { SetValue(() => RepayableAmount, value); }
        }

        public double RepaidAmount
        {
            get { return GetValue(() => RepaidAmount); }
            set { SetValue(() => RepaidAmount, value); }
        }

        public string SettlementStatus
        {
            get { return GetValue(() => SettlementStatus); }
            set { SetValue(() => SettlementStatus, value); }
        }

        public string ContractNo
        {
            get { return GetValue(() => ContractNo); }
            set { SetValue(() => ContractNo, value); }
        }

        public double InterestRate
        {
            get { return GetValue(() => InterestRate); }
            set { SetValue(() => InterestRate, value); }
        }

        /// <summary>
        /// ChangeTime sits apart from ChangeDate, and the two must be read together for a full
        /// moment.
        /// </summary>
        public int ChangeTime
        {
            get { return GetValue(() => ChangeTime); }
            set { SetValue(() => ChangeTime, value); }
        }

        public double PenaltyAmount
        {
            get { return GetValue(() => PenaltyAmount); }
            set { SetValue(() => PenaltyAmount, value); }
        }

        public double AccruedInterest
        {
            get { return GetValue(() => AccruedInterest); }
            set { SetValue(() => AccruedInterest, value); }
        }

        public double DebtBalance
        {
            get { return GetValue(() => DebtBalance); }
            set { SetValue(() => DebtBalance, value); }
        }

        /// <summary>
        /// DebtCost is another plain stored double, not tied to DebtPrincipal or AccruedInterest by
        /// this class.
        /// </summary>
        public double DebtCost
        {
            get { return GetValue(() => DebtCost); }
            set { SetValue(() => DebtCost, value); }
        }

        #endregion
    }
}
