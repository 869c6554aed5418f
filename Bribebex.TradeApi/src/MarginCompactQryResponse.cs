/*
 * Holds one record as a flat set of properties. There is no constructor and no logic except one
 * computed flag, so whoever fills the object decides every value. Most properties keep their
 * values in the BindableBase store through GetValue/SetValue, and each accessor passes a lambda
 * that names its own property. The AccountCode block at the end and the three _Flag members are
 * plain auto-properties instead. IsChecked, IsSelected and CanSelected are freely settable, while
 * CanChecked is recomputed from CompactPostponeStatus on every read and clears IsChecked when that
 * status rules checking out.
 */
using System;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Derives from BindableBase and implements IResponse without overriding anything or declaring
    /// a constructor. Stored properties start at whatever the base store returns before their first
    /// SetValue, and auto-properties start at language defaults.
    /// </summary>
    public class MarginCompactQryResponse : BindableBase, IResponse
    {
        /// <summary>
        ///IsChecked: 检查
        /// </summary>
        public bool IsChecked
        {
            // The lambda refers to IsChecked itself, so the base class can only treat it as a
            // reference to the member, never run it; running it here would call this same getter
            // again. Every stored property below repeats this pattern, and a new one should point
            // its lambda at its own name.
            get { return GetValue<bool>(() => IsChecked); }
            // IsChecked accepts true whatever CompactPostponeStatus holds. Only the CanChecked
            // getter forces it back to false, so a true value paired with a non-'0' status stays
            // until CanChecked is read.
            set { SetValue(() => IsChecked, value); }
        }
        /// <summary>
        ///IsSelected: 选择
        /// </summary>
        public bool IsSelected
        {
            // IsSelected is not tied to CanSelected in this class. Setting it to true while
            // CanSelected is false is neither refused nor reset here.
            get { return GetValue<bool>(() => IsSelected); }
            set { SetValue(() => IsSelected, value); }
        }
        /// <summary>
        ///CanSelected: Can选择
        /// </summary>
        public bool CanSelected
        {
            // CanSelected is a stored, writable value, unlike CanChecked, which has no setter and
            // is derived on each read. The code that fills this object has to assign CanSelected
            // explicitly, or it keeps its initial value.
            get { return GetValue<bool>(() => CanSelected); }
            set { SetValue(() => CanSelected, value); }
        }
        /// <summary>
        ///CanChecked: Can检查
        /// </summary>
        public bool CanChecked
        {
            // The getter has no backing store of its own. Its result comes fresh from
            // CompactPostponeStatus on every read, and the read itself can also change IsChecked.
            get
            {
                // Compares against the digit character '0', not '\0', the language default for
                // Char. For example, a status of '0' yields true, while '1', 'A' or '\0' all yield
                // false.
                var canChecked = CompactPostponeStatus == '0';
                // Acts only when checking is not allowed and the item is checked. A status of '2'
                // with IsChecked true clears IsChecked. A status of '2' with IsChecked false, or a
                // status of '0' with either value, leaves IsChecked as it is.
                if (!canChecked && IsChecked)
                {
                    // Assigns through the IsChecked setter, not a field, so the write takes the
                    // same SetValue path as an outside assignment. As a result, reading CanChecked
                    // alone can change IsChecked.
                    IsChecked = false;
                }
                // Returns the status test rather than IsChecked. The result therefore reflects
                // CompactPostponeStatus even right after IsChecked has been cleared above.
                return canChecked;
            }
        }
        /// <summary>
        /// 合约开仓日期
        /// </summary>
        public Int32 OpenDate
        {
            // Members documented as dates, like this one, are plain Int32 values. This class
            // checks no format or range, so zero or any other integer is kept as given.
            get { return GetValue<Int32>(() => OpenDate); }
            set { SetValue(() => OpenDate, value); }
        }
        /// <summary>
        /// 合约编号
        /// </summary>
        public String CompactId
        {
            // No trimming, null check or length rule is applied to String properties in this
            // class. Null or empty values reach readers of the property unchanged.
            get { return GetValue<String>(() => CompactId); }
            set { SetValue(() => CompactId, value); }
        }
        /// <summary>
        /// 资金账户
        /// </summary>
        public String FundAccount
        {
            get { return GetValue<String>(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }
        /// <summary>
        /// 币种
        /// </summary>
        public String MoneyType
        {
            get { return GetValue<String>(() => MoneyType); }
            set { SetValue(() => MoneyType, value); }
        }
        /// <summary>
        /// 市场代码
        /// </summary>
        public String ExchangeType
        {
            get { return GetValue<String>(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        /// <summary>
        /// 股东账户
        /// </summary>
        public String StockAccount
        {
            get { return GetValue<String>(() => StockAccount); }
            set { SetValue(() => StockAccount, value); }
        }
        /// <summary>
        /// 证券代码
        /// </summary>
        public String StockCode
        {
            get { return GetValue<String>(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        /// <summary>
        /// 可划转融资融券授信额度
        /// </summary>
        public Double CrdtRatio
        {
            // Money, ratio and rate members are Double, so any arithmetic done on them elsewhere
            // carries binary floating-point rounding. This class does no rounding or scaling of
            // its own.
            get { return GetValue<Double>(() => CrdtRatio); }
            set { SetValue(() => CrdtRatio, value); }
        }
        /// <summary>
        /// 委托序号
        /// </summary>
        public String EntrustNo
        {
            get { return GetValue<String>(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }
        /// <summary>
        /// 委托价格
        /// </summary>
        public Double EntrustPrice
        {
            // EntrustPrice is not combined with EntrustAmount here. EntrustBalance is a separate
            // stored value, so a price of 10.5 and an amount of 100 do not produce 1050 unless
            // that figure is assigned.
            get { return GetValue<Double>(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }
        /// <summary>
        /// 委托数量
        /// </summary>
        public Int32 EntrustAmount
        {
            // Amount members such as EntrustAmount are Int32, so they hold whole numbers only, up
            // to Int32.MaxValue. Any conversion from a fractional or wider source happens before
            // assignment, outside this class.
            get { return GetValue<Int32>(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }
        /// <summary>
        /// 委托金额
        /// </summary>
        public Double EntrustBalance
        {
            get { return GetValue<Double>(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value); }
        }
        /// <summary>
        /// 成交数量
        /// </summary>
        public Int32 BusinessAmount
        {
            // BusinessAmount, BusinessBalance and BusinessFare are independent stored values. None
            // is derived from the others or from the entrust values above.
            get { return GetValue<Int32>(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }
        /// <summary>
        /// 成交金额
        /// </summary>
        public Double BusinessBalance
        {
            get { return GetValue<Double>(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }
        /// <summary>
        /// 成交费用
        /// </summary>
        public Double BusinessFare
        {
            get { return GetValue<Double>(() => BusinessFare); }
            set { SetValue(() => BusinessFare, value); }
        }
        /// <summary>
        /// 合约类型
        /// </summary>
        public Char CompactType
        {
            // Char codes such as CompactType are stored as single characters and not validated. Of
            // all the Char members, this class compares only CompactPostponeStatus, inside
            // CanChecked.
            get { return GetValue<Char>(() => CompactType); }
            set { SetValue(() => CompactType, value); }
        }
        /// <summary>
        /// 合约状态
        /// </summary>
        public Char CompactStatus
        {
            // CompactStatus has no effect on CanChecked or on any other member here. Only
            // CompactPostponeStatus influences the checkable state.
            get { return GetValue<Char>(() => CompactStatus); }
            set { SetValue(() => CompactStatus, value); }
        }
        /// <summary>
        /// 初始合约数量
        /// </summary>
        public Int32 BeginCompactAmount
        {
            // BeginCompactAmount and RealCompactAmount are stored separately. Nothing in this
            // class updates either one when RepaidAmount or other repayment members change.
            get { return GetValue<Int32>(() => BeginCompactAmount); }
            set { SetValue(() => BeginCompactAmount, value); }
        }
        /// <summary>
        /// 期初合约金额
        /// </summary>
        public Double BeginCompactBalance
        {
            get { return GetValue<Double>(() => BeginCompactBalance); }
            set { SetValue(() => BeginCompactBalance, value); }
        }
        /// <summary>
        /// 期初合约费用
        /// </summary>
        public Double BeginCompactFare
        {
            get { return GetValue<Double>(() => BeginCompactFare); }
            set { SetValue(() => BeginCompactFare, value); }
        }
        /// <summary>
        /// 余合约金额
        /// </summary>
        public Double RealCompactBalance
        {
            // RealCompactBalance and the RealCompactBalance_Flag member after it are independent.
            // The _Flag member is an auto-property outside the base store, and nothing copies
            // between the two, so each needs its own assignment.
            get { return GetValue<Double>(() => RealCompactBalance); }
            set { SetValue(() => RealCompactBalance, value); }
        }
        /// <summary>
        /// 余合约金额_Flag
        /// </summary>
        public Double RealCompactBalance_Flag { get; set; }
        /// <summary>
        /// 余合约数量
        /// </summary>
        public Int32 RealCompactAmount
        {
            // Follows the same pairing as the balance above. RealCompactAmount goes through
            // GetValue/SetValue, while RealCompactAmount_Flag is a separate auto-property that
            // does not follow it.
            get { return GetValue<Int32>(() => RealCompactAmount); }
            set { SetValue(() => RealCompactAmount, value); }
        }
        /// <summary>
        /// 余合约数量_Flag
        /// </summary>
        public Int32 RealCompactAmount_Flag { get; set; }
        /// <summary>
        /// 余合约费用
        /// </summary>
        public Double RealCompactFare
        {
            // RealCompactFare and RealCompactInterest are plain stored Doubles. No remaining
            // figure in this class is computed from the begin and repaid values.
            get { return GetValue<Double>(() => RealCompactFare); }
            set { SetValue(() => RealCompactFare, value); }
        }
        /// <summary>
        /// 余合约应计息金
        /// </summary>
        public Double RealCompactInterest
        {
            get { return GetValue<Double>(() => RealCompactInterest); }
            set { SetValue(() => RealCompactInterest, value); }
        }
        /// <summary>
        /// 已还利息金
        /// </summary>
        public Double RepaidInterest
        {
            get { return GetValue<Double>(() => RepaidInterest); }
            set { SetValue(() => RepaidInterest, value); }
        }
        /// <summary>
        /// 已还数量
        /// </summary>
        public Int32 RepaidAmount
        {
            get { return GetValue<Int32>(() => RepaidAmount); }
            set { SetValue(() => RepaidAmount, value); }
        }
        /// <summary>
        /// 已还金额
        /// </summary>
        public Double RepaidBalance
        {
            get { return GetValue<Double>(() => RepaidBalance); }
            set { SetValue(() => RepaidBalance, value); }
        }
        /// <summary>
        /// 合约息费
        /// </summary>
        public Double CompactInterest
        {
            get { return GetValue<Double>(() => CompactInterest); }
            set { SetValue(() => CompactInterest, value); }
        }
        /// <summary>
        /// 已用保证金
        /// </summary>
        public Double UsedBailBalance
        {
            // UsedBailBalance is not derived from BailRatio or any balance here. Each is stored
            // only as assigned.
            get { return GetValue<Double>(() => UsedBailBalance); }
            set { SetValue(() => UsedBailBalance, value); }
        }
        /// <summary>
        /// 年利率
        /// </summary>
        public Double YearRate
        {
            // YearRate and Rate further down share the same summary but are separate stored
            // values. Setting one leaves the other unchanged.
            get { return GetValue<Double>(() => YearRate); }
            set { SetValue(() => YearRate, value); }
        }
        /// <summary>
        /// 合约到期日
        /// </summary>
        public Int32 RetEndDate
        {
            // RetEndDate, PostponeEndDate and PcEndDate are three distinct Int32 values. None is
            // computed from another, and no ordering between them is enforced.
            get { return GetValue<Int32>(() => RetEndDate); }
            set { SetValue(() => RetEndDate, value); }
        }
        /// <summary>
        /// 清算日期
        /// </summary>
        public Int32 DateClear
        {
            get { return GetValue<Int32>(() => DateClear); }
            set { SetValue(() => DateClear, value); }
        }
        /// <summary>
        /// 头寸编号
        /// </summary>
        public String CashgroupNo
        {
            // CashgroupNo is a String and CashgroupProp further down is a Char. The two are not
            // linked in this class.
            get { return GetValue<String>(() => CashgroupNo); }
            set { SetValue(() => CashgroupNo, value); }
        }
        /// <summary>
        /// 合约来源
        /// </summary>
        public Char CompactSource
        {
            // CompactSource and CompactSourceFlag are separate Char values with no coupling here.
            get { return GetValue<Char>(() => CompactSource); }
            set { SetValue(() => CompactSource, value); }
        }
        /// <summary>
        /// 合约来源标志
        /// </summary>
        public Char CompactSourceFlag
        {
            get { return GetValue<Char>(() => CompactSourceFlag); }
            set { SetValue(() => CompactSourceFlag, value); }
        }
        /// <summary>
        /// 融资余额转为融券金额
        /// </summary>
        public Double FinIncome
        {
            get { return GetValue<Double>(() => FinIncome); }
            set { SetValue(() => FinIncome, value); }
        }
        /// <summary>
        /// 融券余额转为融资金额
        /// </summary>
        public Double SloIncome
        {
            get { return GetValue<Double>(() => SloIncome); }
            set { SetValue(() => SloIncome, value); }
        }
        /// <summary>
        /// 展期截止日期
        /// </summary>
        public Int32 PostponeEndDate
        {
            // PostponeEndDate is stored independently of CompactPostponeStatus and so does not
            // affect CanChecked.
            get { return GetValue<Int32>(() => PostponeEndDate); }
            set { SetValue(() => PostponeEndDate, value); }
        }
        /// <summary>
        /// 融资余额/融券余额
        /// </summary>
        public String PositionStr
        {
            // PositionStr is a free-form String that this class never parses. Whatever its content
            // encodes is left to whoever reads it.
            get { return GetValue<String>(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }
        /// <summary>
        /// 成交价格
        /// </summary>
        public Double BusinessPrice
        {
            get { return GetValue<Double>(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }
        /// <summary>
        /// 证券名称
        /// </summary>
        public String StockName
        {
            get { return GetValue<String>(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        /// <summary>
        /// 欠费金额
        /// </summary>
        public Double TotalDebit
        {
            get { return GetValue<Double>(() => TotalDebit); }
            set { SetValue(() => TotalDebit, value); }
        }
        /// <summary>
        /// 合约展期次数
        /// </summary>
        public Int32 CompactPostponeTimes
        {
            // CompactPostponeTimes is stored separately from CompactPostponeStatus and from
            // DeferTimes further down. A count here has no influence on CanChecked.
            get { return GetValue<Int32>(() => CompactPostponeTimes); }
            set { SetValue(() => CompactPostponeTimes, value); }
        }
        /// <summary>
        /// 合约展期状态
        /// </summary>
        public Char CompactPostponeStatus
        {
            // Assigning a new status does not clear IsChecked by itself. For example, changing the
            // status from '0' to '1' while IsChecked is true leaves IsChecked true until
            // CanChecked is next read.
            get { return GetValue<Char>(() => CompactPostponeStatus); }
            set { SetValue(() => CompactPostponeStatus, value); }
        }
        /// <summary>
        /// 逾期罚息
        /// </summary>
        public Double FineIntegral
        {
            // FineIntegral, FineRate and the later FineInterestProduct are separate stored
            // Doubles. No penalty amount is calculated from a rate in this class.
            get { return GetValue<Double>(() => FineIntegral); }
            set { SetValue(() => FineIntegral, value); }
        }
        /// <summary>
        /// 逾期罚息利率
        /// </summary>
        public Double FineRate
        {
            get { return GetValue<Double>(() => FineRate); }
            set { SetValue(() => FineRate, value); }
        }
        /// <summary>
        /// 合约预计息费
        /// </summary>
        public Double RealCompactPreInterest
        {
            get { return GetValue<Double>(() => RealCompactPreInterest); }
            set { SetValue(() => RealCompactPreInterest, value); }
        }
        /// <summary>
        /// 当前余额
        /// </summary>
        public Double TotalBalance
        {
            // TotalBalance, CurBalance and TotalQty are each stored as assigned. CurBalance is not
            // recalculated from TotalQty and LastPrice.
            get { return GetValue<Double>(() => TotalBalance); }
            set { SetValue(() => TotalBalance, value); }
        }
        /// <summary>
        /// 当前市价
        /// </summary>
        public Double CurBalance
        {
            get { return GetValue<Double>(() => CurBalance); }
            set { SetValue(() => CurBalance, value); }
        }
        /// <summary>
        /// 当前数量
        /// </summary>
        public Int32 TotalQty
        {
            get { return GetValue<Int32>(() => TotalQty); }
            set { SetValue(() => TotalQty, value); }
        }
        /// <summary>
        /// 欠款数量
        /// </summary>
        public Int32 DebitAmount
        {
            get { return GetValue<Int32>(() => DebitAmount); }
            set { SetValue(() => DebitAmount, value); }
        }
        /// <summary>
        /// 当前合约积欠利息
        /// </summary>
        public Double CurInterestFee
        {
            // CurInterestFee has an unlinked CurInterestFee_Flag auto-property after it. That
            // makes three _Flag members in all, each plain Double or Int32 storage outside the
            // base store.
            get { return GetValue<Double>(() => CurInterestFee); }
            set { SetValue(() => CurInterestFee, value); }
        }
        /// <summary>
        /// 当前合约积欠利息_Flag
        /// </summary>
        public Double CurInterestFee_Flag { get; set; }
        /// <summary>
        /// 当日还款余额
        /// </summary>
        public Double TodayRepaidBalance
        {
            // The TodayRepaid members are not added into RepaidAmount, RepaidBalance or
            // RepaidInterest here. Each figure is held only as supplied.
            get { return GetValue<Double>(() => TodayRepaidBalance); }
            set { SetValue(() => TodayRepaidBalance, value); }
        }
        /// <summary>
        /// 当日还款数量
        /// </summary>
        public Int32 TodayRepaidAmount
        {
            get { return GetValue<Int32>(() => TodayRepaidAmount); }
            set { SetValue(() => TodayRepaidAmount, value); }
        }
        /// <summary>
        /// 当日还款利息
        /// </summary>
        public Double TodayRepaidInterest
        {
            get { return GetValue<Double>(() => TodayRepaidInterest); }
            set { SetValue(() => TodayRepaidInterest, value); }
        }
        /// <summary>
        /// 已还未清算品种数量
        /// </summary>
        public Double RLT_REPAID_QTY
        {
            // RLT_REPAID_QTY is Double, while most amount members are Int32. A fractional value
            // assigned to it is kept rather than truncated.
            get { return GetValue<Double>(() => RLT_REPAID_QTY); }
            set { SetValue(() => RLT_REPAID_QTY, value); }
        }
        /// <summary>
        /// 已还未清算品种利息金额
        /// </summary>
        public Double RLT_REPAID_AMT
        {
            // RLT_REPAID_AMT is an ordinary stored Double with no relation enforced to
            // RLT_REPAID_QTY.
            get { return GetValue<Double>(() => RLT_REPAID_AMT); }
            set { SetValue(() => RLT_REPAID_AMT, value); }
        }
        /// <summary>
        /// 利息
        /// </summary>
        public Double TotalInterest
        {
            get { return GetValue<Double>(() => TotalInterest); }
            set { SetValue(() => TotalInterest, value); }
        }
        /// <summary>
        /// 预计在途合同费
        /// </summary>
        public Double ContractFee
        {
            // ContractFee, TotalUnrepaidBalance and TotalUnreturnInterest are independent stored
            // Doubles. No total in this class is built from them.
            get { return GetValue<Double>(() => ContractFee); }
            set { SetValue(() => ContractFee, value); }
        }
        /// <summary>
        /// 待归还数量
        /// </summary>
        public Int32 UnReturnAmount
        {
            get { return GetValue<Int32>(() => UnReturnAmount); }
            set { SetValue(() => UnReturnAmount, value); }
        }
        /// <summary>
        /// 在途余额
        /// </summary>
        public Double TotalUnrepaidBalance
        {
            get { return GetValue<Double>(() => TotalUnrepaidBalance); }
            set { SetValue(() => TotalUnrepaidBalance, value); }
        }
        /// <summary>
        /// 在途利息
        /// </summary>
        public Double TotalUnreturnInterest
        {
            get { return GetValue<Double>(() => TotalUnreturnInterest); }
            set { SetValue(() => TotalUnreturnInterest, value); }
        }
        /// <summary>
        /// 合同编号
        /// </summary>
        public String ContractId
        {
            // ContractId is a String separate from CompactId. Nothing here checks that either is
            // present or that they relate to each other.
            get { return GetValue<String>(() => ContractId); }
            set { SetValue(() => ContractId, value); }
        }
        /// <summary>
        /// 合同到期日期
        /// </summary>
        public Int32 ExpireDate
        {
            get { return GetValue<Int32>(() => ExpireDate); }
            set { SetValue(() => ExpireDate, value); }
        }
        /// <summary>
        /// 合约赔偿期限
        /// </summary>
        public Int32 CompactLimit
        {
            get { return GetValue<Int32>(() => CompactLimit); }
            set { SetValue(() => CompactLimit, value); }
        }
        /// <summary>
        /// 应计息日期
        /// </summary>
        public Int32 InterestDate
        {
            // InterestDate, like the other Int32 dates, is not compared with OpenDate or
            // RetEndDate, so any order of dates is accepted.
            get { return GetValue<Int32>(() => InterestDate); }
            set { SetValue(() => InterestDate, value); }
        }
        /// <summary>
        /// 已还款余额
        /// </summary>
        public Double HisRepaidBalance
        {
            get { return GetValue<Double>(() => HisRepaidBalance); }
            set { SetValue(() => HisRepaidBalance, value); }
        }
        /// <summary>
        /// 已产生费用
        /// </summary>
        public Double HisRepaidFare
        {
            get { return GetValue<Double>(() => HisRepaidFare); }
            set { SetValue(() => HisRepaidFare, value); }
        }
        /// <summary>
        /// 已还款数量
        /// </summary>
        public Int32 HisRepaidAmount
        {
            get { return GetValue<Int32>(() => HisRepaidAmount); }
            set { SetValue(() => HisRepaidAmount, value); }
        }
        /// <summary>
        /// 已还利息金额
        /// </summary>
        public Double HisRepaidInterest
        {
            get { return GetValue<Double>(() => HisRepaidInterest); }
            set { SetValue(() => HisRepaidInterest, value); }
        }
        /// <summary>
        /// 已还利息金额
        /// </summary>
        public Double HisFineInterest
        {
            // HisFineInterest and HisRepaidInterest are stored independently. Setting one leaves
            // the other unchanged.
            get { return GetValue<Double>(() => HisFineInterest); }
            set { SetValue(() => HisFineInterest, value); }
        }
        /// <summary>
        /// 初始合约利息金额
        /// </summary>
        public Double BeginCompactInterest
        {
            get { return GetValue<Double>(() => BeginCompactInterest); }
            set { SetValue(() => BeginCompactInterest, value); }
        }
        /// <summary>
        /// 期初合约罚息金额
        /// </summary>
        public Double BeginCompactFineInterest
        {
            get { return GetValue<Double>(() => BeginCompactFineInterest); }
            set { SetValue(() => BeginCompactFineInterest, value); }
        }
        /// <summary>
        /// 余合约罚息金额
        /// </summary>
        public Double RealCompactFineInterest
        {
            get { return GetValue<Double>(() => RealCompactFineInterest); }
            set { SetValue(() => RealCompactFineInterest, value); }
        }
        /// <summary>
        /// 已还费用
        /// </summary>
        public Double RepaidFare
        {
            get { return GetValue<Double>(() => RepaidFare); }
            set { SetValue(() => RepaidFare, value); }
        }
        /// <summary>
        /// 已还罚息金额
        /// </summary>
        public Double RepaidFineInterest
        {
            get { return GetValue<Double>(() => RepaidFineInterest); }
            set { SetValue(() => RepaidFineInterest, value); }
        }
        /// <summary>
        /// 年利率
        /// </summary>
        public Double Rate
        {
            // Rate is stored separately from YearRate. Both are Double, and neither is derived
            // from the other.
            get { return GetValue<Double>(() => Rate); }
            set { SetValue(() => Rate, value); }
        }
        /// <summary>
        /// 日利率
        /// </summary>
        public Double RateBase
        {
            // RateBase is not computed from Rate here. A Rate of 0.08, for example, produces no
            // RateBase value by itself, so both must be assigned.
            get { return GetValue<Double>(() => RateBase); }
            set { SetValue(() => RateBase, value); }
        }
        /// <summary>
        /// 阶段利息
        /// </summary>
        public Double StepInterest
        {
            get { return GetValue<Double>(() => StepInterest); }
            set { SetValue(() => StepInterest, value); }
        }
        /// <summary>
        /// 预计利息
        /// </summary>
        public Double PreInterest
        {
            get { return GetValue<Double>(() => PreInterest); }
            set { SetValue(() => PreInterest, value); }
        }
        /// <summary>
        /// 逾期罚息积数
        /// </summary>
        public Double FineInterestProduct
        {
            get { return GetValue<Double>(() => FineInterestProduct); }
            set { SetValue(() => FineInterestProduct, value); }
        }
        /// <summary>
        /// 预计逾期罚息
        /// </summary>
        public Double PreFineInterest
        {
            get { return GetValue<Double>(() => PreFineInterest); }
            set { SetValue(() => PreFineInterest, value); }
        }
        /// <summary>
        /// 阶段逾期罚息
        /// </summary>
        public Double StepFineInterest
        {
            get { return GetValue<Double>(() => StepFineInterest); }
            set { SetValue(() => StepFineInterest, value); }
        }
        /// <summary>
        /// 保证金比例
        /// </summary>
        public Double BailRatio
        {
            get { return GetValue<Double>(() => BailRatio); }
            set { SetValue(() => BailRatio, value); }
        }
        /// <summary>
        /// 担保品兑付数量
        /// </summary>
        public Int32 RecoupAmount
        {
            get { return GetValue<Int32>(() => RecoupAmount); }
            set { SetValue(() => RecoupAmount, value); }
        }
        /// <summary>
        /// 担保品兑付金额
        /// </summary>
        public Double RecoupBalance
        {
            // RecoupAmount is Int32 and RecoupBalance is Double. Neither is derived from the other
            // or from LastPrice.
            get { return GetValue<Double>(() => RecoupBalance); }
            set { SetValue(() => RecoupBalance, value); }
        }
        /// <summary>
        /// 展期后截止日期
        /// </summary>
        public Int32 PcEndDate
        {
            get { return GetValue<Int32>(() => PcEndDate); }
            set { SetValue(() => PcEndDate, value); }
        }
        /// <summary>
        /// 展期前冻结金额
        /// </summary>
        public Double PreFrozenBalance
        {
            get { return GetValue<Double>(() => PreFrozenBalance); }
            set { SetValue(() => PreFrozenBalance, value); }
        }
        /// <summary>
        /// 清算金额展开
        /// </summary>
        public Double ClearBalance
        {
            get { return GetValue<Double>(() => ClearBalance); }
            set { SetValue(() => ClearBalance, value); }
        }
        /// <summary>
        /// 费用
        /// </summary>
        public Double Fee
        {
            // Fee, OverDueFee and the Puni* values below are separate stored Doubles. No repay
            // figure is subtracted from its matching charge in this class.
            get { return GetValue<Double>(() => Fee); }
            set { SetValue(() => Fee, value); }
        }
        /// <summary>
        /// 逾期罚息
        /// </summary>
        public Double OverDueFee
        {
            get { return GetValue<Double>(() => OverDueFee); }
            set { SetValue(() => OverDueFee, value); }
        }
        /// <summary>
        /// 罚息
        /// </summary>
        public Double PuniFee
        {
            get { return GetValue<Double>(() => PuniFee); }
            set { SetValue(() => PuniFee, value); }
        }
        /// <summary>
        /// 偿还罚息
        /// </summary>
        public Double PuniFeeRepay
        {
            get { return GetValue<Double>(() => PuniFeeRepay); }
            set { SetValue(() => PuniFeeRepay, value); }
        }
        /// <summary>
        /// 权益
        /// </summary>
        public Double Rights
        {
            get { return GetValue<Double>(() => Rights); }
            set { SetValue(() => Rights, value); }
        }
        /// <summary>
        /// 始能逾期权益
        /// </summary>
        public Double OverDueRights
        {
            get { return GetValue<Double>(() => OverDueRights); }
            set { SetValue(() => OverDueRights, value); }
        }
        /// <summary>
        /// 偿还权益罚息
        /// </summary>
        public Double RightsRepay
        {
            get { return GetValue<Double>(() => RightsRepay); }
            set { SetValue(() => RightsRepay, value); }
        }
        /// <summary>
        /// 最新价
        /// </summary>
        public Double LastPrice
        {
            // LastPrice is not used to compute CurBalance, ProfitCost or any other member. Each is
            // stored only as assigned.
            get { return GetValue<Double>(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }
        /// <summary>
        /// 盈亏成本
        /// </summary>
        public Double ProfitCost
        {
            get { return GetValue<Double>(() => ProfitCost); }
            set { SetValue(() => ProfitCost, value); }
        }
        /// <summary>
        /// 最后交易日期
        /// </summary>
        public Int32 LastDate
        {
            get { return GetValue<Int32>(() => LastDate); }
            set { SetValue(() => LastDate, value); }
        }
        /// <summary>
        /// 平仓日期
        /// </summary>
        public Int32 ClosedDate
        {
            // ClosedDate is not checked against OpenDate or LastDate, so a zero or earlier value
            // is kept as given.
            get { return GetValue<Int32>(() => ClosedDate); }
            set { SetValue(() => ClosedDate, value); }
        }
        /// <summary>
        /// 罚款欠款
        /// </summary>
        public Double PuniDebts
        {
            get { return GetValue<Double>(() => PuniDebts); }
            set { SetValue(() => PuniDebts, value); }
        }
        /// <summary>
        /// 偿还罚款欠款
        /// </summary>
        public Double PuniDebtsRepay
        {
            get { return GetValue<Double>(() => PuniDebtsRepay); }
            set { SetValue(() => PuniDebtsRepay, value); }
        }
        /// <summary>
        /// 罚款转冻结
        /// </summary>
        public Double PuniDebtSunFrz
        {
            // The *Frz members are plain stored Doubles. Nothing moves amounts between them and
            // their matching charge or repay values here.
            get { return GetValue<Double>(() => PuniDebtSunFrz); }
            set { SetValue(() => PuniDebtSunFrz, value); }
        }
        /// <summary>
        /// 罚息转解冻
        /// </summary>
        public Double PuniFeeUnFrz
        {
            get { return GetValue<Double>(() => PuniFeeUnFrz); }
            set { SetValue(() => PuniFeeUnFrz, value); }
        }
        /// <summary>
        /// 罚息权益处罚
        /// </summary>
        public Double PuniRights
        {
            get { return GetValue<Double>(() => PuniRights); }
            set { SetValue(() => PuniRights, value); }
        }
        /// <summary>
        /// 偿还罚息
        /// </summary>
        public Double PuniRightsRepay
        {
            get { return GetValue<Double>(() => PuniRightsRepay); }
            set { SetValue(() => PuniRightsRepay, value); }
        }
        /// <summary>
        /// 罚息权益转冻结
        /// </summary>
        public Double PuniRightSunFrz
        {
            get { return GetValue<Double>(() => PuniRightSunFrz); }
            set { SetValue(() => PuniRightSunFrz, value); }
        }
        /// <summary>
        /// 费用转解冻
        /// </summary>
        public Double FeeunFrz
        {
            get { return GetValue<Double>(() => FeeunFrz); }
            set { SetValue(() => FeeunFrz, value); }
        }
        /// <summary>
        /// 预计逾期罚息
        /// </summary>
        public Double OverDueFeeUnFrz
        {
            get { return GetValue<Double>(() => OverDueFeeUnFrz); }
            set { SetValue(() => OverDueFeeUnFrz, value); }
        }
        /// <summary>
        /// 权益数量
        /// </summary>
        public Int32 RightsQty
        {
            // RightsQty and OverDueRightsQty are Int32 counts, while Rights and OverDueRights
            // above are Double. The two groups are not linked.
            get { return GetValue<Int32>(() => RightsQty); }
            set { SetValue(() => RightsQty, value); }
        }
        /// <summary>
        /// 始能权益逾期权益
        /// </summary>
        public Int32 OverDueRightsQty
        {
            get { return GetValue<Int32>(() => OverDueRightsQty); }
            set { SetValue(() => OverDueRightsQty, value); }
        }
        /// <summary>
        /// 展期次数
        /// </summary>
        public Int32 DeferTimes
        {
            // DeferTimes and DeferFee are stored independently of CompactPostponeTimes and
            // CompactPostponeStatus, so they play no part in CanChecked.
            get { return GetValue<Int32>(() => DeferTimes); }
            set { SetValue(() => DeferTimes, value); }
        }
        /// <summary>
        /// 展期费用
        /// </summary>
        public Double DeferFee
        {
            get { return GetValue<Double>(() => DeferFee); }
            set { SetValue(() => DeferFee, value); }
        }
        /// <summary>
        /// 适当性匹配意见
        /// </summary>
        public String Remark
        {
            // Remark is a plain stored String with no length or content rule in this class.
            get { return GetValue<String>(() => Remark); }
            set { SetValue(() => Remark, value); }
        }
        /// <summary>
        /// 开户日期
        /// </summary>
        public Int32 InitDate
        {
            get { return GetValue<Int32>(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }
        /// <summary>
        /// 已取回担保品数量
        /// </summary>
        public Int32 WithdrawAmount
        {
            get { return GetValue<Int32>(() => WithdrawAmount); }
            set { SetValue(() => WithdrawAmount, value); }
        }
        /// <summary>
        /// 合约积分
        /// </summary>
        public Double CompactIntegral
        {
            get { return GetValue<Double>(() => CompactIntegral); }
            set { SetValue(() => CompactIntegral, value); }
        }
        /// <summary>
        /// 委托日期
        /// </summary>
        public Int32 EntrustDate
        {
            // EntrustDate is an ordinary Int32, stored separately from OpenDate and InitDate.
            get { return GetValue<Int32>(() => EntrustDate); }
            set { SetValue(() => EntrustDate, value); }
        }
        /// <summary>
        /// 合约个性化编码
        /// </summary>
        public String SerialNo
        {
            get { return GetValue<String>(() => SerialNo); }
            set { SetValue(() => SerialNo, value); }
        }
        /// <summary>
        /// 头寸性质
        /// </summary>
        public Char CashgroupProp
        {
            // CashgroupProp is an unvalidated Char, so any character, including '\0', is accepted.
            get { return GetValue<Char>(() => CashgroupProp); }
            set { SetValue(() => CashgroupProp, value); }
        }
        /// <summary>
        /// 合约息费
        /// </summary>
        public Double CompactIncome
        {
            // CompactIncome and CompactInterest share a summary but are two separate stored
            // values. Assigning one does not update the other.
            get { return GetValue<Double>(() => CompactIncome); }
            set { SetValue(() => CompactIncome, value); }
        }
        /// <summary>
        /// 是否存在展期过
        /// </summary>
        public Int32 IsExtended
        {
            // IsExtended is Int32 rather than bool, so any integer can be stored. This class gives
            // no meaning to particular values and does not derive it from DeferTimes or
            // CompactPostponeTimes.
            get { return GetValue<Int32>(() => IsExtended); }
            set { SetValue(() => IsExtended, value); }
        }
        /// <summary>
        /// 剩余权益数量查询
        /// </summary>
        public Int32 DueRightQty
        {
            // DueRightQty is stored as assigned and not computed from RightsQty or
            // OverDueRightsQty.
            get { return GetValue<Int32>(() => DueRightQty); }
            set { SetValue(() => DueRightQty, value); }
        }
        /// <summary>
        /// 账户代码
        /// </summary>
        public String AccountCode { get; set; }
        /// <summary>
        /// From AccountCode onward every member is an auto-property with a compiler-generated
        /// backing field. Assignments here never go through SetValue, so anything the base class
        /// does on SetValue does not apply to them. Defaults are 0 for numbers, '\0' for Char and
        /// null for String.
        /// </summary>
        public int BusinessFlag { get; set; }
        public string BusinessName { get; set; }
        public string ClientId { get; set; }
        /// <summary>
        /// CompactAmount is double, unlike the Int32 BeginCompactAmount and RealCompactAmount
        /// stored above. Comparing across the two groups needs a conversion.
        /// </summary>
        public double CompactAmount { get; set; }
        public double CompactBusiness { get; set; }
        public double CompactBusinessAmount { get; set; }
        public double CompactBusinessBalance { get; set; }
        public double CompactBusinessFare { get; set; }
        public double CompactCharge { get; set; }
        public double CompactCompensate { get; set; }
        public double CompactDayPremium { get; set; }
        /// <summary>
        /// CompactDirection and CompactFlag stay '\0' until assigned, which differs from a digit
        /// code such as the '0' that CanChecked tests for.
        /// </summary>
        public char CompactDirection { get; set; }
        public char CompactFlag { get; set; }
        public double CompactInterstRate { get; set; }
        public double CompactRealPremium { get; set; }
        public double CompactSellBail { get; set; }
        /// <summary>
        /// CurrDate, CurrTime and Date are plain ints with no format enforced. The default 0 cannot
        /// be told apart from an explicit zero.
        /// </summary>
        public int CurrDate { get; set; }
        public int CurrTime { get; set; }
        public int Date { get; set; }
        public double EntrustFrozenBalance { get; set; }
        public char EntrustType { get; set; }
        /// <summary>
        /// ErrorMessage is null until assigned, and no member of this class reads it or changes
        /// behaviour because of it.
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// The Occur* and Post* members are independent auto-properties. No result, such as
        /// PostBalance from OccurBalance, is computed in this class.
        /// </summary>
        public int OccurAmount { get; set; }
        public double OccurBalance { get; set; }
        public double OccurDefaultInterest { get; set; }
        public double OccurFare { get; set; }
        public double OccurInterest { get; set; }
        public int PostAmount { get; set; }
        public double PostBalance { get; set; }
        public double PostDefaultInterest { get; set; }
        public double PostFare { get; set; }
        public double PostInterest { get; set; }
    }
}
